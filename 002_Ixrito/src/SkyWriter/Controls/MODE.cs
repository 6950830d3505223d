namespace SkyWriter.Controls
{
	/// <summary>
	/// The control schemes the player can fly with.
	/// </summary>
	public enum MODE
	{
		DIRECT,
		FOLLOW_TOUCH,
		STICK,
	}
}
