using Ixrito.ResourceManagement;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class TrackingTests
	{
		[Fact]
		public void TrackerShowsArrowAndDistanceWhileThePlayerIsOffScreen()
		{
			Host.Reset();
			Camera cam = Wiring.Make<Camera>("camera");
			cam.orthographic = true;
			cam.transform.position = new Vector3(0, 0, -10);
			PlaneTracker tracker = Wiring.Make<PlaneTracker>("tracker");
			GameObject arrow = Wiring.Make<Transform>("arrow", tracker.transform).gameObject;
			GameObject icon = Wiring.Make<Transform>("icon", tracker.transform).gameObject;
			TextMesh distance = Wiring.Make<TextMesh>("distance", tracker.transform);
			GameObject player = new GameObject("player");
			Build.Set(tracker, "_camera", cam, "_arrow", arrow, "_plane", icon, "_player", player, "_maxDistance", 1f, "_distance", distance);
			arrow.SetActive(false);
			icon.SetActive(false);
			distance.gameObject.SetActive(false);

			// The screen reaches x = 5 * 16 / 9; the icon stays 0.5 inside the right edge.
			player.transform.position = new Vector3(12, 1, 0);
			Host.Run(0.1f);
			// 5 * 16 / 9 ≈ 8.889, so the icon stays at x ≈ 8.389. Its y follows the player's 1,
			// which is on screen.
			float edge = 5f * 16 / 9 - 0.5f;
			Assert.True(arrow.activeSelf && icon.activeSelf && distance.gameObject.activeSelf);
			Assert.Equal(new Vector3(edge, 1, 0), tracker.transform.position);
			// The distance is counted from the icon, not the screen centre: 12 - 8.389 ≈ 3.61.
			Assert.Equal((12 - edge).ToString("F2"), distance.text);
			// The arrow turns 270 about z for a player off the right edge.
			Assert.True(arrow.transform.rotation == Quaternion.Euler(0, 0, 270));

			// x = 3 is on screen, so all three hide again.
			player.transform.position = new Vector3(3, 1, 0);
			Host.Run(0.1f);
			Assert.False(arrow.activeSelf || icon.activeSelf || distance.gameObject.activeSelf);
		}

		[Fact]
		public void LoadingCameraIntroRisesWithThePlaneAndEndsInDone()
		{
			Host.Reset();
			LoadingGameCamera intro = Wiring.Make<LoadingGameCamera>("loadingCamera");
			Camera cam = Wiring.Make<Camera>("planeCamera");
			ParticleSystem clouds = Wiring.Make<ParticleSystem>("clouds");
			Player player = Wiring.Make<Player>("player");
			Build.Set(player, "_storeManager", Wiring.Make<StoreManager>("stores"));
			Build.Set(intro, "_playerPos", player.transform, "_planeCamera", cam, "_clouds", clouds, "_player", player);
			clouds.gameObject.SetActive(false);
			intro.Go();
			Host.Frame();
			Assert.True(clouds.gameObject.activeSelf);
			// The plane camera starts 10 below and has risen to about 0 by Done.
			Assert.Equal(new Vector3(0, -10, -0.4f), cam.transform.position);

			Assert.True(Host.RunUntil(intro.IsDone, 20));
			Assert.InRange(cam.transform.position.y, -0.1f, 0.1f);
			Assert.False(cam.enabled || clouds.gameObject.activeSelf);
			Assert.Equal(CameraClearFlags.Depth, cam.clearFlags);
			Assert.True(player.transform.rotation == Quaternion.Euler(0, 0, -90));
		}
	}
}
