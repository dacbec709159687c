/*
 * Checks the product shown with each question. It can be added to and removed from the wish list
 * and then found in the profile after a restart. The fun vote and store link are checked as well.
 * FunVotes reads the count from the server's store_redirect page by matching "fun N times".
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ProductTests : TwoPlayerTest
{
	const string Row = "God/uiController/profile/boxDeseados/Content/prefabDeseado(Clone)/";

	public ProductTests(ServerFixture f) : base(f) { }

	static bool Active(string path) { return EngineHost.FindPath("God/uiController/question/" + path).activeSelf; }

	static string Page(string url) { using (HttpClient http = new HttpClient()) return http.GetStringAsync(url).Result; }

	static int FunVotes(string url) { return int.Parse(Regex.Match(Page(url), @"fun (\d+) times").Groups[1].Value); }

	[Fact]
	public void WishList_AddRemoveInQuestion_ListedInProfile()
	{
		string device = Start();
		Do(SingleQuestion);
		// After a right answer, the wish button toggles on, then off (the list is empty), then on
		// again for the profile check.
		Do("tap Question Reply " + (Pregunta.res + 1), "wait 3", "tap Question AnadirADeseadosClick");
		Assert.True(Active("imagenDeseadoOn"));
		Do("tap Question AnadirADeseadosClick");
		Assert.True(Active("imagenDeseadoOff"));
		Assert.Empty(God.desiredProducts);
		Do("tap Question AnadirADeseadosClick");
		// The title and formatted price are kept before the restart so they can be matched against
		// the profile row.
		string title = Pregunta.titulo, price = Utils.formatNumber(Pregunta.precio());

		Start(device);
		Do("tap Home ScreenProfile", "tap Profile ShowDeseados");
		Assert.Contains(Row + "titulo = " + title, Show());
		Assert.Equal(price, TextAt(Row + "precio"));
		// Removing the only row empties the list, and the empty-list text is shown.
		Do("click " + Row + "buttonRemove");
		Assert.DoesNotContain(Row, Show());
		Assert.True(EngineHost.FindPath("God/uiController/profile/textDescDeseados").activeSelf);
	}

	[Fact]
	public void RateProduct_FunVoteReachesServer_StoreButtonOpensItsPage()
	{
		Start();
		Do(SingleQuestion);
		string url = Connection.precioUrl + "store_redirect.php?id=" + Pregunta.id;
		int fun = FunVotes(url);
		// The fun vote adds one to the server's count for this product.
		Do("tap Question Reply " + (Pregunta.res + 1), "wait 3", "tap Question DivertidaClick");
		Assert.Equal(fun + 1, FunVotes(url));

		// The next question is answered with button 1, whichever answer is right, before the store
		// button is used.
		Do("tap Wheel ButtonSpin", "wait 8", "tap QuestionTheme Success", "tap Question Reply 1", "wait 3");
		url = Connection.precioUrl + "store_redirect.php?id=" + Pregunta.id;
		string title = Pregunta.titulo;
		fun = FunVotes(url);
		// Console output is captured because opening the URL is printed as "[OpenURL] url"; the
		// finally restores the original writer.
		StringWriter console = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(console);
		try { Do("tap Question AmazonClick"); }
		finally { Console.SetOut(stdout); }
		Assert.Contains("[OpenURL] " + url, console.ToString());
		Assert.Contains(title, Page(url));
		// Opening the store page does not count as a fun vote.
		Assert.Equal(fun, FunVotes(url));
	}
}
