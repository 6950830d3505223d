/*
 * Points are kept in _points in the order they were laid. Each holds its position, its width when
 * laid, its distance along the stroke from the stroke's start (0 for a starting point) and whether
 * it starts a stroke. Go and Stop open and close strokes. LateUpdate grows the active stroke and
 * advances the tile animation. OnRenderObject draws every stretch whose end point is not a stroke
 * start, so separate strokes are never bridged. Tiles come from GraphicsManager, which builds the
 * atlas on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrito.Graphics
{
    /// <summary>
    /// A smoke trail. While on, it lays a point behind its transform every MinVertexDistance and
    /// draws each stretch between two points as a GL quad of a tile, in Col. New points take
    /// CurrentWidth, which moves from StartWidth to EndWidth during the first second of smoke.
    /// </summary>
    public class MegaTrailRenderer : MonoBehaviour
    {
        /// <summary>
        /// DASHED swaps to the TrailOffTileIndex tile every TileWidth units of trail.
        /// </summary>
        public enum MODE
        {
            SOLID,
            DASHED
        }

        private struct Point
        {
            public Vector3 Pos;
            public float Width;
            public float Length;
            public bool First;
        }

        [SerializeField]
        private Camera _camera = null;
        [SerializeField]
        private Material _material = null;
        [SerializeField]
        private bool _goOnStart = false;

        public int Atlas;
        public int TileIndex;
        public int TrailOffTileIndex;
        /// <summary>
        /// -1 means no animation; 0 or more picks a GraphicsManager.Animation strip, and its
        /// current frame is then used for every stretch in place of TileIndex.
        /// </summary>
        public int AnimationIndex = -1;
        /// <summary>
        /// Length of each dash and of each gap in DASHED mode, measured along the trail.
        /// </summary>
        public float TileWidth = 1.0f;
        public MODE TrailMode;
        public float CurrentWidth = 0.2f;
        public float StartWidth = 0.2f;
        public float EndWidth = 0.2f;
        public Color Col = Color.white;
        public float MinVertexDistance = 0.1f;

        private List<Point> _points = new List<Point>();
        private UVAnimation _animation = new UVAnimation();
        private bool _on;

        public void Go()
        {
            if (!_on)
            {
                _on = true;
                AddPoint(true);
            }
        }

        /// <summary>
        /// Ends the stroke where the transform is; the next Go starts a new one.
        /// </summary>
        public void Stop()
        {
            if (_on)
            {
                AddPoint(false);
                _on = false;
            }
        }

        public bool IsOn()
        {
            return _on;
        }

        public void Clear()
        {
            _points.Clear();
            if (_on)
            {
                // Restarting the stroke at the current position keeps a last point for LateUpdate
                // to measure from, which it reads unchecked while on.
                AddPoint(true);
            }
        }

        /// <summary>
        /// Draws for this camera only; without one, for every camera that sees the layer.
        /// </summary>
        public void SetCamera(Camera cam)
        {
            _camera = cam;
        }

        private void Start()
        {
            if (_goOnStart)
            {
                Go();
            }
        }

        private void AddPoint(bool first)
        {
            Point p = new Point();
            p.Pos = transform.position;
            p.Width = CurrentWidth;
            p.First = first;
            if (!first)
            {
                // Length accumulates, so a point 0.3 past one at Length 1.0 gets 1.3. While on, Go
                // or Clear has always laid a point before this one.
                Point last = _points[_points.Count - 1];
                p.Length = last.Length + Vector3.Distance(last.Pos, p.Pos);
            }
            _points.Add(p);
        }

        private void LateUpdate()
        {
            if (_on)
            {
                // The step per second is the whole width change; for example, 0.2 to 0.6 grows 0.4
                // per second. CurrentWidth is kept between strokes.
                CurrentWidth = Mathf.MoveTowards(CurrentWidth, EndWidth, Mathf.Abs(EndWidth - StartWidth) * Time.deltaTime);
                // A point is laid only once the transform is at least MinVertexDistance from the
                // last one, so a transform that stays still adds none.
                if (Vector3.Distance(transform.position, _points[_points.Count - 1].Pos) >= MinVertexDistance)
                {
                    AddPoint(false);
                }
            }

            if (AnimationIndex >= 0 && GraphicsManager.IsReady())
            {
                // The animation is restarted only when the chosen strip changes, so from frame to
                // frame it keeps running.
                if (_animation.Animation != GraphicsManager.Animation[AnimationIndex])
                {
                    _animation.Animation = GraphicsManager.Animation[AnimationIndex];
                    _animation.Start(false);
                }
                _animation.Animate();
            }
        }

        private void OnRenderObject()
        {
            Camera cam = Camera.current;
            // At least two points are needed for a stretch. The layer test lets a camera's culling
            // mask hide the trail.
            if (_points.Count > 1 && (_camera == null || cam == _camera) && ((cam.cullingMask & 1 << gameObject.layer) != 0) && GraphicsManager.IsReady())
            {
                GL.PushMatrix();
                GL.LoadProjectionMatrix(cam.projectionMatrix);
                // Every pass of the material redraws all stretches.
                for (int p = 0; p < _material.passCount; ++p)
                {
                    _material.SetPass(p);
                    GL.Begin(GL.QUADS);
                    GL.Color(Col);
                    for (int i = 1; i < _points.Count; ++i)
                    {
                        // A point that starts a stroke is not joined to the point before it, which
                        // ended the previous stroke.
                        if (!_points[i].First)
                        {
                            DrawStretch(_points[i - 1], _points[i]);
                        }
                    }
                    GL.End();
                }
                GL.PopMatrix();
            }
        }

        private void DrawStretch(Point a, Point b)
        {
            UV uv;
            if (AnimationIndex >= 0)
            {
                uv = _animation.UV;
            }
            else if (TrailMode == MODE.DASHED && ((int)(a.Length / TileWidth)) % 2 == 1)
            {
                uv = GraphicsManager.Atlas[Atlas][TrailOffTileIndex];
            }
            else
            {
                uv = GraphicsManager.Atlas[Atlas][TileIndex];
            }

            Vector3 dir = (b.Pos - a.Pos).normalized;
            // side is perpendicular to the stretch's direction in the XY plane, so the width is
            // laid out in XY and the Z part of dir is dropped.
            Vector3 side = new Vector3(-dir.y, dir.x, 0.0f);
            Vector3 sa = side * (a.Width / 2.0f);
            Vector3 sb = side * (b.Width / 2.0f);

            // The corners go a-bottom, a-top, b-top, b-bottom, one way round the quad. U runs
            // along the stretch and V across it.
            GL.TexCoord2(uv.Left, uv.Bottom);
            GL.Vertex(a.Pos - sa);
            GL.TexCoord2(uv.Left, uv.Top);
            GL.Vertex(a.Pos + sa);
            GL.TexCoord2(uv.Right, uv.Top);
            GL.Vertex(b.Pos + sb);
            GL.TexCoord2(uv.Right, uv.Bottom);
            GL.Vertex(b.Pos - sb);
        }
    }
}
