// Stands in for the Unity Ads service: the "video" and "rewardedVideo" placements are ready while
// there is a network, unless the environment variable UNITY_ADS_NO_FILL is set (then no ad is
// ready); showing one prints it and calls back with its result at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady( string placementId )
        {
            return ( placementId == "video" || placementId == "rewardedVideo" ) &&
                Application.internetReachability != NetworkReachability.NotReachable &&
                string.IsNullOrEmpty( Environment.GetEnvironmentVariable( "UNITY_ADS_NO_FILL" ) );
        }

        public static void Show( string placementId, ShowOptions options )
        {
            ShowResult result = IsReady( placementId ) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log( "Unity Ads: show " + placementId + ": " + result );
            options.resultCallback?.Invoke( result );
        }
    }
}
