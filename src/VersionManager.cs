/*
 * Keeps a local manifest of versioned content files and brings it up to date from a remote
 * manifest. CheckAndUpdateVersions queues the remote manifest download, and
 * VersionSettingsDownloadCompete parses it through LoadWebVersionsData. Each entry that is missing
 * locally or has a higher versionID goes into mVersionToUpdate. StartNextActive and
 * VersionDownloadCompete then download that queue one file at a time, from the head, moving each
 * finished entry back into mVersions and firing any callback registered under its name. When the
 * queue ends, SaveVersionFiles writes the manifest to disk. Callers poll CheckVersionsReady and
 * DownloadProgress while this runs.
 */
using UnityEngine;
using System.IO;
using MTools;

public class VersionManager
{
	/// <summary>
	/// One manifest entry; its fields are filled from the one-letter JSON keys read in
	/// LoadWebVersionsData and written back by SaveVersionFiles.
	/// </summary>
	private class VersionData
	{
		public string fileID = string.Empty;
		public string fileLocal = string.Empty;
		public int versionID = -1;
		public string paramDat = string.Empty;
		public string registerName = string.Empty;
		/// <summary>
		/// Not stored under its own key; it is parsed from the part of hash before the first '_'.
		/// </summary>
		public int fileSize;
		public string hash = string.Empty;
		public byte isBundled;
		public byte compressed;
		public byte required;
	}
	
	public delegate void VersionFilesUpdatedDelegte();
	
	public string mCurrentFile = string.Empty;
	
	public string mVersionID = "001";
	
	public string VersionBaseAPI = "http://s3.example/content/";
	
	/// <summary>
	/// Caps each summing block so the uint total cannot wrap: 16777210 × 255 = 4278188550, which is
	/// below 2^32.
	/// </summary>
	private const int nMaxHashItteration = 16777210;
	
	/// <summary>
	/// Set once a check run ends for any reason; CheckAndUpdateVersions will not start a new run
	/// while it is true.
	/// </summary>
	private bool mVersionsAreUpdated;
	/// <summary>
	/// Installed entries keyed by fileID; entries queued for download are removed from it until
	/// they finish.
	/// </summary>
	private MDictionary mVersions;
	
	/// <summary>
	/// Download queue of VersionData; index 0 is always the file being downloaded.
	/// </summary>
	public MArray mVersionToUpdate;
	
	public string [] cAndroidSupportTypes;
	public int mSupportedAndroidType;
	
	/// <summary>
	/// mNumberDownloads and mOverallDownloadSize are reset per run and set on the first
	/// StartNextActive call, for DownloadProgress.
	/// </summary>
	public long mLastPropertyUpdate; public bool mPropertiesAreUpdating; public int mNumberDownloads; public int mOverallDownloadSize;

	/// <summary>
	/// Handler of the current file download; DownloadProgress reads its progress.
	/// </summary>
	private DownloadHandler mDownloadHandler;
	
	private MDictionary mRegisteredCallbacks;
	
	/// <summary>
	/// True only when the manifest download failed and required files were never installed.
	/// </summary>
	private bool mVersionsFilesFirstFail;
	
	#region privateMethod
	
	/// <summary>
	/// Sets the new version ID.
	/// </summary>
	/// <param name='s'>
	/// S.
	/// </param>
	public void SetVersionID(string s)
	{
		mVersionID = s;
	}
	
	public string CurrentDownloadFile()
	{
		return mCurrentFile;
	}
	
	private DownloadManager mManager;
	
	#endregion
	
	#region relevantMethods
	
