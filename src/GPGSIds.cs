/// <summary>
/// Holds one leaderboard id and five achievement ids as constants, so callers reference them by
/// field name instead of repeating the strings.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_russian_narde = "YOUR_LEADERBOARD_ID";
	public const string achievement_godlike = "YOUR_ACHIEVEMENT_GODLIKE_ID";
	public const string achievement_novice = "YOUR_ACHIEVEMENT_NOVICE_ID";
	public const string achievement_rookie = "YOUR_ACHIEVEMENT_ROOKIE_ID";
	public const string achievement_amateur = "YOUR_ACHIEVEMENT_AMATEUR_ID";
	public const string achievement_professional = "YOUR_ACHIEVEMENT_PROFESSIONAL_ID";
}
