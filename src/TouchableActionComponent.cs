/*
 * Runs an optional action holder on each touch event. Down and up run it after the base handling,
 * while out and returned run it without any base call. An unassigned holder is skipped, and touch
 * updates do nothing.
 */
using UnityEngine;
using UnityLib;

public class TouchableActionComponent : TouchableComponent {


	public BaseActionHolder downAction;
	public BaseActionHolder upAction;
	public BaseActionHolder touchOutAction;
	public BaseActionHolder touchReturnedAction;

	public override void HandleTouchDown( TouchData tData ) {
		base.HandleTouchDown( tData );

		if( downAction != null ) {
			downAction.ExecuteAction();
		}
	}

	public override void HandleTouchUp( TouchData tData ) {
		base.HandleTouchUp( tData );

		if( upAction != null ) {
			upAction.ExecuteAction();
		}
	}

	public override void HandleTouchesUpdated( ITouchDataProvider touchDataProvider ) {}

	public override void HandleTouchOut( TouchData tData ) {

		if( touchOutAction != null ) {
			touchOutAction.ExecuteAction();
		}
	}

	public override void HandleTouchReturned( TouchData tData ) {

		if( touchReturnedAction != null ) {
			touchReturnedAction.ExecuteAction();
		}
	}

}
