/*
 * Queues downloads through pooled DownloadHandler objects and reports results through a completion
 * delegate. Every AddDownload overload passes its arguments on to the eight-argument version. That
 * version takes a handler from the pool or makes a new one, then asks it to create the download.
 * If creation fails, the handler is reset and pooled again. When DownloadHandler derives from
 * MonoBehaviour, new handlers are added as components to one holder GameObject made in the
 * constructor.
 */
using UnityEngine;
using MTools;

public class DownloadManager
    {
    // down load custom delegate
    public delegate void DownloadCompleteDelegate(string name, bool wasSuccess, DownloadHandler handler);
    
    public enum DownloadChanel
        {
        Default = 0,
        Versions,
        Total
        }
    
    private MArray                  mDownloadChannel;
    /// <summary>
    /// Idle handlers; GetDownloadHandler takes index 0 and ReturnDownloadHandler appends, so reuse
    /// is first in, first out.
    /// </summary>
    private MArray                  mDownloadHandlers;
    public bool                     mDownloadsArePending;
    public bool                     mDownloadsWhereSuccessful;
    public bool                     mComponentInstantiate;
    public GameObject               mGameObject;
    public DownloadHandler          mLastHandler;
    
    public DownloadManager()
        {
        mDownloadsArePending = false;
        // Unity components cannot be created with new, so when DownloadHandler is a MonoBehaviour
        // the handlers are attached to the holder object instead.
        mComponentInstantiate = typeof(DownloadHandler).IsSubclassOf(typeof(MonoBehaviour));
        if(mComponentInstantiate)
            mGameObject = new GameObject("DownloadHolder");
        
        mDownloadHandlers       = new MArray((int)DownloadChanel.Total);
        mDownloadChannel        = new MArray((int)DownloadChanel.Total);
        for(int i = 0; i < (int)DownloadChanel.Total; i++)
            {
            mDownloadChannel.addObject(new MArray((int)DownloadChanel.Total)); 
            }
        }

    public bool DownloadsWhereSuccessfull()
        {
        return mDownloadsWhereSuccessful;
        }

    /* POSTING */
    public bool AddDownload(string name, string url, MDictionary post, DownloadCompleteDelegate del, float timeout)
        {
        return AddDownload(name, url, del, null, post, DownloadChanel.Default, false, timeout);
        }
    public bool AddDownload(string name, string url, MDictionary post, DownloadCompleteDelegate del)
        {
        return AddDownload(name, url, del, null, post, DownloadChanel.Default, false, 0.0f);
        }
    public bool AddDownload(string name, string url, DownloadCompleteDelegate del)
        {
        return AddDownload(name, url, del, null, null, DownloadChanel.Default, false, 0.0f);
        }
    public bool AddDownload(string name, string url, DownloadCompleteDelegate del, string saveFile, bool compressed)
        {
        return AddDownload(name, url, del, saveFile, null, DownloadChanel.Default, compressed, 0.0f);
        }
    public bool AddDownload(string name, string url, DownloadCompleteDelegate del, string saveFile)
        {
        return AddDownload(name, url, del, saveFile, null, DownloadChanel.Default, false, 0.0f);
        }
    /// <summary>
    /// Returns false without touching the pool when name or url is null. A timeout of exactly 0
    /// selects the CreateDownload overload without a timeout, which is what every shorter overload
    /// passes except the first posting one.
    /// </summary>
    public bool AddDownload(string name, string url, DownloadCompleteDelegate del, string saveFile, MDictionary postData, DownloadChanel channel, bool compressed, float timeout)
        {
        if(url == null || name == null)
            return false;
        
        DownloadHandler handler  = GetDownloadHandler();
        if (timeout == 0.0f)
        {
            if (!handler.CreateDownload(name, url, saveFile, postData, del, compressed))
            {
                // A handler that failed to start is reset and pooled again rather than dropped.
                ReturnDownloadHandler(handler);
                return false;
            }
        }
        else if (!handler.CreateDownload(name, url, saveFile, postData, del, compressed, timeout))
        {
            ReturnDownloadHandler(handler);
            return false;
        }
        
        // Only started handlers are recorded here; GetLastDownloadHandler returns this value
        // whatever channel is passed.
        mLastHandler = handler;
        return true;
        }

    public DownloadHandler GetLastDownloadHandler(DownloadChanel chanel)
        {
        return mLastHandler;
        }

    /// <summary>
    /// Reuses the first pooled handler when there is one, otherwise builds a component or a plain
    /// object according to mComponentInstantiate.
    /// </summary>
    private DownloadHandler GetDownloadHandler()
        {
        int count           = mDownloadHandlers.count();
        DownloadHandler ret = null;
        if(count == 0)
                {
                if(mComponentInstantiate)
                    ret = mGameObject.AddComponent<DownloadHandler>();
                else
                    ret = new DownloadHandler();
                }
        else
            {
            ret = (DownloadHandler)mDownloadHandlers.objectAtIndex(0);
            mDownloadHandlers.removeObjectAtIndex(0);
            }
        return ret;
        }

    private void ReturnDownloadHandler(DownloadHandler handler)
        {
        // Null is ignored; Reset runs before pooling so the next caller gets a cleared handler.
        if(handler == null)
            return;
        handler.Reset();
        mDownloadHandlers.addObject(handler);
        }
    }