	/// <summary>
	/// Versions the hash data.
	/// </summary>
	/// <returns>
	/// The hash data.
	/// </returns>
	/// <param name='data'>
	/// Data.
	/// </param>
	/// <param name='length'>
	/// Length.
	/// </param>
	public static string VersionHashData(byte[] data, int length)
	{
		// Returns an empty string for null data or when length exceeds the array.
		string retString = string.Empty;
		
		if(data == null)
		{
			return retString;
		}
		
		if(data.Length < length)
		{
			return retString;
		}
		
		// Sums the first length bytes in blocks of at most nMaxHashItteration bytes, appending
		// each block's total as Base64 of its 4 bytes in machine byte order.
		int ptr = length;
		int testPtr = 0;
		
		while(ptr > 0)
		{
			uint currentTotal = 0;
			
			int itteration = nMaxHashItteration;
			if(itteration > ptr)
			{
				itteration = ptr;
			}
			
			for(int i = 0; i < itteration; ++i)
			{
				
				currentTotal = currentTotal+data[testPtr];
				testPtr++;
			}
			ptr -= itteration;
		
			byte[] totalBytes = System.BitConverter.GetBytes(currentTotal);
			retString += System.Convert.ToBase64String(totalBytes);
		}
		
		
		// The length prefix lets LoadWebVersionsData read fileSize back. For example, bytes
		// {1,2,3} with length 3 sum to 6, giving "3_BgAAAA==".
		return length+"_"+retString;
	}
	
	
	/// <summary>
	/// Versions the hash data.
	/// </summary>
	/// <returns>
	/// The hash data.
	/// </returns>
	/// <param name='filePath'>
	/// File path.
	/// </param>
	public static string VersionHashData(string filePath)
	{
		string retString = string.Empty;
		
		// Same algorithm as the byte-array overload, reading the file byte by byte, so both
		// produce matching strings for equal content.
		MBinaryReader reader = new MBinaryReader(filePath);
		if(reader == null)
		{
			return retString;
		}
		if(!reader.IsOpen())
		{
			return retString;
		}
		
		// Files of 2^31 bytes or more do not fit this int cast.
		int ptr = (int)reader.FileLengthLong();
		int testPtr = 0;
		
		while(ptr > 0)
		{
			uint currentTotal = 0;
			
			int itteration = nMaxHashItteration;
			if(itteration > ptr)
			{
				itteration = ptr;
			}
			
			for(int i = 0; i < itteration; ++i)
			{
				currentTotal = currentTotal+reader.ReadByte();
				testPtr++;
			}
			ptr -= itteration;
		
			byte[] totalBytes = System.BitConverter.GetBytes(currentTotal);
			retString += System.Convert.ToBase64String(totalBytes);
		}
		
		retString = ((int)reader.FileLengthLong())+"_"+retString;
		
		reader.Close();
		reader = null;
		
		return retString;
	}
	
	public bool VersionFilesFirstError()
	{
		return mVersionsFilesFirstFail;
	}
	
	#endregion
	
	/// <summary>
	/// A null baseAddr keeps the default VersionBaseAPI.
	/// </summary>
	public VersionManager(DownloadManager manager, string baseAddr)
	{
		if(baseAddr != null)
			VersionBaseAPI = baseAddr;
		
		mManager = manager;
		mVersionToUpdate = new MArray();
		mRegisteredCallbacks = new MDictionary();
		
		// Loads the saved manifest first and falls back to an empty dictionary only if nothing
		// usable was loaded.
		LoadVersionsFile();
		if(mVersions == null)
		{
			mVersions = new MDictionary();
		}
		
		// Indexed by the glAndroid format constants, so each must be between 0 and 3.
		cAndroidSupportTypes = new string[4];
		cAndroidSupportTypes[glAndroid.GL_FORMAT_PVRTC] = "pvrtc";
		cAndroidSupportTypes[glAndroid.GL_FORMAT_S3TC] = "dtx";
		cAndroidSupportTypes[glAndroid.GL_FORMAT_ATC] = "atc";
		cAndroidSupportTypes[glAndroid.GL_FORMAT_GENERIC] = "ucmp";
	}
	
