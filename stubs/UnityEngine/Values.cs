// Part of the Unity engine stand-in: value types, math, the simulated clock, logging and input.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	}

	public struct Quaternion
	{
		/// <summary>
		/// Unity's identity is (0, 0, 0, 1); this stub's Quaternion has no components, so it is an
		/// empty default.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Lerp(float a, float b, float t) { t = t < 0 ? 0 : t > 1 ? 1 : t; return a + (b - a) * t; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
	}

	public static class Random
	{
		/// <summary>Integer in [min, max); seeded anew by EngineHost.Reset so runs repeat.</summary>
		public static int Range(int min, int max) { return max <= min ? min : EngineHost.random.Next(min, max); }
	}

	/// <summary>Simulated clock: every frame is 1/60 s.</summary>
	public static class Time
	{
		public static float deltaTime { get { return 1f / 60f; } }
		/// <summary>
		/// These three read one host clock here; in Unity realtimeSinceStartup ignores time scale
		/// and timeSinceLevelLoad restarts on scene load.
		/// </summary>
		public static float time { get { return (float)EngineHost.Now; } }
		public static float realtimeSinceStartup { get { return (float)EngineHost.Now; } }
		public static float timeSinceLevelLoad { get { return (float)EngineHost.Now; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
		public static void LogError(object message) { Console.Error.WriteLine(message ?? "Null"); }
	}

	public enum KeyCode { Return = 13, Escape = 27, KeypadEnter = 271 }

	/// <summary>Answers what the host fed with EngineHost.PressKey / MouseUp, for one frame.</summary>
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return EngineHost.KeyNow(key); }
		/// <summary>
		/// Unlike Unity, which reports a release on its own frame, key-up here answers exactly as
		/// key-down.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return EngineHost.KeyNow(key); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.MouseUpNow; }
	}
}
