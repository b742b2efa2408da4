// Stand-in for UnityEngine.Texture: keeps its size; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		int mWidth;
		int mHeight;

		public int width
		{
			get { return mWidth; }
			set { mWidth = value; }
		}

		public int height
		{
			get { return mHeight; }
			set { mHeight = value; }
		}
	}
}