	/// <summary>
	/// Returns the fraction of the run's bytes done. Example: sizes 30, 40 and 30 give an overall
	/// size of 100; after the first finishes, with the 40 at half progress, (100 - (30 + (40 -
	/// 20))) / 100 = 0.5.
	/// </summary>
	public float DownloadProgress()
	{
		if(mNumberDownloads == 0)
		{
			return 0;
		}
		
		if(mVersionToUpdate == null)
		{
			return 0;
		}
		
		if(mDownloadHandler == null)
		{
			return 0;
		}
		if(mVersionToUpdate.count() == 0)
		{
			return 0;
		}
		
		if(mOverallDownloadSize == 0)
		{
			return 0;
		}
		
		VersionData currentVersion = (VersionData)mVersionToUpdate.objectAtIndex(0);
		
		float currentFileProgress = mDownloadHandler.DownloadProgress();
		float thisResult = 0f;
		
		int totalPackedSize = 0;
		for(int i = 1; i < mVersionToUpdate.count(); ++i)
		{
			VersionData extraVersion = (VersionData)mVersionToUpdate.objectAtIndex(i);
			
			totalPackedSize += extraVersion.fileSize;
		}
		
		// With a zero-size head entry, thisResult stays 0, so progress reads 0 until that entry
		// leaves the queue.
		if(currentVersion.fileSize == 0) // some things that need doing do not have a filesize specified
		{
			currentFileProgress = 0;
		} else
		{
			currentFileProgress = currentVersion.fileSize * currentFileProgress;
			thisResult = (mOverallDownloadSize - (totalPackedSize + ( currentVersion.fileSize - currentFileProgress))) / mOverallDownloadSize;
		}
		
		if(thisResult < 0f)
			thisResult = 0f;
		
		return thisResult;
	}
	
	/// <summary>
	/// Registers the version callback.
	/// </summary>
	/// <param name='registerName'>
	/// Register name.
	/// </param>
	/// <param name='del'>
	/// Deleg.
	/// </param>
	public void RegisterVersionCallback(string registerName, VersionFilesUpdatedDelegte del)
	{
		if(del == null)
			return;
		
		if(string.IsNullOrEmpty(registerName))
			return;
		
		// Keyed in lower case; VersionDownloadCompete lowercases registerName before the lookup,
		// so matching ignores case.
		mRegisteredCallbacks.addValue(del, registerName.ToLower());
	}
	
	/// <summary>
	/// Loads the versions file.
	/// </summary>
	public void LoadVersionsFile()
	{
		// On a missing or unparsable file, mVersions is left unchanged.
		MDictionary versionJsonInput = MJson.LoadVersionedJSONFile("versions", "Data/Versions");
		if(versionJsonInput == null)
		{
			Debug.Log("VersionManager; Failed to load version data");
			return;
		}
		
		MDictionary webData = LoadWebVersionsData(versionJsonInput);
		if(webData != null)
		{
			mVersions = webData;
		}
	}
	
	
	/// <summary>
	/// A PlayerPrefs flag, set once a whole download run has finished and saved.
	/// </summary>
	public static bool HasInstalledPrimaryFiles()
	{
		return (PlayerPrefs.GetInt("InstalledPrimaryFiles", 0) == 1);
	}
	
	public static void SetHadInstalledPrimaryFiles(bool b)
	{
		PlayerPrefs.SetInt("InstalledPrimaryFiles", (b)? 1 : 0);
	}
	
	/// <summary>
	/// Delete the current settings for the versions
	/// </summary>
	public void ClearVersionFileData()
	{
		mVersions.clear();
		mVersionToUpdate.clear();
		
		this.mVersionsAreUpdated = false;
		this.mVersionsFilesFirstFail = false;
	}
	
