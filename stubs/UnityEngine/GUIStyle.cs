// Stand-in for UnityEngine.GUIStyle: keeps what it is given; text is not laid out.
namespace UnityEngine
{
	public class GUIStyle
	{
		Font mFont;
		GUIStyleState mNormal = new GUIStyleState();
		TextAnchor mAlignment;

		public Font font
		{
			get { return mFont; }
			set { mFont = value; }
		}

		public GUIStyleState normal
		{
			get { return mNormal; }
			set { mNormal = value; }
		}

		public TextAnchor alignment
		{
			get { return mAlignment; }
			set { mAlignment = value; }
		}
	}
}
