using UnityEngine;

namespace SkyWriter
{
	/// <summary>
	/// Sits beside a scene's controller (splash, menu or game) and sets it going when the scene starts.
	/// </summary>
	public class SceneStart : MonoBehaviour
	{
		void Start()
		{
			SendMessage("Go");
		}
	}
}
