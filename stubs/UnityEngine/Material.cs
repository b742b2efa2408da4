// Stand-in for UnityEngine.Material: keeps its shader, main texture and named properties.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Floats can be set but never read back, since there is no GetFloat as in Unity's Material.
	/// </summary>
	public class Material : Object
	{
		Shader mShader;
		Texture mMainTexture;
		Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		Dictionary<string, float> mFloats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			mShader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			mShader = source.mShader;
			mMainTexture = source.mMainTexture;
			mColors = new Dictionary<string, Color>(source.mColors);
			mFloats = new Dictionary<string, float>(source.mFloats);
		}

		public Shader shader
		{
			get { return mShader; }
			set { mShader = value; }
		}

		public Texture mainTexture
		{
			get { return mMainTexture; }
			set { mMainTexture = value; }
		}

		// An unset colour reads as the usual shader default, white.
		public Color GetColor(string propertyName)
		{
			Color color;
			if (mColors.TryGetValue(propertyName, out color))
			{
				return color;
			}
			return Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			mColors[propertyName] = color;
		}

		public void SetFloat(string propertyName, float value)
		{
			mFloats[propertyName] = value;
		}
	}
}
