/*
 * Turns the mouse into touch input: the left button is touch 0, kept in mTouches while held. Each
 * UpdateInput call dispatches a touch down on press, a touch up followed by removal on release, or
 * otherwise a mouse move, then moves the held touch to the cursor and always ends with a
 * touches-updated event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityLib
{
	public class MouseKeyboardInputManager : BaseInputManager
	{
		private const int LEFT_BUTTON_TOUCH_ID = 0;
		private const int TEST_TOUCH_ID = 1;
		private const float TEST_TOUCH_MOVE_SPEED = 4.0f;
		
		private bool mIsLeftButtonDown;
		private bool mIsTestTouchDown;

		public MouseKeyboardInputManager ()
		{
			mIsLeftButtonDown = false;
			mIsTestTouchDown = false;
		}
		
		public override void UpdateInput()
		{
			TouchData touch;
			Vector3 mousePosition = Input.mousePosition;
			
			// The flag pairs each down with exactly one up, so a release without a recorded press
			// is ignored.
			if (Input.GetMouseButtonDown(0) && !mIsLeftButtonDown)
			{
				mIsLeftButtonDown = true;
				touch = new TouchData(LEFT_BUTTON_TOUCH_ID, new Vector3(mousePosition.x, mousePosition.y, mousePosition.z));
				mTouches.Add(touch);
				
				DispatchTouchDownEvent(touch);
			}
			else if (Input.GetMouseButtonUp(0) && mIsLeftButtonDown)
			{
				mIsLeftButtonDown = false;
				touch = GetTouchData(LEFT_BUTTON_TOUCH_ID);
				touch.UpdateCurrentLocation(new Vector3(mousePosition.x, mousePosition.y, mousePosition.z));
				
				DispatchTouchUpEvent(touch);
				
				mTouches.Remove(touch);
			}
			else
			{
				// Mouse moves get a fresh TouchData that is not stored, so its previous location
				// equals its origin.
				touch = new TouchData(LEFT_BUTTON_TOUCH_ID, new Vector3(mousePosition.x, mousePosition.y, mousePosition.z));
				DispatchMouseMove(touch);
			}
			
			if (mIsLeftButtonDown)
			{
				// This also runs on the press frame, moving the same point into PrevLocation.
				touch = GetTouchData(LEFT_BUTTON_TOUCH_ID);
				touch.UpdateCurrentLocation(mousePosition);
			}
			
			DispatchTouchesUpdatedEvent();
		}
		
		// For testing paths, since they are not yet fully
		// color coded. It lets us quickly make a second touch with the right mouse
		// button and move it around with the arrow keys.
		private void UpdateTestTouches()
		{
			TouchData touch;
			
			// The test touch starts when the right button is released and ends when Space is
			// pressed.
			if (Input.GetMouseButtonUp(1) && !mIsTestTouchDown)
			{
				mIsTestTouchDown = true;
				touch = new TouchData(TEST_TOUCH_ID, Input.mousePosition);
				mTouches.Add(touch);
				
				DispatchTouchDownEvent(touch);
			}
			
			if (Input.GetKeyDown(KeyCode.Space) && mIsTestTouchDown)
			{
				mIsTestTouchDown = false;
				touch = GetTouchData(TEST_TOUCH_ID);
				
				DispatchTouchUpEvent(touch);
				
				mTouches.Remove(touch);
			}
			
			if (mIsTestTouchDown)
			{
				touch = GetTouchData(TEST_TOUCH_ID);
				Vector3 newTouchPos = touch.CurLocation;
				if (Input.GetKey(KeyCode.LeftArrow))
				{
					// Each arrow key held moves the test touch 4 units per call; left and up
					// together give (-4, +4).
					newTouchPos.x -= TEST_TOUCH_MOVE_SPEED;
				}
				if (Input.GetKey(KeyCode.RightArrow))
				{
					newTouchPos.x += TEST_TOUCH_MOVE_SPEED;
				}
				if (Input.GetKey(KeyCode.UpArrow))
				{
					newTouchPos.y += TEST_TOUCH_MOVE_SPEED;
				}
				if (Input.GetKey(KeyCode.DownArrow))
				{
					newTouchPos.y -= TEST_TOUCH_MOVE_SPEED;
				}
				
				touch.UpdateCurrentLocation(newTouchPos);
			}
		}
	}
}
