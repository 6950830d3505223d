using System.Globalization;
using Ixrito.Graphics;
using Ixrito.Persistence;
using Ixrito.ResourceManagement;
using SkyWriter.Controls;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	using Scenes = SkyWriterHost.Scenes;

	public class PlayerTests
	{
		PlaneControl _control;

		// The game scene's player with its stores, and the host program's pieces it loads: the first
		// plane (settings from Resources "PlaneSettings/Plane001"), paint job, pilot, outfit and smoke.
		internal Player Player()
		{
			Scenes.Register();
			Resources.Load<PlaneSettings>("Planes/Plane001").Speed = 0;
			LocalData.Load();
			PersistenceManager<SyncData>.Load();
			Camera cam = Wiring.Make<Camera>("camera");
			cam.orthographic = true;
			cam.transform.position = new Vector3(0, 0, -10);

			StoreManager stores = Wiring.Make<StoreManager>("stores");
			Player player = Wiring.Make<Player>("player");
			_control = player.gameObject.AddComponent<PlaneControl>();
			Build.Set(player, "_teleportCamera", cam, "_control", _control, "_storeManager", stores,
				"_paintStore", Wiring.Make<PaintStore>("paint", stores.transform), "_pilotStore", Wiring.Make<CharacterStore>("pilots", stores.transform),
				"_outfitStore", Wiring.Make<OutfitStore>("outfits", stores.transform));
			AudioSource smokeSound = player.gameObject.AddComponent<AudioSource>();
			smokeSound.enabled = false;
			Build.Set(player, "_smokeSound", smokeSound);
			stores.Go();
			return player;
		}

		[Fact]
		public void PlayerFliesTheChosenPlaneAndWrapsWithTheSmokeCut()
		{
			Host.Reset();
			// On a device whose locale writes decimals with a comma.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Player player = Player();
			try
			{
				Assert.True(Host.RunUntil(player.IsReady, 2));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Plane plane = player.GetComponentInChildren<Plane>();
			Assert.Equal("PaintJob001", plane.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterial.name);
			Pilot pilot = plane.GetComponentInChildren<Pilot>();
			Assert.Equal("Outfit001", pilot.GetComponent<MeshRenderer>().sharedMaterial.name);
			Assert.True(pilot.GetComponent<CharacterAnimator>().enabled);
			Assert.NotNull(player.GetTrailAnchor().GetComponentInChildren<MegaTrailRenderer>());

			// Plane001's settings file: speed 1.5 and its turn values.
			Host.Run(0.1f);
			Assert.Equal(0, player.transform.position.y);
			player.Go();
			Host.Run(1f);
			Assert.Equal(1.5f, player.transform.position.y, 1);
			Assert.Equal(50, _control.MaxTurnSpeed);

			// Heading 90 flies left, out of the screen's left edge (x = -5 * 16 / 9) and back in
			// one unit inside the right edge, the smoke not drawn across the jump.
			_control.Angle = 90;
			player.transform.position = new Vector3(-7, 0, 0);
			player.PopSmoke();
			Host.Run(2f);
			AudioSource smokeSound = player.GetComponent<AudioSource>();
			Assert.True(player.SmokeOn() && smokeSound.enabled);
			Assert.InRange(player.transform.position.x, 6, 7.5f);
			Assert.NotEmpty(Host.Drawn);
			for (int i = 0; i < Host.Drawn.Count; i += 4)
			{
				Assert.InRange(Mathf.Abs(Host.Drawn[i].position.x - Host.Drawn[i + 2].position.x), 0, 1);
			}

			player.DiscardSmoke();
			Assert.False(player.SmokeOn() || smokeSound.enabled);
		}

		[Fact]
		public void PlayerWrapsAtEveryEdgeAndStops()
		{
			Host.Reset();
			Player player = Player();
			Assert.True(Host.RunUntil(player.IsReady, 2));
			player.Go();
			Host.Run(0.1f);

			// Edges: x from -5 * 16 / 9 to 0.98 of +5 * 16 / 9, y from -5 to 4.9.
			float left = -5f * 16 / 9, right = 0.98f * 5 * 16 / 9;
			_control.Angle = 0;
			player.transform.position = new Vector3(0, 4.89f, 0);
			Host.Frame();
			Assert.Equal(-4, player.transform.position.y, 3);
			_control.Angle = 180;
			player.transform.position = new Vector3(0, -4.99f, 0);
			Host.Frame();
			Assert.Equal(3.9f, player.transform.position.y, 3);
			_control.Angle = 270;
			player.transform.position = new Vector3(right - 0.01f, 0, 0);
			Host.Frame();
			Assert.Equal(left + 1, player.transform.position.x, 3);

			player.Stop();
			Vector3 stopped = player.transform.position;
			Host.Run(0.5f);
			Assert.Equal(stopped, player.transform.position);
		}
	}
}
