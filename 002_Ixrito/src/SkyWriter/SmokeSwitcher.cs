namespace SkyWriter
{
	using UnityEngine;

	/// <summary>
	/// Gives the player the smoke of the stored trail.
	/// </summary>
	public class SmokeSwitcher : MonoBehaviour
	{
		[SerializeField]
		private SmokeStore _smokeStore;
		[SerializeField]
		private Player _player;

		public void SwitchSmoke()
		{
			_player.SetTrail(_smokeStore.GetSmoke(PersistentData.Trail));
		}
	}
}
