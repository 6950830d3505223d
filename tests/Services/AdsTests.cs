/*
 * Drives the interstitial ad component and the Unity Ads placements through the Host test harness,
 * counting AdDone events and checking the lines Host logs. Each test resets Host, creates an Admob
 * object, calls Show and runs simulated time until the expected number of AdDone events arrives.
 * The second test changes Host's reachability and platform and puts them back in a finally block,
 * so a failed assert cannot leave later tests on an unreachable or non-Android host.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace Tests.Services
{
	public class AdsTests
	{
		/// <summary>
		/// StartAdmob routes Host.Log here; the second test compares the whole list, so it must
		/// start empty for each test.
		/// </summary>
		List<string> _log = new List<string> ();
		int _adsDone;

		Admob StartAdmob ()
		{
			Host.Log = _log.Add;
			Admob admob = new GameObject ("Admob").AddComponent<Admob> ();
			admob.AdDone += () => _adsDone++;
			return admob;
		}

		[Fact]
		public void AdmobShowsInterstitialAndUnityAdsPlacementsCallBack ()
		{
			Host.Reset ();
			Admob admob = StartAdmob ();
			admob.Show ();
			// RunUntil gives the ad one second of simulated time to finish.
			Assert.True (Host.RunUntil (() => _adsDone == 1, 1f));
			Assert.Contains ("Mobile ads: show interstitial 'YOUR_ANDROID_AD_UNIT_ID'", _log);

			List<ShowResult> results = new List<ShowResult> ();
			foreach (string placement in new[] { "video", "rewardedVideo" })
			{
				Assert.True (Advertisement.IsReady (placement));
				Advertisement.Show (placement, new ShowOptions { resultCallback = results.Add });
			}
			Assert.Equal (new[] { ShowResult.Finished, ShowResult.Finished }, results);
			Assert.Contains ("Unity Ads: show rewardedVideo: Finished", _log);
		}

		[Fact]
		public void NoNetworkOrFailedLoadStillEndsInAdDone ()
		{
			Host.Reset ();
			Admob admob = StartAdmob ();
			try
			{
				Host.Reachability = NetworkReachability.NotReachable;
				admob.Show ();
				Assert.True (Host.RunUntil (() => _adsDone == 1, 1f));
				// With no network, Show still ends in AdDone and the video placement does not
				// report ready.
				Assert.False (Advertisement.IsReady ("video"));
				Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

				// Off Android the ad unit is the empty iOS one, and the load fails.
				Host.Platform = RuntimePlatform.IPhonePlayer;
				admob.Show ();
				Assert.True (Host.RunUntil (() => _adsDone == 2, 1f));
			}
			finally
			{
				Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				Host.Platform = RuntimePlatform.Android;
			}
			// The no-network Show logged nothing, so only the failed iOS load and its destroy
			// appear, in this order.
			Assert.Equal (new[] { "Mobile ads: load interstitial '' failed, no ad unit id", "Mobile ads: destroy interstitial ''" }, _log);
			// Running another 0.2 seconds checks that no late callback raises AdDone a third time.
			Host.Run (0.2f);
			Assert.Equal (2, _adsDone);
		}
	}
}
