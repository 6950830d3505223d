/*
 * Copies a Smoke's settings onto a trail renderer, clears it and restarts a transform phaser so
 * the preview runs again; Update calls Stop once the phaser's AngleX exceeds 3.1.
 */
using UnityEngine;
using Ixrito.Tools.Motion;
using Ixrito.Graphics;

public class TrailPreview : MonoBehaviour
{
    [SerializeField]
    MegaTrailRenderer _trailRenderer;
    [SerializeField]
    TransformPhaser _phaser;

    public void SetSmoke(Smoke smoke)
    {
        _trailRenderer.Atlas = smoke.AtlasIndex;
        _trailRenderer.TrailOffTileIndex = smoke.TileOffIndex;
        _trailRenderer.TileIndex = smoke.TileIndex;

        _trailRenderer.AnimationIndex = smoke.AnimationIndex;
        _trailRenderer.TileWidth = smoke.TileWidth;
        _trailRenderer.TrailMode = smoke.Mode;
        // CurrentWidth gets the start width as well as StartWidth.
        _trailRenderer.CurrentWidth = smoke.StartWidth;
        _trailRenderer.StartWidth = smoke.StartWidth;
        _trailRenderer.EndWidth = smoke.EndWidth;
        _trailRenderer.Col = smoke.Col;
        _trailRenderer.MinVertexDistance = smoke.MinVertexDistance;

        _trailRenderer.Clear();

        _phaser.Restart();

    }

    public void SetCamera(Camera cam)
    {
        _trailRenderer.SetCamera(cam);
    }

    void Update()
    {
        if (_phaser.AngleX > 3.1f)
        {
            _phaser.Stop();
        }
    }

}
