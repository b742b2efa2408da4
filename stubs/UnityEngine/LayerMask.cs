// Stand-in for UnityEngine.LayerMask: layer names are project settings, which the host names.
namespace UnityEngine
{
	/// <summary>
	/// Carries no mask value and no int conversion, unlike Unity's LayerMask; only NameToLayer is
	/// given.
	/// </summary>
	public struct LayerMask
	{
		static string[] sNames = Builtins();

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < sNames.Length; i++)
			{
				if (sNames[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		internal static void SetName(int layer, string name)
		{
			sNames[layer] = name;
		}

		internal static void Reset()
		{
			sNames = Builtins();
		}

		static string[] Builtins()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			return names;
		}
	}
}
