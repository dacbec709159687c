/*
 * Tests the hourly cap on rewarded videos and the interstitial rules, partly by playing games and
 * partly by calling InterstialManager and AdVideoManager directly. Printed captures Console
 * output, and each network prints a line when it shows an interstitial, so the tests read that
 * output to see which ad appeared. Time is moved by rewriting the stored last_interstitial_time
 * and Start-userCanSeeVideo-<zone> stamps rather than by waiting.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;
using Rule = InterstialManager.InterstitialCondition;
using Res = InterstialManager.ConditionResult;

public class AdsTests : GameTest, IDisposable
{
	public AdsTests(ServerFixture f) : base(f) { }

	/// <summary>The rule list is static: the next scene starts from the shipped rules, not this test's.</summary>
	public void Dispose() { InterstialManager.LoadConditionList(GameStates.GetTextFile("interstitials")); }

	const InterstialManager.Platform Android = InterstialManager.Platform.GooglePlay;
	const InterstialManager.KeyPoint PostGame = InterstialManager.KeyPoint.PostGame, DeadPoint = InterstialManager.KeyPoint.GameDeadPoint;

	/// <summary>
	/// Answers one question wrong to reach the continue popup. Reply numbers are 1-based, so res +
	/// 1 is the right answer and (res + 1) % 4 + 1 is the next one round: res 3 taps 1, and res 0
	/// taps 2. When the spin opens PrevioDuelo instead of QuestionTheme, the category is picked
	/// there.
	/// </summary>
	void WrongAnswer()
	{
		Do("tap Wheel ButtonSpin", "wait 8");
		Do(God.popups.popupActual is PrevioDuelo ? "tap PrevioDuelo botonCategoria1 1" : "tap QuestionTheme Success");
		Do("tap Question Reply " + ((God.app.partidaActual.pregunta.res + 1) % 4 + 1), "wait 3", "tap Question Continue 0");
		Assert.Contains("popup: ContinueSinglePlayer", Show());
	}

	internal static string Printed(Action act)
	{
		// Console output is restored in finally, so it goes back to its old target even when act
		// throws.
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try { act(); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	static void LastInterstitialSecondsAgo(int s)
	{
		// The stamp is written with DateTime.ToString, so its format follows the current culture.
		PlayerPrefs.SetString("last_interstitial_time", DateTime.Now.AddSeconds(-s).ToString());
	}

	[Fact]
	public void RewardedVideoContinuesTheGameThreeTimesAnHourThenIsDisabled()
	{
		Start();
		Do("tap Idiomas onAccept", "tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success");
		// Three video continues are allowed. On the fourth wrong answer the video button is
		// disabled, and tapping it anyway leaves the popup open.
		for (int i = 0; i < 3; i++)
		{
			WrongAnswer();
			Assert.True(God.popups.continueGame.buttonVideo.interactable);
			Do("tap ContinueSinglePlayer VideoButton");
			Assert.Contains("screen: Wheel", Show());
			Assert.Contains("popup: none", Show());
		}
		WrongAnswer();
		Assert.False(God.popups.continueGame.buttonVideo.interactable);
		Do("tap ContinueSinglePlayer VideoButton");
		Assert.Contains("popup: ContinueSinglePlayer", Show());
	}

	[Fact]
	public void HourlyVideoCapIsPerZoneAndANewWindowOpensAfterTheHour()
	{
		Start();
		for (int i = 0; i < 3; i++)
		{
			Assert.True(AdVideoManager.isAwardedVideoAvailable("Life-popup"));
			AdVideoManager.ShowAwardedVideo("Life-popup");
		}
		Assert.False(AdVideoManager.isAwardedVideoAvailable("Life-popup"));
		// The cap is kept per zone: Life-popup is used up while Continue-Game stays open.
		Assert.True(AdVideoManager.isAwardedVideoAvailable("Continue-Game"));

		// Moving the window start back 45 minutes keeps the hour running. Moving it back 61
		// minutes opens a new window whose count starts at zero, so three more shows are needed to
		// close it again.
		PlayerPrefsEncrypted.SetString("Start-userCanSeeVideo-Life-popup", DateTime.Now.AddMinutes(-45).ToString());
		Assert.False(AdVideoManager.isAwardedVideoAvailable("Life-popup"));
		PlayerPrefsEncrypted.SetString("Start-userCanSeeVideo-Life-popup", DateTime.Now.AddMinutes(-61).ToString());
		Assert.True(AdVideoManager.isAwardedVideoAvailable("Life-popup"));
		AdVideoManager.ShowAwardedVideo("Life-popup");
		AdVideoManager.ShowAwardedVideo("Life-popup");
		Assert.True(AdVideoManager.isAwardedVideoAvailable("Life-popup"));
		AdVideoManager.ShowAwardedVideo("Life-popup");
		Assert.False(AdVideoManager.isAwardedVideoAvailable("Life-popup"));

		// Continue-Game stamps are written first under en-US and then under de-DE, whose date
		// formats differ, and the third show must still reach the cap. The caller's culture is
		// restored in finally.
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			AdVideoManager.ShowAwardedVideo("Continue-Game");
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			AdVideoManager.ShowAwardedVideo("Continue-Game");
			AdVideoManager.ShowAwardedVideo("Continue-Game");
			Assert.False(AdVideoManager.isAwardedVideoAvailable("Continue-Game"));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void GameEndsShowTheLocalRulesAdsInPatternAndNotWithinFloodProtection()
	{
		Start();
		Do("tap Idiomas onAccept", "tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success");
		WrongAnswer();
		// The first game end shows Tappx and not the AdMob postgame interstitial. The second falls
		// inside flood protection and shows none. The third comes after the stamp is pushed one
		// second past FLOOD_PROTECTION, and it shows AdMob postgame.
		string first = Printed(() => Do("tap ContinueSinglePlayer Cancel", "wait 5"));
		Assert.Contains("screen: SinglePlayerEndGame", Show());
		Assert.Contains("[Tappx] interstitial shown", first);
		Assert.DoesNotContain("[AdMob] interstitial postgame", first);

		Do("tap SinglePlayerEndGame ButtonPlayAgain", "type Name.inputText Ana", "tap Name Success");
		WrongAnswer();
		string flooded = Printed(() => Do("tap ContinueSinglePlayer Cancel", "wait 5"));
		Assert.DoesNotContain("interstitial", flooded);

		LastInterstitialSecondsAgo(InterstialManager.FLOOD_PROTECTION + 1);
		Do("tap SinglePlayerEndGame ButtonPlayAgain", "type Name.inputText Ana", "tap Name Success");
		WrongAnswer();
		string third = Printed(() => Do("tap ContinueSinglePlayer Cancel", "wait 5"));
		Assert.Contains("[AdMob] interstitial postgame shown", third);
		Assert.DoesNotContain("[Tappx]", third);
	}

	[Fact]
	public void RuleRowsParseEmptyColumnsBlockingAndPairedNetworks()
	{
		// Columns are id, platform, key point, min/max seconds since first install, session start
		// and last session, frequency pattern, networks, zones and blocking. Empty time columns
		// default to 0 for a minimum and 10000000 for a maximum. Blocking accepts Yes as well as
		// Y, and an unknown key point throws ArgumentException.
		Rule open = Rule.Parse("4,Any,PostGame,,,,,,,NY,admob,za,N");
		Assert.Equal(new[] { 0, 10000000, 0, 10000000, 0, 10000000 }, new[] { open.minTimeSinceFirstInstall, open.maxTimeSinceFirstInstall,
			open.minTimeSinceSessionStart, open.maxTimeSinceSessionStart, open.minTimeSinceLastSession, open.maxTimeSinceLastSession });
		Assert.False(open.blocking);

		Rule full = Rule.Parse("7,GooglePlay,GameDeadPoint,1,2,3,4,5,6,Y,admob|tappx,za|zb,Yes");
		Assert.Equal(InterstialManager.Platform.GooglePlay, full.platform);
		Assert.Equal(DeadPoint, full.key_point);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, new[] { full.minTimeSinceFirstInstall, full.maxTimeSinceFirstInstall,
			full.minTimeSinceSessionStart, full.maxTimeSinceSessionStart, full.minTimeSinceLastSession, full.maxTimeSinceLastSession });
		Assert.Equal(new[] { "admob", "tappx" }, full.networks);
		Assert.Equal(new[] { "za", "zb" }, full.zoneIDs);
		Assert.True(full.blocking);
		Assert.Throws<ArgumentException>(() => Rule.Parse("8,Any,Nowhere,,,,,,,Y,admob,za,N"));
	}

	[Fact]
	public void FrequencyPatternRepeatsOnlyOverMatchingCalls()
	{
		// The sixth column sets the session-start minimum to 2. Only matching calls advance the
		// NNY pattern. The DeadPoint call and the call passing 1 where the others pass 5 both
		// return False without moving it. So the six matching calls give no-show, no-show, show,
		// twice over.
		Rule r = Rule.Parse("1,Any,PostGame,,,2,,,,NNY,admob,za,N");
		Res[] got = new Res[7];
		for (int i = 0; i < 6; i++)
		{
			got[i] = r.checkCondition(Android, PostGame, 0, 5, 0);
			Assert.Equal(Res.False, r.checkCondition(Android, DeadPoint, 0, 5, 0));
			Assert.Equal(Res.False, r.checkCondition(Android, PostGame, 0, 1, 0));
		}
		// A row with an empty pattern column still matches, but it yields TrueAndNoShow.
		got[6] = Rule.Parse("2,Any,Any,,,,,,,,admob,za,N").checkCondition(Android, PostGame, 0, 0, 0);
		Assert.Equal(new[] { Res.TrueAndNoShow, Res.TrueAndNoShow, Res.TrueAndShow, Res.TrueAndNoShow, Res.TrueAndNoShow, Res.TrueAndShow, Res.TrueAndNoShow }, got);
	}

	[Theory]
	[InlineData("Y", false)]
	[InlineData("N", true)]
	public void MatchingRuleThatDoesNotShowBlocksLaterRulesOnlyWhenBlocking(string blocking, bool shown)
	{
		Start();
		// Rule 1 matches PostGame with pattern N, so it never shows. When it is blocking, the
		// search stops and showInterstitial returns false; otherwise rule 3 shows through Tappx.
		// Rule 2 is limited to iOS and must not fire here.
		InterstialManager.LoadConditionList("# header\n1,Any,PostGame,,,,,,,N,admob,za," + blocking + "\n2,iOS,Any,,,,,,,Y,admob,zi,N\n3,Any,Any,,,,,,,Y,tappx,zt,N\n");
		string ads = Printed(() => Assert.Equal(shown, InterstialManager.showInterstitial(PostGame)));
		Assert.Equal(shown, ads.Contains("[Tappx] interstitial shown"));
		Assert.DoesNotContain("zi shown", ads);
	}

	[Fact]
	public void FloodProtectionHoldsInterstitialsForItsSecondsAndNetworksTakeTurns()
	{
		Start();
		Assert.False(InterstialManager.isFloodProtected());
		InterstialManager.LoadConditionList("1,Any,Any,,,,,,,Y,admob|tappx,za|zb,N");
		// Paired networks take turns. The first show uses AdMob with zone za, and an immediate
		// second call is refused. Two seconds short of FLOOD_PROTECTION is still refused, even at
		// another key point, and one second past it Tappx shows.
		Assert.Contains("[AdMob] interstitial za shown", Printed(() => Assert.True(InterstialManager.showInterstitial(PostGame))));
		Assert.False(InterstialManager.showInterstitial(PostGame));
		LastInterstitialSecondsAgo(InterstialManager.FLOOD_PROTECTION - 2);
		Assert.False(InterstialManager.showInterstitial(DeadPoint));
		LastInterstitialSecondsAgo(InterstialManager.FLOOD_PROTECTION + 1);
		Assert.Contains("[Tappx] interstitial shown", Printed(() => Assert.True(InterstialManager.showInterstitial(DeadPoint))));
		Assert.True(InterstialManager.isFloodProtected());
	}
}
