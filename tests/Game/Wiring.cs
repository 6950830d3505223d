using System.Reflection;
using UnityEngine;

namespace Tests.Game
{
	// Sets the serialized fields a scene would set, and builds named objects.
	static class Wiring
	{
		public static void Set(object target, string field, object value)
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new System.ArgumentException(field);
		}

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
