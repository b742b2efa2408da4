using System.IO;
using System.Text;

namespace MTools
{
	/// <summary>
	/// Reads the little-endian binary files MBinaryWriter writes. A file that does not exist leaves
	/// the reader closed (IsOpen() is false).
	/// </summary>
	public class MBinaryReader
	{
		BinaryReader mReader;

		public MBinaryReader(string path)
		{
			if (File.Exists(path))
			{
				mReader = new BinaryReader(File.OpenRead(path), Encoding.UTF8);
			}
		}

		public bool IsOpen()
		{
			return mReader != null;
		}

		public long FileLengthLong()
		{
			return mReader.BaseStream.Length;
		}

		public byte ReadByte()
		{
			return mReader.ReadByte();
		}

		public ushort ReadUShort()
		{
			return mReader.ReadUInt16();
		}

		public int ReadInt()
		{
			return mReader.ReadInt32();
		}

		public long ReadLong()
		{
			return mReader.ReadInt64();
		}

		public float ReadSingle()
		{
			return mReader.ReadSingle();
		}

		/// <summary>
		/// A 7-bit encoded byte length, then UTF-8 (the .NET BinaryWriter string).
		/// </summary>
		public string ReadString()
		{
			return mReader.ReadString();
		}

		/// <summary>
		/// An int32 byte count, then ASCII.
		/// </summary>
		public string ReadCharArrayAsString()
		{
			int length = mReader.ReadInt32();
			return Encoding.ASCII.GetString(mReader.ReadBytes(length));
		}

		public void Close()
		{
			mReader.Close();
			mReader = null;
		}
	}
}
