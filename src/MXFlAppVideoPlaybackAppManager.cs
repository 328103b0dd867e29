using UnityEngine;

/// <summary>
/// App manager of the video playback content. Only a type here: FlAppHandleVideoPlayback names it
/// in a field and nothing calls it.
/// </summary>
public class MXFlAppVideoPlaybackAppManager : MonoBehaviour {
}
