/*
 * Both devices use the same Facebook and Google ids taken from one Guid. The first device signs in
 * with both, collects an achievement reward, starts a game and gets a power-up. The second device
 * signs in with Google and must get the same player id. After a restart it must show that player's
 * lives, coins, power-up and paid achievement. The finally block clears both variables.
 */
using System;
using Xunit;

public class SyncTests : GameTest
{
	public SyncTests(ServerFixture f) : base(f) { }

	[Fact]
	public void SecondDeviceSignedInAsTheSamePlayerGetsTheServersLivesPowerUpsAchievementsAndCoins()
	{
		string tag = Guid.NewGuid().ToString("N");
		Environment.SetEnvironmentVariable("GAME_FB_ID", "fb-" + tag);
		Environment.SetEnvironmentVariable("GAME_GOOGLE_ID", "g-" + tag);
		try
		{
			Start();
			Do("tap Idiomas onAccept", "tap Home ButtonFacebook", "tap Home ButtonGoogle", "tap Home ScreenProfile", "tap Profile ShowAchievement",
				"click God/uiController/profile/boxAchievements/Content/prefabAchivement(Clone)/ButtonReward", "key Escape", "tap Home ButtonNewGameSingle");
			// Awarded in code, not through the UI, so only syncing can bring it to the second
			// device.
			God.powerups.awardPowerUp(PowerUps.POWERUP_50);
			int id = God.Perfil.Id;

			string deviceB = Start();
			Do("tap Home ButtonGoogle");
			Assert.Equal(id, God.Perfil.Id);
			// Restarts B so its Home reads the state linked to the player.
			Start(deviceB);
			string home = Show();
			Assert.Contains("home/numLifes = 4", home);
			Assert.Contains("home/numCash = 54", home);
			Assert.Equal(1, God.powerups.quantities[PowerUps.POWERUP_50]);
			Assert.True(God.logros.logros[Logros.RegisterFB].paids[0]);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_FB_ID", null);
			Environment.SetEnvironmentVariable("GAME_GOOGLE_ID", null);
		}
	}
}
