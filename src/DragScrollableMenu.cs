/*
 * Extends ScrollableMenu so that a touch ends up scrolling the menu, dragging an item off it, or
 * clicking an item. Touch-down records the touch origin and the starting scroll, turns scrolling
 * off and marks the touch unresolved. Each update first scrolls by the active touch's offset if
 * scrolling is enabled. It then resolves unresolved touches by comparing their movement across and
 * along the scroll axis with DragItemTolerance and MenuDragTolerance. Touch-up turns a
 * still-unresolved touch into an item click and, when DragFling is set, starts a slide using a
 * fling force measured against the offsets saved each FixedUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityLib;

public class DragScrollableMenu : ScrollableMenu {

	/// <summary>
	/// True only after the active touch has been resolved as a scroll. UpdateScrolling does nothing
	/// while it is false.
	/// </summary>
	private bool mDragScrollEnabled;

	/// <summary>
	/// Id of the latest touch that went down. It is set to -1 when that touch lifts, which stops
	/// UpdateScrolling.
	/// </summary>
	protected int mActiveTouchId;
	protected Vector3 mDisplaySpaceTouchOrigin;
	protected Vector3 mMenuSpaceTouchOrigin;
	protected Vector3 mStartingScroll;
	/// <summary>
	/// Last scroll position set by UpdateScrolling, used as the starting point of the fling slide
	/// on touch-up.
	/// </summary>
	protected Vector3 mEndingScroll;

	protected List<int> mAllTouchIds;
	/// <summary>
	/// Touch ids not yet classified as a scroll or an item drag. An id leaves this list once either
	/// tolerance is crossed or the touch lifts.
	/// </summary>
	protected List<int> mUnresolvedTouchIds;

	public float MenuDragTolerance;
	public float DragItemTolerance;
	public float FlingMultiplier = 10f;
	public bool DragFling;
	/// <summary>
	/// Change in offset since the last FixedUpdate, summed over both axes, taken as previous minus
	/// current.
	/// </summary>
	public float mFlingForce;
	private float mHorOffset, mVerOffset;
	private float mPrevHorOffset, mPrevVerOffset;



	override protected void Awake() {
		base.Awake();

		mAllTouchIds = new List<int>();
		mUnresolvedTouchIds = new List<int>();
	}



	/// <summary>
	/// Only the current active touch can switch scrolling on or off. Calls with any other id are
	/// ignored.
	/// </summary>
	public void EnableScrollingForTouchId( int touchId ) {
		if( mActiveTouchId == touchId ) {
			mDragScrollEnabled = true;
		}
	}

	public void DisableScrollingForTouchId( int touchId ) {
		if( mActiveTouchId == touchId ) {
			mDragScrollEnabled = false;
		}
	}

	/// <summary>
	/// Same as the five-argument overload with a touch id of -1.
	/// </summary>
	protected GameObject DragMenuItemOff( GameObject dragItem, Vector3 dragLocation, Transform newParent, int newLayer ) {
		return DragMenuItemOff( dragItem, dragLocation, newParent, newLayer, -1 );
	}

	/// <summary>
	/// Extracts the item under newParent on newLayer and moves it to dragLocation. It then calls
	/// ForfeitTouches with the item's TouchableComponent and touchId, and throws if the item has no
	/// such component.
	/// </summary>
	protected GameObject DragMenuItemOff( GameObject dragItem, Vector3 dragLocation, Transform newParent, int newLayer, int touchId ) {
		GameObject newDragObj = ExtractMenuItem( dragItem, newParent, newLayer );
		TouchableComponent tc = newDragObj.GetComponent<TouchableComponent>();
		if( tc == null ) {
			throw new System.Exception("Cannot drag this menu item off because it is not a TouchableComponent, and cannot handle dragging");
		}

		newDragObj.transform.position = dragLocation;
		ForfeitTouches( tc, touchId );

		return newDragObj;
	}

	/// <summary>
	/// Like DragMenuItemOff, but the touch is handed to a separate substitute object. The menu item
	/// is removed first, and only when shouldRemoveMenuItem is true. Throws if the substitute has
	/// no TouchableComponent.
	/// </summary>
	protected void DragMenuItemSubstituteOff( GameObject menuItem, GameObject substitute, int touchId, bool shouldRemoveMenuItem ) {
		if( shouldRemoveMenuItem ) {
			RemoveMenuItem( menuItem );
		}

		TouchableComponent tc = substitute.GetComponent<TouchableComponent>();
		if( tc == null ) {
			throw new System.Exception("Cannot drag this menu item off because it is not a TouchableComponent, and cannot handle dragging");
		}

		ForfeitTouches( tc, touchId );
	}

	protected virtual void UpdateScrolling( ITouchDataProvider touchDataProvider ) {
		if( mActiveTouchId < 0 || !mDragScrollEnabled ) {
			return;
		}
		TouchData tData = touchDataProvider.GetTouchDataById( mActiveTouchId );

		if (ScrollOrientation == Orientation.Horizontal ) {

			// Offsets are measured in the menu camera's world space. Both the current touch and
			// its origin are projected to the screen with MenuTouchCamera and back out with
			// MenuCamera before they are subtracted.
			Vector3 pNew = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( tData.CurLocation ) );
			Vector3 pOld = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( mDisplaySpaceTouchOrigin ) );

			mHorOffset = pNew.x - pOld.x;
			mVerOffset = 0f;
			
		} else if ( ScrollOrientation == Orientation.Vertical ) {

			Vector3 pNew = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( tData.CurLocation ) );
			Vector3 pOld = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( mDisplaySpaceTouchOrigin ) );
			
			mVerOffset = pNew.y - pOld.y;
			mHorOffset = 0f;

		} else if ( ScrollOrientation == Orientation.HorizontalSlant) {
			Vector3 pNew = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( tData.CurLocation ) );
			Vector3 pOld = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( mDisplaySpaceTouchOrigin ) );
			
			mHorOffset = pNew.x - pOld.x;
			mVerOffset = pNew.y - pOld.y;
			
		}
		// Example: a previous horizontal offset of 2.0 and a current one of 2.5 give a fling force
		// of -0.5.
		mFlingForce = mPrevHorOffset - mHorOffset + mPrevVerOffset - mVerOffset;
		// The scroll is always the starting scroll plus the total offset since touch-down, not an
		// incremental step.
		mEndingScroll = new Vector3 (mStartingScroll.x + mHorOffset, mStartingScroll.y + mVerOffset, mStartingScroll.z);
		SetMenuScroll( mStartingScroll.x + mHorOffset, mStartingScroll.y + mVerOffset );
	}

	/// <summary>
	/// Saves the offsets at the fixed timestep, so mFlingForce measures motion since the last
	/// physics step.
	/// </summary>
	void FixedUpdate(){
		mPrevHorOffset = mHorOffset;
		mPrevVerOffset = mVerOffset;
	}

	public override void HandleTouchDown( TouchData tData ) {
		base.HandleTouchDown( tData );

		mActiveTouchId = tData.TouchId;
		mDisplaySpaceTouchOrigin = tData.CurLocation;
		mMenuSpaceTouchOrigin = MenuCamera.ScreenToWorldPoint( MenuTouchCamera.WorldToScreenPoint( mDisplaySpaceTouchOrigin ) );
		mStartingScroll = CurrentScroll;

		// Scrolling stays off until HandleTouchesUpdated sees enough movement along the scroll
		// axis.
		DisableScrollingForTouchId( tData.TouchId );

		mAllTouchIds.Add( tData.TouchId );
		mUnresolvedTouchIds.Add( tData.TouchId );

		iTween.Stop( MenuCamera.gameObject );
	}

	public override void HandleTouchesUpdated( ITouchDataProvider touchDataProvider ) {

		// Runs before classification, so a touch enabled during this pass starts scrolling on the
		// next update.
		UpdateScrolling( touchDataProvider );

		// check for each unresolved touch whether or not it is committed to 
		for( int i = 0; i < mUnresolvedTouchIds.Count; ++i ) {

			TouchData tData = touchDataProvider.GetTouchDataById( mUnresolvedTouchIds[i] );
			Vector3 moveVec = tData.GetTotalMovement();
			float perpComponent = GetScrollPerpendicularComponent( ref moveVec );
			float scrollComponent = GetScrollComponent( ref moveVec );

			// The perpendicular check comes first, so a touch that crosses both tolerances in the
			// same update becomes an item drag. Example: with DragItemTolerance 1, a movement of
			// 1.2 across and 3 along is treated as a drag.
			if( Mathf.Abs( perpComponent) >= DragItemTolerance ) {
				// This touch is committed to a different touch interaction, send touchdownEvents to those menu items
				mUnresolvedTouchIds.RemoveAt( i );
				// Steps back so the element that shifted into slot i is not skipped.
				--i;

				// The item is looked up at the point where the touch began, not where it is now.
				Vector3 touchOriginScreen = MenuTouchCamera.WorldToScreenPoint( tData.TouchOrigin );
				GameObject touchedMenuObj = GetMenuObjectAtScreenPoint( touchOriginScreen.x, touchOriginScreen.y );

				if( touchedMenuObj != null ) {
					HandleMenuItemDragStart( touchedMenuObj, tData );
				}
			} else if( Mathf.Abs( scrollComponent ) >= MenuDragTolerance ) {

				// This touch is committed to scrolling the menu, enable scrolling for this touch
				mUnresolvedTouchIds.RemoveAt( i );
				--i;

				EnableScrollingForTouchId( tData.TouchId );
			}

		} // for all active touches

	}

	public override void HandleTouchUp( TouchData tData ) {
		base.HandleTouchUp( tData );

		/* No matter what, if the touch ID matches an active tap controlled by this menu, then
			the active touch becomes a no-op */
		if( tData.TouchId == mActiveTouchId ) {
			mActiveTouchId = -1;
			mDisplaySpaceTouchOrigin = Vector3.zero;
		}
		mAllTouchIds.Remove( tData.TouchId );

		// A touch still unresolved at release never crossed either tolerance, so it counts as a
		// click on the item under its end point.
		int unresolvedIdx = mUnresolvedTouchIds.IndexOf( tData.TouchId );
		if ( unresolvedIdx >= 0 ) {
			// This was a single-tap event
			mUnresolvedTouchIds.Remove( tData.TouchId );

			Vector3 screenEndpoint = MenuTouchCamera.WorldToScreenPoint( tData.CurLocation );
			GameObject touchedMenuObj = GetMenuObjectAtScreenPoint( screenEndpoint.x, screenEndpoint.y );
			if( touchedMenuObj != null ) {

				HandleMenuItemClick( touchedMenuObj );
			}
		}
		// The slide starts from the last scroll position, using the fling force and
		// FlingMultiplier.
		if (DragFling && mDragScrollEnabled)
			SetMenuSlide (mEndingScroll.x, mEndingScroll.y, mFlingForce, FlingMultiplier);
	}

	public override void HandleTouchOut( TouchData tData ) {}

	public override void HandleTouchReturned( TouchData tData ) {}

	protected virtual void HandleMenuItemDragStart( GameObject menuObj, TouchData touchData ) {}

	protected virtual void HandleMenuItemClick( GameObject menuObj ) {}
}
