// Stand-in for UnityEngine (Unity 5.4): Resources (reads files under Engine.ResourcesPath) and TextAsset. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { mBytes = bytes; }
		public string text { get { string s = Encoding.UTF8.GetString(mBytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly string[] sText = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] sAudio = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		static readonly string[] sImage = { ".png", ".jpg", ".jpeg" };

		internal static void Clear() => sCache.Clear();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? ""), stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			var files = new List<string>();
			foreach (string f in Directory.GetFiles(dir))
				if (!f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) files.Add(f);
			files.Sort((a, b) => (Path.GetFileNameWithoutExtension(b) == stem).CompareTo(Path.GetFileNameWithoutExtension(a) == stem));
			foreach (string f in files) { Object o = LoadFile(f, systemTypeInstance); if (o != null) return o; }
			return null;
		}
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var r = new List<Object>();
			string dir = Path.Combine(Engine.ResourcesPath, path);
			if (!Directory.Exists(dir)) return r.ToArray();
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files) if (!f.EndsWith(".meta")) { Object o = LoadFile(f, systemTypeInstance); if (o != null) r.Add(o); }
			return r.ToArray();
		}

		/// <summary>
		/// Empty body: the asset stays cached and usable, unlike Unity, which frees it.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { mDone = true };

		static Object LoadFile(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant(), stem = Path.GetFileNameWithoutExtension(file);
			bool sprite = type == typeof(Sprite) && Array.IndexOf(sImage, ext) >= 0;
			string key = sprite ? file + "|Sprite" : file;
			if (!sCache.TryGetValue(key, out Object asset) || asset == null)
			{
				if (sprite)
				{
					var tex = (Texture2D)LoadFile(file, typeof(Texture2D));
					asset = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				}
				else if (Array.IndexOf(sText, ext) >= 0) asset = new TextAsset(File.ReadAllBytes(file));
				else if (Array.IndexOf(sAudio, ext) >= 0) asset = AudioClip.CreatePlaceholder(stem, 1f);
				else if (Array.IndexOf(sImage, ext) >= 0)
				{
					var tex = new Texture2D(2, 2);
					byte[] data = File.ReadAllBytes(file);
					if (data.Length > 0) tex.LoadImage(data);
					asset = tex;
				}
				else asset = new GameObject(null, stem, typeof(Transform));
				asset.name = stem;
				sCache[key] = asset;
			}
			if (type.IsInstanceOfType(asset)) return asset;
			return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}
	}
}
