/*
 * Keeps a priority-ordered list of input handlers and the touches currently down, and sends touch
 * events to the handlers. A subclass's UpdateInput adds and removes entries in mTouches and calls
 * the Dispatch methods; touch down and touch transfer stop at the first handler that returns true,
 * while touch up, touches updated and mouse move reach every handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityLib;

namespace UnityLib
{
	public abstract class BaseInputManager : IInputManager
	{
		private List<IInputHandler> mInputHandlers;
		protected List<TouchData> mTouches;
		
		public abstract void UpdateInput();
		
		public BaseInputManager ()
		{
			mTouches = new List<TouchData>();
			mInputHandlers = new List<IInputHandler>();
		}
		
		public void RegisterInputHandler(IInputHandler inputHandler) 
		{
			float priority = inputHandler.GetPriority();
			
			// Find the index to insert the handler at. They will be sorted by priority, high to low.
			int insertIndex = mInputHandlers.Count;
			// Ties keep registration order because only a strictly lower priority takes the slot:
			// with priorities 5, 3, 3, 1, a new 3 goes at index 3, before the 1.
			for (int i=0; i < mInputHandlers.Count; i++)
			{
				if (mInputHandlers[i].GetPriority() < priority)
				{
					insertIndex = i;
					break;
				}
			}
			
			// Nothing checks for an existing entry, so a handler registered twice is listed, and
			// called, twice.
			mInputHandlers.Insert(insertIndex, inputHandler);
		}
		
		public void RemoveInputHandler(IInputHandler inputHandler)
		{
			int index = mInputHandlers.IndexOf(inputHandler);
			if (index < 0)
				throw new ArgumentException("Attempted to remove an input handler which is not registered with this input manager");
			
			// Only the first matching entry is removed.
			mInputHandlers.RemoveAt( index );
		}
		
		public void TransferTouch(int touchId, TouchableComponent touchable) 
		{
			bool wasApplied = false;
			// This is null if no current touch has this ID, and is passed to the handlers as is.
			TouchData touch = this.GetTouchData(touchId);
			for (int i = 0; i < mInputHandlers.Count; i++)
			{
				if (mInputHandlers[i].HandleTouchTransfer(touch, touchable))
				{
					wasApplied = true;
					break;
				}
			}
			
			// A failed transfer is only reported when a target component was given.
			if (touchable != null && !wasApplied)
			{
				Debug.LogWarning("Transfer of touch to TouchableComponent was unsuccessful");
			}
		}
		
		#region Internal Event Triggers
		
		protected void DispatchTouchDownEvent(TouchData tData)
		{
			for (int i = 0; i < mInputHandlers.Count; i++)
			{
				if (mInputHandlers[i].HandleTouchDown(tData))
					break;
			}
		}
		
		protected void DispatchTouchUpEvent(TouchData tData)
		{
			for (int i = 0; i < mInputHandlers.Count; i++)
			{
				mInputHandlers[i].HandleTouchUp(tData);
			}
		}
		
		protected void DispatchTouchesUpdatedEvent()
		{
			for (int i = 0; i < mInputHandlers.Count; i++)
			{
				mInputHandlers[i].HandleTouchesUpdated();
			}
		}
		
		protected void DispatchTouchTransferEvent(TouchData tData, TouchableComponent touchable)
		{
			for (int i = 0; i < mInputHandlers.Count; i++)
			{
				if (mInputHandlers[i].HandleTouchTransfer(tData, touchable))
					break;
			}
		}
		
		protected void DispatchMouseMove(TouchData tData)
		{
			for (int i = 0; i < mInputHandlers.Count; i++)
			{
				mInputHandlers[i].HandleMouseMove(tData);
			}
		}
		
		#endregion Internal Event Triggers
		
		
		/// <summary>
		/// Linear search over the current touches; returns null for an unknown ID.
		/// </summary>
		public TouchData GetTouchData(int id)
		{
			for (int i= 0; i < mTouches.Count; i++)
			{
				if (mTouches[i].TouchId == id)
				{
					return mTouches[i];
				}
			}
			
			return null;
		}
		
		protected void UpdateDataForTouch(int id, Vector3 touchLocation) 
		{
			TouchData touch = GetTouchData(id);
			if (touch == null)
				throw new ArgumentException("No touch data exists for touch with ID = " + id.ToString());
			
			touch.UpdateCurrentLocation(touchLocation);
		}
		
		/// <summary>
		/// Unlike GetTouchData, this throws when the ID is not present.
		/// </summary>
		protected void RemoveTouchById(int id) 
		{
			for (int i = 0; i < mTouches.Count; i++)
			{
				if (mTouches[i].TouchId == id)
				{
					mTouches.RemoveAt(i);
					return;
				}
			}
			throw new ArgumentException("Cannot No touch data exists for touch with ID = " + id.ToString());
		}
	}
}
