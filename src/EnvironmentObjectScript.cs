/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class EnvironmentObjectScript : MonoBehaviour {
	void Start () {
	
	}

	void Update () {
	
	}
} 
