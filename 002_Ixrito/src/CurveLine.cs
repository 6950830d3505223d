using UnityEngine;

public class CurveLine : MonoBehaviour 
{	
	[SerializeField] LineRenderer _line;

	public Transform StartPos;
	public Transform EndPos;
	public int Steps = 10;
	public float Amplitude = -1f;

	// remeber for each step the position to speed it up for movement calc
	private Vector3[] _pos;
	// remember this by-product too.
	private float[] _y;

	private float _distance;
	private float _a;

	// Use this for initialization
	void Start () 
	{
	
	}

	public float Distance { get { return _distance; } }

	public float GetY(float x)
	{
		// y = ax+c + Sinus(x*PI/s)
		float y = 0;
		
		// The sine covers half a period over the distance. It is zero at both ends and reaches
		// Amplitude midway, and a negative amplitude bows the curve downward.
		float rad = x * Mathf.PI / _distance;
		
		y = ( x * _a );
		y = StartPos.position.y + y + ( Mathf.Sin(rad) * Amplitude );
	
		return y;
	}
	
	public Vector3 GetPos(int step)
	{
		if ( _pos != null )
		{
			if ( step >= 0 && step < _pos.Length )
			{
				return _pos[step];
			}
			return Vector3.zero;
		}
		return Vector3.zero;
	}

	public void Init()
	{
		_pos = new Vector3[Steps];
		_y = new float[Steps];
	}

	public void Recalc()
	{
		// y' = a
		_distance = Mathf.Abs(EndPos.position.x - StartPos.position.x);
		float yDist = EndPos.position.y - StartPos.position.y;
		
		// When there is no horizontal distance, the slope is set to 1 instead of dividing by zero.
		if ( _distance != 0 )
		{
			_a = yDist / _distance;
		}
		else
		{
			_a = 1;
		}
		
		for ( int i = 0; i < Steps; ++i )
		{
			Vector3 pos = Vector3.zero;
			
			// Dividing by Steps-1 puts index 0 on StartPos and the last index at EndPos's x. With
			// Steps 10 and distance 9, point i sits i units along x. Steps must be at least 2.
			float rad = i * Mathf.PI / (Steps-1);
			float f = ( rad / Mathf.PI) * _distance;
			// f(x) = ax+c + sinus
			float y = f * _a;
			// x runs from StartPos towards EndPos, to its left as well as to its right.
			pos.x = Mathf.Lerp(StartPos.position.x, EndPos.position.x, rad / Mathf.PI);
			pos.y = StartPos.position.y + y + (Mathf.Sin(rad) * Amplitude);
			
			_pos[i] = pos;
			
			// Init must run first, and the line needs at least Steps positions.
			_line.SetPosition(i, pos);
		}
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
