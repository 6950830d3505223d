// Stands in for the Google Mobile Ads plugin's interstitial ads: a load fails with no network or
// no ad unit id, else loads; showing opens and closes the ad at once. Prints what it is asked.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>
    /// Carries no error details here, unlike the plugin's arguments, which tell why the load
    /// failed.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        readonly string _adUnitId;
        bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd( string adUnitId ) { _adUnitId = adUnitId; }

        public void LoadAd( AdRequest request )
        {
            string error = Application.internetReachability == NetworkReachability.NotReachable ? "no network"
                : string.IsNullOrEmpty( _adUnitId ) ? "no ad unit id" : null;
            Debug.Log( "Mobile ads: load interstitial '" + _adUnitId + "'" + ( error == null ? "" : " failed, " + error ) );
            _loaded = error == null;
            // Both events are raised inside LoadAd before it returns, unlike the plugin, which
            // raises them later once its ad request finishes.
            if( _loaded )
                OnAdLoaded?.Invoke( this, EventArgs.Empty );
            else
                OnAdFailedToLoad?.Invoke( this, new AdFailedToLoadEventArgs() );
        }

        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            Debug.Log( "Mobile ads: show interstitial '" + _adUnitId + "'" );
            _loaded = false;
            OnAdOpening?.Invoke( this, EventArgs.Empty );
            OnAdClosed?.Invoke( this, EventArgs.Empty );
        }

        public void Destroy()
        {
            _loaded = false;
            Debug.Log( "Mobile ads: destroy interstitial '" + _adUnitId + "'" );
        }
    }
}
