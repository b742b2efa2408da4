using System;
using System.Collections.Generic;
using UnityEngine;

namespace MTools
{
	/// <summary>
	/// Growable array of objects in the NSMutableArray style. count() is the number of entries in
	/// use; the storage behind it only grows, except through fullClear().
	/// </summary>
	public class MArray
	{
		// Arrays made since the last ClearArrayReport, for SaveArrayReport.
		static int sCreatedCount = 0;

		object[] mItems;
		int mCount;

		public MArray() : this(4)
		{
		}

		public MArray(int capacity)
		{
			mItems = new object[capacity];
			mCount = 0;
			sCreatedCount++;
		}

		public static void ClearArrayReport()
		{
			sCreatedCount = 0;
		}

		public static void SaveArrayReport()
		{
			Debug.Log("MArray report: " + sCreatedCount + " arrays created since the last clear");
		}

		public int count()
		{
			return mCount;
		}

		public object objectAtIndex(int index)
		{
			if (index >= mCount)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return mItems[index];
		}

		public void addObject(object obj)
		{
			if (mCount == mItems.Length)
			{
				Array.Resize(ref mItems, Math.Max(4, mItems.Length * 2));
			}
			mItems[mCount++] = obj;
		}

		public void setObjectAtIndex(object obj, int index)
		{
			if (index >= mCount)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			mItems[index] = obj;
		}

		public void removeObjectAtIndex(int index)
		{
			if (index >= mCount)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			mCount--;
			Array.Copy(mItems, index + 1, mItems, index, mCount - index);
			mItems[mCount] = null;
		}

		/// <summary>
		/// Removes the first entry equal to obj, if there is one.
		/// </summary>
		public void removeObject(object obj)
		{
			int index = Array.IndexOf(mItems, obj, 0, mCount);
			if (index >= 0)
			{
				removeObjectAtIndex(index);
			}
		}

		public void clear()
		{
			Array.Clear(mItems, 0, mCount);
			mCount = 0;
		}

		/// <summary>
		/// Empties the array without releasing the entries; later adds overwrite them.
		/// </summary>
		public void fastClear()
		{
			mCount = 0;
		}

		/// <summary>
		/// Empties the array and gives its storage back.
		/// </summary>
		public void fullClear()
		{
			mItems = new object[4];
			mCount = 0;
		}
	}

	/// <summary>
	/// Typed form of MArray.
	/// </summary>
	public class MArray<T>
	{
		List<T> mItems;

		public MArray(int capacity)
		{
			mItems = new List<T>(capacity);
		}

		public T this[int index]
		{
			get { return mItems[index]; }
			set { mItems[index] = value; }
		}

		public int count()
		{
			return mItems.Count;
		}

		public void addObject(T obj)
		{
			mItems.Add(obj);
		}

		public void removeObjectAtIndex(int index)
		{
			mItems.RemoveAt(index);
		}

		public void swapObjects(int indexA, int indexB)
		{
			T obj = mItems[indexA];
			mItems[indexA] = mItems[indexB];
			mItems[indexB] = obj;
		}

		public void clear()
		{
			mItems.Clear();
		}

		/// <summary>
		/// A new array holding exactly the entries in use.
		/// </summary>
		public T[] array()
		{
			return mItems.ToArray();
		}
	}
}
