// Stand-in for the QR asset's decode controller: decodes the device camera's frames with ZXing.Net. Own code.
using UnityEngine;
using ZXing;

public class QRController : MonoBehaviour {
	public delegate void QRScanFinished(string str);
	public event QRScanFinished e_QRScanFinished;

	public DeviceCameraController deviceCameraController;

	bool mScanning = true;
	readonly BarcodeReaderGeneric mReader = new BarcodeReaderGeneric();

	void Start() {
		if (deviceCameraController == null) deviceCameraController = FindObjectOfType<DeviceCameraController>();
		mReader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
	}

	void Update() {
		if (!mScanning || deviceCameraController == null) return;
		WebCamTexture texture = deviceCameraController.cameraTexture;
		if (texture == null || !texture.isPlaying || !texture.didUpdateThisFrame) return;
		Result result = mReader.Decode(ToTopDownRgba(texture.GetPixels32(), texture.width, texture.height), texture.width, texture.height, RGBLuminanceSource.BitmapFormat.RGBA32);
		if (result == null) return;
		mScanning = false;
		if (e_QRScanFinished != null) e_QRScanFinished(result.Text);
	}

	// Unity's pixel rows run bottom-up, ZXing's top-down.
	static byte[] ToTopDownRgba(Color32[] pixels, int width, int height) {
		var bytes = new byte[width * height * 4];
		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				Color32 c = pixels[(height - 1 - y) * width + x];
				int i = (y * width + x) * 4;
				bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
			}
		}
		return bytes;
	}

	public void Reset() {
		mScanning = true;
	}
}
