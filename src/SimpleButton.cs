/*
 * A button that tracks a single touch by its id, showing pressed while that touch is over it, and
 * firing a tap only when the touch is released over the button; while touchEnabled is false, every
 * handler returns at once.
 */
using UnityEngine;
using UnityLib;

public class SimpleButton : TouchableComponent
{
	public ButtonState CurrentState;

	public bool touchEnabled = true;
	protected bool mIsTouchOver = false;
	protected int mActiveTouchId = -1;

	public bool IsTouchOnButton
	{
		get { return mIsTouchOver && touchEnabled; }
	}

	public override void HandleTouchDown(TouchData tData)
	{
		if (!touchEnabled) { return; }
		mIsTouchOver = true;
		mActiveTouchId = tData.TouchId;
		CurrentState = ButtonState.ButtonDown;
		base.HandleTouchDown(tData);
	}

	public override void HandleTouchOut(TouchData tData)
	{
		if (!touchEnabled) { return; }
		// Touches other than the one that pressed the button are ignored here and in the handlers
		// that follow.
		if (tData.TouchId == mActiveTouchId)
		{
			mIsTouchOver = false;
			CurrentState = ButtonState.ButtonUp;
		}
	}

	public override void HandleTouchReturned(TouchData tData)
	{
		if (!touchEnabled) { return; }
		if (tData.TouchId == mActiveTouchId)
		{
			mIsTouchOver = true;
			CurrentState = ButtonState.ButtonDown;
		}
	}

	public override void HandleTouchUp(TouchData tData)
	{
		if (!touchEnabled) { return; }
		if (tData.TouchId == mActiveTouchId)
		{
			// Dragging off and releasing cancels the tap; either way the tracked id is reset to -1
			// so that a new press can start.
			if (mIsTouchOver)
			{
				HandleTouchHit(tData);
			}
			mActiveTouchId = -1;
			mIsTouchOver = false;
			CurrentState = ButtonState.ButtonUp;
			base.HandleTouchUp(tData);
		}
	}

	public virtual void HandleTouchHit(TouchData tData)
	{
		if (!touchEnabled) { return; }
		DispatchTapEvent();
	}

	public override void HandleTouchesUpdated(ITouchDataProvider touchDataProvider)
	{
		if (!touchEnabled) { return; }
	}
}
