// Stand-in for UnityEngine.GUIStyleState.
namespace UnityEngine
{
	public class GUIStyleState
	{
		Color mTextColor = Color.black;

		public Color textColor
		{
			get { return mTextColor; }
			set { mTextColor = value; }
		}
	}
}
