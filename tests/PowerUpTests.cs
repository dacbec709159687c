/*
 * Checks power-ups paid with coins in a single-player question and in a duel, and what happens
 * when coins run short. Active reads whether an object under the UI controller is active.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerUpTests : TwoPlayerTest
{
	static readonly string[] Answers = { "button01", "button02", "button03", "button04" };

	public PowerUpTests(ServerFixture f) : base(f) { }

	static bool Active(string path) { return EngineHost.FindPath("God/uiController/" + path).activeSelf; }

	[Fact]
	public void PowerUps_InQuestionAndDuel_PaidWithCoins()
	{
		Start();
		Do(SingleQuestion);
		// Power-up 1 takes 10 of the 50 coins and leaves two answers: the right one, at index
		// Pregunta.res, and one other.
		Do("tap Question usePowerUp 1");
		Assert.Equal(40, God.cash.Get());
		Assert.Equal(2, Answers.Count(b => Active("question/" + b)));
		Assert.True(Active("question/" + Answers[Pregunta.res]));

		OpenDuel();
		// The duel power-up charges nothing more here. For each digit 0 to 9, its button is shown
		// only if that digit appears in the price.
		Do("tap Duel usePowerUp 3");
		Assert.Equal(40, God.cash.Get());
		string shown = Show(), price = Pregunta.precio().ToString();
		for (int n = 0; n < 10; n++)
			Assert.Equal(price.Contains(n.ToString()), shown.Contains("butNumeros/" + n + "/Text"));
	}

	[Fact]
	public void SpendCash_ShortOfCoins_OpensCoinsPopupAndSpendsNothing()
	{
		string device = Start();
		// Cash is written as 5 to the encrypted prefs, and the game is restarted so it loads that
		// amount.
		PlayerPrefsEncrypted.SetInt("cash", 5);
		Start(device);
		Do(SingleQuestion);
		// With 5 coins power-up 1 can't be paid: the coins popup opens over the question, nothing
		// is charged and all four answers stay shown.
		Do("tap Question usePowerUp 1");
		string shown = Show();
		Assert.Contains("screen: Question", shown);
		Assert.Contains("popup: Monedes", shown);
		Assert.Contains("You don't have enough coins", shown);
		Assert.Equal(5, God.cash.Get());
		Assert.Equal(4, Answers.Count(b => Active("question/" + b)));
		Assert.False(Active("question/power1Active"));

		// Power-up 2 costs the 5 coins left, which brings cash to 0.
		Do("tap Monedes Cancel", "tap Question usePowerUp 2");
		Assert.Equal(0, God.cash.Get());
		Assert.True(Active("question/power2Active"));

		// On the next spin, cancelling the category at 0 coins opens the coins popup. Cancelling
		// that returns to the same category, which can still be accepted.
		Do("tap Question Reply " + (Pregunta.res + 1), "wait 3", "tap Question Continue 0", "tap Wheel ButtonSpin", "wait 8");
		string category = TextAt("God/popupsController/questionTheme/category");
		Do("tap QuestionTheme Cancel");
		Assert.Contains("popup: Monedes", Show());
		Do("tap Monedes Cancel");
		Assert.Contains("popup: QuestionTheme", Show());
		Assert.Equal(category, TextAt("God/popupsController/questionTheme/category"));
		Do("tap QuestionTheme Success");
		Assert.Contains("screen: Question", Show());
	}
}
