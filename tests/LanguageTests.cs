/*
 * Checks the language popup shown on a first start. Choosing Spanish changes the literals and the
 * question store, and both survive a restart of the same device. Reopening the popup and keeping
 * the same store leaves the cached questions unchanged.
 */
using UnityEngine;
using Xunit;

public class LanguageTests : GameTest
{
	public LanguageTests(ServerFixture f) : base(f) { }

	const string Row = "God/popupsController/idiomas/content/boxIdiomaPrefab(Clone)", Lives = "God/uiController/home/timeLifes";

	[Fact]
	public void ChoosingSpanishInTheLanguagePopupSwitchesLiteralsAndStoreForGood()
	{
		string device = Start();
		Assert.Contains("popup: Idiomas", Show());
		Assert.Equal("Español (España)", TextAt(Row + "/nombre"));
		Assert.Equal("Full", TextAt(Lives));

		Do("click " + Row, "tap Idiomas onAccept", "wait 2");
		Assert.Equal("Llenas", TextAt(Lives));
		Assert.Equal("es", God.storeActual.id);
		AssertSpanishQuestion();

		Start(device);
		// On restart the popup stays closed, because this device already has a language chosen.
		Assert.Contains("popup: none", Show());
		Assert.Equal("es", LocaleManager.currentLanguage);
		Assert.Equal("es", God.storeActual.id);
		AssertSpanishQuestion();

		// The store icon in Options opens the popup again; the same store keeps the cached questions.
		string cached = God.app.cachePreguntas.getJsonPreguntas();
		God.popups.OpenPopup(God.popups.idiomas);
		Do("click " + Row, "tap Idiomas onAccept");
		Assert.Equal(cached, God.app.cachePreguntas.getJsonPreguntas());
	}

	void AssertSpanishQuestion()
	{
		// Plays one single-player question and checks that it came from the Spanish store with a
		// price ending in a euro sign; Escape then leaves the question.
		Do("tap Home ButtonNewGameSingle", "tap Name Success", "tap Wheel ButtonSpin", "wait 8", "tap QuestionTheme Success");
		Assert.Equal("es", God.app.partidaActual.pregunta.store);
		Assert.EndsWith(" €", TextAt("God/uiController/question/p01"));
		Do("key Escape");
	}
}
