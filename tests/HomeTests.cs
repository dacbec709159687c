/*
 * Checks Ana's home screen after she has three matches in different states: one against Bea in one
 * list, one started by Cid in another, and a given-up one among the finished. It then opens a
 * match from the list and opens screens over the wheel.
 */
using UnityEngine;
using Xunit;

public class HomeTests : PlayTest
{
	public HomeTests(ServerFixture f) : base(f) { }

	const string H = "God/uiController/home/";

	[Fact]
	public void HomeListsMatchesByTurnShowsLivesCountdownAndCoinsAndEntersAMatch()
	{
		AnaPlaysBea();
		string devA = EngineHost.DeviceDir;
		// Ana gives up her first match against Bea, which moves it to the finished list; the next
		// PlayFriend opens a fresh match against Bea.
		Do("tap Wheel ButtonGiveUp");
		PlayFriend();
		Do("tap Wheel ButtonCancel");
		// Cid signs in on a new device with Ana as his friend, so his PlayFriend starts a match
		// against Ana.
		SignedIn(null, "c" + fb, "Cid", "a" + fb + ":Ana");
		PlayFriend();

		// Reopening Ana's device folder shows her home after Cid's device was in use.
		Start(devA);
		Assert.Equal("Bea", TextAt(H + "misPartidasContainer/boxPartida(Clone)/nombre"));
		Assert.Equal("Cid", TextAt(H + "suTurnoContainer/boxPartida(Clone)/nombre"));
		Assert.Equal("Bea", TextAt(H + "finalizadosContainer/boxPartida(Clone)/nombre"));
		Assert.Equal("3", TextAt(H + "numLifes"));
		Assert.StartsWith("09:", TextAt(H + "timeLifes"));
		Assert.Equal("50", TextAt(H + "numCash"));

		Do("click " + H + "misPartidasContainer/boxPartida(Clone)");
		Assert.Equal("Bea", TextAt(W + "nombreOtro"));
		Assert.True(God.ui.wheel.buttonSpin.interactable);

		// Opening options and then the leaderboard over the wheel must hide the wheel;
		// RunUntilIdle lets the screen changes finish before the check.
		God.ui.OpenUI(God.ui.options);
		God.ui.OpenUI(God.ui.leaderboard);
		EngineHost.RunUntilIdle();
		Assert.False(God.ui.wheel.gameObject.activeSelf);
		Assert.Contains("screen: Leaderboard", Show());
	}
}
