// Stand-in for the game's Google Play Games front (GameServicesBase, static members; the game's
// GameServicesPrice derives from it to name its leaderboards). No network: sign-in always succeeds as the
// player the settings name (GAME_GOOGLE_ID, GAME_GOOGLE_NAME); leaderboards and achievements print.
using System;
using System.Collections.Generic;

public class GameServicesBase
{
    static bool logged;
    static string playerId = string.Empty;
    static string playerName = string.Empty;
    static readonly Dictionary<string, int> steps = new Dictionary<string, int>();

    static string Setting(string name, string def)
    {
        string v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? def : v;
    }

    public static bool isLoggedGames()
    {
        return logged;
    }

    public static void signInGames()
    {
        playerId = Setting("GAME_GOOGLE_ID", "g-100001");
        playerName = Setting("GAME_GOOGLE_NAME", "Google Tester");
        logged = true;
        Console.WriteLine("[PlayGames] signed in as " + playerId + " (" + playerName + ")");
    }

    public static void signOutGames()
    {
        Console.WriteLine("[PlayGames] signed out " + playerId);
        logged = false;
        playerId = playerName = string.Empty;
    }

    public static string getPlayerID()
    {
        return playerId;
    }

    public static string getShowName()
    {
        return playerName;
    }

    public static void showLeaderBoard(string leaderboardId)
    {
        if (logged) Console.WriteLine("[PlayGames] leaderboard " + leaderboardId);
    }

    public static void showAchievements()
    {
        if (logged) Console.WriteLine("[PlayGames] achievements");
    }

    public static void sendScore(int score, string leaderboardId)
    {
        if (logged) Console.WriteLine("[PlayGames] score " + score + " to " + leaderboardId + " by " + playerId);
    }

    public static void setAchievement(string achievementId)
    {
        if (logged) Console.WriteLine("[PlayGames] achievement " + achievementId + " unlocked");
    }

    public static void addAchievement(string achievementId, int numSteps)
    {
        if (!logged) return;
        int total;
        steps.TryGetValue(playerId + "/" + achievementId, out total);
        // Steps add up per player and achievement with no cap and never unlock the achievement,
        // whereas Play Games stops at the achievement's defined total and unlocks it there.
        steps[playerId + "/" + achievementId] = total += numSteps;
        Console.WriteLine("[PlayGames] achievement " + achievementId + " +" + numSteps + " steps (" + total + ")");
    }
}
