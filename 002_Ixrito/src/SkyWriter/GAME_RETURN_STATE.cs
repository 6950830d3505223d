namespace SkyWriter
{
	/// <summary>
	/// How the menu scene was reached; Main picks its first menu from it.
	/// </summary>
	public enum GAME_RETURN_STATE
	{
		FROM_NOWHERE,
		FROM_GAME,
		FROM_FREE_FORM
	}
}
