using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Plays as two signed-in players: B and A, on their own device folders.</summary>
public abstract class TwoPlayerTest : GameTest
{
	protected string devA, devB;
	protected int match;

	protected TwoPlayerTest(ServerFixture f) : base(f) { }

	static string Swap(string key, string value)
	{
		string old = Environment.GetEnvironmentVariable(key);
		Environment.SetEnvironmentVariable(key, value);
		return old;
	}

	/// <summary>Starts a new device and signs in with Facebook as fid, whose Facebook friends are "id:name,...".</summary>
	protected string SignIn(string fid, string friends = "")
	{
		string device = Start();
		string[] keys = { "GAME_FB_ID", "GAME_FB_NAME", "GAME_FB_FRIENDS" }, values = { fid, fid, friends };
		for (int i = 0; i < 3; i++) values[i] = Swap(keys[i], values[i]);
		try { Do("tap Home ButtonFacebook"); }
		finally { for (int i = 0; i < 3; i++) Swap(keys[i], values[i]); }
		return device;
	}

	protected static readonly string[] SingleQuestion = { "tap Home ButtonNewGameSingle", "type Name.inputText Ana", "tap Name Success", "tap Wheel ButtonSpin", "wait 8", "tap QuestionTheme Success" };

	protected static CPregunta Pregunta { get { return God.app.partidaActual.pregunta; } }

	/// <summary>The wheel stops on the crown (as NewRulet reports it) and the player plays for category cat's token.</summary>
	void Token(int cat, bool right)
	{
		Do("tap Wheel EndRotation 0", "tap PrevioDuelo configurarQuesito", "tap PrevioDuelo botonCategoria1 " + cat);
		Do("tap Question Reply " + (right ? Pregunta.res + 1 : (Pregunta.res + 1) % 4 + 1), "wait 3", "tap Question Continue 0");
	}

	/// <summary>A challenges friend B, each wins a token, and B, on the crown, duels A: B is on the duel screen.</summary>
	protected void OpenDuel()
	{
		ToDuelTurn();
		Do("tap Wheel EndRotation 0", "tap PrevioDuelo configurarDuelo", "tap PrevioDuelo botonCategoria1 4", "tap PrevioDuelo botonCategoria2 2");
		Assert.Contains("screen: Duel", Show());
	}

	/// <summary>A challenges friend B, each wins a token, and B wins a second one: B is on the wheel, able to duel.</summary>
	protected void ToDuelTurn()
	{
		string b = "b" + Guid.NewGuid().ToString("N"), a = "a" + Guid.NewGuid().ToString("N");
		devB = SignIn(b);
		devA = SignIn(a, b + ":" + b);
		Do("tap Home ScreenFriends", "click God/uiController/friends/container/boxFriends(Clone)/buttonPlay");
		match = God.app.partidaActual.id;
		Token(2, true);
		Token(3, false);
		Start(devB);
		Do("tap Home entraPartida " + match);
		Token(4, true);
	}

	/// <summary>Types the price times share, in hundredths, into every slot shown.</summary>
	protected void TypeShare(double share, int plus = 0)
	{
		int cents = (int)Math.Round(Pregunta.precio() * 100);
		string typed = ((int)Math.Ceiling(cents * share) + plus).ToString().PadLeft(cents.ToString().Length, '0');
		foreach (char c in typed) Do("tap Duel applyNumber " + c);
	}
}

public class DuelTests : TwoPlayerTest
{
	const string Percent = "God/uiController/duelo/percentage";

	public DuelTests(ServerFixture f) : base(f) { }

	[Fact]
	public void Duel_FiveTypedPricesEachSide_ThenResultScreen()
	{
		OpenDuel();
		for (int q = 0; q < 5; q++)
		{
			TypeShare(1);
			Do("tap Duel Reply");
			Assert.Equal("100%", TextAt(Percent));
			Do("tap Duel Continue");
		}
		Assert.Contains("screen: Home", Show());

		Start(devA);
		Do("tap Home entraPartida " + match, "tap QuestionTheme Success");
		for (int q = 0; q < 5; q++) Do("tap Duel Reply", "tap Duel Continue");
		string shown = Show();
		Assert.Contains("screen: Resultado", shown);
		Assert.Contains("resultado/res_total_a = 0", shown);
		Assert.Contains("resultado/res_total_b = 500", shown);
	}

	[Fact]
	public void DuelReply_TruncatedPercentColouredByBand_OverThePriceIsBusted()
	{
		OpenDuel();
		Color green = new Color32(100, 200, 100, 255), orange = new Color32(200, 100, 0, 255), red = new Color32(200, 100, 100, 255);
		var cases = new[] {
			(share: 0.75, plus: -1, shown: "74%", color: orange),
			(share: 0.45, plus: 0, shown: "45%", color: orange),
			(share: 0.45, plus: -1, shown: "44%", color: red),
			(share: 1.0, plus: 1, shown: "Over the price!", color: red),
			(share: 1.0, plus: 0, shown: "100%", color: green) };
		foreach (var c in cases)
		{
			TypeShare(c.share, c.plus);
			Do("tap Duel Reply");
			Assert.Equal(c.shown, TextAt(Percent));
			Assert.Equal(c.color, EngineHost.FindPath(Percent).GetComponent<Text>().color);
			Do("tap Duel Continue");
		}
	}

	/// <summary>Sets the price of duel question n to price, as the server would have sent it.</summary>
	static void Price(int n, float price)
	{
		CPregunta p = God.app.partidaActual.duelo.preguntas[n];
		p.p1 = p.p2 = p.p3 = p.p4 = price;
	}

	[Fact]
	public void DuelStartsOnFreshPicks_HelpersFitEveryPrice_AndLeavingAfterTheFifthRestarts()
	{
		ToDuelTurn();
		TextWriter stderr = Console.Error;
		StringWriter errors = new StringWriter();
		Console.SetError(errors);
		try
		{
			Do("tap Wheel EndRotation 0", "tap PrevioDuelo configurarDuelo", "tap PrevioDuelo botonCategoria1 4");
			DoUnreachable("tap PrevioDuelo botonCategoria2 2");
			Assert.Contains("popup: PrevioDuelo", Show());
			Do("tap PrevioDuelo configurarDuelo", "tap PrevioDuelo botonCategoria2 2");
			Assert.Contains("popup: PrevioDuelo", Show());
			Do("tap PrevioDuelo botonCategoria1 4", "tap PrevioDuelo botonCategoria2 2");
			Assert.Contains("screen: Duel", Show());

			Do("tap Duel Reply");
			Price(1, 129f);
			Do("tap Duel Continue", "tap Duel usePowerUp 4");
			Assert.True(EngineHost.FindPath("God/uiController/duelo/deci2/ErrorPowerUp").activeSelf);
			Do("tap Duel Reply");
			Price(2, 12345.5f);
			Do("tap Duel Continue");
			TypeShare(1);
			Do("tap Duel Reply");
			Assert.Equal("100%", TextAt(Percent));

			Do("tap Duel Continue", "tap Duel Reply", "tap Duel Continue", "tap Duel Reply");
			Start(devB);
			Do("tap Home entraPartida " + match, "tap QuestionTheme Success");
			Assert.Contains("screen: Duel", Show());
			Assert.Same(God.app.partidaActual.duelo.preguntas[0], Pregunta);
		}
		finally { Console.SetError(stderr); }
		Assert.DoesNotContain("Exception", errors.ToString());
	}
}
