/*
 * Downloads one URL per request with Unity's WWW, optionally as a form POST, and hands the result
 * to a completion delegate. CreateDownload stores the request and starts the DownloadWebData
 * coroutine, which polls the connection and gives up when progress stalls longer than the timeout.
 * On a reply it either parses the text as JSON into mData, or writes the bytes to mSaveFile and,
 * when compressed, unzips them beside that file and deletes the archive. The delegate receives the
 * name, the success flag and this handler, whose getters then expose the file path, the parsed
 * data and the retry count.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using MTools;

public class DownloadHandler : MonoBehaviour
{
  /// <summary>
  /// Seconds without progress before giving up; CreateDownload overwrites it, with 15 when no value
  /// is given.
  /// </summary>
  float TIMEOUT_TIME = 15;

  double mDownloadStartTime = 0;
  string mUrl;
  string mName;
  MDictionary mData;
  string mSaveFile;
  MDictionary mPostData;
  bool mIsComplete = false;
  /// <summary>
  /// Counts every start, the first one included, so it is 1 after a single CreateDownload.
  /// </summary>
  short mRetries;
  float mLastProgress;
  bool mIsCompressed = true;

  DownloadManager.DownloadCompleteDelegate mDownloadDelegate;
  WWW mWebConnection;

  public DownloadHandler()
  {
    Reset();
  }

  private void ConsoleLog (string log)
  {
    Debug.Log(log);
  }

  public float DownloadProgress ()
  {
    return mLastProgress;

  }
  public bool CreateDownload (string name, string url, string downloadFile, MDictionary postData, DownloadManager.DownloadCompleteDelegate del, bool isCompressed)
  {
    return CreateDownload(name, url, downloadFile, postData, del, isCompressed, 15);
  }

  public bool CreateDownload (string name, string url, string downloadFile, MDictionary postData, DownloadManager.DownloadCompleteDelegate del, bool isCompressed, float timeout)
  {
    if (url == null || name == null)
    {
      return false;
    }
    mUrl = url;
    mPostData = postData;
    mIsCompressed = isCompressed;
    TIMEOUT_TIME = timeout;

    mSaveFile = downloadFile;

    this.ConsoleLog("SaveFile: " + mSaveFile);
    mDownloadDelegate = del;
    mName = name;
    // Unity's asset bundle cache is cleared on each new download.
    Caching.CleanCache();
    return RestartDownload();
  }

  /// <summary>
  /// Refuses while a connection is still open, so only one coroutine runs per handler at a time.
  /// </summary>
  public bool RestartDownload ()
  {
    if (mWebConnection != null)
    {
      return false;
    }
    mRetries++;
    mDownloadStartTime = 0;
    mLastProgress = 0;
    StartCoroutine(DownloadWebData());

    return true;
  }

  IEnumerator DownloadWebData ()
  {
    bool bDidTimeout = false;
    bool wasSuccessfull = true;

    if (Application.internetReachability != NetworkReachability.NotReachable)
    {
      if (mPostData != null)
      {
        WWWForm webForm = new WWWForm();
        int nCount = mPostData.count();

        MArray keys = mPostData.allKeys();
        MArray values = mPostData.allValues();

        int nItter = 0;

        // Keys and values are paired by index and cast to string, so entries that are not strings
        // throw here.
        while(nItter < nCount)
        {
          webForm.AddField((string)keys.objectAtIndex(nItter),(string)values.objectAtIndex(nItter));
          nItter++;
        }
        mWebConnection = new WWW(mUrl, webForm);
      }
      else
      {
        mWebConnection = new WWW(mUrl);
      }

      this.ConsoleLog(mUrl);
      
      mDownloadStartTime = Time.realtimeSinceStartup;
      float fLastProgress = 0;

      while (true)
      {
        // Polls every 0.1 s of scaled game time, while the timeout itself is measured in real
        // time.
        yield return new WaitForSeconds(0.1f);

        if (mWebConnection.isDone || mWebConnection.error != null)
        {
          break;
        }

        float fProgress = mWebConnection.progress;

        // The timer restarts on every change in progress, so the timeout counts only a stall. With
        // 15 s, a transfer that keeps creeping forward never times out, while one stuck at 0.4 for
        // 15 s does.
        if (mWebConnection.progress == fLastProgress)
        {
          if (Time.realtimeSinceStartup - mDownloadStartTime > TIMEOUT_TIME)
          {
            bDidTimeout = true;
            break;
          }
        }
        else
        {
          fLastProgress = fProgress;
          mLastProgress = fProgress;
          mDownloadStartTime = Time.realtimeSinceStartup;
        }
      }
    }
    else
    {
      this.ConsoleLog("DownloadHandler: Connection Not Reachable");
      // No network is treated like a timeout, so the delegate still runs and reports failure.
      bDidTimeout = true;
    }

    mDownloadStartTime = 0;
    if (bDidTimeout)
    {
      this.ConsoleLog("DownloadHandler: Connection Did Timeout");

      try
      {
        if(mWebConnection != null)
        {
          mWebConnection.Dispose();
        }
        mWebConnection = null;
      }
      catch
      {
      }
      wasSuccessfull = false;
    }
    else if (mWebConnection.error != null)
    {
      this.ConsoleLog("DownloadHandler: Error: " + mWebConnection.error);
      wasSuccessfull = false;
    }
    else if (mSaveFile == null)
    {
      // With no save file the reply is read as JSON. It fails if it cannot be parsed or has an
      // "error" key, and it succeeds when "status" is absent or equals "success".
      try
      {
        this.ConsoleLog(mWebConnection.text);
        MTools.MJson mJson = new MTools.MJson(mWebConnection.text, false);
        if (mJson == null)
        {
          throw new Exception("Invalid Json Stream");
        }

        mData = mJson.GetDictionary();

        MTools.MObject obj = (MTools.MObject)mData.objectWithKey("error");
        if (obj == null)
        {
          obj = (MTools.MObject)mData.objectWithKey("status");
          if (obj == null)
          {
            wasSuccessfull = true;
          }
          else if (obj.valueAsString() == "success")
          {
            wasSuccessfull = true;
          }
          else
          {
            wasSuccessfull = false;
          }
        }
        else
        {
          wasSuccessfull = false;
        }
      }
      catch
      {
        wasSuccessfull = false;
      }
    }
    else
    {
      try
      {
        if (mWebConnection.bytes != null)
        {
          string dirlPath = System.IO.Path.GetDirectoryName(mSaveFile);
          if (!Directory.Exists(dirlPath))
          {
            Directory.CreateDirectory(dirlPath);
          }

          // Any old file at the path is deleted before the new bytes are written.
          if (File.Exists(mSaveFile))
          {
            File.Delete(mSaveFile);
          }
          this.ConsoleLog("WriteFile:" + mSaveFile);
          System.IO.File.WriteAllBytes(mSaveFile, mWebConnection.bytes);
        }
        else
        {
          throw new Exception("No Data Downloaded");
        }
      }
      catch (Exception e)
      {
        this.ConsoleLog(e.Message);
        wasSuccessfull = false;
      }

      // A compressed download is extracted into its own directory and the archive is deleted
      // afterwards; a failed extraction fails the whole download.
      if (wasSuccessfull && mIsCompressed)
      {
        Stream webStream = null;
        try
        {
          if (File.Exists(mSaveFile))
          {
            webStream = System.IO.File.OpenRead(mSaveFile);
        
            wasSuccessfull = UncompressFileStream(webStream, System.IO.Path.GetDirectoryName(mSaveFile));
            File.Delete(mSaveFile);
          }
          else
          {
            wasSuccessfull = false;
          }
        }
        catch (Exception e)
        {
          this.ConsoleLog(e.Message);
          wasSuccessfull = false;
        }
      }
    }

    // Runs on every path, so the connection is released before the delegate is called, which lets
    // the delegate call RestartDownload.
    if (mWebConnection != null)
    {
      mWebConnection.Dispose();
    }
    mWebConnection = null;
    // Only a success marks the handler complete; a failed run leaves IsComplete false.
    mIsComplete = wasSuccessfull;

    if (mDownloadDelegate != null)
    {
      mDownloadDelegate(mName, wasSuccessfull, this);
    }
  }

  /// <summary>
  /// Clears the request state and the retry count; mPostData, mName and the compression flag keep
  /// their values until the next CreateDownload.
  /// </summary>
  public void Reset ()
  {
    mDownloadStartTime = 0;
    mSaveFile = null;
    mUrl = null;
    mData = null;
    mIsComplete = false;
    mRetries = 0;
    mDownloadDelegate = null;
    mWebConnection = null;
  }

  public bool IsComplete ()
  {
    return mIsComplete;
  }

  public string DownloadFilePath ()
  {
    return mSaveFile;
  }

  public MTools.MDictionary DownloadData ()
  {
    return mData;
  }

  public int Retries ()
  {
    return mRetries;
  }

  bool UncompressFileStream (Stream stream, string writePath)
  {
    if (stream == null)
    {
      return false;
    }

    try
    {
      // The base path gets a trailing separator, so a sibling folder that shares the prefix, e.g.
      // out2 against out, fails the StartsWith test.
      string baseFullPath = Path.GetFullPath(writePath + "/");
      if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        baseFullPath += Path.DirectorySeparatorChar;
      }

      using (ZipInputStream s = new ZipInputStream(stream))
      {
        ZipEntry entry;
        while ((entry = s.GetNextEntry()) != null)
        {
          this.ConsoleLog(entry.Name);
          string entryFullPath = Path.GetFullPath(writePath + "/" + entry.Name);
          // Any entry whose resolved path lies outside writePath, e.g. one named ../x, stops the
          // whole extraction, which returns false.
          if (!entryFullPath.StartsWith(baseFullPath, StringComparison.Ordinal))
          {
            throw new Exception("Zip entry outside of target folder: " + entry.Name);
          }
          string directoryName = Path.GetDirectoryName(entry.Name);
          directoryName = writePath + "/" + directoryName;
          string fileName = Path.GetFileName(entry.Name);

          if (directoryName.Length > 0 && !Directory.Exists(directoryName))
          {
           Directory.CreateDirectory(directoryName);
          }

          // Directory entries have an empty file name and only create their folder.
          if (fileName != String.Empty)
          {
            fileName = writePath + "/" + entry.Name;
            this.ConsoleLog(fileName);
            if (File.Exists(fileName))
            {
              File.Delete(fileName);
            }
            // create file on disk
            using (FileStream writeStream = File.Create(fileName))
            {
              int size = 1024;
              byte[] buffer = new byte[size];

              while (true)
              {
                // Read returns 0 at the end of the current entry, which ends the copy for this
                // file.
                size = s.Read(buffer, 0, buffer.Length);
                if (size > 0)
                {
                  writeStream.Write(buffer, 0, size);
                }
                else
                {
                  writeStream.Close();
                  break;
                }
              }
            }
          }
        }
      }
    }
    catch (Exception e)
    {
      this.ConsoleLog("DownloadHandler: Failed to extract file: " + e.Message);
      return false;
    }

    return true;
  }
}
