/*
 * Draws layered grids of textured, possibly animated tiles with immediate-mode GL calls. Update
 * runs a three-state machine: it waits until GraphicsManager reports ready, then allocates one
 * tile list per layer; Go moves it to rendering, after which every frame animates all tiles and
 * OnRenderObject draws them, but only for the serialized camera. Callers add tiles with AddTile
 * and empty layers with ClearLayer, which both index the lists Init creates, so IsReady must be
 * true first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrito.Graphics.TileEngine
{
    public class TileRenderer : MonoBehaviour
    {
        [SerializeField]
        private Camera _camera = null;
        [SerializeField]
        private Material _material = null;

        /// <summary>
        /// One list per layer, 10 in all; a layer index outside 0 to 9 throws in AddTile and
        /// ClearLayer.
        /// </summary>
        List<Tile>[] _tileList;
        /// <summary>
        /// Side length of each drawn quad; it is larger than the 0.175 grid spacing, so
        /// neighbouring quads overlap.
        /// </summary>
        private float _tileSize = 1.2f;
        private int _layers = 10;
        private Coroutine _drawThread = null;
        private STATE _state;

        private float _gridTileDistance = 0.175f;
        private int _tilesPerLine = 64;
        private int _lines = 64;
        private bool _go = false;

        /// <summary>
        /// Returns the grid spacing, not the 1.2 quad size that DrawList draws.
        /// </summary>
        public float TileSize { get { return _gridTileDistance; } }

        public float GridWidth { get { return _gridTileDistance * _tilesPerLine; } }
        public float GridHeight { get { return _gridTileDistance * _lines; } }
        /// <summary>
        /// These setters change only GridWidth, GridHeight and the centring in DrawList; AddTile
        /// still accepts any x or y.
        /// </summary>
        public int TilesPerLine { set { _tilesPerLine = value; } }
        public int Lines { set { _lines = value; } }

        enum STATE
        {
            LIMBO,
            IDLE,
            RENDERING
        }

        public bool IsReady()
        {
            return _state == STATE.LIMBO ? false : true;
        }

        /// <summary>
        /// The flag is read only in IDLE, so a Go issued before the renderer is ready is kept and
        /// takes effect once it is; the shown states never leave RENDERING.
        /// </summary>
        public void Go()
        {
            _go = true;
        }

        private void Update()
        {
            switch(_state)
            {
                case STATE.LIMBO:
                    {
                        if(GraphicsManager.IsReady())
                        {
                            Init();
                            _state = STATE.IDLE;
                        }
                    }
                    break;
                case STATE.IDLE:
                    {
                        if(_go)
                        {
                            _go = false;
                            _state = STATE.RENDERING;
                        }
                    }
                    break;
                case STATE.RENDERING:
                    {
                        for (int j = 0; j < _layers; ++j )
                        {
                            for (int i = 0; i < _tileList[j].Count; ++i)
                            {
                                _tileList[j][i].Animate();
                            }
                        }
                    }
                    break;
            }
        }

        
        private void OnRenderObject()
        {
            if(_state == STATE.RENDERING)
            {
                Camera cam = Camera.current;
                // OnRenderObject runs for every rendering camera; drawing happens only for _camera
                // and only if its culling mask includes this object's layer, so layer 5 needs mask
                // bit 32.
                if (Camera.current == _camera && ((cam.cullingMask & 1 << gameObject.layer) != 0))
                {
                    DrawTiles(cam);
                }
            }
        }

        private void Init()
        {
            _tileList = new List<Tile>[_layers];

            for(int i = 0; i < _layers; ++i)
            {
                _tileList[i] = new List<Tile>();
            }
        }

        public void ClearLayer(int layer)
        {
            _tileList[layer].Clear();
        }

        public void AddTile(int tile, int x, int y, int layer, int animationIndex, bool randomStartFrame, bool randomOffset, float offset)
        {
            Tile t = new Tile();

            // A non-negative animationIndex takes the tile's frames from GraphicsManager.Animation
            // and ignores tile; otherwise tile indexes atlas 0.
            if (animationIndex >= 0)
            {
                t.Animation = GraphicsManager.Animation[animationIndex];
            }
            else
            {
                t.UV = GraphicsManager.Atlas[0][tile];
            }

            t.X = x  * _gridTileDistance;
            t.Y = y * _gridTileDistance;

            if(randomOffset)
            {
                // Each axis gets its own uniform jitter in the range -offset to offset.
                t.X += UnityEngine.Random.Range(-offset, offset);
                t.Y += UnityEngine.Random.Range(-offset, offset);
            }

            t.Start(randomStartFrame);

            _tileList[layer].Add(t);
        }

        private void DrawList(List<Tile> tiles)
        {
            Tile t;
            int size;

            float x = 0;
            float y = 0;
            float z = 0;

            float x1 = 0;
            float y1 = 0;

            float l, r, bottom, top;

            size = tiles.Count;

            Vector3 rootTransform = gameObject.transform.position;
            // Shifts the origin so the grid is centred on this object and each 1.2 quad is centred
            // on its 0.175 cell: with 64 per line, x moves by 5.6 + 0.5125 = 6.1125, so tile 0
            // spans -6.1125 to -4.9125 around centre -5.5125, which is cell 0's centre.
            rootTransform.x -= (_gridTileDistance * _tilesPerLine) / 2.0f + ((_tileSize - _gridTileDistance) / 2.0f);
            rootTransform.y -= (_gridTileDistance * _lines) / 2.0f + ((_tileSize - _gridTileDistance) / 2.0f);

            for (int i = 0; i < size; ++i)
            {
                t = tiles[i];
                l = t.UV.Left;
                bottom = t.UV.Bottom;
                r = t.UV.Right;
                top = t.UV.Top;
                x = t.X + rootTransform.x;
                y = t.Y + rootTransform.y;
                z = rootTransform.z;
                x1 = x + _tileSize;
                y1 = y + _tileSize;
                

                // Corners go bottom-left, top-left, top-right, bottom-right, the four vertices
                // GL.QUADS takes for one quad, each paired with the matching atlas corner.
                GL.TexCoord2(l, bottom);
                GL.Vertex3(x, y, z);
                GL.TexCoord2(l, top);
                GL.Vertex3(x, y1, z);
                GL.TexCoord2(r, top);
                GL.Vertex3(x1, y1, z);
                GL.TexCoord2(r, bottom);
                GL.Vertex3(x1, y, z);
                
            }
        }

        private void DrawTiles(Camera cam)
        {
            GL.PushMatrix();

            if (cam != null)
            {
                // The camera's projection is applied to the vertices, and PushMatrix and PopMatrix
                // restore the previous matrices afterwards.
                GL.LoadProjectionMatrix(cam.projectionMatrix);
            }

            // Each material pass redraws all layers in one QUADS batch, layer 0 first, so higher
            // layers are drawn after lower ones.
            for (int p = 0; p < _material.passCount; ++p)
            {
                _material.SetPass(p);

                GL.Begin(GL.QUADS);
                
                for (int i = 0; i < _tileList.Length; ++i )
                {
                    DrawList(_tileList[i]);
                }
                
                GL.End();
                
            }

            GL.PopMatrix();

        }
    }
}
