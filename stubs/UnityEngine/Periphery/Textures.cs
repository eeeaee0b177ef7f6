// Stand-in for UnityEngine (Unity 5.4): textures with pixels in memory (PNG through Stb), blank render textures, a device camera fed by the host. Not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Keeps pixels as Color32 in memory with row zero at the bottom, flipping rows when converting
	/// from and to PNG. WebCamTexture reads one static frame that host code sets through
	/// SetDeviceFrame.
	/// </summary>
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int mWidth, mHeight;
		Color32[] mPixels;
		TextureFormat mFormat;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width; mHeight = height; mFormat = format;
			mPixels = new Color32[width * height];
		}

		public override int width { get { return mWidth; } }
		public override int height { get { return mHeight; } }

		Color32 Store(Color32 c) { return mFormat == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255) : c; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < mWidth && y < mHeight) mPixels[y * mWidth + x] = Store(color); }
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		public void ReadPixels(Rect source, int destX, int destY)
		{
			// Fills the area with opaque black instead of reading pixels back from the active
			// render texture as Unity does.
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, new Color32(0, 0, 0, 255));
		}

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			mWidth = img.Width; mHeight = img.Height;
			mPixels = new Color32[mWidth * mHeight];
			for (int y = 0; y < mHeight; y++)
				for (int x = 0; x < mWidth; x++)
				{
					int i = ((mHeight - 1 - y) * mWidth + x) * 4;
					mPixels[y * mWidth + x] = Store(new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]));
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			int n = mFormat == TextureFormat.RGB24 ? 3 : 4;
			byte[] data = new byte[mWidth * mHeight * n];
			for (int y = 0; y < mHeight; y++)
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[y * mWidth + x];
					int i = ((mHeight - 1 - y) * mWidth + x) * n;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b;
					if (n == 4) data[i + 3] = c.a;
				}
			using (var stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(data, mWidth, mHeight, n == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	public class RenderTexture : Texture
	{
		int mWidth, mHeight;
		public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; this.depth = depth; }
		public override int width { get { return mWidth; } }
		public override int height { get { return mHeight; } }
		public int depth { get; set; }
		public static RenderTexture active { get; set; }
	}

	public struct WebCamDevice
	{
		public string name { get; internal set; }
	}

	public sealed class WebCamTexture : Texture
	{
		static Color32[] sFrame;
		static int sWidth, sHeight, sVersion;
		bool mPlaying, mUpdated;
		int mSeenVersion, mCheckedFrame = -1;

		public WebCamTexture() { deviceName = devices[0].name; }

		/// <summary>
		/// Always lists one device named Camera, where Unity lists the cameras actually present.
		/// </summary>
		public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Camera" } }; } }

		public static void SetDeviceFrame(Color32[] pixels, int width, int height)
		{
			sFrame = (Color32[])pixels.Clone(); sWidth = width; sHeight = height; sVersion++;
		}

		internal static void ResetDevice() { sFrame = null; sWidth = sHeight = sVersion = 0; }

		public string deviceName { get; set; }
		public bool isPlaying { get { return mPlaying; } }
		public override int width { get { return sFrame != null ? sWidth : 16; } }
		public override int height { get { return sFrame != null ? sHeight : 16; } }

		public bool didUpdateThisFrame
		{
			get
			{
				if (!mPlaying) return false;
				if (mCheckedFrame != Time.frameCount) { mCheckedFrame = Time.frameCount; mUpdated = false; }
				if (sVersion != mSeenVersion) { mSeenVersion = sVersion; mUpdated = true; }
				return mUpdated;
			}
		}

		public void Play() { if (!mPlaying) { mPlaying = true; mSeenVersion = 0; mCheckedFrame = -1; } }
		public void Stop() { mPlaying = false; }

		public Color32[] GetPixels32() { return sFrame != null ? (Color32[])sFrame.Clone() : new Color32[16 * 16]; }
	}
}
