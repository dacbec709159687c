// Part of the Unity engine stand-in: textures, sprites, materials, renderers, sound, animators and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	/// <summary>RGBA pixels; real PNG/JPEG decode (StbImageSharp) and PNG encode (StbImageWriteSharp).</summary>
	public class Texture2D : Texture
	{
		int w, h;
		byte[] rgba;

		public Texture2D(int width, int height) { w = width; h = height; rgba = new byte[w * h * 4]; }
		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public bool LoadImage(byte[] data)
		{
			try
			{
				ImageResult img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				w = img.Width; h = img.Height; rgba = img.Data;
				return true;
			}
			catch (Exception) { return false; }
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(rgba, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { name = texture != null ? texture.name : "" };
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public void SetColor(string propertyName, Color color) { props[propertyName] = color; }
	}

	public class Renderer : Component
	{
		public Material[] materials { get; } = { new Material() };
	}

	public class AudioClip : Object { }

	/// <summary>Prints the sound it would play (its object's name: scenes gave it its clip).</summary>
	public class AudioSource : Behaviour
	{
		public void Play() { Console.Out.WriteLine("[sound] play " + name); }
		public void Stop() { Console.Out.WriteLine("[sound] stop " + name); }
		public void Pause() { Console.Out.WriteLine("[sound] pause " + name); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			Console.Out.WriteLine("[sound] play " + (clip != null ? clip.name : "(none)"));
		}
	}

	/// <summary>Records the state played; an "Out" state sends AnimEventOutComplete on the next frame.</summary>
	public class Animator : Behaviour
	{
		internal string state;
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			state = stateName;
			if (stateName != null && stateName.EndsWith("Out")) EngineHost.PlayedOut(this);
		}
	}

	public class TextAsset : Object
	{
		readonly string content;
		internal TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public static class Resources
	{
		/// <summary>The text of Resources/&lt;path&gt;.txt beside the program, else a blank placeholder:
		/// without an asked type, a sound for paths naming sounds or audio, else a texture.</summary>
		public static Object Load(string path)
		{
			string lower = path.ToLowerInvariant();
			return Text(path) ?? EngineHost.Placeholder(lower.Contains("sound") || lower.Contains("audio") ? typeof(AudioClip) : typeof(Texture2D), Path.GetFileName(path));
		}

		public static T Load<T>(string path) where T : Object
		{
			Object text = typeof(T).IsAssignableFrom(typeof(TextAsset)) ? Text(path) : null;
			return (T)(text ?? EngineHost.Placeholder(typeof(T), Path.GetFileName(path)));
		}

		static TextAsset Text(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
		}
	}
}
