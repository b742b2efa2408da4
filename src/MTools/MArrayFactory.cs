using System.Collections.Generic;

namespace MTools
{
	/// <summary>
	/// Pool of MArray: MArray(n) hands out a spare array (or a new one), ReturnMArray takes it back.
	/// </summary>
	public static class MArrayFactory
	{
		static Stack<MArray> sSpare = new Stack<MArray>();

		public static MArray MArray(int capacity)
		{
			if (sSpare.Count > 0)
			{
				return sSpare.Pop();
			}
			return new MArray(capacity);
		}

		public static void ReturnMArray(MArray array)
		{
			array.clear();
			sSpare.Push(array);
		}
	}
}
