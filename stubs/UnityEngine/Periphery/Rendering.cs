// Stand-in for UnityEngine (Unity 5.4): renderers, materials, meshes, sprites, text meshes, particles, gizmos; draws nothing. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Holds renderer, material and mesh state as plain fields and dictionaries. Shader.Find here
	/// returns a new shader for any name, where Unity returns null for a name it cannot find.
	/// </summary>
	public enum FontStyle { }
	public enum TextAnchor { }
	public enum TextAlignment { }

	public class Font : Object { }

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; mColors["_Color"] = Color.white; }
		public Material(Material source) { name = source.name; shader = source.shader; mColors = new Dictionary<string, Color>(source.mColors); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public bool HasProperty(string propertyName) { return mColors.ContainsKey(propertyName); }
		public Color GetColor(string propertyName) { Color c; return mColors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0, 0); }
		public void SetColor(string propertyName, Color color) { mColors[propertyName] = color; }
	}

	public sealed class MaterialPropertyBlock
	{
		Dictionary<string, float> mFloats = new Dictionary<string, float>();
		public void AddFloat(string name, float value) { mFloats[name] = value; }
		public float GetFloat(string name) { float v; return mFloats.TryGetValue(name, out v) ? v : 0f; }
		internal void CopyFrom(MaterialPropertyBlock other) { mFloats = new Dictionary<string, float>(other.mFloats); }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] mMaterials = new Material[0];
		[System.NonSerialized] bool mInstanced;
		MaterialPropertyBlock mBlock;
		public Material sharedMaterial
		{
			get
			{
				// With no materials, this stub makes a Default-Material, where Unity gives null.
				if (mMaterials.Length == 0) mMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } };
				return mMaterials[0];
			}
			set { mMaterials = new[] { value }; mInstanced = false; }
		}
		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get
			{
				if (sharedMaterial != null && !mInstanced)
				{
					for (int i = 0; i < mMaterials.Length; i++)
						if (mMaterials[i] != null) mMaterials[i] = new Material(mMaterials[i]) { name = mMaterials[i].name + " (Instance)" };
					mInstanced = true;
				}
				return (Material[])mMaterials.Clone();
			}
			set { mMaterials = (Material[])value.Clone(); mInstanced = true; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) { mBlock = new MaterialPropertyBlock(); mBlock.CopyFrom(properties); }
		public void GetPropertyBlock(MaterialPropertyBlock dest) { if (mBlock != null) dest.CopyFrom(mBlock); }

		internal virtual Bounds LocalBounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 1));
			}
		}
		public Bounds bounds { get { Bounds b = LocalBounds; return Collider.BoxBounds(transform, b.center, b.size); } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite mSprite;
		[SerializeField] Color mColor = Color.white;
		public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
		public Color color { get { return mColor; } set { mColor = value; } }
		internal override Bounds LocalBounds { get { return mSprite != null ? mSprite.bounds : new Bounds(Vector3.zero, Vector3.zero); } }
	}

	public sealed class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh mMesh;
		public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; } }
		/// <summary>
		/// Gives the shared mesh itself, where Unity's mesh getter makes and returns a copy owned
		/// by this filter.
		/// </summary>
		public Mesh mesh { get { return mMesh; } set { mMesh = value; } }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get
			{
				float w = rect.width / pixelsPerUnit, h = rect.height / pixelsPerUnit;
				return new Bounds(new Vector3((0.5f - pivot.x / rect.width) * w, (0.5f - pivot.y / rect.height) * h, 0), new Vector3(w, h, 0));
			}
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
		}
	}

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		[SerializeField] string mText = "";
		[SerializeField] Font mFont;
		[SerializeField] int mFontSize;
		[SerializeField] FontStyle mFontStyle;
		[SerializeField] float mCharacterSize = 1f;
		[SerializeField] Color mColor = Color.white;
		[SerializeField] TextAlignment mAlignment;
		[SerializeField] TextAnchor mAnchor;
		[SerializeField] bool mRichText = true;
		public string text { get { return mText; } set { mText = value; } }
		public Font font { get { return mFont; } set { mFont = value; } }
		public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
		public FontStyle fontStyle { get { return mFontStyle; } set { mFontStyle = value; } }
		public float characterSize { get { return mCharacterSize; } set { mCharacterSize = value; } }
		public Color color { get { return mColor; } set { mColor = value; } }
		public TextAlignment alignment { get { return mAlignment; } set { mAlignment = value; } }
		public TextAnchor anchor { get { return mAnchor; } set { mAnchor = value; } }
		public bool richText { get { return mRichText; } set { mRichText = value; } }
	}

	public sealed class ParticleSystem : Component
	{
		[System.NonSerialized] bool mPlaying;
		public bool isPlaying { get { return mPlaying; } }
		/// <summary>
		/// Only sets a flag, so isPlaying stays true until Stop. Unity also turns it false once a
		/// non-looping system has finished.
		/// </summary>
		public void Play() { mPlaying = true; }
		public void Stop() { mPlaying = false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
