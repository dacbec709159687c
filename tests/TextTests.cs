/*
 * Checks Spanish texts, euro prices and the lives countdown while the current culture is es-ES. It
 * also checks literal lookup with placeholders, falling back to English and then to the key, and
 * number, countdown and age formatting. The culture test restores both cultures in finally.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class TextTests : GameTest
{
	public TextTests(ServerFixture f) : base(f) { }

	[Fact]
	public void SpanishDeviceShowsSpanishTextsPricesWithTheEuroAfterAndTheLivesCountdown()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture, numbers = CultureInfo.CurrentCulture;
		// Both cultures change, so the language and the number format follow Spain.
		CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("es-ES");
		try
		{
			Start();
			// No life has been spent yet.
			Assert.Contains("home/timeLifes = Llenas", Show());
			Do("tap Idiomas onAccept", "tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success", "tap Wheel ButtonSpin", "wait 8", "tap QuestionTheme Success");
			// Two decimals, a space, then the euro sign.
			Assert.Matches(@"^\d+\.\d\d €$", TextAt("God/uiController/question/p01"));
			// One life is spent, so the countdown reads 10:00 or a few seconds less, depending on
			// elapsed time.
			Assert.Matches(@"^(09:5\d|10:00)$", TextAt("God/uiController/home/timeLifes"));

			// Back Home and into the next question, whose prices come from the cache saved on this device.
			Do("tap Question Reply " + (God.app.partidaActual.pregunta.res + 1), "wait 3", "tap Question Continue 0", "tap Wheel ButtonCancel");
			Do("tap Home ButtonNewGameSingle", "tap Wheel ButtonSpin", "wait 8", "tap QuestionTheme Success");
			Assert.Matches(@"^\d+\.\d\d €$", TextAt("God/uiController/question/p01"));
		}
		finally { CultureInfo.CurrentUICulture = culture; CultureInfo.CurrentCulture = numbers; }
	}

	[Fact]
	public void LiteralsFillPlaceholdersAndFallBackToEnglishAndToTheKey()
	{
		// A new device folder keeps any saved state out of these lookups.
		EngineHost.DeviceDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		LocaleManager.currentLanguage = "es";
		Assert.Equal("¡Has llegado al nivel 7!", LocaleManager.getLiteral("_texto_level_up", "t1", "7"));
		// 150 seconds shows as 2 minutes.
		Assert.Equal("hace 2 min", Utils.formatPastTime(150));
		LocaleManager.currentLanguage = "fr";
		// French has no _full entry, so the English text is used.
		Assert.Equal("Full", LocaleManager.getLiteral("_full"));
		Assert.Equal("Ana sent you a life. Come back and play!", LocaleManager.getLiteral("send_new_life_text", "name", "Ana"));
		// An unknown key comes back as the key itself.
		Assert.Equal("no_such_key", LocaleManager.getLiteral("no_such_key"));
	}

	[Fact]
	public void NumbersCountdownsAndAgesAreFormatted()
	{
		EngineHost.DeviceDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		LocaleManager.currentLanguage = "en";
		Assert.Equal("1,500", Utils.formatNumber(1500));
		Assert.Equal("19.90", Utils.formatNumber(19.9));
		// 599 seconds is 9:59; from one hour on, hours are shown (3605 is 01:00:05); negative
		// values show 00:00.
		Assert.Equal("09:59", Utils.formatTimeCounter(599));
		Assert.Equal("01:00:05", Utils.formatTimeCounter(3605));
		Assert.Equal("00:00", Utils.formatTimeCounter(-5));
		Assert.Equal("59 s ago", Utils.formatPastTime(59));
		Assert.Equal("1 min ago", Utils.formatPastTime(60));
		Assert.Equal("2 h ago", Utils.formatPastTime(7200));
		// Three days plus five seconds still shows 3 d.
		Assert.Equal("3 d ago", Utils.formatPastTime(3 * 86400 + 5));
	}
}
