/*
 * Checks GPGInterface sign-in through Host. A successful Login raises OnAuthenticated with true
 * and turns AutoLogin on. A Host reset on the same data path keeps AutoLogin but drops the
 * session, and LogOut clears AutoLogin. A Login with no network reports false and leaves AutoLogin
 * as it was. Handlers and reachability are restored in finally blocks.
 */
using System.Collections.Generic;
using Ixrito.GPG;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	public class SignInTests
	{
		List<bool> _results = new List<bool> ();

		void Authenticated (bool success)
		{
			_results.Add (success);
		}

		[Fact]
		public void LoginSignsInAndAutoLoginLastsUntilLogOut ()
		{
			Host.Reset ();
			GPGInterface.OnAuthenticated += Authenticated;
			GPGInterface.Initialize ();
			Assert.False (GPGInterface.AutoLogin);
			GPGInterface.Login ();
			GPGInterface.OnAuthenticated -= Authenticated;
			Assert.Equal (new[] { true }, _results);
			Assert.True (GPGInterface.IsAuthenticated ());
			Assert.True (GPGInterface.AutoLogin);

			// Resetting on the same data path acts as a restart: the persisted AutoLogin survives,
			// the signed-in state does not.
			Host.Reset (Application.persistentDataPath);
			Assert.False (GPGInterface.IsAuthenticated ());
			Assert.True (GPGInterface.AutoLogin);
			GPGInterface.LogOut ();
			Host.Reset (Application.persistentDataPath);
			Assert.False (GPGInterface.AutoLogin);
		}

		[Fact]
		public void FailedSignInLeavesPlayerSignedOutAndAutoLoginAsItWas ()
		{
			Host.Reset ();
			// This first Login turns AutoLogin on, so the test can show that the later failure
			// does not clear it.
			GPGInterface.Login ();
			GPGInterface.OnAuthenticated += Authenticated;
			Host.Reachability = NetworkReachability.NotReachable;
			try
			{
				GPGInterface.Login ();
			}
			finally
			{
				Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				GPGInterface.OnAuthenticated -= Authenticated;
			}
			Assert.Equal (new[] { false }, _results);
			Assert.False (GPGInterface.IsAuthenticated ());
			Assert.True (GPGInterface.AutoLogin);
		}
	}
}
