// Stand-in for UnityEngine.SystemInfo: answers from this machine; the host may set other values.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		static string sDeviceUniqueIdentifier;
		static int sSystemMemorySize = (int)(System.GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

		// Stable per machine: a hash of the machine name.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (sDeviceUniqueIdentifier == null)
				{
					byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(System.Environment.MachineName));
					sDeviceUniqueIdentifier = System.Convert.ToHexString(hash).ToLowerInvariant();
				}
				return sDeviceUniqueIdentifier;
			}
			set { sDeviceUniqueIdentifier = value; }
		}

		// In megabytes.
		public static int systemMemorySize
		{
			get { return sSystemMemorySize; }
			set { sSystemMemorySize = value; }
		}
	}
}
