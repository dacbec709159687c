/// <summary>
/// The game's Google Play Games leaderboards: multiplayer points and the single-player record.
/// </summary>
public class GameServicesPrice : GameServicesBase
{
	public const string LEADERBOARD_ID = "leaderboard_multiplayer";
	public const string SINGLE_LEADERBOARD_ID = "leaderboard_single_player";
}
