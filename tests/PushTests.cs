/*
 * Checks push handling. The push id OneSignal reports is saved to the profile on start, and a push
 * received on Home refreshes the match list and the chat alert. Post acts as another player's
 * client by posting forms straight to the server pages.
 */
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

public class PushTests : GameTest
{
	public PushTests(ServerFixture f) : base(f) { }

	/// <summary>What another player's client posts; the reply's text.</summary>
	static string Post(string page, Dictionary<string, string> form)
	{
		using (HttpClient http = new HttpClient())
			return http.PostAsync(Connection.precioUrl + page, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}

	[Fact]
	public void PushIdIsRegisteredOnHomeAndAPushRefreshesMatchesAndChatsThere()
	{
		string device = Start();
		string pushId = null;
		// The callback keeps the id OneSignal reports, so it can be compared with the profile
		// after a restart.
		OneSignal.GetIdsAvailable((id, token) => pushId = id);

		Start(device);
		Assert.Equal(pushId, God.Perfil.NotID);

		// While this game stays on Home, another player starts a match against it, misses her question and writes.
		JSONObject other = new JSONObject(Post("login.php", new Dictionary<string, string> { { "mid", System.Guid.NewGuid().ToString() } }));
		// The cookie from the other player's login authorizes her later posts, and oponente is
		// this player's id.
		string cookie = other.getS("Cookie"), me = God.Perfil.Id.ToString();
		int match = new JSONObject(Post("crearPartida.php", new Dictionary<string, string> { { "cookie", cookie }, { "oponente", me } })).getI("id_partida_actual");
		Post("responderPregunta.php", new Dictionary<string, string> { { "cookie", cookie }, { "id_partida", match.ToString() }, { "resp", "2" } });
		Post("chat.php", new Dictionary<string, string> { { "cookie", cookie }, { "acc", "send" }, { "ido", me }, { "msg", "Your turn" } });
		// Until a push arrives, Home is not refreshed and the match does not show.
		Assert.DoesNotContain("misPartidasContainer", Show());

		// The push names the other player; afterwards her match is listed and the chat alert is
		// on.
		Do("push " + other.getS("Name") + " played");
		Assert.Contains("misPartidasContainer/boxPartida(Clone)/nombre = " + other.getS("Name"), Show());
		Assert.True(God.ui.header.chatAlert.activeSelf);
		Do("tap Home ScreenChat");
		Assert.Contains("chatRowPrefab(Clone)/ultimoMensaje = Your turn", Show());
	}
}
