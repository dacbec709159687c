/*
 * Drives the game through GameTest's Start, Do, Show and TextAt steps to check chat, friend
 * search, Facebook friends and the leaderboards. SocialPartTest adds the player steps these tests
 * share: it sets a Facebook test user through environment variables and puts them back in Dispose,
 * presses buttons directly, and reads texts or rows under a given object path. Each test plays
 * more than one device in turn. Start() begins a new device and returns its id, and Start(device)
 * restarts that device, so what one device sends can be checked on another.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Player steps shared by the social, profile and options tests.</summary>
public abstract class SocialPartTest : GameTest, IDisposable
{
	/// <summary>
	/// Every variable Facebook writes. savedFb reads them in the same order when the instance is
	/// built, so Dispose can put each one back, including unset ones as null.
	/// </summary>
	static readonly string[] fbSettings = { "GAME_FB_ID", "GAME_FB_NAME", "GAME_FB_FRIENDS" };
	readonly string[] savedFb = Array.ConvertAll(fbSettings, Environment.GetEnvironmentVariable);

	protected SocialPartTest(ServerFixture f) : base(f) { }

	/// <summary>
	/// xUnit disposes each test instance after its test, so one test's Facebook user does not carry
	/// over into the next test.
	/// </summary>
	public void Dispose()
	{
		for (int i = 0; i < fbSettings.Length; i++) Environment.SetEnvironmentVariable(fbSettings[i], savedFb[i]);
	}

	/// <summary>The Facebook test user of this device: a new id, the name and friends given ("id:name,...").</summary>
	protected static string Facebook(string name, string friends = "")
	{
		// The "N" format gives 32 hex digits with no hyphens, so every call makes an id the server
		// has not seen before.
		string id = "fb" + Guid.NewGuid().ToString("N");
		Environment.SetEnvironmentVariable("GAME_FB_ID", id);
		Environment.SetEnvironmentVariable("GAME_FB_NAME", name);
		Environment.SetEnvironmentVariable("GAME_FB_FRIENDS", friends);
		return id;
	}

	/// <summary>Taps a button the code wired at run time, as `click` does, where rows share one path.</summary>
	protected static void Press(Button button)
	{
		button.onClick.Invoke();
		// Lets the engine finish the handler's follow-up work before the caller reads the screen.
		EngineHost.RunUntilIdle();
	}

	/// <summary>What every Text named field under root reads.</summary>
	protected static List<string> Column(string root, string field)
	{
		// The path prefix check drops same-named texts on other screens. Results keep the order
		// FindAll returns.
		return EngineHost.FindAll<Text>().FindAll(t => t.name == field && EngineHost.PathOf(t.gameObject).StartsWith(root)).ConvertAll(t => t.text);
	}

	/// <summary>The row (a Text's parent) under root whose Text named field reads text.</summary>
	protected static Transform Row(string root, string field, string text)
	{
		// The assert gives a readable failure instead of a null reference on the next line.
		Text found = EngineHost.FindAll<Text>().Find(t => t.name == field && t.text == text && EngineHost.PathOf(t.gameObject).StartsWith(root));
		Assert.True(found != null, "no row " + text + " under " + root);
		return found.transform.parent;
	}

	/// <summary>One single-player round answered right, back on the wheel.</summary>
	protected void AnswerRight()
	{
		Do("tap Wheel ButtonSpin", "wait 4", "tap QuestionTheme Success");
		// Adds one to the stored answer index, so res 0 taps Reply 1.
		Do("tap Question Reply " + (God.app.partidaActual.pregunta.res + 1), "wait 3", "tap Question Continue 0");
	}

	/// <summary>Types in the friends search box and lets its one-second pause pass.</summary>
	protected void Search(string text)
	{
		// Tapping cajaBusquedaChange fires the box's change handler, and the two-second wait
		// covers its one-second pause.
		Do("type Friends.cajaBusqueda " + text, "tap Friends cajaBusquedaChange", "wait 2");
	}

	/// <summary>
	/// The first UIBoxUser whose nombre reads name, or null when none matches.
	/// </summary>
	protected static UIBoxUser Box(string name)
	{
		return EngineHost.FindAll<UIBoxUser>().Find(u => u.nombre.text == name);
	}
}

public class SocialTests : SocialPartTest
{
	public SocialTests(ServerFixture f) : base(f) { }

	const string Board = "God/uiController/leaderboard/";

	[Fact]
	public void ChatListOpenSendReadAndAlerts()
	{
		// Device B is registered first so that its name can be searched for from device A.
		string devB = Start();
		string nameB = God.Perfil.Name;
		Start();
		string nameA = God.Perfil.Name;
		Do("tap Home ScreenFriends");
		Search(nameB);
		Press(Box(nameB).buttonChat);
		Do("type SingleChat.inputText Hello B", "tap SingleChat ButtonSendNewMessage");
		Assert.Equal("Hello B", TextAt("God/uiController/singleChat/container/meContainer(Clone)/meRow(Clone)/Child0"));

		// Switching back to B should show the header chat alert for A's unread message.
		Start(devB);
		Assert.True(God.ui.header.chatAlert.activeSelf);
		Do("tap Home ScreenChat");
		string list = Show();
		Assert.Contains("chatRowPrefab(Clone)/nombre = " + nameA, list);
		Assert.Contains("chatRowPrefab(Clone)/ultimoMensaje = Hello B", list);
		Assert.Contains("chatRowPrefab(Clone)/numNuevos = 1", list);

		// Opening the conversation marks it read, so the header and list alerts both clear.
		Do("click God/uiController/chat/container/chatRowPrefab(Clone)");
		Assert.Equal("Hello B", TextAt("God/uiController/singleChat/container/otherContainer(Clone)/otherRow(Clone)/Child0"));
		Assert.False(God.ui.header.chatAlert.activeSelf);
		Assert.False(EngineHost.Find<UIBoxChatList>().alertNuevos.activeSelf);

		// A fresh start of B reads the unread count again and now gets 0.
		Start(devB);
		Do("tap Home ScreenChat");
		Assert.Contains("chatRowPrefab(Clone)/numNuevos = 0", Show());
	}

	[Fact]
	public void FriendsSearchAddAndFacebookFriends()
	{
		Start();
		string nameB = God.Perfil.Name;
		// Zoe has a fresh Facebook id that no player uses, so her box offers Invite and not Play.
		Facebook("Ana Face", "fbz" + Guid.NewGuid().ToString("N") + ":Zoe Outside");
		// Starts only after Facebook has set the variables, so this device signs in as that user.
		string device = Start();
		Do("tap Home ScreenFriends");
		Friends friends = EngineHost.Find<Friends>();
		Assert.True(friends.panelSocial.activeSelf);

		Do("tap Friends ButtonFacebook");
		Assert.True(friends.panelFriends.activeSelf && !friends.panelSocial.activeSelf);
		UIBoxUser zoe = Box("Zoe Outside");
		Assert.True(zoe.buttonInvite.gameObject.activeSelf && !zoe.buttonPlay.gameObject.activeSelf);

		Search(nameB);
		Assert.True(Box(nameB).buttonPlay.gameObject.activeSelf && Box(nameB).buttonChat.gameObject.activeSelf);

		Do("tap Friends ScreenLeaderboard", "tap Leaderboard initGlobalData");
		// Takes B's rank as one above this player's own. For example, myPosition 12 gives posB 11,
		// and (11 - 1) / 10 = 1 Next tap reaches the page with ranks 11 to 20.
		int posB = int.Parse(TextAt(Board + "myPosition")) - 1;
		for (int p = (posB - 1) / 10; p > 0; p--) Do("tap Leaderboard OnNextButton");
		GameObject add = Row(Board + "contentGlobal", "TextName", nameB).Find("ButtonFriend").gameObject;
		Press(add.GetComponent<Button>());
		// A pressed add button hides, so B cannot be added twice.
		Assert.False(add.activeSelf);

		Do("tap Leaderboard ScreenFriends");
		// An empty search lists every friend: B, added from the board, and Zoe from Facebook.
		Search("");
		Assert.Equal(new List<string> { nameB, "Zoe Outside" }, EngineHost.FindAll<UIBoxUser>().ConvertAll(u => u.nombre.text));

		// After a restart the same list comes back, so the friends were saved.
		Start(device);
		Do("tap Home ScreenFriends");
		Assert.Equal(new List<string> { nameB, "Zoe Outside" }, EngineHost.FindAll<UIBoxUser>().ConvertAll(u => u.nombre.text));
	}

	[Fact]
	public void FriendsCountryWorldPagesAndSinglePlayerRanking()
	{
		// Ten players in Spain: the world ranking gets a second page and outnumbers the player's country.
		using (HttpClient http = new HttpClient())
			for (int i = 0; i < 10; i++)
				http.PostAsync(Connection.precioUrl + "login.php", new FormUrlEncodedContent(new Dictionary<string, string> {
					{ "mid", Guid.NewGuid().ToString() }, { "lang", "es" } })).Result.EnsureSuccessStatusCode();
		Start();
		string me = God.Perfil.Name;
		Do("tap Home ButtonNewGameSingle", "tap Name Success");
		AnswerRight();
		// The score after one right answer, compared on both single-player boards.
		string score = TextAt("God/uiController/wheel/scoreSingle");

		const string single = "God/uiController/singlePlayerLeaderboard/";
		Do("tap Wheel ScreenSinglePlayerLeaderboard");
		Assert.Contains("screen: SinglePlayerLeaderboard", Show());
		Assert.Equal(score, TextAt(single + "myScore"));
		int pos = int.Parse(TextAt(single + "myPosition"));
		// Ten rows per page. Position 23 gives (23 - 1) / 10 = 2 Next taps, landing on page 3.
		for (int p = (pos - 1) / 10; p > 0; p--) Do("tap SinglePlayerLeaderboard OnNextButton");
		Assert.Equal(score, Row(single + "content", "TextName", me).Find("TextPoints").GetComponent<Text>().text);
		Do("tap SinglePlayerLeaderboard buttonBack");
		Assert.Contains("screen: Wheel", Show());

		Do("tap Wheel ScreenLeaderboard");
		Assert.Contains("screen: Leaderboard", Show());
		// The friends board holds only the player.
		Assert.Equal(new List<string> { me }, Column(Board + "contentFriends", "TextName"));
		Assert.True(EngineHost.Find<Leaderboard>().myMedals[0].gameObject.activeSelf);

		Do("tap Leaderboard initGlobalData");
		int world = int.Parse(TextAt(Board + "myPosition"));
		// More than ten world ranks guarantees a second page to step through.
		Assert.True(world > 10);
		for (int p = (world - 1) / 10; p > 0; p--) Do("tap Leaderboard OnNextButton");
		// Checks the page counter. For world 14 the loop taps Next once and the label reads "2".
		Assert.Equal(((world - 1) / 10 + 1).ToString(), TextAt(Board + "textNumPag"));
		Assert.Equal(world.ToString(), Row(Board + "contentGlobal", "TextName", me).Find("BoxNum/Text").GetComponent<Text>().text);

		Do("tap Leaderboard initCountryData");
		Assert.Equal("1", TextAt(Board + "textNumPag"));
		// The ten Spanish players count in the world ranking but not in this player's country, so
		// the country rank is at least ten lower.
		Assert.True(int.Parse(TextAt(Board + "myPosition")) <= world - 10);

		// After DoUnreachable, the loading overlay must not be left showing.
		DoUnreachable("tap Leaderboard initGlobalData");
		Assert.False(God.ui.loading.gameObject.activeSelf);
	}
}
