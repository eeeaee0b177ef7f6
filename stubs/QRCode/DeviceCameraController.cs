// Stand-in for the QR asset's DeviceCameraController: starts the device camera as a WebCamTexture. Own code.
using UnityEngine;

public class DeviceCameraController : MonoBehaviour {
	public WebCamTexture cameraTexture;

	void Start() {
		InitCam();
	}

	public void InitCam() {
		if (cameraTexture == null) cameraTexture = new WebCamTexture();
		cameraTexture.Play();
	}
}
