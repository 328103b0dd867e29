// Stand-in for the AR SDK's (Vuforia) cloud recognition component and its event handler
// interface. It is a plain stand-in written from the app's callers: no cloud service is asked;
// the host reports a found target with CloudRecoBehaviour.Recognize.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ICloudRecoEventHandler
	{
		void OnInitialized();
		void OnInitError(TargetFinder.InitState initError);
		void OnUpdateError(TargetFinder.UpdateState updateError);
		void OnStateChanged(bool scanning);
		void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
	}

	public class CloudRecoBehaviour : MonoBehaviour
	{
		public string AccessKey = "";
		public string SecretKey = "";
		public bool CloudRecoEnabled = true;

		private List<ICloudRecoEventHandler> mHandlers = new List<ICloudRecoEventHandler>();

		// The stand-in is "up" at once, so a new handler is told so right away.
		public void RegisterEventHandler(ICloudRecoEventHandler handler)
		{
			mHandlers.Add(handler);
			handler.OnInitialized();
		}

		// Host hook: the cloud service found a target. Every cloud recognizer in the scene that is
		// enabled, on an active object and scanning hands the result to its handlers.
		public static void Recognize(string targetName, string metaData)
		{
			Object[] found = FindObjectsOfType(typeof(CloudRecoBehaviour));
			foreach (Object o in found) {
				CloudRecoBehaviour reco = o as CloudRecoBehaviour;
				if (reco == null || !reco.enabled || !reco.gameObject.activeInHierarchy || !reco.CloudRecoEnabled)
					continue;
				TargetFinder.TargetSearchResult result = new TargetFinder.TargetSearchResult();
				result.TargetName = targetName;
				result.MetaData = metaData;
				foreach (ICloudRecoEventHandler handler in new List<ICloudRecoEventHandler>(reco.mHandlers))
					handler.OnNewSearchResult(result);
			}
		}
	}
}
