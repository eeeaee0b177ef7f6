using UnityEngine;

public class AnimationSpeed : MonoBehaviour 
{
	public float runSpeed;

	// Use this for initialization
	void Start () 
	{
		Animation anim = GetComponent<Animation>();

		// Applies runSpeed to every clip on the Animation component, playing or not.
		foreach (AnimationState state in anim)
		{
			state.speed = runSpeed;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
