/*
 * Makes the object follow one touch in x and y, keeping the offset between the touch and the
 * object captured at touch-down. On release, a tap is fired if the touch ended within
 * TAP_TOLERANCE of its origin on both axes.
 */
using UnityEngine;
using UnityLib;

public class Draggable : TouchableComponent {

	private static float TAP_TOLERANCE = 5;

	protected int mActiveTouchId;
	protected Vector3 mDragOffset;

	void Awake() {
		mActiveTouchId = -1;
		mDragOffset = Vector3.zero;
	}

	public override void HandleTouchDown( TouchData tData ) {
		mDragOffset = tData.CurLocation - this.transform.position;
		mActiveTouchId = tData.TouchId;

		base.HandleTouchDown( tData );
	}

    public override void HandleTouchUp( TouchData tData ) {
  		// Only the touch that last went down is handled. Releases of other ids are ignored,
  		// including the base handling.
  		if( tData.TouchId == mActiveTouchId ) {
			base.HandleTouchUp( tData );

			if( MathHelper.Approximately( tData.TouchOrigin.x, tData.CurLocation.x, TAP_TOLERANCE )  &&
				MathHelper.Approximately( tData.TouchOrigin.y, tData.CurLocation.y, TAP_TOLERANCE ) ) {

				DispatchTapEvent();
			}

			mActiveTouchId = -1;
			mDragOffset = Vector3.zero;
		}
	}

	public override void HandleTouchesUpdated( ITouchDataProvider touchDataProvider ) {
		if( mActiveTouchId >= 0 ) {

			TouchData activeTData = touchDataProvider.GetTouchDataById( mActiveTouchId );

			Vector3 pos = this.transform.position;
			Vector3 curLocation = activeTData.CurLocation;
			// z is left unchanged. Example: grabbed 1 unit right of the object's center, a touch
			// at x=5 places the object at x=4.
			pos.x = curLocation.x - mDragOffset.x;
			pos.y = curLocation.y - mDragOffset.y;
			this.transform.position = pos;
		}
	}

	public override void HandleTouchOut( TouchData tData ) {}
	public override void HandleTouchReturned( TouchData tData ) {}
}
