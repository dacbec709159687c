using UnityEngine;

/// <summary>
/// Analytics events. The analytics service is not part of the game here, so each event goes to
/// the log as "Tracker category: action label value".
/// </summary>
public static class Tracker
{
	public static void trackGame(string action, string label, int value = 1)
	{
		track("Game", action, label, value);
	}

	public static void trackIAPs(string action, string label, int value)
	{
		track("IAPs", action, label, value);
	}

	public static void trackSocial(string action, string label, int value)
	{
		track("Social", action, label, value);
	}

	public static void trackStore(string action, string label, int value)
	{
		track("Store", action, label, value);
	}

	public static void trackVideos(string action, string label)
	{
		track("Videos", action, label, 1);
	}

	public static void trackPopUps(string popup)
	{
		track("PopUps", "open", popup, 1);
	}

	public static void trackGUI(string screen)
	{
		track("GUI", "open", screen, 1);
	}

	private static void track(string category, string action, string label, int value)
	{
		Debug.Log("Tracker " + category + ": " + action + " " + label + " " + value);
	}
}
