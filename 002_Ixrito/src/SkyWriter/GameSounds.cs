namespace SkyWriter
{
	/// <summary>
	/// Balloon clip indexes into SoundManager's clips, after SOUND's.
	/// </summary>
	public static class GameSounds
	{
		public const int BalloonPop1 = 3;
		public const int BalloonFloat = 4;
	}
}
