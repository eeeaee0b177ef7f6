/*
 * Drags a Rigidbody object to follow one touch, treating the touch location as a world position,
 * either by setting its position directly or by pulling it with a force in FixedUpdate. Touch down
 * stores the touch ID and the grab offset, each touch update turns that touch's location into a
 * target, and the matching touch up restores gravity and ends the pull.
 */
using UnityEngine;
using UnityLib;

[RequireComponent(typeof(Rigidbody))]
public class SimpleDraggable : TouchableComponent
{
	[HideInInspector()]
	public bool UsePhysics = true;
	
	[HideInInspector()]
	public bool FixRoundingToFourDecimal = true;

	[HideInInspector()] public float PhysicalDragForce = 20.0f;
	[HideInInspector()] public float PhysicalDragForceMultiplier = 500.0f;
	private bool bApplyForce = false;
	private bool bUseGravity = false;
		
	private Vector3 mDragWorldOffset;
	private Vector3 mDragWorldTarget;
	private int mActiveTouchId;
	
	public bool hasForce { get { return bApplyForce; } }
	
	public override void HandleTouchDown (TouchData tData)
	{
		if (GetComponent<Rigidbody>()) 
		{
			// Gravity is saved here so touch up can restore it; the raised drag damps the pull
			// force.
			bUseGravity = GetComponent<Rigidbody> ().useGravity;
			GetComponent<Rigidbody> ().useGravity = false;
			GetComponent<Rigidbody> ().drag = PhysicalDragForce;
		}
		
		mDragWorldOffset = transform.position - tData.CurLocation;
		mActiveTouchId = tData.TouchId;
		base.HandleTouchDown (tData);
	}
	
	public override void HandleTouchUp (TouchData tData)
	{
		if (tData.TouchId == mActiveTouchId) 
		{
			if (GetComponent<Rigidbody>()) 
			{
				GetComponent<Rigidbody> ().useGravity = bUseGravity;
				GetComponent<Rigidbody> ().drag = 0;
			}
			bApplyForce = false;
			mActiveTouchId = -1;
			base.HandleTouchUp (tData);
		}
	}
	
	public override void HandleTouchesUpdated(ITouchDataProvider touchDataProvider)
	{
		if (mActiveTouchId >= 0) 
		{
			TouchData tData = touchDataProvider.GetTouchDataById (mActiveTouchId);
			// Only the offset's part along the camera's up axis is kept: (1, 2, 0) with up (0, 1,
			// 0) gives (0, 2, 0).
			Vector3 offset = Vector3.Dot(mDragWorldOffset, Camera.main.transform.up) * Camera.main.transform.up;
			mDragWorldTarget = tData.CurLocation + offset;
			if (UsePhysics) 
			{
				bApplyForce = true;
			} 
			else 
			{
				bApplyForce = false;
				Vector3 toPos = mDragWorldTarget;
				if (FixRoundingToFourDecimal)
				{
					// Rounds each axis to four decimals, e.g. 1.234567 becomes 12345.67, then
					// 12346, then 1.2346.
					toPos.x = Mathf.Round(toPos.x * 10000) / 10000.0f;
					toPos.y = Mathf.Round(toPos.y * 10000) / 10000.0f;
					toPos.z = Mathf.Round(toPos.z * 10000) / 10000.0f;
				}
				transform.position = toPos;
			}
		}
	}
	
	public override void HandleTouchOut (TouchData tData)
	{
	}
	
	public override void HandleTouchReturned (TouchData tData)
	{
	}
	
	public virtual void FixedUpdate() 
	{
		if (GetComponent<Rigidbody>()) 
		{
			if (bApplyForce) 
			{
				// Spring-like pull toward the target: 0.1 units away with the default multiplier
				// of 500 gives a force of 50.
				GetComponent<Rigidbody>().AddForce((mDragWorldTarget - transform.position) * PhysicalDragForceMultiplier);
			}
		}
	}

}
