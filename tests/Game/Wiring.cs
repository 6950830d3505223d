using UnityEngine;

namespace Tests.Game
{
	// Builds named objects, set going at once.
	static class Wiring
	{
		public static T Make<T>(string name, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}
	}
}
