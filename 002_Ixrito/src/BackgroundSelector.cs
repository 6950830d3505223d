/*
 * Loads a background sprite from the Resources folder, by enum value or by raw file name, and
 * assigns it to a single sprite renderer.
 */
using UnityEngine;

public class BackgroundSelector : MonoBehaviour 
{

	public enum BACKGROUND
	{
		MEADOW,
		FARM,
		NIGHT_CITY,
		SNOWTOP
	}

	#region CONSTS
	public static string[] BackgroundID = {
		"BCK_001", "BCK_002", "BCK_003", "BCK_004"
	};
	#endregion

	#region PRIVATE_MEMBERS
	private STATE _state = STATE.LIMBO;
	private
	bool _go = false;

	// var
	string _path = "Backgrounds/";
	string[] _fileName = 
	{ 
		"background_01", 
		"background_02", 
		"background_03",
		"background_04",
	};
	// name for the level
	BACKGROUND[] _levelBackground = {
		BACKGROUND.MEADOW, // 1
    	BACKGROUND.FARM, // 2
	    BACKGROUND.SNOWTOP, // 3
   		BACKGROUND.NIGHT_CITY // 4
  	};
	#endregion

	#region UNITY_EXPOSED
	[SerializeField] SpriteRenderer _backgroundSprite;
	#endregion

	#region PUBLIC_API
	public void SetBackground(BACKGROUND background)
	{
		// The enum's integer value indexes _fileName, so both must stay in the same order: MEADOW
		// (0) loads "Backgrounds/background_01". A missing asset makes Resources.Load return null,
		// which blanks the sprite.
		_backgroundSprite.sprite = Resources.Load<Sprite>(_path + _fileName[(int)background]);
	}

	public void SetBackground(string filename)
	{
		_backgroundSprite.sprite = Resources.Load<Sprite>(_path + filename);
	}
	#endregion
	
	private enum STATE
	{
		LIMBO,
		LOADING, // = 1
		READY, // = 2
	}
}
