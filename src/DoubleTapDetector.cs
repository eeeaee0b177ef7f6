/*
 * Detects double taps on the sibling TouchableComponent. Awake registers a tap handler on it, and
 * when two taps by Time.time land less than a third of a second apart, every registered double-tap
 * callback is invoked with that component.
 */
using UnityEngine;
using UnityLib;

[RequireComponent(typeof(TouchableComponent))]
public class DoubleTapDetector : MonoBehaviour {


  	private TouchableComponent touchProvider;

	private System.Action<TouchableComponent> mDoubleTapHandlers;
  	private float lastTap;
  	private float doubleTapTolerance = 1 / 3f;


	void Awake(){

		touchProvider = gameObject.GetComponent<TouchableComponent>();

		touchProvider.AddTapHandler( this.HandleTap );
	}

	void HandleTap( TouchableComponent tappable ){
		// Example: taps at 2.0 s and 2.25 s differ by 0.25 < 0.333, so a double tap fires. lastTap
		// is updated on every tap, so a third tap at 2.5 s fires again.
		if( Time.time - lastTap < doubleTapTolerance ){
			DispatchDoubleTapEvent();
		}

		lastTap = Time.time;
	}

	// Dispatch our doubletap event to the handler
	protected virtual void DispatchDoubleTapEvent(){
		if( mDoubleTapHandlers != null ){
			mDoubleTapHandlers( touchProvider );
		}
	}

	public void AddDoubleTapHandler( System.Action<TouchableComponent> handler ){
		mDoubleTapHandlers += handler;
	}

	public void RemoveDoubleTapHandler( System.Action<TouchableComponent> handler ){
		mDoubleTapHandlers -= handler;
	}
}
