using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The player's moves that the single-player and match tests repeat.</summary>
public abstract class PlayTest : GameTest
{
	protected const string W = "God/uiController/wheel/", Q = "God/uiController/question/";

	protected readonly string fb = Guid.NewGuid().ToString("N");

	protected PlayTest(ServerFixture f) : base(f) { }

	/// <summary>Starts a device and signs in with Facebook as that user (friends: "fid:name,...").</summary>
	protected string SignedIn(string device, string fid, string name, string friends = "")
	{
		device = Start(device);
		Environment.SetEnvironmentVariable("GAME_FB_ID", fid);
		Environment.SetEnvironmentVariable("GAME_FB_NAME", name);
		Environment.SetEnvironmentVariable("GAME_FB_FRIENDS", friends);
		Do("tap Home ButtonFacebook");
		foreach (string v in new[] { "GAME_FB_ID", "GAME_FB_NAME", "GAME_FB_FRIENDS" }) Environment.SetEnvironmentVariable(v, null);
		return device;
	}

	/// <summary>Bea signs in, then Ana, her Facebook friend, starts a match against her (seat 1); gives Bea's device.</summary>
	protected string AnaPlaysBea()
	{
		string devB = SignedIn(null, "b" + fb, "Bea");
		SignedIn(null, "a" + fb, "Ana", "b" + fb + ":Bea");
		PlayFriend();
		return devB;
	}

	/// <summary>New game against the first friend listed.</summary>
	protected void PlayFriend()
	{
		Do("tap Home ScreenNewGame", "tap God/uiController/newGame/toggleAmigos set_isOn True", "tap NewGame Continue",
			"click God/uiController/friends/container/boxFriends(Clone)/buttonPlay");
	}

	protected void CloseTutorials()
	{
		while (God.tutorial.tutorial_panel.activeSelf) Do("tap TutorialManager closeTutorial");
	}

	/// <summary>Spins and lets the wheel stop on a category (its popup) or the crown (token popup).</summary>
	protected void Spin()
	{
		CloseTutorials();
		Do("tap Wheel ButtonSpin");
		for (int i = 0; i < 1200 && !(God.popups.popupActual is QuestionTheme || God.popups.popupActual is PrevioDuelo); i++) EngineHost.RunFrame();
	}

	/// <summary>Spins until a question opens; the crown (true) plays for the first token not held.</summary>
	protected bool ToQuestion()
	{
		Spin();
		bool crown = God.popups.popupActual is PrevioDuelo;
		if (crown)
		{
			CPartida p = God.app.partidaActual;
			List<int> mine = God.Perfil.Id == p.id_usuario1 ? p.quesitos_usuario_1 : p.quesitos_usuario_2;
			int cat = 1;
			while (mine.Contains(cat)) cat++;
			Do("tap PrevioDuelo configurarQuesito", "tap PrevioDuelo botonCategoria1 " + cat, "wait 1");
		}
		else Do("tap QuestionTheme Success");
		CloseTutorials();
		return crown;
	}

	protected void Answer(bool right)
	{
		int res = God.app.partidaActual.pregunta.res;
		Do("tap Question Reply " + (right ? res + 1 : (res + 1) % 4 + 1), "wait 2.5", "tap Question Continue 0");
	}
}
