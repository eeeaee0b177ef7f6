/*
 * Moves the object with one touch and scales and rotates it with two. Touch ids and their offsets
 * from the object are kept in parallel lists. When the first two touches change, the next update
 * re-captures the offsets, scale, rotation and the two-finger distance and angle, and the gesture
 * is then applied relative to that baseline. The first touch is the anchor the object is scaled
 * and rotated around. A tap fires on release only for a lone touch that never moved beyond the tap
 * tolerance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityLib;

public class Manipulatable : TouchableComponent {

	private static float DEFAULT_TAP_TOLERANCE = 5f;

	protected List<int> mActiveTouchIds;
    protected List<int> ActiveTouchIds
    {
        get { return mActiveTouchIds; }
    }
	/// <summary>
	/// Parallel to mActiveTouchIds: entry i is touch i's location minus the object position,
	/// captured at touch-down and flattened in z on reset.
	/// </summary>
	protected List<Vector3> mTouchOriginOffsets;

	protected Vector3 mOriginalScale;
	protected float mOriginalRotationZ;
	protected float mOriginalTouchDistance;
	protected float mOriginalTouchAngleDeg;
	
	/// <summary>
	/// Pending request for ResetTouchOrigins. It is set when a second touch arrives or when one of
	/// the first two touches lifts.
	/// </summary>
	protected bool mShouldResetTouchOrigins;

	/// <summary>
	/// Id of the touch that can still become a tap, or -1 once it moves too far or another touch
	/// joins.
	/// </summary>
	protected int mTapTouchId;
	protected float mTapTolerance;
	/// <summary>
	/// Kept squared so the update can compare against sqrMagnitude.
	/// </summary>
	protected float mTapToleranceSqr;

    public float minimumScale;
	public float maximumScale = float.MaxValue;

	private bool mScaleZ = true;

    public void SetZScaling( bool shouldScale ) {
        mScaleZ = shouldScale;
    }

	public void SetTapTolerance( float tapTolWorld ) {
		mTapTolerance = tapTolWorld;
		mTapToleranceSqr = mTapTolerance * mTapTolerance;
	}

	protected virtual void Awake() {
		mActiveTouchIds = new List<int>();
		mTouchOriginOffsets = new List<Vector3>();

		mShouldResetTouchOrigins = false;
		mTapTouchId = -1;
		SetTapTolerance( DEFAULT_TAP_TOLERANCE );
	}

	public override void HandleTouchDown( TouchData tData ) {
		base.HandleTouchDown( tData );

		mActiveTouchIds.Add( tData.TouchId );
		mTouchOriginOffsets.Add( tData.CurLocation - this.transform.position );

		// A single touch may become a tap. A second touch cancels the tap and requests a reset, so
		// the pinch starts from the current positions.
		if( mNumTouches == 1 ) {
			mTapTouchId = tData.TouchId;
		}

		if( mNumTouches >= 2 ) {
			mTapTouchId = -1;
			mShouldResetTouchOrigins = true;
		}
	}

	protected void ResetTouchOrigins( ITouchDataProvider touchDataProvider ) {

		// Uses the current touch locations, so the gesture continues from the present pose without
		// a jump.
		for( int i = 0; i < mNumTouches; ++i ) {
			TouchData tData = touchDataProvider.GetTouchDataById( mActiveTouchIds[i] );
			// tData.CurLocation.z can be != from this.transform.position.z
			var originOffset = tData.CurLocation - this.transform.position;
			originOffset.z = 0f;
			mTouchOriginOffsets[i] = originOffset;
		}
	
		mOriginalScale = this.transform.localScale;
		mOriginalRotationZ = this.transform.rotation.eulerAngles.z;
		if( mNumTouches >= 2 ) {
			// Distance and angle of the second touch relative to the first. Example: offsets (0,0)
			// and (3,4) give a distance of 5 and about 53.1 degrees.
			var originDist = mTouchOriginOffsets[1]-mTouchOriginOffsets[0];
			originDist.z = 0f;
			mOriginalTouchDistance = originDist.magnitude;
			mOriginalTouchAngleDeg = Mathf.Rad2Deg * Mathf.Atan2( originDist.y, originDist.x );
		}
	}

    public override void HandleTouchUp( TouchData tData ) {

		int idx = mActiveTouchIds.IndexOf( tData.TouchId );
		if( idx < 0 ) {
			throw new System.ArgumentException( "Received TouchUp event from a touch not associated with this object" );
		}

		// Map single taps to tap events
        if( tData.TouchId == mTapTouchId ) {
            DispatchTapEvent();
        }

		// Check if touch offsets need to be reset
		if( idx == 0 || idx == 1 ) {
			mShouldResetTouchOrigins = true;
		}

		mActiveTouchIds.RemoveAt( idx );
		mTouchOriginOffsets.RemoveAt( idx );

        base.HandleTouchUp( tData );
    }

	public override void HandleTouchesUpdated( ITouchDataProvider touchDataProvider ) {

		if( mShouldResetTouchOrigins ) {
			ResetTouchOrigins( touchDataProvider );
			mShouldResetTouchOrigins = false;
		}

		if( mNumTouches == 1 ) {
			TouchData tData = touchDataProvider.GetTouchDataById( mActiveTouchIds[0] );

			Vector3 pos = this.transform.position;
			Vector3 curLocation = tData.CurLocation;
			pos.x = curLocation.x - mTouchOriginOffsets[0].x;
			pos.y = curLocation.y - mTouchOriginOffsets[0].y;

			this.transform.position = pos;

			if( mTapTouchId == mActiveTouchIds[0] ) {
				Vector3 delta = new Vector3( tData.CurLocation.x - tData.TouchOrigin.x, tData.CurLocation.y - tData.TouchOrigin.y, 0 );
				// Example: with the default tolerance of 5, moving 3 right and 4 up gives a
				// squared length of 25, which reaches 25 and cancels the tap.
				if( delta.sqrMagnitude >= mTapToleranceSqr ) {
					mTapTouchId = -1;
				}
			}

		} else if( mNumTouches > 1 ) {

			TouchData tData0 = touchDataProvider.GetTouchDataById( mActiveTouchIds[0] );
			TouchData tData1 = touchDataProvider.GetTouchDataById( mActiveTouchIds[1] );

			// Calculate scale factor
			var curTouchDist = tData1.CurLocation - tData0.CurLocation;
			curTouchDist.z = 0f;


			// Scale is relative to the distance at reset. Example: a distance growing from 5 to 10
			// doubles mOriginalScale.
			float scaleRatio = curTouchDist.magnitude / mOriginalTouchDistance;
			Vector3 newScale = mOriginalScale;
			if (mScaleZ)
				newScale.Scale( new Vector3( scaleRatio, scaleRatio, scaleRatio ) );
			else
				newScale.Scale( new Vector3(scaleRatio, scaleRatio, 1f ) ); 

			float clampedNewScaleX = Mathf.Clamp( newScale.x, minimumScale, maximumScale );
			float clampedNewScaleY = Mathf.Clamp( newScale.y, minimumScale, maximumScale );
            newScale = new Vector3( clampedNewScaleX, clampedNewScaleY, mScaleZ ? Mathf.Clamp( newScale.z, minimumScale, maximumScale ) : newScale.z );
			// scaleRatio is recomputed from the clamped x, so the anchor offset below changes only
			// as much as the object did.
			scaleRatio = newScale.x / mOriginalScale.x;
			this.transform.localScale = newScale;

			// Calculate rotation factor
			float touchAngleDeg = Mathf.Rad2Deg * Mathf.Atan2( curTouchDist.y, curTouchDist.x );
			float rollAngleDeg = touchAngleDeg - mOriginalTouchAngleDeg;

			Vector3 eulerAngles = this.transform.rotation.eulerAngles;
			eulerAngles.z = mOriginalRotationZ + rollAngleDeg;
			// Rebuilt from Euler angles, with only z changed by the angle the finger pair has
			// turned.
			this.transform.rotation = new Quaternion() { eulerAngles = eulerAngles };

			// Reorigin rotation to be about the anchor finger
			Vector3 newPos = this.transform.position;

			// Reorigin Scale as a spread-out/compress-in from anchor finger
			float originalTouchOriginAngle = Mathf.Atan2( mTouchOriginOffsets[0].y, mTouchOriginOffsets[0].x );
			// Rotates and scales touch 0's stored offset by the same amounts, then places the
			// object so that touch 0 stays over the same point of the object.
			float curTouchOriginAngle = originalTouchOriginAngle + Mathf.Deg2Rad * rollAngleDeg;
			float curTouchOriginMag = (mTouchOriginOffsets[0].magnitude) * scaleRatio;
			newPos.x = tData0.CurLocation.x - (curTouchOriginMag * Mathf.Cos( curTouchOriginAngle ));
			newPos.y = tData0.CurLocation.y - (curTouchOriginMag * Mathf.Sin( curTouchOriginAngle ));

			this.transform.position = newPos;
		}
	}

	public override void HandleTouchOut( TouchData tData ) {}

	public override void HandleTouchReturned( TouchData tData ) {}
}
