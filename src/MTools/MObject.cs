using System.Globalization;

namespace MTools
{
	/// <summary>
	/// One scalar of a JSON tree or a prop-table row. It keeps the value as it was set and
	/// converts it when read; JSON numbers are kept as their text, so no digits are lost.
	/// </summary>
	public class MObject
	{
		object mValue;

		public MObject()
		{
		}

		public void setValueAsString(string value)
		{
			mValue = value;
		}

		public void setValueAsInt(int value)
		{
			mValue = value;
		}

		public void setValueAsFloat(float value)
		{
			mValue = value;
		}

		/// <summary>
		/// An MObject with no value reads as the empty string.
		/// </summary>
		public string valueAsString()
		{
			if (mValue == null)
			{
				return string.Empty;
			}
			if (mValue is float)
			{
				return ((float)mValue).ToString(CultureInfo.InvariantCulture);
			}
			return mValue.ToString();
		}

		public int valueAsInt()
		{
			if (mValue is int)
			{
				return (int)mValue;
			}
			int value;
			if (int.TryParse(mValue as string, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return (int)number();
		}

		public float valueAsFloat()
		{
			return (float)number();
		}

		public ulong valueAsULong()
		{
			ulong value;
			if (ulong.TryParse(mValue as string, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return (ulong)number();
		}

		// Text that is not a number reads as 0.
		double number()
		{
			if (mValue is int)
			{
				return (int)mValue;
			}
			if (mValue is float)
			{
				return (float)mValue;
			}
			double value;
			double.TryParse(mValue as string, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}
	}
}
