/*
 * A variant of the input manager whose handler list also accepts plain IPriorityHandler objects
 * that subscribe to single event kinds with delegates. Handlers are kept sorted by priority, high
 * to low; an IInputHandler entry receives events through its own methods, and any other entry
 * through the delegates stored for it in one of four dictionaries. Registering a delegate inserts
 * its handler into the list if absent, and removing a handler's last delegate of every kind takes
 * it out again, unless it is an IInputHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityLib;

namespace UnityLib.Stash
{
	public abstract class BaseInputManager : IInputManager
	{
		protected List<TouchData> mTouches;
		/// <summary>
		/// Holds IInputHandler and listener-only objects together; the insert in
		/// RegisterInputHandler means an IInputHandler is also an IPriorityHandler.
		/// </summary>
		private List<IPriorityHandler> handlers;
		
		/// <summary>
		/// One delegate per handler and event kind; several listeners for the same handler are
		/// combined into one multicast delegate.
		/// </summary>
		private Dictionary<IPriorityHandler, Func<TouchData, bool>> TouchDownListeners;
		private Dictionary<IPriorityHandler, Action<TouchData>> TouchUpListeners;
		private Dictionary<IPriorityHandler, Action> TouchesUpdatedListeners;
		private Dictionary<IPriorityHandler, Func<TouchData, TouchableComponent, bool>> TouchTransferListeners;
		
		public abstract void UpdateInput();
		
		public BaseInputManager ()
		{
			mTouches = new List<TouchData>();
			handlers = new List<IPriorityHandler>();
			
			TouchDownListeners = new Dictionary<IPriorityHandler, Func<TouchData, bool>>();
			TouchUpListeners = new Dictionary<IPriorityHandler, Action<TouchData>>();
			TouchesUpdatedListeners = new Dictionary<IPriorityHandler, Action>();
			TouchTransferListeners = new Dictionary<IPriorityHandler, Func<TouchData, TouchableComponent, bool>>();
		}
		
		public void RegisterInputHandler(IInputHandler inputHandler)
		{
			float priority = inputHandler.GetPriority();
			
			// Find the index to insert the handler at. They will be sorted by priority, high to low.
			int insertIndex = handlers.Count;
			// A new handler goes before the first one with a strictly lower priority, so equal
			// priorities keep registration order, as in the listener registration below.
			for (int i=0; i < handlers.Count; i++)
			{
				if (handlers[i].GetPriority() < priority)
				{
					insertIndex = i;
					break;
				}
			}
			
			// A handler already present is not detected, so registering it again lists it twice.
			handlers.Insert(insertIndex, inputHandler);
		}
		
		public void RemoveInputHandler(IInputHandler inputHandler)
		{
			int index = handlers.IndexOf(inputHandler);
			if (index < 0)
				throw new ArgumentException("Attempted to remove an input handler which is not registered with this input manager");
			
			// The entry is removed even if delegates are still stored for it in the dictionaries.
			handlers.RemoveAt( index );
		}
		
		public void TransferTouch(int touchId, TouchableComponent touchable)
		{
			bool wasApplied = false;
			TouchData touch = this.GetTouchData(touchId);
			for (int i = 0; i < handlers.Count; i++)
			{
				// Listener-only entries are skipped here, so this path only goes through
				// IInputHandler entries, unlike DispatchTouchTransferEvent.
				IInputHandler inputHandler = handlers[i] as IInputHandler;
				if (inputHandler != null && inputHandler.HandleTouchTransfer(touch, touchable))
				{
					wasApplied = true;
					break;
				}
			}
			
			// Only a transfer to a non-null component is reported when no handler accepted it.
			if (touchable != null && !wasApplied)
			{
				Debug.LogWarning("Transfer of touch to TouchableComponent was unsuccessful");
			}
		}
		
		#region Internal Event Triggers
		
		protected void DispatchTouchDownEvent(TouchData tData)
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				IPriorityHandler handler = handlers[i];
				
				// An IInputHandler is served only by its own method; any delegates registered
				// under it are not invoked, because of the continue below.
				IInputHandler inputHandler = handler as IInputHandler;
				if (inputHandler != null)
				{
					bool handled = inputHandler.HandleTouchDown(tData);
					if (handled) break;
					
					continue;
				}
				
				// A listener-only entry without a touch-down delegate is passed over, since it may
				// be in the list for another event kind.
				if (TouchDownListeners.ContainsKey(handler))
				{
					var listeners = TouchDownListeners[handler];
					
					// For a multicast Func every listener runs, but only the last one's return
					// value decides whether dispatch stops.
					bool handled = listeners.Invoke(tData);
					if (handled) break;
				}
			}
		}
		
		protected void DispatchTouchUpEvent(TouchData tData)
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				IPriorityHandler handler = handlers[i];
				
				IInputHandler inputHandler = handler as IInputHandler;
				if (inputHandler != null)
				{
					// Touch up reaches every entry; there is no early stop.
					inputHandler.HandleTouchUp(tData);
					continue;
				}
				
				if (TouchUpListeners.ContainsKey(handler))
				{
					var listeners = TouchUpListeners[handler];
					
					// Every touch-up listener in the chain runs, in subscription order.
					listeners.Invoke(tData);
				}
			}
		}
		
		protected void DispatchTouchesUpdatedEvent()
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				IPriorityHandler handler = handlers[i];
				
				IInputHandler inputHandler = handler as IInputHandler;
				if (inputHandler != null)
				{
					inputHandler.HandleTouchesUpdated();
					continue;
				}
				
				if (TouchesUpdatedListeners.ContainsKey(handler))
				{
					var listeners = TouchesUpdatedListeners[handler];
					
					listeners.Invoke();
				}
			}
		}
		
		protected void DispatchTouchTransferEvent(TouchData tData, TouchableComponent touchable)
		{
			for (int i = 0; i < handlers.Count; i++)
			{
				IPriorityHandler handler = handlers[i];
				
				IInputHandler inputHandler = handler as IInputHandler;
				if (inputHandler != null)
				{
					// Stops at the first entry that accepts the transfer, whether through the
					// interface or a delegate.
					bool handled = inputHandler.HandleTouchTransfer(tData, touchable);
					if (handled) break;
					
					continue;
				}
				
				if (TouchTransferListeners.ContainsKey(handler))
				{
					var listeners = TouchTransferListeners[handler];
					
					// As with touch down, only the last listener's result counts.
					bool handled = listeners.Invoke(tData, touchable);
					if (handled) break;
				}
			}
		}
		
		#endregion Internal Event Triggers
		
		/// <summary>
		/// Returns null when no current touch has this ID.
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
			{
				throw new ArgumentException("No touch data exists for touch with ID = " + id.ToString());
			}
			
			touch.UpdateCurrentLocation(touchLocation);
		}
		
		/// <summary>
		/// Removes only the first touch with the ID and throws if none matches.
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
			
			throw new ArgumentException("No touch data exists for touch with ID = " + id.ToString());
		}
		
		#region Listener Registration Methods
		
		public void RegisterTouchDownListener(IPriorityHandler handler, Func<TouchData, bool> listener)
		{
			if (!handlers.Contains(handler))
			{
				// FindIndex gives -1 when no entry has a lower priority, which the next line turns
				// into an append: with priorities 5, 2 a new 3 lands at index 1 and a new 1 at
				// index 2.
				int insertIndex = handlers.FindIndex(h => h.GetPriority() < handler.GetPriority());
				handlers.Insert(insertIndex < 0 ? handlers.Count : insertIndex, handler);
			}
			
			if (TouchDownListeners.ContainsKey(handler))
			{
				// Adding to an existing key appends to the multicast chain; adding the same
				// listener twice makes it run twice.
				TouchDownListeners[handler] += listener;
			}
			else
			{
				TouchDownListeners.Add(handler, listener);
			}
		}
		
		public void RemoveTouchDownListener(IPriorityHandler handler, Func<TouchData, bool> listener)
		{
			if (TouchDownListeners.ContainsKey(handler))
			{
				// Removing a listener that is not in the chain leaves the chain unchanged;
				// removing the last one leaves null.
				TouchDownListeners[handler] -= listener;
				
				// If there are no more listeners for the handler, remove it
				if (TouchDownListeners[handler] == null)
				{
					TouchDownListeners.Remove(handler);
					// If this isn't an IInputHandler and has no other listeners, we should remove it
					// from the handler list too, since it may only be added as a result of its listeners
					if (handlers.Contains(handler) && !(handler is IInputHandler) && !HasListeners(handler))
					{
						handlers.Remove(handler);
					}
				}
			}
			else
			{
				// A handler with no touch-down delegate, including one never registered, only logs
				// a warning.
				Debug.LogWarning("Attempting to remove touch down listener for an unregistered handler class.");
			}
		}
		
		public void RegisterTouchUpListener(IPriorityHandler handler, Action<TouchData> listener)
		{
			if (!handlers.Contains(handler))
			{
				// Same priority insertion as for touch-down listeners; a handler already in the
				// list keeps its place.
				int insertIndex = handlers.FindIndex(h => h.GetPriority() < handler.GetPriority());
				handlers.Insert(insertIndex < 0 ? handlers.Count : insertIndex, handler);
			}
			
			if (TouchUpListeners.ContainsKey(handler))
			{
				TouchUpListeners[handler] += listener;
			}
			else
			{
				TouchUpListeners.Add(handler, listener);
			}
		}
		
		public void RemoveTouchUpListener(IPriorityHandler handler, Action<TouchData> listener)
		{
			if (TouchUpListeners.ContainsKey(handler))
			{
				TouchUpListeners[handler] -= listener;
				
				// If there are no more listeners for the handler, remove it
				if (TouchUpListeners[handler] == null)
				{
					TouchUpListeners.Remove(handler);
					// If this isn't an IInputHandler and has no other listeners, we should remove it
					// from the handler list too, since it may only be added as a result of its listeners
					if (handlers.Contains(handler) && !(handler is IInputHandler) && !HasListeners(handler))
					{
						handlers.Remove(handler);
					}
				}
			}
			else
			{
				// Nothing is thrown here, unlike RemoveInputHandler.
				Debug.LogWarning("Attempting to remove touch up listener for an unregistered handler class.");
			}
		}
		
		public void RegisterTouchesUpdatedListener(IPriorityHandler handler, Action listener)
		{
			if (!handlers.Contains(handler))
			{
				int insertIndex = handlers.FindIndex(h => h.GetPriority() < handler.GetPriority());
				handlers.Insert(insertIndex < 0 ? handlers.Count : insertIndex, handler);
			}
			
			if (TouchesUpdatedListeners.ContainsKey(handler))
			{
				TouchesUpdatedListeners[handler] += listener;
			}
			else
			{
				TouchesUpdatedListeners.Add(handler, listener);
			}
		}
		
		public void RemoveTouchesUpdatedListener(IPriorityHandler handler, Action listener)
		{
			if (TouchesUpdatedListeners.ContainsKey(handler))
			{
				TouchesUpdatedListeners[handler] -= listener;
				
				// If there are no more listeners for the handler, remove it
				if (TouchesUpdatedListeners[handler] == null)
				{
					TouchesUpdatedListeners.Remove(handler);
					// If this isn't an IInputHandler and has no other listeners, we should remove it
					// from the handler list too, since it may only be added as a result of its listeners
					if (handlers.Contains(handler) && !(handler is IInputHandler) && !HasListeners(handler))
					{
						handlers.Remove(handler);
					}
				}
			}
			else
			{
				Debug.LogWarning("Attempting to remove touches updated listener for an unregistered handler class.");
			}
		}
		
		/// <summary>
		/// A true result from these listeners stops DispatchTouchTransferEvent, so lower-priority
		/// entries then see no transfer.
		/// </summary>
		public void RegisterTouchTransferListener(IPriorityHandler handler, Func<TouchData, TouchableComponent, bool> listener)
		{
			if (!handlers.Contains(handler))
			{
				int insertIndex = handlers.FindIndex(h => h.GetPriority() < handler.GetPriority());
				handlers.Insert(insertIndex < 0 ? handlers.Count : insertIndex, handler);
			}
			
			if (TouchTransferListeners.ContainsKey(handler))
			{
				TouchTransferListeners[handler] += listener;
			}
			else
			{
				TouchTransferListeners.Add(handler, listener);
			}
		}
		
		public void RemoveTouchTransferListener(IPriorityHandler handler, Func<TouchData, TouchableComponent, bool> listener)
		{
			if (TouchTransferListeners.ContainsKey(handler))
			{
				TouchTransferListeners[handler] -= listener;
				
				// If there are no more listeners for the handler, remove it
				if (TouchTransferListeners[handler] == null)
				{
					TouchTransferListeners.Remove(handler);
					// If this isn't an IInputHandler and has no other listeners, we should remove it
					// from the handler list too, since it may only be added as a result of its listeners
					if (handlers.Contains(handler) && !(handler is IInputHandler) && !HasListeners(handler))
					{
						handlers.Remove(handler);
					}
				}
			}
			else
			{
				Debug.LogWarning("Attempting to remove touch transfer listener for an unregistered handler class.");
			}
		}
		
		/// <summary>
		/// True while the handler still has a delegate for any of the four event kinds.
		/// </summary>
		private bool HasListeners(IPriorityHandler handler)
		{
			return TouchDownListeners.ContainsKey(handler) || TouchUpListeners.ContainsKey(handler) ||
				TouchesUpdatedListeners.ContainsKey(handler) || TouchTransferListeners.ContainsKey(handler);
		}
		
		#endregion Listener Registration Methods
	}
}
