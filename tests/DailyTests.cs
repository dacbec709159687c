/*
 * Writes the daily ladder's step and last-change time into saved state, then restarts the same
 * device. Checks whether DailyRewards opens, what each step pays and when the ladder starts over.
 */
using System;
using System.Reflection;
using Xunit;

public class DailyTests : GameTest
{
	public DailyTests(ServerFixture f) : base(f) { }

	static void SaveLadder(int reto, DateTime time)
	{
		God.gameStates.SaveState("daily_reto_key", reto);
		God.gameStates.SaveState("daily_time", time);
	}

	static int SavedReto { get { return God.gameStates.LoadState<int>("daily_reto_key"); } }

	/// <summary>Answers the daily question right; the ladder shows again once the streak is done.</summary>
	void AnswerRight()
	{
		// The right answer is read by reflection from DailyQuestion's private respuestaCorrecta
		// field, then tapped.
		object right = typeof(DailyQuestion).GetField("respuestaCorrecta", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(God.ui.dailyQuestion);
		Do("tap DailyQuestion OnButtonResponse " + right, "wait 3");
	}

	[Fact]
	public void DailyRewards_OpenFromHomeNextDay_DailyQuestionPaysTierOne()
	{
		string device = Start();
		SaveLadder(0, Utils.getNow().AddDays(-1));
		Start(device);
		Assert.Contains("screen: DailyRewards", Show());
		Do("tap DailyRewards buttonStartDaily 1");
		Assert.Contains("screen: DailyQuestion", Show());
		AnswerRight();
		string shown = Show();
		Assert.Contains("screen: DailyRewards", shown);
		// Cash stands at 50 before any reward, so step one adds tier 1 to that.
		Assert.Equal(50 + God.config.daily_rewards_tier_1, God.cash.Get());
		Assert.Contains("dailyRewards/texts/2 = Tomorrow", shown);
		Assert.Equal(1, SavedReto);
	}

	[Fact]
	public void DailyLadder_FifthStepNeedsFiveRightAnswers_PaysTierFiveAndStartsOver()
	{
		string device = Start();
		SaveLadder(4, Utils.getNow().AddDays(-1));
		Start(device);
		Do("tap DailyRewards buttonStartDaily 5");
		// Step five asks five questions. After each of the first four, the question screen stays
		// and cash is unchanged; the fifth pays tier 5 and sets the step back to 0.
		for (int i = 0; i < 4; i++)
		{
			AnswerRight();
			Assert.Contains("screen: DailyQuestion", Show());
		}
		Assert.Equal(50, God.cash.Get());
		AnswerRight();
		Assert.Contains("screen: DailyRewards", Show());
		Assert.Equal(50 + God.config.daily_rewards_tier_5, God.cash.Get());
		Assert.Equal(0, SavedReto);
	}

	/// <summary>The last change at today's midnight plus the given minutes: yesterday opens the step, today keeps it shut, before yesterday resets the ladder.</summary>
	[Theory]
	[InlineData(0, false, 3)]
	[InlineData(-1, true, 3)]
	[InlineData(-24 * 60, true, 3)]
	[InlineData(-24 * 60 - 1, false, 0)]
	public void DailyLadder_DaysCountFromMidnight(int minutes, bool open, int reto)
	{
		string device = Start();
		// 0 minutes is today's midnight, so Home shows and step 3 is kept. -1 and -1440 fall on
		// yesterday and open the ladder. -1441 is 23:59 two days back, so the step resets to 0.
		SaveLadder(3, Utils.getNow().Date.AddMinutes(minutes));
		Start(device);
		Assert.Contains(open ? "screen: DailyRewards" : "screen: Home", Show());
		Assert.Equal(reto, SavedReto);
	}
}
