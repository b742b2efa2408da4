// Stand-in for the game's API server (status, unlock) and content server (news feed, versions.ver manifest, content files), on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// Routes go by the end of the path, so any base the game is pointed at works (mainurlapi/verurlapi,
/// e.g. http://127.0.0.1:18080/): ".../status", ".../unlock", ".../newsfeed/&lt;name&gt;.json",
/// ".../versions.ver" and ".../&lt;I&gt;.&lt;V&gt;" for each manifest entry. The folder holds
/// newsfeed/ (the feed files) and content/ (the files the manifest lists).
/// </summary>
public class StandInServer
{
	HttpListener mListener;
	string mFolder;
	// Codes prove a purchase, and this server accepts none, so the count stays 0.
	int mAcceptedCodes = 0;

	public static StandInServer Start(int port, string folder)
	{
		StandInServer server = new StandInServer();
		server.mFolder = Path.GetFullPath(folder);
		server.mListener = new HttpListener();
		server.mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.mListener.Start();
		Thread thread = new Thread(server.Run);
		thread.IsBackground = true;
		thread.Start();
		Console.WriteLine("StandInServer: listening on http://127.0.0.1:" + port + "/, folder " + server.mFolder);
		return server;
	}

	public void Stop()
	{
		mListener.Close();
	}

	void Run()
	{
		while(true)
		{
			HttpListenerContext context;
			try
			{
				context = mListener.GetContext();
			}
			catch
			{
				// the listener was stopped
				return;
			}
			try
			{
				Handle(context);
			}
			catch(Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
			{
				// stopped, or the client went away, while the reply was under way
			}
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		string path = request.Url.AbsolutePath;
		string name = path.Substring(path.LastIndexOf('/') + 1);
		string parent = Path.GetFileName(path.Substring(0, path.LastIndexOf('/')));

		int code = 200;
		string type = "application/json";
		byte[] reply = null;

		if(name == "status")
		{
			reply = Text("{\"status\":\"success\",\"global_unlocked\":\"" + mAcceptedCodes + "\",\"time\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "}");
		}
		else if(name == "unlock")
		{
			reply = Text("{\"status\":\"error\",\"description\":\"This code was not accepted.\"}");
		}
		else if(name == "versions.ver")
		{
			reply = Text(Manifest());
		}
		else if(parent == "newsfeed" && File.Exists(Path.Combine(mFolder, "newsfeed", name)))
		{
			reply = File.ReadAllBytes(Path.Combine(mFolder, "newsfeed", name));
		}
		else
		{
			string file = ContentFileFor(name);
			if(file != null)
			{
				type = "application/octet-stream";
				reply = File.ReadAllBytes(file);
			}
		}

		if(reply == null)
		{
			code = 404;
			reply = Text("{\"error\":\"not found\",\"description\":\"" + Quote(path) + "\"}");
		}

		Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + (body.Length > 0 ? " [" + body + "]" : "") + " -> " + code + ", " + reply.Length + " bytes");
		context.Response.StatusCode = code;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = reply.Length;
		context.Response.OutputStream.Write(reply, 0, reply.Length);
		context.Response.Close();
	}

	/// <summary>
	/// The manifest VersionManager parses: one entry per file under content/, I = path with '/' as
	/// "__", F = path, V = modification time (Unix seconds, so a changed file is a newer version),
	/// C = 1 for a zip (the game extracts it beside F), R = the callback the file triggers.
	/// </summary>
	string Manifest()
	{
		StringBuilder json = new StringBuilder("{\"versions\":[");
		string[] files = ContentFiles();
		for(int i = 0; i < files.Length; i++)
		{
			string rel = Relative(files[i]);
			byte[] data = File.ReadAllBytes(files[i]);
			string register = "";
			if(rel.StartsWith("Properties/"))
				register = "props";
			else if(rel == "System/system.bytes")
				register = "settings";
			if(i > 0)
				json.Append(",");
			json.Append("{\"I\":\"" + Quote(FileID(rel)) + "\",\"F\":\"" + Quote(rel) + "\",\"V\":" + Version(files[i]));
			json.Append(",\"D\":\"\",\"C\":" + (rel.EndsWith(".zip") ? 1 : 0) + ",\"R\":\"" + register + "\",\"RQ\":0,\"IB\":0");
			json.Append(",\"H\":\"" + Hash(data) + "\"}");
		}
		json.Append("]}");
		return json.ToString();
	}

	/// <summary>
	/// The file the game asks for as "&lt;I&gt;.&lt;V&gt;", or null when no file has that id and
	/// version.
	/// </summary>
	string ContentFileFor(string name)
	{
		string[] files = ContentFiles();
		for(int i = 0; i < files.Length; i++)
		{
			if(FileID(Relative(files[i])) + "." + Version(files[i]) == name)
				return files[i];
		}
		return null;
	}

	string[] ContentFiles()
	{
		string dir = Path.Combine(mFolder, "content");
		if(!Directory.Exists(dir))
			return new string[0];
		string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
		Array.Sort(files, StringComparer.Ordinal);
		return files;
	}

	string Relative(string file)
	{
		return Path.GetRelativePath(Path.Combine(mFolder, "content"), file).Replace('\\', '/');
	}

	static string FileID(string rel)
	{
		return rel.Replace("/", "__");
	}

	static long Version(string file)
	{
		return new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds();
	}

	/// <summary>
	/// Same as VersionManager.VersionHashData: the length, '_', then per 16777210-byte chunk the
	/// Base64 of the little-endian uint32 sum of its bytes.
	/// </summary>
	static string Hash(byte[] data)
	{
		StringBuilder sums = new StringBuilder();
		for(int start = 0; start < data.Length; start += 16777210)
		{
			uint total = 0;
			int end = Math.Min(data.Length, start + 16777210);
			for(int i = start; i < end; i++)
				total += data[i];
			sums.Append(Convert.ToBase64String(BitConverter.GetBytes(total)));
		}
		return data.Length + "_" + sums;
	}

	static string Quote(string s)
	{
		return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}

	static byte[] Text(string s)
	{
		return Encoding.UTF8.GetBytes(s);
	}
}

public static class ServerProgram
{
	/// <summary>
	/// Server [port] [folder]; defaults 18080 and stubs/Server/Site (from the repository root).
	/// Runs until the process is ended.
	/// </summary>
	public static int Main(string[] args)
	{
		int port = 18080;
		string folder = "stubs/Server/Site";
		if(args.Length > 0)
			port = int.Parse(args[0]);
		if(args.Length > 1)
			folder = args[1];
		StandInServer.Start(port, folder);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
