// Part of the Unity engine stand-in: objects, components, GameObject and the Transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { }
		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null); }
		/// <summary>
		/// The rotation argument is ignored, because this stub's Transform has no rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position); }
	}

	public class Component : Object
	{
		GameObject go;

		public Component() { go = EngineHost.constructingFor; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }

		// lifecycle bookkeeping, driven by EngineHost
		internal bool awoken, enableCalled, started;
	}

	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get { return on; }
			set { if (on != value) { on = value; EngineHost.Refresh(this); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal readonly Transform tr;

		internal GameObject(string name)
		{
			this.name = name;
			EngineHost.RegisterRoot(this);
			tr = (Transform)EngineHost.AddComponent(this, typeof(Transform), 0);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy { get { return active && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			EngineHost.RefreshTree(this);
		}

		/// <summary>Lookups always find: a missing component is added (null only for abstract types).</summary>
		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			if (typeof(T).IsAbstract || typeof(T).IsInterface) return default(T);
			// Unity returns null for a missing component; this stub adds one instead.
			return (T)(object)EngineHost.AddComponent(this, typeof(T), 0);
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get { return parentT; } }
		public Vector3 position
		{
			// World position is the sum of local positions up the chain, without the parent
			// rotation and scale that Unity applies.
			get { Vector3 p = parentT == null ? Vector3.zero : parentT.position; return new Vector3(p.x + localPosition.x, p.y + localPosition.y, p.z + localPosition.z); }
			set { Vector3 p = parentT == null ? Vector3.zero : parentT.position; localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			EngineHost.Reparent(gameObject, p);
			if (worldPositionStays) position = world;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		/// <summary>Finds the child at an "a/b/c" path, creating the missing ones.</summary>
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.children.Find(c => c.name == part);
				// Unity's Find returns null for a missing path; this stub creates the missing
				// children.
				t = next ?? EngineHost.NewChild(t.gameObject, part).transform;
			}
			return t;
		}
		public Transform Find(string path) { return FindChild(path); }

		public Transform GetChild(int index)
		{
			// An index past the end creates children named Child plus their index, where Unity
			// throws for an out-of-range index.
			for (int i = children.Count; i <= index; i++) EngineHost.NewChild(gameObject, "Child" + i);
			return children[index];
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