	/// <summary>
	/// Every required entry that is not bundled must resolve to an existing versioned path; the
	/// first one missing logs and returns false.
	/// </summary>
	public bool CheckHaveAllRequiredVersions()
	{
		MArray all = mVersions.allValues();
		
		int n = all.count();
		
		for(int i = 0; i < n; ++i)
		{
			VersionData data = (VersionData)all.objectAtIndex(i);
			if(data.required != 0)
			{
				if(data.isBundled != 0) // bundled files should be ok
					continue;
				
				string loose = data.fileLocal;
				if(string.IsNullOrEmpty(loose))
				{
					loose = data.fileID;
				}
				// Uses fileLocal, or fileID when it is empty, as the lookup name.
				loose = ResourceUtils.CropOffsetPath(loose);
			
				string testFile = ResourceUtils.GetFilePath(loose, null, ResourceUtils.ResourcePathType.Versioned);
				if(testFile == null)
				{
					Debug.Log("Missing Path:"+loose);
					return false;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Converts a parsed manifest with a "versions" array into VersionData entries keyed by fileID.
	/// Keys missing from an entry leave the field defaults, such as versionID -1.
	/// </summary>
	private MDictionary LoadWebVersionsData(MDictionary versionData)
	{
		
		if(versionData == null)
		{
			return null;
		}
		
		MArray jsonAllFiles = (MArray)versionData.objectWithKey("versions");
		
		if(jsonAllFiles == null)
		{
			return null;
		}
		int count = jsonAllFiles.count();
		
		MDictionary retVal = new MDictionary(count);
		
		for(int i = 0; i < count; ++i)
		{
			MDictionary jsonThisFile = (MDictionary)jsonAllFiles.objectAtIndex(i);
			VersionData newFile = new VersionData();
			
			MObject get = (MObject)jsonThisFile.objectWithKey("I");
			if(get != null)
			{
				newFile.fileID = get.valueAsString();
			}
			get = (MObject)jsonThisFile.objectWithKey("F");
			if(get != null)
			{
				newFile.fileLocal = get.valueAsString();
			}
			
			get = (MObject)jsonThisFile.objectWithKey("V");
			if(get != null)
			{
				newFile.versionID = get.valueAsInt();
			}
			
			get = (MObject)jsonThisFile.objectWithKey("D");
			if(get != null)
			{
				newFile.paramDat = get.valueAsString();
			}
			get = (MObject)jsonThisFile.objectWithKey("C");
			if(get != null)
			{
				newFile.compressed = (byte)get.valueAsInt();
			}
			get = (MObject)jsonThisFile.objectWithKey("R");
			if(get != null)
			{
				newFile.registerName = get.valueAsString();
			}
			get = (MObject)jsonThisFile.objectWithKey("RQ");
			if(get != null)
			{
				newFile.required = (byte)get.valueAsInt();
			}
			get = (MObject)jsonThisFile.objectWithKey("IB");
			if(get != null)
			{
				newFile.isBundled = (byte)get.valueAsInt();
			}
			get = (MObject)jsonThisFile.objectWithKey("H");
			if(get != null)
			{
				newFile.hash = get.valueAsString();
			}
			// Takes the number before the first '_' as fileSize; a non-numeric prefix leaves it 0.
			if(newFile.hash != null)
			{
				char[] charSplitter = {'_'};
				
				string [] decode = newFile.hash.Split(charSplitter);
				if(decode != null)
				if(decode.Length != 0)
				{
					int.TryParse(decode[0], out newFile.fileSize);
				}
			}
			
			// The dictionary key is fileID, the same key the update comparison and
			// SaveVersionFiles rely on.
			retVal.addValue(newFile, newFile.fileID);
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Checks the and update versions.
	/// </summary>
	/// <returns>
	/// The and update versions.
	/// </returns>
	public bool CheckAndUpdateVersions()
	{
		// Returns true only when the manifest download was queued; results arrive later in
		// VersionSettingsDownloadCompete.
		UnityEngine.Caching.CleanCache();
		if(mVersionsAreUpdated == true)
		{
			return false;
		}
		
		// A changed repository ID wipes local version data, so every remote entry will be queued
		// again.
		if(mVersionID != PlayerPrefs.GetString("VS_Repo", "blank"))
		{
			ClearVersionFileData();
		}
		
		mOverallDownloadSize = 0;
		mNumberDownloads = 0;
		mDownloadHandler = null;
				
		// The manifest path depends on platform and, on split Android repos, the texture format; a
		// timestamp query is added so each request URL differs.
		string link = null;
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			link = VersionBaseAPI+"Data/iPhone/"+mVersionID+"/versions.ver";
						  
			
		} else
		{
			if(OnlineContentManager.Instance().SplitAndroidRepo() == true)
			{
				link = VersionBaseAPI+"Data/Android/"+cAndroidSupportTypes[glAndroid.GL_GRAPHICS_FORMAT_ID]+"/"+mVersionID+"/versions.ver";
			} else
			{
				link = VersionBaseAPI+"Data/Android/Merged/"+mVersionID+"/versions.ver";
			}
		}
		
		// download version file
		if(mManager.AddDownload("VersionSettings", link+"?p="+((int)MTools.MTime.ConstantTimeStamp()), new DownloadManager.DownloadCompleteDelegate(this.VersionSettingsDownloadCompete), null, null, DownloadManager.DownloadChanel.Versions, false, 10f) == false)
		{
			return false;
		}
		return true;
	}
	
	public bool CheckVersionsReady()
	{
		return mVersionsAreUpdated;
	}
	
	/// <summary>
	/// Serialises mVersions as JSON with the same keys LoadWebVersionsData reads, for the next
	/// start.
	/// </summary>
	public void SaveVersionFiles()
	{
		
		string contents = ResourceUtils.GetWriteFilePath("versions.bytes", "Data/Versions", ResourceUtils.ResourcePathType.Versioned);
		if(contents == null)
			return;
		
		// Writes into a ".bak" file first and only replaces the real file once writing is done.
		string backupFrom = contents+".bak";
		
		try
		{
			string dir = Path.GetDirectoryName(contents);
			
			if(Directory.Exists(dir) == false)
			{
				Directory.CreateDirectory(dir);
			}
			if(File.Exists(backupFrom) == true)
			{
				File.Delete(backupFrom);
			}
		} catch
		{
			return;
		}
		
		
		// Field values are inserted as they are, without escaping.
		string jsonSaveData = "{ \"versions\" : [";
		
		int count = mVersions.count();
		MArray all = mVersions.allValues();
	
		for(int i = 0; i < count; ++i)
		{
			VersionData data = (VersionData)all.objectAtIndex(i);
			if(data.fileID != null)
			{
				jsonSaveData += "{\"I\" : \""+data.fileID+"\",";
			} else
			{
				jsonSaveData += "{\"I\" : \"\",";
			}
			if(data.fileLocal != null)
			{
				jsonSaveData += "\"F\" : \""+data.fileLocal+"\",";
			} else
			{
				jsonSaveData += "\"F\" : \"\",";
			}
			
			if(data.paramDat != null)
			{
				jsonSaveData += "\"D\" : \""+data.paramDat+"\",";
			} else
			{
				jsonSaveData += "\"D\" : \"\",";
			}
			if(data.registerName != null)
			{
				jsonSaveData += "\"R\" : \""+data.registerName+"\",";
			} else
			{
				jsonSaveData += "\"R\" : \"\",";
			}
			
			jsonSaveData += "\"C\" : "+data.compressed+",";
			jsonSaveData += "\"H\" : \""+data.hash+"\",";
			jsonSaveData += "\"IB\" : "+data.isBundled+",";
			jsonSaveData += "\"RQ\" : "+data.required+",";
			jsonSaveData += "\"V\" : "+data.versionID+"}";
			
			if(i +1 < count)
			{
				jsonSaveData += ",";
			}
		}
	
		jsonSaveData += "]}";
		
		// Any stale .bak was deleted above, before this write.
		MBinaryWriter writer = new MBinaryWriter(backupFrom);
		writer.WriteRawString(jsonSaveData);
		writer.Close();
		writer = null;
		
		// Errors during the swap are ignored, leaving the previous file or the .bak in place.
		try
		{
			if(File.Exists(contents))
			{
				File.Delete(contents);
			}
			File.Move(backupFrom, contents);
		} catch
		{
		}
	}
	/// <summary>
	/// Starts the next version.
	/// </summary>
	/// <returns>
	/// The next version.
	/// </returns>
	bool StartNextActive()
	{
		// Starts downloading the queue head and returns false when the queue is empty, the local
		// path is rejected or the download could not be added.
		if(mVersionToUpdate.count() == 0)
		{
			return false;
		}
		
		VersionData nextUpdate = (VersionData)mVersionToUpdate.objectAtIndex(0);
		mCurrentFile = nextUpdate.fileID;
		// Totals are taken only on the first call of a run, while the queue still holds every
		// file.
		if(mNumberDownloads == 0)
		{
			mNumberDownloads = mVersionToUpdate.count();
			for(int i = 0; i < mNumberDownloads; ++i)
			{
				
				VersionData nextData = (VersionData)mVersionToUpdate.objectAtIndex(i);
				mOverallDownloadSize += nextData.fileSize;
			}
		}
		string link = null;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			link = VersionBaseAPI+"Data/iPhone/"+mVersionID+"/"+nextUpdate.fileID+"."+nextUpdate.versionID;
		} else
		{
			if(OnlineContentManager.Instance().SplitAndroidRepo() == true)
			{
				link = VersionBaseAPI+"Data/Android/"+cAndroidSupportTypes[mSupportedAndroidType]+"/"+mVersionID+"/"+nextUpdate.fileID+"."+nextUpdate.versionID;
			}else
			{
				link = VersionBaseAPI+"Data/Android/Merged/"+mVersionID+"/"+nextUpdate.fileID+"."+nextUpdate.versionID;
			}
		}
		
		// Rejects rooted paths and ".." segments so downloads stay inside the versioned content
		// folder.
		if(!IsRelativeContentPath(nextUpdate.fileLocal))
		{
			Debug.Log("VersionManager; Invalid local path:"+nextUpdate.fileLocal);
			return false;
		}
		
		string newPath = ResourceUtils.GetWriteFilePath(nextUpdate.fileLocal, null, ResourceUtils.ResourcePathType.Versioned);
		
		// download file
		bool addResult = mManager.AddDownload("Version_"+nextUpdate.fileID, link, new DownloadManager.DownloadCompleteDelegate(this.VersionDownloadCompete), newPath, (nextUpdate.compressed != 0));
		// Kept so DownloadProgress can query this file's progress.
		mDownloadHandler = mManager.GetLastDownloadHandler(DownloadManager.DownloadChanel.Versions);
		return addResult;
	}
	
	/// <summary>
	/// Empty paths pass. Rooted paths, paths that make IsPathRooted throw, and any segment equal to
	/// ".." after trimming fail, so "a/../b" returns false.
	/// </summary>
	private static bool IsRelativeContentPath(string path)
	{
		if(string.IsNullOrEmpty(path))
			return true;
		try
		{
			if(Path.IsPathRooted(path))
				return false;
		} catch
		{
			return false;
		}
		string[] parts = path.Split('/', '\\');
		for(int i = 0; i < parts.Length; ++i)
		{
			if(parts[i].Trim() == "..")
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Turns the remote manifest into the download queue, or marks the run finished when there is
	/// nothing to do or the manifest failed.
	/// </summary>
	void VersionSettingsDownloadCompete(string name, bool wasSuccess, DownloadHandler handler)
	{
		UnityEngine.Debug.Log("VersionSettingsDownloadCompete: "+wasSuccess);
		if(wasSuccess)
		{
			wasSuccess = false;
			MDictionary retData = handler.DownloadData();
			if(retData != null)
			{
				retData = LoadWebVersionsData(retData);
				
				if(retData != null)
				{
					// fill set of files to update
					mVersionToUpdate.clear();
					MArray all = retData.allValues();
					int count = retData.count();
					
					UnityEngine.Debug.Log("TestVersCount: "+count);
					for(int i = 0; i < count; ++i)
					{
						bool retainNewFile = true;
						VersionData thisVersion = (VersionData)all.objectAtIndex(i);
						// Example: local versionID 3 and remote 4 queues the file; equal or higher
						// local versions are skipped; unknown fileIDs are always queued.
						VersionData thisLive = (VersionData)mVersions.objectWithKey(thisVersion.fileID);
						
						if(thisLive != null)
						{
							UnityEngine.Debug.Log(thisLive.versionID+" >= "+thisVersion.versionID);
							// we already have a version of this file.
							if(thisLive.versionID >= thisVersion.versionID)
							{
								retainNewFile = false;
							}
						}
						
						if(retainNewFile == true)
						{
							mVersionToUpdate.addObject(thisVersion);
							// Removed so a failed or interrupted run does not keep the old entry
							// as installed.
							mVersions.removeObjectWithKey(thisVersion.fileID);
						}
					}
				}
			}
			
			// Also finishes when StartNextActive fails, including when no entry was newer.
			if(retData == null || retData.count() == 0)
			{
				// up to date
				mVersionsAreUpdated = true;
			} else if(!StartNextActive())
			{
				// in-case versions failed to download
				mVersionsAreUpdated = true;
			}
		} else
		{
			
			// The failure flag is set only for first installs missing required files; either way
			// the run ends.
			if(!HasInstalledPrimaryFiles() && !CheckHaveAllRequiredVersions())
			{
				mVersionsFilesFirstFail = true;
			}
			mVersionsAreUpdated = true;
		}
		Debug.Log("VersionSettingsDownloadCompete2: "+mVersionsAreUpdated);
	}
	
	/// <summary>
	/// Finishes or retries the queue head's download, then moves on to the next file, or saves the
	/// manifest when none remain.
	/// </summary>
	void VersionDownloadCompete(string name, bool wasSuccess, DownloadHandler handler)
	{		
		bool startDone = true;
		// A file kept as downloaded must match the manifest's hash before it counts as installed.
		VersionData downloaded = wasSuccess ? (VersionData)mVersionToUpdate.objectAtIndex(0) : null;
		// Compressed files skip the hash check.
		if(downloaded != null && downloaded.compressed == 0 && VersionHashData(handler.DownloadFilePath()) != downloaded.hash)
		{
			File.Delete(handler.DownloadFilePath());
			wasSuccess = false;
		}
		// A failed file is restarted while the handler reports fewer than 3 retries; a successful
		// restart returns at once and keeps the queue unchanged.
		if(wasSuccess == false)
		{
			// try again
			if(handler.Retries() >= 3)
			{
				startDone = false;
			} else
			{
				startDone = handler.RestartDownload();
				if(startDone)
				{
					// restart was successful
					return;
				}
			}
		} 
		
		// Abandons the run without saving, so finished files are only in memory and the stored
		// repo ID is unchanged.
		if(startDone == false)
		{
			// this is it, we couldn't get a critical file
			mVersionToUpdate.clear();
			mVersionsAreUpdated = true;
			return;
		}
		
		if(startDone == true)
		{
			// file seems to have download fine
			VersionData completeData = (VersionData)mVersionToUpdate.objectAtIndex(0);
			if(completeData != null)
			{
				// The finished entry goes back into mVersions, replacing the removal done when it
				// was queued.
				mVersions.addValue(completeData, completeData.fileID); // added to our versions
				mVersionToUpdate.removeObjectAtIndex(0); // and removed from the update queue
			}
			
			if(string.IsNullOrEmpty(completeData.registerName) == false)
			{
				// Runs the callback registered for this entry's registerName, if any, after the
				// entry is recorded.
				VersionFilesUpdatedDelegte callback = (VersionFilesUpdatedDelegte)mRegisteredCallbacks.objectWithKey(completeData.registerName.ToLower());
				if(callback != null)
				{
					callback();
				}
			}
			
			// just add value to the versions dictionary
			// and then start the next file remaining
			startDone = StartNextActive();
			
		}
		
		
		// Reached when StartNextActive returns false; records the repo ID and saves, so the next
		// run compares against this manifest.
		if(startDone == false)
		{
			// last item in the downloads queue has completed
			
			mVersionToUpdate.clear();
			
			mVersionsAreUpdated = true;
			
			SetHadInstalledPrimaryFiles(true);
			
			PlayerPrefs.SetString("VS_Repo", mVersionID);
			SaveVersionFiles();
		}
	}
}
