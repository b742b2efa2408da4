// Stand-in for UnityEngine.PlayerPrefs: kept in the file PlayerPrefs.txt in Application.persistentDataPath,
// one "key<TAB>i|s<TAB>value" line each (tabs, newlines and backslashes escaped).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Reads the file into memory on the first access and writes it back only from Save. Unity also
	/// writes prefs when the application quits, but this class writes only when Save is called.
	/// </summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> sPrefs;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (sPrefs == null)
				{
					sPrefs = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							if (parts.Length != 3)
							{
								continue;
							}
							string value = Unescape(parts[2]);
							if (parts[1] == "i")
							{
								sPrefs[Unescape(parts[0])] = int.Parse(value);
							}
							else
							{
								sPrefs[Unescape(parts[0])] = value;
							}
						}
					}
				}
				return sPrefs;
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			if (Prefs.TryGetValue(key, out v) && v is int)
			{
				return (int)v;
			}
			return defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			if (Prefs.TryGetValue(key, out v) && v is string)
			{
				return (string)v;
			}
			return defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value;
		}

		public static void Save()
		{
			if (sPrefs == null)
			{
				return;
			}
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in sPrefs)
			{
				sb.Append(Escape(kv.Key)).Append('\t').Append(kv.Value is int ? "i" : "s").Append('\t').Append(Escape(kv.Value.ToString())).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, sb.ToString());
		}

		// Forgets what is in memory (the file stays); the next read loads the file again.
		internal static void Forget()
		{
			sPrefs = null;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}
}
