/*
 * Holds one plane's flight tuning and loads it on request through a small state machine. Go
 * records the source and raises a flag. In LIMBO, the next Update calls Load and moves to LOADING,
 * and LOADING moves to READY once loading has finished. A Go while READY returns to LIMBO, so the
 * reload starts on the following frame.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using Ixrito.ResourceManagement;

public class PlaneSettings : MonoBehaviour 
{
	private enum STATE
	{
		LIMBO,
		LOADING,
		READY,
	}

	public int PlaneID;
	public string DefaultPaintJob = "PaintJob001";
	public float Speed = 1.5f;
	public float MaxTurnSpeed = 50f;
	public float TurnSpeedAcceleration = 100f;
	public float TurnSpeedDeceleration = 50f;
	public bool ConstantDrag;
	public Vector3 PedestalPosition = new Vector3(0.0f, -.721f, -1.705f);
	public Vector3 PedestalRotation = new Vector3(103.3f, 0, 180);
	public Vector3 PedestalScale = new Vector3(5,5,5);

	private WWW _www;
	[SerializeField]
	private STATE _state;
	private bool _go;
	private bool _fromWeb;
	private bool _doneLoading;

	public void Go(bool fromWeb)
	{
		_go = true;
		_fromWeb = fromWeb;
	}

	public bool IsReady()
	{
		return _state == STATE.READY;
	}

	private void Update()
	{
		switch(_state)
		{
		case STATE.LIMBO:
			if(_go)
			{
				_go = false;
				Load ();
				_state = STATE.LOADING;
			}
			break;
		case STATE.LOADING:
			if (_doneLoading) 
			{
				_doneLoading = false;
				_state = STATE.READY;
			}
			break;
		case STATE.READY:
			if(_go)
			{
				// _go is left set so that LIMBO starts the reload on the next Update.
				_state = STATE.LIMBO;
			}
			break;
		default:
			break;
		}
	}

	// Loads the plane's flight settings from resources or the web
	private void Load()
	{
		_doneLoading = false;
		if (_fromWeb) 
		{
			StartCoroutine (LoadFromWeb ());
		} 
		else 
		{
			// PlaneID 7 reads "PlaneSettings/Plane007". This path finishes before returning, so
			// READY follows one frame after LOADING.
			LoadFromString ((Resources.Load ("PlaneSettings/Plane" + PlaneID.ToString ("D3")) as TextAsset).text);
		}
	}

	private IEnumerator LoadFromWeb()
	{
		_www = new WWW ("http://www.planes.example/images/SkyWriter/Plane" + PlaneID.ToString("D3") + ".txt");
		yield return _www;
		// On a download error the previous values stay in place, but _doneLoading is still set so
		// the state can reach READY.
		if (_www != null && string.IsNullOrEmpty (_www.error)) 
		{
			while(!_www.isDone){}
			LoadFromString(_www.text);
		}
		_doneLoading = true;
	}

	/// <summary>
	/// Expects five lines "name:value" in fixed order: speed, max turn speed, turn acceleration,
	/// turn deceleration, constant drag (1 means on), with a dot for the decimals whatever the
	/// device's locale. Fewer lines or a bad number throws.
	/// </summary>
	private void LoadFromString (string text)
	{
		// Only the text after the first ':' on a line is parsed; for example, "speed:1.5" gives
		// 1.5. A trailing '\r' from CRLF files is accepted because both parse methods allow
		// trailing white space.
		string[] lines = text.Split ('\n');
		Speed = float.Parse (lines [0].Split (':') [1], CultureInfo.InvariantCulture);
		MaxTurnSpeed = float.Parse (lines [1].Split (':') [1], CultureInfo.InvariantCulture);
		TurnSpeedAcceleration = float.Parse (lines [2].Split (':') [1], CultureInfo.InvariantCulture);
		TurnSpeedDeceleration = float.Parse (lines [3].Split (':') [1], CultureInfo.InvariantCulture);
		ConstantDrag = int.Parse(lines[4].Split (':') [1]) == 1;
		_doneLoading = true;
	}
}
