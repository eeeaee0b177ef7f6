// Stand-in for Vuforia's TrackableBehaviour and ITrackableEventHandler: the device's tracker is not here, so the
// host says when the camera sees or loses the target (SetStatus), and the registered handlers hear of it.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status { NOT_FOUND = -1, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

		private readonly List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

		public Status CurrentStatus { get; private set; }

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { mHandlers.Add(handler); }

		public void SetStatus(Status status)
		{
			Status previous = CurrentStatus;
			CurrentStatus = status;
			foreach (ITrackableEventHandler handler in mHandlers.ToArray()) handler.OnTrackableStateChanged(previous, status);
		}
	}
}
