/*
 * Checks that the game list tutorial opens on the first start and closes on tap, and that the
 * pre-wheel tutorial opens after naming a new single game. A restart of the same device reaches
 * Home with no panel shown.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	public TutorialTests(ServerFixture f) : base(f) { }

	/// <summary>
	/// Whether the tutorial panel object is active.
	/// </summary>
	static bool PanelShown() { return EngineHost.FindPath("God/tutorialManager/tutorial_panel").activeSelf; }

	[Fact]
	public void EachTutorialIsShownOnceOnTheScreenThatAsksForIt()
	{
		string device = Start();
		Assert.True(PanelShown());
		Assert.Equal(LocaleManager.getLiteral(TutorialManager.KEY_GameList), TextAt("God/tutorialManager/tutorial_text"));
		Do("tap TutorialManager closeTutorial");
		Assert.False(PanelShown());

		Do("tap Idiomas onAccept", "tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success");
		Assert.True(PanelShown());
		Assert.Equal(LocaleManager.getLiteral(TutorialManager.KEY_PreWheel), TextAt("God/tutorialManager/tutorial_text"));

		// No panel after a restart on the same device, so the device remembers which tutorials it
		// has shown.
		Start(device);
		Assert.Contains("screen: Home", Show());
		Assert.False(PanelShown());
	}
}
