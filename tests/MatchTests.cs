/*
 * Checks friend matches between Ana and Bea: playing through the wheel, crown popups and questions
 * to the end screen, a rematch, giving up, and a random game started while the server is
 * unreachable. Match starts Ana's match against Bea and adds tokens straight to each seat's list,
 * so the duel popup and end rules can be checked without playing.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests : PlayTest
{
	public MatchTests(ServerFixture f) : base(f) { }

	const string Home = "God/uiController/home/", End = "God/uiController/endGame/";

	CPartida Match(int[] mine, int[] theirs)
	{
		AnaPlaysBea();
		CPartida p = God.app.partidaActual;
		p.quesitos_usuario_1.AddRange(mine);
		p.quesitos_usuario_2.AddRange(theirs);
		return p;
	}

	[Fact]
	public void MatchWithAFriendIsPlayedToTheEndScreenRematchedAndGivenUp()
	{
		string devB = AnaPlaysBea();
		Assert.Equal("Bea", TextAt(W + "nombreOtro"));
		Spin();
		// Ana answers right and spins again until the wheel stops on the crown; 50 rounds bound
		// the loop.
		for (int n = 0; n < 50 && !(God.popups.popupActual is PrevioDuelo); n++) { Do("tap QuestionTheme Success"); CloseTutorials(); Answer(true); Spin(); }
		Assert.Contains("popup: PrevioDuelo", Show());
		// Bea holds no token yet, so the duel option is hidden.
		Assert.False(God.popups.previoDuelo.botDuelo.gameObject.activeSelf);
		// Ana plays the crown for category 2, so after her right answer only the second token icon
		// is lit.
		Do("tap PrevioDuelo configurarQuesito", "tap PrevioDuelo botonCategoria1 2", "wait 1");
		CloseTutorials();
		Answer(true);
		Assert.Equal(new[] { false, true, false, false, false, false }, God.ui.wheel.iconosYo.Take(6).Select(i => i.activeSelf));
		ToQuestion();
		// A wrong answer passes the turn, and the match then shows on her home with one token.
		Answer(false);
		Assert.Equal("1", TextAt(Home + "suTurnoContainer/boxPartida(Clone)/quesitosYo"));

		Start(devB);
		Do("click " + Home + "misPartidasContainer/boxPartida(Clone)");
		Assert.Equal("Ana", TextAt(W + "nombreOtro"));
		int crowns = 0;
		// Bea answers every question right until the wheel screen closes; each crown wins a
		// missing category, so six crowns end the match. 150 rounds bound the loop.
		for (int n = 0; n < 150 && God.ui.uiActual == God.ui.wheel; n++)
		{
			if (ToQuestion()) crowns++;
			Answer(true);
		}
		Assert.Equal(6, crowns);
		Assert.Contains("winLose = Congratulations, you won the match!", Show());
		// Bea wins 6 to 1: a lead of 5 at two coins per token pays 10, so cash goes from 50 to 60.
		Assert.Equal("10", TextAt(End + "numMonedas"));
		Assert.Equal(60, God.cash.Get());

		int ended = God.app.partidaActual.id;
		// The rematch opens a new match, with a new id, against the same opponent.
		Do("tap EndGame buttonRegame");
		Assert.Equal("Ana", TextAt(W + "nombreOtro"));
		Assert.NotEqual(ended, God.app.partidaActual.id);
		Do("tap Wheel ButtonGiveUp");
		// Giving up the rematch puts it beside the first match among the finished ones and leaves
		// none waiting on her turn.
		Assert.Equal(2, God.app.partidas_finalizadas.Count);
		Assert.Empty(God.app.partidas_tu_turno);

		// With the server unreachable, starting a random game must leave the finished list
		// unchanged.
		DoUnreachable("tap Home ScreenNewGame", "tap God/uiController/newGame/toggleAmigos set_isOn False", "tap God/uiController/newGame/toggleAleatorio set_isOn True", "tap NewGame Continue");
		Assert.Equal(2, God.app.partidas_finalizadas.Count);
	}

	[Fact]
	public void CrownOffersADuelOnlyWhenBothHoldTokensAndEachChoiceItsCategories()
	{
		// Ana holds tokens 1 and 2 and Bea holds none.
		CPartida p = Match(new[] { 1, 2 }, new int[0]);
		PrevioDuelo popup = God.popups.previoDuelo;
		God.popups.OpenPopup(popup);
		Assert.False(popup.botDuelo.gameObject.activeSelf);
		God.popups.ClosePopup();
		// Once Bea holds token 3 the duel option appears.
		p.quesitos_usuario_2.Add(3);
		God.popups.OpenPopup(popup);
		Assert.True(popup.botDuelo.gameObject.activeSelf);

		Do("tap PrevioDuelo configurarQuesito");
		// For a token Ana can pick only categories she lacks. For a duel she stakes one she holds
		// (1 or 2) against one Bea holds (3).
		Assert.Equal(new[] { false, false, true, true, true, true }, popup.botMis.Take(6).Select(b => b.interactable));
		Do("tap PrevioDuelo configurarDuelo");
		Assert.Equal(new[] { true, true, false, false, false, false }, popup.botMis.Take(6).Select(b => b.interactable));
		Assert.Equal(new[] { false, false, true, false, false, false }, popup.botSus.Take(6).Select(b => b.interactable));
	}

	[Fact]
	public void MatchEndsOnlyAtSixTokensAndPaysTheWinnerTwoCoinsPerTokenOfLead()
	{
		// Five tokens against four does not end the match, so endPartida returns to Home.
		CPartida p = Match(new[] { 1, 2, 3, 4, 5 }, new[] { 1, 2, 3, 4 });
		God.app.endPartida(true);
		EngineHost.RunUntilIdle();
		Assert.Contains("screen: Home", Show());

		// Bea now has 6 tokens and Ana lost, so the loser is paid 0 and cash stays at 50.
		p.quesitos_usuario_2.AddRange(new[] { 5, 6 });
		God.app.endPartida(false);
		EngineHost.RunUntilIdle();
		Assert.Equal("You lost the match", TextAt(End + "winLose"));
		Assert.Equal("0", TextAt(End + "numMonedas"));
		Assert.Equal(50, God.cash.Get());
		Do("tap EndGame buttonContinue");

		// Ana reaches 6 while Bea keeps only 5 and 6, a lead of 4 that pays 8 coins (cash 58).
		p.quesitos_usuario_1.Add(6);
		p.quesitos_usuario_2.RemoveRange(0, 4);
		God.app.endPartida(true);
		EngineHost.RunUntilIdle();
		Assert.Equal("Congratulations, you won the match!", TextAt(End + "winLose"));
		Assert.Equal("8", TextAt(End + "numMonedas"));
		Assert.Equal(58, God.cash.Get());

		// Deleting the ended match removes it, so buscaPartida no longer finds its id.
		Do("tap EndGame deletePartida");
		Assert.Contains("screen: Home", Show());
		Assert.Null(God.app.buscaPartida(p.id));
	}
}
