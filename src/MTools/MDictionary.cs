using System.Collections.Generic;

namespace MTools
{
	/// <summary>
	/// Dictionary that keeps its entries in insertion order, so they can also be reached by index.
	/// Values come before keys in every call, as in NSMutableDictionary.
	/// </summary>
	public class MDictionary
	{
		List<string> mKeys;
		MArray mValues;

		public MDictionary() : this(4)
		{
		}

		public MDictionary(int capacity)
		{
			mKeys = new List<string>(capacity);
			mValues = new MArray(capacity);
		}

		/// <summary>
		/// The table form PropDatabase builds: the keys name the columns, the values are the rows
		/// (MObject[]), so the two counts differ. indexOfObjectWithKey gives a column index and
		/// allValues the rows.
		/// </summary>
		public MDictionary(string[] keys, MArray values)
		{
			mKeys = new List<string>(keys);
			mValues = values;
		}

		public int count()
		{
			return mKeys.Count;
		}

		public int indexOfObjectWithKey(string key)
		{
			for (int i = 0; i < mKeys.Count; i++)
			{
				if (mKeys[i] == key)
				{
					return i;
				}
			}
			return -1;
		}

		public object objectWithKey(string key)
		{
			int index = indexOfObjectWithKey(key);
			if (index < 0)
			{
				return null;
			}
			return mValues.objectAtIndex(index);
		}

		public object objectAtIndex(int index)
		{
			return mValues.objectAtIndex(index);
		}

		/// <summary>
		/// Appends the pair; a key already present keeps its place and gets the new value.
		/// </summary>
		public void addValue(object value, string key)
		{
			int index = indexOfObjectWithKey(key);
			if (index >= 0)
			{
				mValues.setObjectAtIndex(value, index);
				return;
			}
			addValue_unsafe(value, key);
		}

		/// <summary>
		/// Appends without looking for the key; the caller knows it is new.
		/// </summary>
		public void addValue_unsafe(object value, string key)
		{
			mKeys.Add(key);
			mValues.addObject(value);
		}

		public void setValue(object value, string key)
		{
			addValue(value, key);
		}

		public void removeObjectWithKey(string key)
		{
			int index = indexOfObjectWithKey(key);
			if (index >= 0)
			{
				mKeys.RemoveAt(index);
				mValues.removeObjectAtIndex(index);
			}
		}

		public void clear()
		{
			mKeys.Clear();
			mValues.clear();
		}

		public MArray allKeys()
		{
			MArray keys = new MArray(mKeys.Count);
			for (int i = 0; i < mKeys.Count; i++)
			{
				keys.addObject(mKeys[i]);
			}
			return keys;
		}

		/// <summary>
		/// The dictionary's own value array (not a copy), in insertion order.
		/// </summary>
		public MArray allValues()
		{
			return mValues;
		}
	}
}
