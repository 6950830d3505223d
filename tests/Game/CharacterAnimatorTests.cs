/*
 * Checks that CharacterAnimator, given head and shoulder transforms, tilts the head down to −50
 * degrees after one second and −75 after two, keeping its other two angles fixed, and swings the
 * left shoulder to −40.
 */
using SkyWriterHost;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
	public class CharacterAnimatorTests
	{
		[Fact]
		public void TiltsTheHeadDownAndSwingsTheArm()
		{
			Host.Reset();
			CharacterAnimator animator = Wiring.Make<CharacterAnimator>("pilot");
			Transform head = Wiring.Make<Transform>("head", animator.transform);
			Transform left = Wiring.Make<Transform>("leftShoulder", animator.transform);
			Build.Set(animator, "_head", head, "_leftShoulder", left, "_rightShoulder", Wiring.Make<Transform>("rightShoulder", animator.transform));

			Host.Run(1f);
			Assert.True(head.localRotation == Quaternion.Euler(-50, -11.601f, 13.957f));
			Host.Run(1f);
			Assert.True(head.localRotation == Quaternion.Euler(-75, -11.601f, 13.957f));
			Assert.True(left.localRotation == Quaternion.Euler(-40, 0, 0));
		}
	}
}
