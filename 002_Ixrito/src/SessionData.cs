/// <summary>
/// Choices that last for this run only: the level to play and its successor, and the free-form
/// background.
/// </summary>
public static class SessionData
{
	public static LevelSettings Settings;
	public static LevelStoreItem LevelItem;
	public static BackgroundSetting Background;
	public static string NextLevel;
	public static SkyWriter.SmokeGrid.SMOKE_MODE SmokeMode;
	public static SkyWriter.SmokeGrid.MARKER_MODE MarkerMode;
	public static SkyWriter.GameRoot.GAME_MODE GameMode;
}
