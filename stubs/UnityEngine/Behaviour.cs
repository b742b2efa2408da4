// Stand-in for UnityEngine.Behaviour: a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
				{
					return;
				}
				mEnabled = value;
				if (!value)
				{
					Sleep();
				}
				else if (mAwoken)
				{
					Wake();
				}
			}
		}

		internal override bool IsOn()
		{
			return mEnabled;
		}
	}
}
