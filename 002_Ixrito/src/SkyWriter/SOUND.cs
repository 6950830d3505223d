namespace SkyWriter
{
	/// <summary>
	/// Game scene clip indexes into SoundManager's clips (6 flag wave, 7 result line and 10 pass are
	/// used as plain numbers).
	/// </summary>
	public static class SOUND
	{
		public const int SUCCESS = 0;
		public const int FAILED = 1;
		public const int TROMBONE = 2;
	}
}
