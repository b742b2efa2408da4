// Stand-in for UnityEngine.Resources: only the object census is used.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Resources
	{
		// Every GameObject and component, scene objects, inactive ones and prefabs alike, and the assets
		// loaded from asset bundles.
		public static Object[] FindObjectsOfTypeAll(System.Type type)
		{
			List<Object> found = new List<Object>();
			for (int i = 0; i < GameObject.sObjects.Count; i++)
			{
				GameObject go = GameObject.sObjects[i];
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				for (int j = 0; j < go.mComponents.Count; j++)
				{
					if (type.IsInstanceOfType(go.mComponents[j]))
					{
						found.Add(go.mComponents[j]);
					}
				}
			}
			foreach (AssetBundle bundle in AssetBundle.sLoaded.Values)
			{
				foreach (Object o in bundle.LoadAll())
				{
					if (type.IsInstanceOfType(o) && !found.Contains(o))
					{
						found.Add(o);
					}
				}
			}
			return found.ToArray();
		}
	}
}
