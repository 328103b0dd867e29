/*
 * Tap-handling component that only declares fields: a playback manager, a UI event handler, tap
 * timestamps and a 0.1-second tap interval.
 */
using UnityEngine;

public class FlAppHandleVideoPlayback : FlAppOnTap
{
    #region PRIVATE_MEMBERS
    private MXFlAppVideoPlaybackAppManager videoPlayBackManager;
    private VideoPlaybackUIEventHandler videoPlayBackEventHandler;
    private float curTime, lastTime;
    #endregion // MEMBERS
    
    #region PUBLIC_MEMBERS
    public float timeBetweenTap = 0.1f;
    #endregion // MEMBERS
}
