/*
 * Tests the plane's steering: PlaneControl's turn speed and angle, the DirectControls buttons and
 * arrow keys, the RudderInput stick and follow-touch modes, and ControlSwitcher choosing between
 * them from the stored control mode. Input wires a RudderInput to a Rudder that drives the given
 * PlaneControl, and keeps the stick, hat, plane and camera in fields. Finger then uses that camera
 * to turn a world point into a touch.
 */
using Ixrito.Persistence;
using SkyWriter.Controls;
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class ControlsTests
	{
		/// <summary>
		/// Turns at most 90 degrees a second; the turn speed rises or falls by 300 degrees a
		/// second, every second.
		/// </summary>
		static PlaneControl Control()
		{
			PlaneControl control = Wiring.Make<PlaneControl>("control");
			control.MaxTurnSpeed = 90;
			control.AccelerationSpeed = 300;
			control.DecellerationSpeed = 300;
			return control;
		}

		Transform _stick, _hat, _plane;
		Camera _cam;

		// Builds RudderInput as the game scene holds it: stick centre, hat, target marker, plane.
		RudderInput Input(RudderInput.MODE mode, PlaneControl control)
		{
			Rudder rudder = Wiring.Make<Rudder>("rudder");
			Build.Set(rudder, "_control", control);
			RudderInput input = Wiring.Make<RudderInput>("rudderInput");
			_stick = new GameObject("stick").transform;
			_stick.position = new Vector3(-6, -3, 0);
			_hat = new GameObject("hat").transform;
			_hat.position = _stick.position;
			_plane = new GameObject("plane").transform;
			_cam = Wiring.Make<Camera>("cam");
			_cam.orthographic = true;
			// One orthographic camera at z = −10 serves as both the UI and the world camera, so
			// world points and touches map through the same view.
			_cam.transform.position = new Vector3(0, 0, -10);
			Build.Set(input, "_rudder", rudder, "_uiCamera", _cam, "_worldCamera", _cam, "_plane", _plane.gameObject, "_targetPos", new GameObject("target"),
				"_stickPos", _stick.gameObject, "_hatPos", _hat.gameObject);
			input.Mode = mode;
			input.On();
			return input;
		}

		UnityEngine.Touch Finger(Vector3 world)
		{
			Vector3 s = _cam.WorldToScreenPoint(world);
			return new UnityEngine.Touch { position = new Vector2(s.x, s.y) };
		}

		[Fact]
		public void SwitcherFollowsTheStoredModeAndDirectControlsTurn()
		{
			Host.Reset();
			// The switcher goes by the stored control mode, so the stored data is loaded first.
			PersistenceManager<SyncData>.Load();
			PlaneControl control = Control();
			DirectControls direct = Wiring.Make<DirectControls>("direct");
			Ixrito.UI.Touch left = Wiring.Make<Ixrito.UI.Touch>("left");
			Build.Set(direct, "_control", control, "_leftButton", left, "_rightButton", Wiring.Make<Ixrito.UI.Touch>("right"));
			ControlSwitcher switcher = Wiring.Make<ControlSwitcher>("switcher");
			RudderInput rudder = Input(RudderInput.MODE.FOLLOW_TOUCH, control);
			GameObject directUI = new GameObject("directUI"), stickUI = new GameObject("stickUI");
			Build.Set(switcher, "_direct", direct, "_rudder", rudder, "_directUI", directUI, "_stickUI", stickUI);
			switcher.Go();
			Host.Run(0.1f);
			Assert.True(directUI.activeSelf);
			Assert.False(stickUI.activeSelf);

			// Holding the left button for 0.2 s at 300 a second should reach about 60; the right
			// arrow then turns the plane the other way.
			Host.Press(left.gameObject);
			Host.Run(0.2f);
			Assert.InRange(control.TurnSpeed, 40, 90);
			Host.Release(left.gameObject);
			Host.SetKey(KeyCode.RightArrow, true);
			Host.Run(0.5f);
			Assert.InRange(control.TurnSpeed, -90, -40);
			Host.SetKey(KeyCode.RightArrow, false);

			// Changing the stored mode must be enough for the switcher to swap the UIs and set the
			// rudder to STICK within 0.1 s.
			PersistentData.ControlMode = MODE.STICK;
			Host.Run(0.1f);
			Assert.False(directUI.activeSelf);
			Assert.True(stickUI.activeSelf);
			Assert.Equal(RudderInput.MODE.STICK, rudder.Mode);

			// The stick now steers: a push to the right heads the plane at -90.
			Host.SetTouches(Finger(_stick.position + new Vector3(3, 0, 0)));
			Host.Run(3f);
			Assert.InRange(Mathf.DeltaAngle(control.Angle, -90), -25, 25);
		}

		[Fact]
		public void StickSteersThePlaneThroughTheRudder()
		{
			Host.Reset();
			PlaneControl control = Control();
			Input(RudderInput.MODE.STICK, control);
			Host.Run(0.1f);

			// Pushing the stick to the right points the heading at -90 degrees: a right turn.
			Host.SetTouches(Finger(_stick.position + new Vector3(3, 0, 0)));
			Host.Run(3f);
			Assert.InRange(Mathf.DeltaAngle(control.Angle, -90), -25, 25);
			// The hat follows the finger to more than 1.9 units right of the stick centre, and
			// returns exactly to it once no finger is down.
			Assert.True(_hat.position.x > _stick.position.x + 1.9f);

			Host.SetTouches();
			Host.Run(0.1f);
			Assert.Equal(_stick.position, _hat.position);
		}

		[Fact]
		public void FollowTouchAndStickRules()
		{
			Host.Reset();
			PlaneControl control = Control();
			Input(RudderInput.MODE.FOLLOW_TOUCH, control);
			_plane.position = new Vector3(2, 1, 0);
			Host.Run(0.1f);

			// The plane chases a finger below it: heading 180.
			Host.SetTouches(Finger(_plane.position + new Vector3(0, -3, 0)));
			Host.Run(4f);
			Assert.InRange(Mathf.DeltaAngle(control.Angle, 180), -25, 25);

			// A stick touch above the bottom third of the screen is ignored.
			Host.Reset();
			control = Control();
			Input(RudderInput.MODE.STICK, control);
			Host.Run(0.1f);
			Host.SetTouches(Finger(new Vector3(3, 2, 0)));
			Host.Run(1f);
			Assert.Equal(0, control.Angle);
			Assert.Equal(_stick.position, _hat.position);
		}

		[Fact]
		public void TurnSpeedAcceleratesToItsMaximumAndDragsBack()
		{
			Host.Reset();
			PlaneControl control = Control();
			control.TurnLeft();
			Host.Run(0.2f);
			// 300 a second for 0.2 s gives 60; another 0.5 s would pass 90, so the speed is capped
			// there.
			Assert.Equal(60, control.TurnSpeed, 2);
			Host.Run(0.5f);
			Assert.Equal(90, control.TurnSpeed, 2);

			// Left raises the angle and wraps past 360.
			control.Angle = 359;
			Host.Frame(0.1f);
			// One 0.1 s frame at 90 degrees a second adds 9: 359 + 9 = 368, which wraps to 8.
			Assert.Equal(8, control.Angle, 2);

			control.StopTurning();
			Host.Run(0.2f);
			// Slowing at 300 a second for 0.2 s gives 90 − 60 = 30.
			Assert.Equal(30, control.TurnSpeed, 2);

			// With constant drag the turn builds at acceleration minus deceleration.
			control.TurnSpeed = 0;
			control.DecellerationSpeed = 100;
			control.ConstantDrag = true;
			control.TurnRight();
			Host.Run(0.2f);
			// 300 − 100 = 200 a second over 0.2 s gives 40, negative for a right turn.
			Assert.Equal(-40, control.TurnSpeed, 2);
		}
	}
}
