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
}
