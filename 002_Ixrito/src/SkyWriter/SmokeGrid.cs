namespace SkyWriter
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using Ixrito.Graphics.TileEngine;

	/// <summary>
	/// Runs a trace level. Go() loads SessionData's level into the SmokeLevel, centred on the tile
	/// renderer with one tile a cell, shows the drawing as guide tiles, a balloon on each bonus item,
	/// the finish on its cell and the numbered markers of the level's prefab. While the player's smoke
	/// is on, the cell under its trail anchor is marked. OnComplete is raised when the player flies
	/// through the finish after the markers in number order.
	/// </summary>
	public class SmokeGrid : MonoBehaviour
	{
		public enum SMOKE_MODE
		{
			TRAIL
		}

		public enum MARKER_MODE
		{
			MARKERS_ON
		}

		enum STATE
		{
			LIMBO,
			PLAYING,
			COMPLETE
		}

		[SerializeField] SmokeLevel _level;
		[SerializeField] TileRenderer _renderer;
		[SerializeField] Player _player;
		[SerializeField] Balloon _balloonPrefab;
		[SerializeField] FinishMarker _finish;
		[SerializeField] int _guideTile;

		public Action OnComplete;

		STATE _state;
		bool _go;
		bool _guideAdded;
		bool _showBonusItems = true;
		List<Balloon> _balloons = new List<Balloon>();
		Marker[] _markers;
		int _nextMarker;
		Vector3 _rootPos;

		public void Go()
		{
			_go = true;
		}

		public void ShowGrid(bool show)
		{
			_renderer.enabled = show;
		}

		public void ShowBonusItems(bool show)
		{
			_showBonusItems = show;
			for (int i = 0; i < _balloons.Count; ++i)
			{
				_balloons[i].gameObject.SetActive(show);
			}
		}

		void Update()
		{
			switch (_state)
			{
				case STATE.LIMBO:
					if (_go)
					{
						_go = false;
						Load();
						_player.OnMarker += OnMarker;
						_state = STATE.PLAYING;
					}
					break;
				case STATE.PLAYING:
					// The renderer takes tiles once the graphics are ready.
					if (!_guideAdded && _renderer.IsReady())
					{
						AddGuide();
					}
					Transform anchor = _player.GetTrailAnchor();
					if (anchor != null && _player.SmokeOn())
					{
						Vector3 p = anchor.position - _rootPos;
						_level.Mark(Mathf.FloorToInt(p.x / _renderer.TileSize), Mathf.FloorToInt(p.y / _renderer.TileSize));
					}
					break;
			}
		}

		void Load()
		{
			LevelSettings settings = SessionData.Settings;
			_level.Load(LevelManager.GetLevelTexture(settings.BitmapName));
			_renderer.TilesPerLine = _level.Width;
			_renderer.Lines = _level.Height;
			_rootPos = _renderer.transform.position;
			_rootPos.x -= _renderer.TileSize * _level.Width / 2;
			_rootPos.y -= _renderer.TileSize * _level.Height / 2;

			for (int i = 0; i < _level.BonusItemX.Count; ++i)
			{
				Balloon balloon = Instantiate(_balloonPrefab, CellCentre(_level.BonusItemX[i], _level.BonusItemY[i]), Quaternion.identity, transform);
				balloon.gameObject.SetActive(_showBonusItems);
				_balloons.Add(balloon);
			}

			if (_level.FinishX >= 0)
			{
				_finish.transform.position = CellCentre(_level.FinishX, _level.FinishY);
			}

			// The level's markers are children of its prefab, placed around the grid's centre and
			// numbered in their order.
			GameObject pieces = Instantiate(settings.gameObject, _renderer.transform.position, Quaternion.identity, transform);
			_markers = pieces.GetComponentsInChildren<Marker>();
			for (int i = 0; i < _markers.Length; ++i)
			{
				_markers[i].SetNumber(i + 1);
			}
			if (_markers.Length > 0)
			{
				_markers[0].Pulse();
			}
		}

		void AddGuide()
		{
			int[] level = _level.GetLevel();
			for (int i = 0; i < level.Length; ++i)
			{
				if ((level[i] & SmokeLevel.DRAWING) != 0)
				{
					_renderer.AddTile(_guideTile, i % _level.Width, i / _level.Width, 0, -1, false, false, 0.0f);
				}
			}
			_renderer.Go();
			_guideAdded = true;
		}

		Vector3 CellCentre(int x, int y)
		{
			return _rootPos + new Vector3((x + 0.5f) * _renderer.TileSize, (y + 0.5f) * _renderer.TileSize, 0.0f);
		}

		void OnMarker(GameObject other)
		{
			if (_state == STATE.PLAYING)
			{
				if (_nextMarker < _markers.Length)
				{
					if (other == _markers[_nextMarker].gameObject)
					{
						_markers[_nextMarker].Die();
						++_nextMarker;
						if (_nextMarker < _markers.Length)
						{
							_markers[_nextMarker].Pulse();
						}
					}
				}
				else if (other == _finish.gameObject)
				{
					_state = STATE.COMPLETE;
					if (OnComplete != null)
					{
						OnComplete();
					}
				}
			}
		}
	}
}
