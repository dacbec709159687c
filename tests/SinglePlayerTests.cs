/*
 * Checks a single-player game from naming to the end screen: scoring by seconds left, continuing
 * after a miss with coins or a video, the end stats, and play again. It also checks scoring at the
 * last second and a time-out. ClockAt runs frames until the question's clock shows a given text or
 * the question view closes, with 3000 frames as the bound.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SinglePlayerTests : PlayTest
{
	public SinglePlayerTests(ServerFixture f) : base(f) { }

	[Fact]
	public void SinglePlayerGameFromNameToEndScreenAndPlayAgain()
	{
		Start();
		Do("tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success");
		Assert.Equal("Ana", TextAt(W + "nameSingleYo"));
		Do("tap Wheel EndRotation 1");
		Assert.DoesNotContain("open QuestionTheme", AdsTests.Printed(() => Do("tap QuestionTheme Success")));
		Assert.Contains("popup: none", Show());
		CloseTutorials();
		Do("wait 2.5");
		// After 2.5 s the clock shows 27', so a right answer scores 27, the whole seconds left.
		Assert.Equal("27'", TextAt(Q + "textTime"));
		Answer(true);
		Assert.Equal("27", TextAt(W + "scoreSingle"));

		ToQuestion();
		Answer(false);
		Assert.Contains("popup: ContinueSinglePlayer", Show());
		// The first miss offers to continue for 10 coins, which leaves 40 of the 50.
		Assert.Equal("10", TextAt("God/popupsController/continueGame/coinsToContinue"));
		Do("tap ContinueSinglePlayer ContinueButton");
		Assert.Equal(40, God.cash.Get());
		Assert.Contains("screen: Wheel", Show());
		ToQuestion();
		Answer(false);
		Do("tap ContinueSinglePlayer VideoButton");
		Assert.Contains("screen: Wheel", Show());
		ToQuestion();
		// The third miss is not continued; after 11 s the end screen shows a streak of 1 and a
		// score of 27.
		Answer(false);
		Do("wait 11");
		string end = Show();
		Assert.Contains("screen: SinglePlayerEndGame", end);
		Assert.Contains("racha = 1", end);
		Assert.Contains("puntuacion = 27", end);

		Do("tap SinglePlayerEndGame ButtonPlayAgain");
		Assert.Equal("0", TextAt(W + "scoreSingle"));
		// Playing again resets the score, and two games started leave 3 lives.
		Assert.Equal(3, God.lifes.Lifes);
	}

	/// <summary>Lets the question's clock run until it shows the given text, or until time is over (null).</summary>
	void ClockAt(string shown)
	{
		for (int i = 0; i < 3000 && God.ui.question.statQuestion.activeSelf && TextAt(Q + "textTime") != shown; i++)
		{
			EngineHost.RunFrame();
			CloseTutorials();
		}
	}

	[Fact]
	public void RightAnswerScoresTheWholeSecondsLeftAtLeastOneAndTimeOverIsAMiss()
	{
		Start();
		Do("tap Home ButtonNewGameSingle", "tap Name Success");
		ToQuestion();
		// A right answer given at 0' still scores 1.
		ClockAt("0'");
		Answer(true);
		Assert.Equal("1", TextAt(W + "scoreSingle"));

		ToQuestion();
		// Letting the clock run out prints "Time over" and "play load" exactly once each and shows
		// the complete state; continuing then treats the time-out as a miss.
		string printed = AdsTests.Printed(() => { ClockAt(null); Do("wait 2"); });
		Assert.True(God.ui.question.statComplete.activeSelf);
		Assert.Single(Regex.Matches(printed, "Time over"));
		Assert.Single(Regex.Matches(printed, "play load"));
		Do("tap Question Continue 0");
		Assert.Contains("popup: ContinueSinglePlayer", Show());
	}
}
