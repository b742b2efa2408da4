using System;
using System.IO;
using System.Text;

namespace MTools
{
	/// <summary>
	/// Writes little-endian binary files (the layout MBinaryReader reads). The file is created or
	/// replaced; when that fails (e.g. the folder is missing) isOpen() is false.
	/// </summary>
	public class MBinaryWriter
	{
		BinaryWriter mWriter;

		public MBinaryWriter(string path)
		{
			try
			{
				mWriter = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.UTF8);
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		public bool isOpen()
		{
			return mWriter != null;
		}

		public void Write(byte value)
		{
			mWriter.Write(value);
		}

		public void Write(ushort value)
		{
			mWriter.Write(value);
		}

		public void Write(int value)
		{
			mWriter.Write(value);
		}

		public void Write(long value)
		{
			mWriter.Write(value);
		}

		public void Write(float value)
		{
			mWriter.Write(value);
		}

		/// <summary>
		/// A 7-bit encoded byte length, then UTF-8 (the .NET BinaryWriter string).
		/// </summary>
		public void Write(string value)
		{
			mWriter.Write(value);
		}

		/// <summary>
		/// An int32 byte count, then ASCII.
		/// </summary>
		public void WriteCharArrayAsString(string value)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(value);
			mWriter.Write(bytes.Length);
			mWriter.Write(bytes);
		}

		/// <summary>
		/// The text's UTF-8 bytes with no length, so a text file stays plain text.
		/// </summary>
		public void WriteRawString(string value)
		{
			mWriter.Write(Encoding.UTF8.GetBytes(value));
			// Raw strings make up text logs, which are read while the writer is still open.
			mWriter.Flush();
		}

		public void Close()
		{
			mWriter.Close();
			mWriter = null;
		}
	}
}
