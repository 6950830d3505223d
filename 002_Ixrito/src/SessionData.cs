/// <summary>
/// Choices that last for this run only: the level to play and its successor, and the free-form
/// background.
/// </summary>
public static class SessionData
{
	public static string NextLevel;
}
