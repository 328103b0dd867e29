// Stand-in for the AR SDK's (Vuforia) trackable components and tracking event interfaces. It is
// a plain stand-in written from the app's callers: the host reports a target found or lost with
// TrackableBehaviour.SetFound.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public interface ITrackerEventHandler
	{
		void OnInitialized();
		void OnTrackablesUpdated();
	}

	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status { UNKNOWN, NOT_FOUND, DETECTED, TRACKED }

		public string TrackableName = "";

		private Status mStatus = Status.UNKNOWN;
		private List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

		public Status CurrentStatus { get { return mStatus; } }

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			mHandlers.Add(handler);
		}

		// Host hook: the tracker found (TRACKED) or lost (NOT_FOUND) this target. The handlers are
		// told on every call, also when the status stays the same.
		public void SetFound(bool found)
		{
			Status previous = mStatus;
			mStatus = found ? Status.TRACKED : Status.NOT_FOUND;
			foreach (ITrackableEventHandler handler in new List<ITrackableEventHandler>(mHandlers))
				handler.OnTrackableStateChanged(previous, mStatus);
		}
	}

	public class ImageTargetBehaviour : TrackableBehaviour
	{
	}
}
