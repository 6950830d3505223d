using UnityEngine;

public class AnalyzeAccuracy : MonoBehaviour 
{
	enum STATE
	{
		LIMBO, // = 0
		IDLE, // = 1
		SCANNING, // = 2
		DONE, // = 3
	}

	// exposed members
	[SerializeField] Transform _gridPos;

	// reference to smoke
	[SerializeField] SmokeLevel _smokeLevel;

	// reference to renderer
	[SerializeField] Ixrito.Graphics.TileEngine.TileRenderer _renderer;

	// quad placed on each step's cell
	[SerializeField] AnalyzeQuad _quadPrefab;
	
	// copy cached level
	int[] _level;

	// scan settings
	int _currentQuad;
	float _stepDelay = .01f;
	float _timeForNextStep;

	Vector3 _rootPos;

	STATE _state = STATE.LIMBO;
	bool _go = false;

	public System.Action OnStep;

	[ContextMenu("START ANALYZE")]
	public void Go()
	{
		_go = true;
	}

	public bool IsDone()
	{
		return _state == STATE.DONE;
	}

	void Update()
	{
		switch (_state)
		{
			case STATE.LIMBO:
				// Waits each frame until the smoke level supplies its grid, then fetches it only
				// once.
				if ( _smokeLevel != null && _level == null )
				{
					_level = _smokeLevel.GetLevel();
					if ( _level != null )
					{
						SetRootPos();
						_state = STATE.IDLE;
					}
				}
				break;
			case STATE.IDLE:
				if ( _go )
				{
					_go = false;
					// The scan starts one past the last quad and walks backward. It visits one
					// relevant quad every _stepDelay seconds.
					_currentQuad = _level.Length;
					_timeForNextStep = Time.timeSinceLevelLoad + _stepDelay;
					_state = STATE.SCANNING;
				}
				break;
			case STATE.SCANNING:
				if ( _currentQuad <= 0 )
				{
					_state = STATE.DONE;
				}
				else if ( Time.timeSinceLevelLoad >= _timeForNextStep )
				{
					_timeForNextStep = Time.timeSinceLevelLoad + _stepDelay;
					SetNextMarker();
				}
				break;
			case STATE.DONE:
				break;
		}
	}

	void SetRootPos()
	{
		_rootPos = _gridPos.position;
		// The root is the grid's lower-left corner: the centre minus half the grid size in each
		// axis.
		_rootPos.x -= _renderer.TileSize * _smokeLevel.Width/2;
		_rootPos.y -= _renderer.TileSize * _smokeLevel.Height/2;
	}

	public int GetSteps()
	{
		var q = _level.Length;
		var count = 0;
		for ( var i = 0; i < q; ++i )
		{
			var val = _level[i]; // value at quad
			// Per the comments below, value 2 marks traffic and value 1 marks collision. A quad
			// counts when either is set, which matches the quads the scan visits.
			if ( (val & SmokeLevel.SMOKE) != 0 || (val & SmokeLevel.DRAWING) != 0 )
			{
				count++;
			}
		}
		return count;
	}

	void SetNextMarker()
	{
		if ( _currentQuad > 0 )
		{
			_currentQuad--;

			// find the next relevant quad
			bool found = false;
			// Quads with neither bit set are skipped. If none remain, _currentQuad ends at -1 and
			// the next Update switches to DONE.
			while ( _currentQuad >= 0 && !found )
			{
				var val = _level[_currentQuad];
				// skip neutral quads
				if ( (val & SmokeLevel.SMOKE) == 0 && (val & SmokeLevel.DRAWING) == 0 )
				{
					_currentQuad--;
				}
				else
				{
					found = true;
				}
			}

			if ( found )
			{
				var pos = _rootPos;
				// The index is row-major: the column is index mod Width and the row is index div
				// Width. With Width 8, index 19 is column 3, row 2.
				pos.x += ( _currentQuad % _smokeLevel.Width) * _renderer.TileSize;
				pos.y += ( _currentQuad / _smokeLevel.Width) * _renderer.TileSize;

				// determine type of quad
				var val = _level[_currentQuad];
				AnalyzeQuad.MODE mode;

				// collision?
				if ( (val & SmokeLevel.SMOKE) != 0 )
				{
					// traffic was put on a spot which should be empty --> red example
					if ( (val & SmokeLevel.DRAWING) == 0 )
					{
						mode = AnalyzeQuad.MODE.WRONG;
					}
					// traffic was put on a spot with matching collision --> correct way
					else
					{
						mode = AnalyzeQuad.MODE.RIGHT;
					}
				}
				// no traffic on collision -> red example
				else if ( (val & SmokeLevel.DRAWING) != 0 )
				{
					// naver should happen, but its nice defensive coding
					mode = AnalyzeQuad.MODE.WRONG;
				}
				// empty space neutral example
				else
				{
					// never should happen, but who knows
					mode = AnalyzeQuad.MODE.NEUTRAL;
				}

				Instantiate( _quadPrefab, transform ).SetPos( pos, mode );

				// event
				if ( OnStep != null )
				{
					// Fires once per relevant quad, so it fires GetSteps() times over a full scan.
					OnStep();
				}
			}
		}
	}
}
