// Part of the Unity engine stand-in: the player loop, scene building, lifecycle and scene fill, and the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		const int MaxFillDepth = 6;

		internal static GameObject constructingFor;
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Component> comps = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<InvokeItem> invokes = new List<InvokeItem>();
		static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<WWW> inflight = new List<WWW>();
		static readonly List<OutEvent> outEvents = new List<OutEvent>();
		static readonly List<Component> filling = new List<Component>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
		static bool mouseNext, mouseNow;
		static int building, frame;
		static string deviceDir;
		internal static System.Random random = new System.Random(1);
		internal static int purchaseState = 1;
		internal static string purchaseSku = "";

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>
		/// The clock moves a fixed 1/60 s per RunFrame, so frame 90 reads 1.5 s, whereas Unity's
		/// time follows real frame durations.
		/// </summary>
		internal static double Now { get { return frame / 60.0; } }

		class InvokeItem { public MonoBehaviour owner; public string method; public double due; public float repeat; }
		class OutEvent { public Animator anim; public string state; public int frame; }
		class Routine : Coroutine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public object wait; public int stepFrame; }

		// ---------------- host API ----------------

		/// <summary>Drops every object, the clock, input, invokes and coroutines; PlayerPrefs reload from the device folder.</summary>
		public static void Reset()
		{
			foreach (GameObject g in roots) MarkDestroyed(g);
			roots.Clear(); comps.Clear(); destroyQueue.Clear(); invokes.Clear(); routines.Clear();
			inflight.Clear(); outEvents.Clear(); keysNext.Clear(); keysNow.Clear();
			mouseNext = mouseNow = false;
			building = 0; frame = 0; QuitRequested = false;
			purchaseState = 1; purchaseSku = "";
			random = new System.Random(1);
			PlayerPrefs.Unload();
			SystemInfo.Unload();
			Advertisements.Advertisement.initialized = false;
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			foreach (Transform t in g.tr.children) MarkDestroyed(t.gameObject);
		}

		/// <summary>The device folder (Application.persistentDataPath): set here, or GAME_DEVICE_DIR, default "device". Created if missing.</summary>
		public static string DeviceDir
		{
			get
			{
				string dir = Path.GetFullPath(deviceDir ?? Environment.GetEnvironmentVariable("GAME_DEVICE_DIR") ?? "device");
				Directory.CreateDirectory(dir);
				return dir;
			}
			set { deviceDir = value; PlayerPrefs.Unload(); SystemInfo.Unload(); }
		}

		public static void BeginScene() { building++; }

		public static void EndScene()
		{
			if (building > 0) building--;
			foreach (Component c in comps.ToArray()) Refresh(c);
		}

		public static T Create<T>(string name) where T : Component { return (T)AddComponent(new GameObject(name), typeof(T), 0); }
		public static GameObject CreateObject(string name) { return new GameObject(name); }

		public static T Find<T>() where T : class
		{
			foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
			return null;
		}

		public static List<T> FindAll<T>() where T : class
		{
			List<T> all = new List<T>();
			foreach (Component c in comps) if (c is T t && !c.destroyed) all.Add(t);
			return all;
		}

		public static List<GameObject> Roots { get { return new List<GameObject>(roots); } }

		public static string PathOf(GameObject g)
		{
			string path = g.name;
			for (Transform p = g.tr.parentT; p != null; p = p.parentT) path = p.name + "/" + path;
			return path;
		}

		public static GameObject FindPath(string path)
		{
			string[] parts = path.Split('/');
			GameObject g = roots.Find(r => r.name == parts[0]);
			for (int i = 1; i < parts.Length && g != null; i++)
				g = g.tr.children.Find(c => c.name == parts[i])?.gameObject;
			return g;
		}

		public static void PressKey(KeyCode key) { keysNext.Add(key); }
		public static void MouseUp() { mouseNext = true; }

		/// <summary>Test hook: what the billing bridge reports next (sku, state 0 ok, 2 cancel, 3 fail, 4 restore).</summary>
		public static void SetPurchaseResult(string sku, int state) { purchaseSku = sku; purchaseState = state; }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds * 60 - 1e-4)); }

		/// <summary>Runs frames until no WWW is in flight, no Out event is pending and no Invoke or WaitForSeconds falls due within 1 s.</summary>
		public static void RunUntilIdle(float maxSeconds = 20)
		{
			double end = Now + maxSeconds;
			int n = 0;
			do { RunFrame(); n++; } while (Now < end && (n < 2 || Busy()));
		}

		static bool Busy()
		{
			if (inflight.Count > 0 || outEvents.Count > 0) return true;
			foreach (InvokeItem i in invokes) if (i.repeat < 0 && i.due <= Now + 1.0) return true;
			foreach (Routine r in routines)
				if (!r.done && (r.wait is WWW || (r.wait is double d && d <= Now + 1.0))) return true;
			return false;
		}

		public static void RunFrame()
		{
			frame++;
			keysNow = keysNext; keysNext = new HashSet<KeyCode>();
			mouseNow = mouseNext; mouseNext = false;

			foreach (OutEvent e in outEvents.FindAll(e => e.frame < frame))
			{
				outEvents.Remove(e);
				if (!e.anim || e.anim.state != e.state || !e.anim.gameObject.activeInHierarchy) continue;
				foreach (Component c in e.anim.gameObject.components.ToArray()) Call(c, "AnimEventOutComplete");
			}

			Component[] all = comps.ToArray();
			foreach (Component c in all)
				if (c.enableCalled && !c.started && !c.destroyed) { c.started = true; Call(c, "Start"); }
			foreach (Component c in all)
				if (c.enableCalled && c.started && !c.destroyed) Call(c, "Update");

			invokes.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (InvokeItem i in invokes.ToArray())
			{
				if (i.due > Now + 1e-6 || !invokes.Contains(i)) continue;
				if (i.repeat < 0) invokes.Remove(i); else i.due += Math.Max(i.repeat, 1e-3);
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (FindMethod(i.owner.GetType(), i.method) == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Call(i.owner, i.method);
			}

			foreach (Routine r in routines.ToArray()) if (!r.done && Ready(r)) Step(r);
			routines.RemoveAll(r => r.done);

			// Each request in flight has Wait called before the frame ends and then leaves the
			// in-flight list, so no request stays in it into the next frame, whereas Unity's WWW
			// finishes over real time.
			foreach (WWW w in inflight.ToArray()) w.Wait();
			inflight.Clear();
			keysNow.Clear(); mouseNow = false;

			while (destroyQueue.Count > 0)
			{
				Object[] q = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in q) DestroyNow(o);
			}
		}

		// ---------------- engine internals ----------------

		internal static bool KeyNow(KeyCode k) { return keysNow.Contains(k); }
		internal static bool MouseUpNow { get { return mouseNow; } }
		internal static void RegisterRoot(GameObject g) { roots.Add(g); }
		internal static void PlayedOut(Animator a) { outEvents.RemoveAll(e => e.anim == a); outEvents.Add(new OutEvent { anim = a, state = a.state, frame = frame }); }

		internal static GameObject NewChild(GameObject parent, string name)
		{
			GameObject g = new GameObject(name);
			roots.Remove(g);
			g.tr.parentT = parent.tr;
			parent.tr.children.Add(g.tr);
			return g;
		}

		internal static void Reparent(GameObject g, Transform p)
		{
			Transform old = g.tr.parentT;
			if (old == p) return;
			if (old != null) old.children.Remove(g.tr); else roots.Remove(g);
			g.tr.parentT = p;
			if (p != null) p.children.Add(g.tr); else roots.Add(g);
			RefreshTree(g);
		}

		internal static Component AddComponent(GameObject g, Type t, int depth)
		{
			GameObject prev = constructingFor;
			constructingFor = g;
			Component c;
			try { c = (Component)Activator.CreateInstance(t, true); }
			finally { constructingFor = prev; }
			g.components.Add(c);
			comps.Add(c);
			// Unlike Unity, where an unassigned reference stays null as the scene data leaves it,
			// components of game types get invented objects for their empty fields. Engine types
			// are never filled, and clones pass MaxFillDepth, so their copies are not filled
			// either.
			if (depth < MaxFillDepth && !IsEngine(t)) Fill(c, depth);
			Refresh(c);
			return c;
		}

		static bool IsEngine(Type t) { return t.Assembly == typeof(EngineHost).Assembly; }

		/// <summary>Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's state.</summary>
		internal static void Refresh(Component c)
		{
			if (building > 0 || c.destroyed || !(c is MonoBehaviour b)) return;
			GameObject g = c.gameObject;
			if (!c.awoken && g.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); }
			bool active = g.activeInHierarchy;
			bool want = c.awoken && active && b.enabled && !c.destroyed;
			if (want && !c.enableCalled) { c.enableCalled = true; Call(c, "OnEnable"); }
			else if (!want && c.enableCalled)
			{
				c.enableCalled = false;
				if (!active) StopRoutines(b);
				Call(c, "OnDisable");
			}
		}

		internal static void RefreshTree(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Refresh(c);
			foreach (Transform t in g.tr.children.ToArray()) RefreshTree(t.gameObject);
		}

		internal static MethodInfo FindMethod(Type t, string name)
		{
			if (!methods.TryGetValue((t, name), out MethodInfo m))
			{
				for (Type x = t; x != null && m == null; x = x.BaseType)
					m = x.GetMethod(name, Members, null, Type.EmptyTypes, null);
				methods[(t, name)] = m;
			}
			return m;
		}

		/// <summary>Calls a parameterless method by name (any visibility, most-derived first); errors are logged as Unity does.</summary>
		static void Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return;
			try
			{
				object r = m.Invoke(c, null);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
		}

		// ---------------- destroy / instantiate ----------------

		internal static void QueueDestroy(Object o)
		{
			if (!ReferenceEquals(o, null) && !destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			if (o is GameObject g)
			{
				Kill(g);
				Transform p = g.tr.parentT;
				if (p != null) p.children.Remove(g.tr); else roots.Remove(g);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c) { Kill(c); c.gameObject.components.Remove(c); }
			else o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) Kill(c);
			foreach (Transform t in g.tr.children.ToArray()) Kill(t.gameObject);
			g.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.destroyed) return;
			if (c.enableCalled) { c.enableCalled = false; Call(c, "OnDisable"); }
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
			comps.Remove(c);
			if (c is MonoBehaviour b) { StopRoutines(b); invokes.RemoveAll(i => i.owner == b); }
		}

		internal static Object Clone(Object original, Vector3? position)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Anything that is neither a GameObject nor a component comes back as the same
			// instance, where Unity's Instantiate makes a copy of assets such as materials.
			if (src == null) return original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			building++;
			GameObject copy;
			try
			{
				copy = CopyTree(src, null, map);
				copy.name = src.name + "(Clone)";
				copy.tr.localPosition = position ?? src.tr.position;
				foreach (KeyValuePair<Object, Object> kv in map)
					if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
			}
			finally { building--; }
			RefreshTree(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject dst = parent == null ? new GameObject(src.name) : NewChild(parent, src.name);
			dst.active = src.active;
			dst.tr.localPosition = src.tr.localPosition;
			dst.tr.localScale = src.tr.localScale;
			map[src] = dst;
			map[src.tr] = dst.tr;
			foreach (Component c in src.components)
				if (!(c is Transform)) map[c] = AddComponent(dst, c.GetType(), MaxFillDepth);
			foreach (Transform t in src.tr.children) CopyTree(t.gameObject, dst, map);
			return dst;
		}

		/// <summary>Copies serialized fields (all fields of engine types), remapping references inside the copied hierarchy.</summary>
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!IsEngine(t) && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					object v = f.GetValue(src);
					if (v is Events.UnityEventBase) continue;
					f.SetValue(dst, Remap(v, map));
				}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
				&& typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) copy.Add(Remap(x, map));
				return copy;
			}
			return v;
		}

		// ---------------- scene fill ----------------

		static bool IsObject(Type t) { return typeof(Object).IsAssignableFrom(t); }

		/// <summary>Stands in for scene data: null public/[SerializeField] fields typed as engine objects get one.</summary>
		static void Fill(Component c, int depth)
		{
			filling.Add(c);
			try { FillFields(c, depth); }
			finally { filling.Remove(c); }
		}

		static void FillFields(Component c, int depth)
		{
			for (Type t = c.GetType(); t != null && !IsEngine(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Members))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (f.GetValue(c) != null) continue;
					Type ft = f.FieldType;
					object v = null;
					if (ft.IsArray && IsObject(ft.GetElementType()))
					{
						// Arrays and lists come out with ten made elements each, under a child
						// named after the field, where Unity would hold only what the scene saved.
						Array a = Array.CreateInstance(ft.GetElementType(), 10);
						GameObject box = NewChild(c.gameObject, f.Name);
						for (int i = 0; i < 10; i++) a.SetValue(Make(ft.GetElementType(), box, i.ToString(), false, depth), i);
						v = a;
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObject(ft.GetGenericArguments()[0]))
					{
						IList l = (IList)Activator.CreateInstance(ft);
						GameObject box = NewChild(c.gameObject, f.Name);
						for (int i = 0; i < 10; i++) l.Add(Make(ft.GetGenericArguments()[0], box, i.ToString(), false, depth));
						v = l;
					}
					else if (IsObject(ft)) v = Make(ft, c.gameObject, f.Name, true, depth);
					if (v != null) f.SetValue(c, v);
				}
		}

		static Object Make(Type t, GameObject parent, string name, bool reuse, int depth)
		{
			if (t == typeof(GameObject)) return NewChild(parent, name);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (!IsEngine(t))
				{
					// a type being filled up the chain is reused, never nested again
					foreach (Component c in filling) if (t.IsInstanceOfType(c)) return c;
					// A single field may be given any live component of its type already
					// registered, linking components that Unity would link only if the scene data
					// said so.
					if (reuse) foreach (Component c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
				}
				if (t.IsAbstract) return null;
				GameObject g = NewChild(parent, name);
				return t == typeof(Transform) ? g.tr : AddComponent(g, t, depth + 1);
			}
			return Placeholder(t, name);
		}

		/// <summary>A blank stand-in for missing art and sound; null for other types.</summary>
		internal static Object Placeholder(Type t, string name)
		{
			Object o = null;
			if (t == typeof(Texture) || t == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero, 100);
			else if (t == typeof(AudioClip)) o = new AudioClip();
			else if (t == typeof(Material)) o = new Material();
			else if (t == typeof(TextAsset)) o = new TextAsset("");
			if (o != null) o.name = name;
			return o;
		}

		// ---------------- invoke and coroutines ----------------

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeItem { owner = owner, method = method, due = Now + Math.Max(delay, 0f), repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && i.method == method);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = owner };
			r.stack.Push(routine);
			Step(r);
			if (!r.done) routines.Add(r);
			return r;
		}

		static void StopRoutines(MonoBehaviour b)
		{
			foreach (Routine r in routines) if (r.owner == b) r.done = true;
		}

		static bool Ready(Routine r)
		{
			if (r.wait is double due) return Now >= due - 1e-6;
			if (r.wait is WWW w) return w.isDone;
			if (r.wait is Coroutine c) return c.done;
			return frame > r.stepFrame;
		}

		/// <summary>Runs a coroutine to its next yield; a yielded IEnumerator runs as a sub-coroutine.</summary>
		static void Step(Routine r)
		{
			r.stepFrame = frame;
			while (true)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogError(ex); r.done = true; return; }
				if (!more)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { r.done = true; return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator sub) { r.stack.Push(sub); continue; }
				r.wait = y is WaitForSeconds ws ? (object)(Now + ws.seconds) : y;
				return;
			}
		}
	}
}
