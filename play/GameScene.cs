using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads the game's scene the way Unity would: God first, then the parts God and the scripts reach,
/// with only the starting state the scene held that the code cannot run without.
/// </summary>
public static class GameScene
{
	public static void Build()
	{
		EngineHost.Reset();
		EngineHost.BeginScene();
		EngineHost.Create<God>("God");
		Part<UIController>(); Part<Popups>(); Part<SoundManager>(); Part<LifesController>(); Part<Logros>();
		Part<ChatController>(); Part<InAppsPrecio>(); Part<AdVideoManager>(); Part<InterstialManager>();
		Part<ServerNotifications>(); Part<FacebookPJusto>(); Part<NewRulet>(); Part<TutorialManager>();
		CloudScore cloud = Part<CloudScore>();
		Part<UnityEngine.EventSystems.EventSystem>();
		EngineHost.Find<God>().GetComponent<Connection>();

		// Screens, popups, the popups container and the single chat start hidden, as they were in the scene.
		foreach (UIBase screen in EngineHost.FindAll<UIBase>()) screen.gameObject.SetActive(false);
		foreach (PopupBase popup in EngineHost.FindAll<PopupBase>()) popup.gameObject.SetActive(false);
		EngineHost.Find<Popups>().gameObject.SetActive(false);
		EngineHost.Find<SingleChat>().gameObject.SetActive(false);
		// Nothing is open yet: the current screen and popup are set at run time.
		EngineHost.Find<UIController>().uiActual = null;
		EngineHost.Find<UIController>().previousUI = null;
		EngineHost.Find<Popups>().popupActual = null;

		// The cloud-score server is the server stand-in.
		cloud.RenmetraGameID = new string[] { "1" };
		cloud.GlobalScoresURL = Connection.precioUrl + "scores.php";
		cloud.RenmetraCloudSaveURL = Connection.precioUrl + "do.php";

		// The theme popup's re-spin button is the wheel's spin button.
		EngineHost.Find<QuestionTheme>().startWheel = EngineHost.Find<Wheel>().buttonSpin;

		// The duel's number buttons are labelled with their digits.
		List<GameObject> numeros = EngineHost.Find<Duel>().butNumeros;
		for (int i = 0; i < numeros.Count; i++) numeros[i].transform.FindChild("Text").GetComponent<Text>().text = i.ToString();

		EngineHost.EndScene();
	}

	static T Part<T>() where T : Component
	{
		T part = EngineHost.Find<T>();
		return part != null ? part : EngineHost.Create<T>(typeof(T).Name);
	}
}
