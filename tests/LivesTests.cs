/*
 * Checks lives: one is spent per new game, a popup appears at zero, lives come back over time up
 * to a maximum, and the video and in-app refills work. ResumeWith fakes elapsed time by writing a
 * lives count and a past timestamp to both the server data and the encrypted prefs, then restarts
 * the same device folder.
 */
using System;
using UnityEngine;
using Xunit;

public class LivesTests : PlayTest
{
	public LivesTests(ServerFixture f) : base(f) { }

	const string H = "God/uiController/home/";

	/// <summary>Saves the lives and the time the last one started to come back, as the game saves them, then resumes.</summary>
	void ResumeWith(string device, int lifes, int secondsAgo)
	{
		// Subtracting the seconds from now gives the moment the last life started to come back.
		DateTime last = DateTime.Now.AddSeconds(-secondsAgo);
		ServerData.setKeyValue("lifes", lifes);
		ServerData.setKeyValue("last_time_life", last);
		PlayerPrefsEncrypted.SetInt("lifes", lifes);
		PlayerPrefsEncrypted.SetString("last_time_life", last.ToString());
		EngineHost.RunUntilIdle();
		Start(device);
		Do("wait 1");
	}

	[Fact]
	public void LivesAreSpentRegainedAndRefilledFromThePopup()
	{
		string device = Start();
		// The first new game goes through the name popup. With the four loop games, five games
		// leave the count at 0.
		Do("tap Home ButtonNewGameSingle", "tap Name cancel", "tap Wheel ButtonCancel");
		for (int i = 0; i < 4; i++) Do("tap Home ButtonNewGameSingle", "tap Wheel ButtonCancel");
		Assert.Equal("0", TextAt(H + "numLifes"));
		Do("tap Home ScreenNewGame", "tap NewGame Continue");
		Assert.Contains("popup: Vides", Show());
		Do("tap Vides Cancel");
		Assert.Matches("screen: Home\n(.|\n)*popup: none", Show());

		// With 0 lives and the last one started 601 seconds ago, exactly one life comes back.
		ResumeWith(device, 0, 601);
		Assert.Equal("1", TextAt(H + "numLifes"));
		// The second new game finds 0 lives and opens the Vides popup, and its video option brings
		// the count back to 1.
		Do("tap Home ButtonNewGameSingle", "tap Wheel ButtonCancel", "tap Home ButtonNewGameSingle", "tap Vides VideoButton");
		Assert.Equal("1", TextAt(H + "numLifes"));

		// The in-app option leaves the count at 0 until the purchase result is set and a second
		// passes. The count then refills to 5 and the clock shows Full.
		Do("tap Home ButtonNewGameSingle", "tap Wheel ButtonCancel", "tap Home ButtonNewGameSingle", "tap Vides InappButton");
		Assert.Equal("0", TextAt(H + "numLifes"));
		EngineHost.SetPurchaseResult(God.inapps.getProductByID(InAppsPrecio.in_apps_refill).name_id, InAppAndroid.STATE_COMPLETE_OK);
		Do("wait 1");
		Assert.Equal("5", TextAt(H + "numLifes"));
		Assert.Equal("Full", TextAt(H + "timeLifes"));

		// At full lives a game spends one, and the video brings the count back to 5.
		Do("tap Home ButtonNewGameSingle", "tap Wheel ButtonCancel", "tap Home ButtonMoreVidas", "tap Vides VideoButton");
		Assert.Equal("5", TextAt(H + "numLifes"));
		// This refill purchase stays pending with no result set, so the count stays at the 4 left
		// after the spent game.
		Do("tap Home ButtonNewGameSingle", "tap Wheel ButtonCancel", "tap Home ButtonMoreVidas");
		Assert.Contains("purchase " + God.inapps.getProductByID(InAppsPrecio.in_apps_refill).name_id + " pending", AdsTests.Printed(() => Do("tap Vides InappButton")));
		Do("wait 1");
		Assert.Equal("4", TextAt(H + "numLifes"));
	}

	/// <summary>
	/// Each row fits one life per 600 seconds, capped. For example, 0 lives and 1300 s ago give 2
	/// lives and 500 s to go (08:). Nine lives with 0 s are shown as 5. With the store purchase
	/// bought, 1 life and 3620 s ago give 1+6=7 lives and 580 s to go (09:).
	/// </summary>
	[Theory]
	[InlineData(0, 1300, false, "2", "08:")]
	[InlineData(1, 36000, false, "5", "Full")]
	[InlineData(9, 0, false, "5", "Full")]
	[InlineData(1, 3620, true, "7", "09:")]
	public void LivesComeBackOnePerPeriodUpToTheMaximum(int lifes, int secondsAgo, bool longLife, string shown, string clock)
	{
		string device = Start();
		if (longLife)
		{
			Do("tap Store PopupStore", "tap Store purchaseButton 6");
			EngineHost.SetPurchaseResult(God.inapps.getProductByID(InAppsPrecio.in_apps_vidas).name_id, InAppAndroid.STATE_COMPLETE_OK);
			Do("wait 1");
		}
		ResumeWith(device, lifes, secondsAgo);
		Assert.Equal(shown, TextAt(H + "numLifes"));
		Assert.StartsWith(clock, TextAt(H + "timeLifes"));
	}
}
