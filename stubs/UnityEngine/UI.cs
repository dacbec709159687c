// Part of the Unity engine stand-in: UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and Unity Ads 1.x.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public abstract class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		static EventSystem cur;
		public static EventSystem current { get { return cur; } }
		public GameObject currentSelectedGameObject { get; internal set; }
		void OnEnable() { cur = this; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public bool IsInteractable() { return interactable; }
		public void Select() { if (EventSystem.current != null) EventSystem.current.currentSelectedGameObject = gameObject; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public bool isOn { get; set; }
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public string text { get; set; } = "";
		public SubmitEvent onEndEdit { get; } = new SubmitEvent();
		/// <summary>
		/// Both are empty here; Unity focuses the field and moves the caret.
		/// </summary>
		public void ActivateInputField() { }
		public void MoveTextEnd(bool shift) { }
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	/// <summary>Unity Ads 1.x: ready after Initialize; a shown ad is watched to the end (printed).</summary>
	public static class Advertisement
	{
		public enum DebugLevel { None = 0, Error = 1, Warning = 2, Info = 4, Debug = 8 }
		public static DebugLevel debugLevel { get; set; }
		internal static bool initialized;

		public static void Initialize(string appId, bool testMode) { initialized = true; }
		public static bool isReady() { return initialized; }
		/// <summary>
		/// The zone is ignored, so readiness depends only on Initialize.
		/// </summary>
		public static bool isReady(string zoneId) { return initialized; }
		public static void Show() { Show(null, null); }
		public static void Show(string zoneId, ShowOptions options)
		{
			Console.Out.WriteLine("[ads] video shown" + (zoneId != null ? " (" + zoneId + ")" : ""));
			// Every shown ad reports Finished; Unity Ads can also report Skipped or Failed.
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
