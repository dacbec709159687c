/*
 * Checks the question cache across restarts of one device folder. The cache holds 18 questions, 3
 * per category, each with a PNG named by its id, and photos last accessed days ago are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class CacheTests : GameTest
{
	public CacheTests(ServerFixture f) : base(f) { }

	static List<int> CachedIds()
	{
		// Ids come from re-parsing the cache's JSON and are sorted, so the lists compare
		// regardless of order.
		return new JSONObject(God.app.cachePreguntas.getJsonPreguntas()).list.Select(q => q.getI("id")).OrderBy(i => i).ToList();
	}

	static Dictionary<string, string> PerCategory() { return God.app.cachePreguntas.getUrlTiposFaltan(); }

	static string[] Photos(string device) { return Directory.GetFiles(device, "*.png").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray(); }

	[Fact]
	public void QuestionsAreDownloadedWithTheirPhotosKeptOnDiskAndOldPhotosCleanedUp()
	{
		string device = Start();
		List<int> ids = CachedIds();
		Assert.Equal(18, ids.Count);
		Assert.All(PerCategory().Values, n => Assert.Equal("3", n));
		Assert.Equal(ids.Select(i => i.ToString()).OrderBy(n => n), Photos(device));

		string old = Path.Combine(device, "999999.png"), recent = Path.Combine(device, "999998.png");
		File.WriteAllBytes(old, new byte[1]);
		File.WriteAllBytes(recent, new byte[1]);
		// On the next start only the photo last accessed four days ago is removed, and the
		// untouched one stays.
		File.SetLastAccessTime(old, DateTime.Now.AddDays(-4));
		Start(device);
		Assert.Equal(ids, CachedIds());
		Assert.False(File.Exists(old));
		Assert.True(File.Exists(recent));

		CPregunta quoted = null;
		God.app.cachePreguntas.getPreguntaPorGenero(1, false, p => quoted = p);
		quoted.titulo = "Poster \"Retro\" C:\\art";
		// Writing the edited cache back to the preguntas key checks that quotes and backslashes
		// survive the stored JSON across a restart.
		PlayerPrefsEncrypted.SetString("preguntas", God.app.cachePreguntas.getJsonPreguntas());
		Start(device);
		Assert.Equal(ids, CachedIds());
		God.app.cachePreguntas.getPreguntaPorGenero(1, false, p => quoted = p);
		Assert.Equal("Poster \"Retro\" C:\\art", quoted.titulo);
	}

	[Fact]
	public void AnsweredQuestionLeavesTheCacheWithItsPhotoAndItsCategoryIsToppedUpToThreeAgain()
	{
		string device = Start();
		Do("tap Idiomas onAccept", "tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success", "tap Wheel ButtonSpin", "wait 8", "tap QuestionTheme Success");
		CPregunta asked = God.app.partidaActual.pregunta;
		string category = "tipo_" + asked.id_genero;
		Do("tap Question Reply " + (asked.res + 1), "wait 3", "tap Question Continue 0");
		// The answered question leaves the cache, and its photo leaves the disk, at once. Back on
		// Home its category is topped up to 3 and the total is 18 again, without the answered id.
		Assert.DoesNotContain(asked.id, CachedIds());
		Assert.DoesNotContain(asked.id.ToString(), Photos(device));

		Do("key Escape");
		Assert.Contains("screen: Home", Show());
		Assert.Equal("3", PerCategory()[category]);
		Assert.Equal(18, CachedIds().Count);
		Assert.DoesNotContain(asked.id, CachedIds());
	}
}
