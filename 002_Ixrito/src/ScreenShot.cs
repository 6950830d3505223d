/*
 * Captures a centred square of the screen into a texture shown by the serialized material, and
 * raises OnScreenShotTaken when done. The texture is created once, on the first Update. Take sets
 * a flag that IDLE turns into a capture coroutine, and the state machine waits for the coroutine's
 * flag before firing the callback and accepting another request.
 */
using System;
using UnityEngine;
using System.Collections;

public class ScreenShot : MonoBehaviour
{
    enum STATE
    {
        LIMBO,
        IDLE,
        WAITING_FOR_SCREENSHOT,
        WAITING
    }

    private STATE _state = STATE.LIMBO;
    private bool _takeScreenShot = false;
    private bool _screenshotTaken = false;
    private int _size;
    private Texture2D _image;

    [SerializeField]
    private Material _mat;

    public Action OnScreenShotTaken;

    /// <summary>
    /// A request made while a capture is running stays set and starts another capture after the
    /// current one finishes.
    /// </summary>
    public void Take()
    {
        _takeScreenShot = true;
    }

    private void Update()
    {
        switch(_state)
        {
            case STATE.LIMBO:
                {
                    SetupTexture();
                    _state = STATE.IDLE;
                }
                break;
            case STATE.IDLE:
                {
                    if(_takeScreenShot)
                    {
                        _takeScreenShot = false;
                        _screenshotTaken = false;
                        StartCoroutine(TakeScreenShot());
                        _state = STATE.WAITING_FOR_SCREENSHOT;
                    }
                }
                break;
            case STATE.WAITING_FOR_SCREENSHOT:
                {
                    if(_screenshotTaken)
                    {
                        _screenshotTaken = false;
                        if (OnScreenShotTaken != null)
                        {
                            OnScreenShotTaken();
                        }
                        _state = STATE.IDLE;
                    }
                }
                break;
        }
    }

    private void SetupTexture()
    {
        int width = Screen.width;
        int height = Screen.height;

        // The side is the smaller screen dimension at this moment: 1920 by 1080 gives 1080.
        if(width < height)
        {
            _size = width;
        }
        else
        {
            _size = height;
        }

        _image = new Texture2D(_size, _size);

        _mat.mainTexture = _image;

    }

    private IEnumerator TakeScreenShot()
    {
        // Waiting for the end of the frame lets ReadPixels read the finished frame.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        int x;
        int y;

        if(_size == width)
        {
            x = 0;
            y = (height - width) / 2;
        }
        else
        {
            // Centres the square on the longer axis: 1920 by 1080 gives x = (1920 - 1080) / 2 =
            // 420.
            x = (width - height) / 2;
            y = 0;
        }

        _image.ReadPixels(new Rect(x, y, _size, _size), 0, 0);
        // Apply uploads the read pixels so the material shows them.
        _image.Apply();

        _screenshotTaken = true;
    }
}
