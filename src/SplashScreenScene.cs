/*
 * Splash screen scene controller whose Start and Update methods are empty.
 */
using UnityEngine;

public class SplashScreenScene : UnityLib.SceneViewController {

	void Start () 
	{
	
	}
	
	void Update()
	{
	
	}
}
