/*
 * Checks the profile: the stats after one right answer, claiming an achievement reward, renaming,
 * gaining experience to level 2, and achievement tiers that share one count and pay once each.
 * Reward and Progress find an achievement row by its title and read its reward button or its
 * progress text.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : SocialPartTest
{
	public ProfileTests(ServerFixture f) : base(f) { }

	const string Achievements = "God/uiController/profile/boxAchievements/Content";

	static Button Reward(string title)
	{
		return Row(Achievements, "TitleAchievement", title).Find("ButtonReward").GetComponent<Button>();
	}

	static string Progress(string title)
	{
		return Row(Achievements, "TitleAchievement", title).Find("BackgroundSlidebar/Text").GetComponent<Text>().text;
	}

	[Fact]
	public void ProfileStatsAchievementClaimAndRename()
	{
		Facebook("Face Player");
		Start();
		Do("tap Home ScreenFriends", "tap Friends ButtonFacebook", "tap Friends ScreenHome true");
		Do("tap Home ButtonNewGameSingle", "tap Name Success");
		AnswerRight();

		Do("tap Wheel ScreenProfile");
		string stats = Show();
		// One right answer gives 5% of the XP needed for the next level and a 100% answer rate.
		Assert.Contains("profile/textXP = 5%", stats);
		Assert.Contains("profile/numericRespostes = 1", stats);
		Assert.Contains("profile/textRespostes = 100%", stats);

		Do("tap Profile ShowAchievement");
		int cash = God.cash.Get();
		// Connected pays 4 coins, and its button turns off once claimed.
		Press(Reward("Connected"));
		Assert.Equal(cash + 4, God.cash.Get());
		Assert.Equal((cash + 4).ToString(), TextAt("God/uiController/profile/goldText"));
		Assert.False(Reward("Connected").interactable);

		// The new name typed in the profile is the first name in the friends leaderboard.
		Do("type Profile.uName Renamed Player", "tap Profile ScreenLeaderboard");
		Assert.Equal("Renamed Player", Column("God/uiController/leaderboard/contentFriends", "TextName")[0]);
	}

	[Fact]
	public void ExperienceAchievementsAndLevelUp()
	{
		string device = Start();
		Do("tap Home ButtonNewGameSingle", "tap Name Success");
		// At 5% each, twenty right answers fill level 1, so XP is back at 0% on level 2.
		for (int i = 1; i <= 20; i++)
		{
			AnswerRight();
			if (i == 17) Assert.Equal("Experience 50", TextAt("God/uiController/alertAchievement/BoxAchievement/TitleAchievement"));
		}
		Assert.Contains("popup: LevelUp", Show());
		Assert.Contains("levelUp/texto = You reached level 2!", Show());

		Do("tap LevelUp Back", "tap Wheel ScreenProfile");
		Assert.Contains("profile/textLevel = Level 2", Show());
		Assert.Contains("profile/textXP = 0%", Show());
		Do("tap Profile ScreenLeaderboard");
		Assert.Equal("2", TextAt("God/uiController/leaderboard/contentFriends/prefabLeader(Clone)/Level/Text"));

		Facebook("Level Two");
		Start(device);
		Do("tap Home ButtonFacebook");
		// After a Facebook sign-in on the same device, the count of the level achievement equals
		// the profile level.
		Assert.Equal(God.Perfil.Level, God.logros.logros[Logros.Level].Count);
	}

	[Fact]
	public void AchievementTiersShareOneCountAndEachTierPaysOnce()
	{
		string device = Start();
		// A count of 4 reaches no tier, so nothing is unpaid. Adding 8 makes 12, which fills
		// Winner 5 and Winner 10 and leaves Winner 25 at 12/25.
		God.logros.AddCountLogro(Logros.WinInMulti, 4);
		Assert.False(God.logros.anyUnpaidLogro());
		God.logros.AddCountLogro(Logros.WinInMulti, 8);
		God.logros.AddCountLogro(Logros.RegisterFB, 1);
		int cash = God.cash.Get();
		Do("tap Home ScreenProfile", "tap Profile ShowAchievement");
		Assert.Equal("5 / 5", Progress("Winner 5"));
		Press(Reward("Winner 5"));
		Assert.Equal("10 / 10", Progress("Winner 10"));
		Press(Reward("Winner 10"));
		Press(Reward("Connected"));
		// Claiming Connected a second time through CobrarLogro adds nothing, so the three claims
		// total 12 coins.
		God.logros.CobrarLogro(Logros.RegisterFB);
		Assert.Equal(cash + 12, God.cash.Get());
		Assert.Equal("12 / 25", Progress("Winner 25"));
		Assert.False(Reward("Winner 25").interactable);

		// After a restart the counts and paid tiers are kept, and a further RegisterFB count
		// leaves nothing unpaid.
		Start(device);
		God.logros.AddCountLogro(Logros.RegisterFB, 1);
		Assert.False(God.logros.anyUnpaidLogro());
		Do("tap Home ScreenProfile", "tap Profile ShowAchievement");
		Assert.Equal("12 / 25", Progress("Winner 25"));
		Assert.False(Reward("Winner 25").interactable || Reward("Connected").interactable);
		Assert.Equal(cash + 12, God.cash.Get());
	}
}
