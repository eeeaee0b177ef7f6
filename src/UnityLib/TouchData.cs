/*
 * Holds one touch's ID, starting point, current and previous location, and a consumed flag. Each
 * UpdateCurrentLocation call shifts the current location into PrevLocation, so the last step is
 * current minus previous and the total drag is current minus origin.
 */
using System;
using UnityEngine;

namespace UnityLib
{
	public class TouchData
	{
		private Vector3  mTouchOrigin;
		private Vector3  mCurLocation;
		private Vector3  mPrevLocation;
		private int mTouchId;
		private bool  mConsumed;
		
		public TouchData (int touchId, Vector3 origin)
		{
			mTouchOrigin = origin;
			mTouchId = touchId;
			
			mCurLocation = mTouchOrigin;
			mPrevLocation = mTouchOrigin;
		}
		
		public Vector3 TouchOrigin
		{
			get { return mTouchOrigin; }
		}
		
		public Vector3 CurLocation
		{
			get { return mCurLocation; }
			set { mCurLocation = value; }
		}
		
		public Vector3 PrevLocation
		{
			get { return mPrevLocation; }
			set { mPrevLocation = value; }
		}
		
		public int TouchId
		{
			get { return mTouchId; }
		}
		
		public bool Consumed
		{
			get { return mConsumed; }
			set { mConsumed = value; }

		}
		
		public void UpdateCurrentLocation(Vector3 location)
		{
			mPrevLocation = mCurLocation;
			mCurLocation = location;
		}
		
		public Direction GetMovementDirection()
		{
			// The axis comes from the last step but the sign from total movement: origin (0,0),
			// prev (10,0), cur (12,1) gives step (2,1), so horizontal, and total x 12, so RIGHT;
			// equal or zero steps take the vertical branch.
			var diff = mCurLocation - mPrevLocation;
			if(Math.Abs(diff.x) > Math.Abs(diff.y))
			{
				if (GetTotalMovement().x < 0)
				{
					return Direction.LEFT;
				}
				else
				{
					return Direction.RIGHT;
				}
			}
			else
			{
				if (GetTotalMovement().y < 0)
				{
					return Direction.DOWN;
				}
				else
				{
					return Direction.UP;
				}
			}
		}
		
		public void  UpdateCurrentLocation(float x, float y)
		{
			mPrevLocation = mCurLocation;
			// Only x and y change; z keeps its value.
			mCurLocation.x = x;
			mCurLocation.y = y;
		}
		
		public Vector3 GetTotalMovement() 
		{
			return mCurLocation - mTouchOrigin;
		}
	}
}
