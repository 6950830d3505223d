using System.Linq;
using Ixrito.Graphics;
using Ixrito.Persistence;
using Ixrito.ResourceManagement;
using SkyWriter.Controls;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class PlayerTests
	{
		Material _paint = new Material((Shader)null), _outfit = new Material((Shader)null);
		PlaneControl _control;

		static T Item<T>(string path, string id) where T : Component
		{
			GameObject go = new GameObject(id);
			ItemLock itemLock = go.AddComponent<ItemLock>();
			itemLock.ID = id;
			Build.Set(go.AddComponent<T>(), "Lock", itemLock);
			Host.RegisterResource(path, go);
			return go.GetComponent<T>();
		}

		// The game scene's player with its stores, and the shipped pieces it loads: the first plane
		// (settings from Resources "PlaneSettings/Plane001"), paint job, pilot, outfit and smoke.
		internal Player Player()
		{
			LocalData.Load();
			PersistenceManager<SyncData>.Load();
			Camera cam = Wiring.Make<Camera>("camera");
			cam.orthographic = true;
			cam.transform.position = new Vector3(0, 0, -10);

			Item<PaintJob>("PaintJobs/PlanePaint001", "PaintJob001").Skin = _paint;
			Item<Outfit>("PilotOutfits/Outfit001", "Outfit001").Skin = _outfit;
			Pilot pilot = Item<Pilot>("Pilots/Pilot001", "Pilot001");
			Build.Set(pilot, "_renderer", pilot.gameObject.AddComponent<MeshRenderer>());
			CharacterAnimator animator = pilot.gameObject.AddComponent<CharacterAnimator>();
			animator.enabled = false;
			Build.Set(animator, "_head", pilot.transform, "_leftShoulder", pilot.transform);
			Build.Set(pilot, "_animator", animator);

			Plane plane = Wiring.Make<Plane>("Plane001");
			Build.Set(plane, "_trailAnchor", Wiring.Make<Transform>("trailAnchor", plane.transform).gameObject,
				"_pilotAnchor", Wiring.Make<Transform>("pilotAnchor", plane.transform).gameObject,
				"_renderers", new Renderer[] { plane.gameObject.AddComponent<MeshRenderer>() }, "_engineSound", plane.gameObject.AddComponent<AudioSource>());
			PlaneSettings settings = plane.gameObject.AddComponent<PlaneSettings>();
			settings.PlaneID = 1;
			settings.Speed = 0;
			Host.RegisterResource("Planes/Plane001", plane.gameObject);

			MegaTrailRenderer smoke = Wiring.Make<MegaTrailRenderer>("Smoke000");
			Build.Set(smoke, "_material", new Material((Shader)null));
			Host.RegisterResource("Smokes/Smoke000", smoke.gameObject);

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
			Player player = Player();
			Assert.True(Host.RunUntil(player.IsReady, 2));
			Plane plane = player.GetComponentInChildren<Plane>();
			Assert.Same(_paint, plane.GetComponent<MeshRenderer>().sharedMaterial);
			Pilot pilot = plane.GetComponentInChildren<Pilot>();
			Assert.Same(_outfit, pilot.GetComponent<MeshRenderer>().sharedMaterial);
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
