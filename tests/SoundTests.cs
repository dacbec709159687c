/*
 * Heard swaps Console.Out for a StringWriter while an action runs and returns what was printed.
 * The finally block restores the console even if the action throws. The test switches sound off,
 * checks that no "[sound] play" line appears then or after a restart, and checks that switching
 * sound back on makes the menu sound play again.
 */
using System;
using System.IO;
using Xunit;

public class SoundTests : GameTest
{
	public SoundTests(ServerFixture f) : base(f) { }

	static string Heard(Action act)
	{
		TextWriter stdout = Console.Out;
		StringWriter heard = new StringWriter();
		Console.SetOut(heard);
		try { act(); }
		finally { Console.SetOut(stdout); }
		return heard.ToString();
	}

	[Fact]
	public void SoundOffInOptionsSilencesTheGameAcrossRestartsUntilSwitchedOn()
	{
		string device = Start();
		Do("tap Idiomas onAccept", "tap Home ScreenOptions", "tap Options SoundOff");
		Assert.DoesNotContain("[sound] play", Heard(() => Do("key Escape", "tap Home ButtonNewGameSingle")));

		Assert.DoesNotContain("[sound] play", Heard(() => Start(device)));
		Do("tap Home ScreenOptions");
		// An interactable On button after the restart shows that the off setting was kept.
		Assert.True(God.ui.options.buttonSoundOn.interactable);
		Do("tap Options SoundOn");
		Assert.Contains("[sound] play misc_menu", Heard(() => Do("key Escape")));
	}
}
