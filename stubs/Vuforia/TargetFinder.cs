// Stand-in for the AR SDK's (Vuforia) tracker manager, object tracker and cloud target finder.
// It is a plain stand-in written from the app's callers.
using UnityEngine;

namespace Vuforia
{
	public class TrackerManager
	{
		private static TrackerManager sInstance;
		private ObjectTracker mObjectTracker = new ObjectTracker();

		public static TrackerManager Instance {
			get {
				if (sInstance == null)
					sInstance = new TrackerManager();
				return sInstance;
			}
		}

		public T GetTracker<T>() where T : class
		{
			return mObjectTracker as T;
		}
	}

	public class ObjectTracker
	{
		private TargetFinder mTargetFinder = new TargetFinder();

		public TargetFinder TargetFinder { get { return mTargetFinder; } }
	}

	public class TargetFinder
	{
		public enum InitState { SUCCESS, ERROR }
		public enum UpdateState { NO_MATCH, ERROR }

		public class TargetSearchResult
		{
			public string TargetName;
			public string MetaData;
		}

		// Starts tracking a found cloud target: a new object of the given name carrying an image
		// target named after the result.
		public ImageTargetBehaviour EnableTracking(TargetSearchResult result, string gameObjectName)
		{
			GameObject go = new GameObject(gameObjectName);
			ImageTargetBehaviour target = go.AddComponent<ImageTargetBehaviour>();
			target.TrackableName = result.TargetName;
			return target;
		}
	}
}
