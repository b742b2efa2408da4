using System.IO;
using UnityEngine;
using MTools;

/// <summary>
/// Where the game's files are. Versioned content (level data, props table, settings, bundles) is
/// read from Application.persistentDataPath first, where downloads land, then from the shipped
/// &lt;dataPath&gt;/Resources/ folder; it is written under persistentDataPath. User files (saves)
/// live under persistentDataPath only. Folders may come with or without slashes; a null extension
/// or a rooted name means the name is used as given (a versioned one under persistentDataPath
/// still falls back to the shipped copy). Missing files give null.
/// </summary>
public static class ResourceUtils
{
	public enum ResourcePathType
	{
		Versioned,
		User,
	}

	public static MBinaryReader GetFileStream(string name, string directory, string extension, ResourcePathType type)
	{
		string path = GetFilePath(FileName(name, extension), directory, type);
		if (path == null)
		{
			return null;
		}
		return new MBinaryReader(path);
	}

	public static byte[] GetFileBytes(string name, string directory, string extension, ResourcePathType type)
	{
		string path = GetFilePath(FileName(name, extension), directory, type);
		if (path == null)
		{
			return null;
		}
		return File.ReadAllBytes(path);
	}

	/// <summary>
	/// The path of the first copy found, or null. name holds the extension and may hold folders.
	/// </summary>
	public static string GetFilePath(string name, string directory, ResourcePathType type)
	{
		if (Path.IsPathRooted(name))
		{
			// A versioned write path that holds no download yet falls back to the shipped copy.
			if (File.Exists(name) || type != ResourcePathType.Versioned || !name.StartsWith(Application.persistentDataPath + "/"))
			{
				return File.Exists(name) ? name : null;
			}
			name = name.Substring(Application.persistentDataPath.Length + 1);
			directory = null;
		}
		string path = Combine(Application.persistentDataPath, directory, name);
		if (File.Exists(path))
		{
			return path;
		}
		if (type == ResourcePathType.Versioned)
		{
			path = Combine(Application.dataPath + "/Resources", directory, name);
			if (File.Exists(path))
			{
				return path;
			}
		}
		return null;
	}

	/// <summary>
	/// Where a file of this kind is written; the caller makes the folder.
	/// </summary>
	public static string GetWriteFilePath(string fileName, string directory, ResourcePathType type)
	{
		return Combine(Application.persistentDataPath, directory, fileName);
	}

	/// <summary>
	/// A content path from the manifest made relative to the content root.
	/// </summary>
	public static string CropOffsetPath(string path)
	{
		return path.TrimStart('/', '\\');
	}

	/// <summary>
	/// The files of a folder of the written (downloaded) content, or null when it doesn't exist.
	/// </summary>
	public static string[] GetActiveAssetDirectory(string directory)
	{
		string path = Combine(Application.persistentDataPath, directory, null);
		if (!Directory.Exists(path))
		{
			return null;
		}
		string[] files = Directory.GetFiles(path);
		System.Array.Sort(files, System.StringComparer.Ordinal);
		return files;
	}

	static string FileName(string name, string extension)
	{
		if (extension == null || Path.IsPathRooted(name))
		{
			return name;
		}
		return name + "." + extension;
	}

	static string Combine(string root, string directory, string name)
	{
		string path = root;
		if (!string.IsNullOrEmpty(directory))
		{
			path += "/" + directory.Trim('/', '\\');
		}
		if (name != null)
		{
			path += "/" + name;
		}
		return path;
	}
}
