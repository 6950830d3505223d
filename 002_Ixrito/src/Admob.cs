using UnityEngine;
using GoogleMobileAds.Api;

	// a lightweight ad implementation
	// ad units always have to be REEENTERED!!!!11!
public class Admob : MonoBehaviour
{
	/// <summary>
	/// One cycle per Show call. IDLE waits for a request, LOADING waits for the load callbacks, and
	/// SHOWING waits for the close callback, then ends the cycle.
	/// </summary>
	enum STATE
	{
		IDLE, // = 0
		LOADING, // = 1
		SHOWING, // = 2
	}

	STATE _state = STATE.IDLE;
	bool _show = false;

	bool _adLoaded;
	bool _adFailed;
	bool _adOpened;
	bool _adClosed;
	bool _adLeft;

	InterstitialAd _interstitial;

	// event
	public System.Action AdDone;

	// just plug in the real ones
	public string Android = "YOUR_ANDROID_AD_UNIT_ID";
	public string IOS = string.Empty;

	void ResetEvents()
	{
		_adLoaded = false;
		_adFailed = false;
		_adOpened = false;
		_adClosed = false;
		_adLeft = false;
	}

	void OnDestroy()
	{
		if (_interstitial != null)
		{
			_interstitial.Destroy();
			_interstitial = null;
		}
	}

	void Start()
	{
		
	}

	void Update()
	{
		switch( _state )
		{
			case STATE.IDLE:
				if ( _show )
				{
					_show = false;
					// Clears flags from a previous ad so a stale load or failure cannot advance
					// this cycle.
					ResetEvents();
					if ( LoadAd() )
					{
						_state = STATE.LOADING;
					}
					else
					{
						// With no network, no ad is requested, but AdDone still fires so the
						// caller is not left waiting.
						Done();
					}
				}
				break;
			case STATE.LOADING:
				if ( _adLoaded )
				{
					if ( _interstitial.IsLoaded() )
					{
						_interstitial.Show();
						_state = STATE.SHOWING;
					}
					else
					{
						Done();
						_state = STATE.IDLE;
					}
				}
				else if ( _adFailed || Application.platform == RuntimePlatform.WindowsEditor )
				{
					// emergency shutdown
					Done();
					_state = STATE.IDLE;
				}
				break;
			case STATE.SHOWING:
					// The cycle ends once the user has closed the ad.
					if ( _adClosed )
					{
						Done();
						_state = STATE.IDLE;
					}
				break;
		}
	}

	/// <summary>
	/// Every exit from a cycle comes through here. It releases the ad and raises AdDone once.
	/// </summary>
	void Done()
	{
		if ( _interstitial != null )
		{
			_interstitial.Destroy();
			_interstitial = null;
		}
		if ( AdDone != null )
		{
			AdDone();
		}
	}

	bool LoadAd()
	{
		bool ret = false;

		// Any ad left from an earlier cycle is destroyed before a new one is made.
		if ( _interstitial != null )
		{
			_interstitial.Destroy();
			_interstitial = null;
		}

		if ( Application.internetReachability != NetworkReachability.NotReachable )
		{
			// set ad units
			// good old double impl
			if ( Application.platform != RuntimePlatform.Android )
			{
				 _interstitial = new InterstitialAd(IOS);
			}
			else
			{
				_interstitial = new InterstitialAd(Android);
			}

			if ( _interstitial != null )
			{
				// events
				_interstitial.OnAdLoaded += HandleOnAdLoaded;
				_interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
				_interstitial.OnAdOpening += HandleOnAdOpened;
				_interstitial.OnAdClosed += HandleOnAdClosed;
				_interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

				// dont ask me why we need a request. its been developed by google so its a christmas miracle.
				AdRequest request = new AdRequest.Builder().Build();
				_interstitial.LoadAd(request);

				ret = true;
			}

		}
		return ret;
	}

	#region EVENTS
	// ONLY FACILITATE
	// need to write EVERYTHING manually
	
	// mandatory, seriously dude?
	private void HandleOnAdLoaded(object sender, System.EventArgs args)
	{
		// Handlers only set flags, and Update acts on them.
		_adLoaded = true;
	}

	private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		_adFailed = true;
	}

	private void HandleOnAdOpened(object sender, System.EventArgs args)
	{
		_adOpened = true;
	}

	private void HandleOnAdClosed(object sender, System.EventArgs args)
	{
		_adClosed = true;
	}

	private void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
	{
		_adLeft = true;
	}

	#endregion
	
	#region PUBLIC_API

	/// <summary>
	/// This only requests an ad, and loading starts on the next Update while IDLE. A call during a
	/// cycle waits until the cycle returns to IDLE.
	/// </summary>
	public void Show()
	{
		_show = true;
	}

	#endregion
}
