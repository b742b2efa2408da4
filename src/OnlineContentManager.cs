/*
 * Serves as the shared entry point for online content, owning the download manager, version
 * manager and message feed and exposing settings flags. Code validation, status requests and news
 * feed refreshes each post a request through DownloadManager. The caller's delegate is kept in a
 * field until the matching completion method calls it and clears it. A "props" version update
 * reloads property-driven game data once the game has been initialised. The constructor is
 * private, so the object is obtained through Instance.
 */
using System;
using System.IO;
using UnityEngine;
using MTools;

public class OnlineContentManager 
    {
    public delegate void OnlineContentDelegate(bool success, string message, System.Object data);
    public delegate void MessageFeedDelegate();
    
    /// <summary>
    /// While true, the fixed codes in UnlockTheFunCodes are still recognised and reported but
    /// unlock nothing locally.
    /// </summary>
    public static   bool            DisableUnlockOnCode = true;
    
    /// <summary>
    /// These accessors forward to AppSettings, so they reflect whatever LoadSystemSettings last
    /// loaded.
    /// </summary>
    public string VersionSKU()          {   return mSettings.VersionSKU(); }
    public string VersionProps()        {   return mSettings.VersionProps(); }
    public string VersionAssets()       {   return mSettings.VersionAssets(); }

    public bool EnableDLC()             {   return mSettings.EnableDLC();       }
    public bool LiveUpdateProps()       {   return mSettings.LiveUpdateProps(); }
    public bool LiveUpdateSettings()    {   return mSettings.LiveUpdateSettings(); }
    public bool EnableMainAPI()         {   return mSettings.EnableMainAPI();   }
    public bool EnableCodesAPI()        {   return mSettings.EnableCodesAPI();  }
    public bool SortGearByType()        {   return mSettings.SortGearByType();  }
    public bool SplitAndroidRepo()      {   return mSettings.SplitAndroidRepo();  }
    public MArray LoadOrder()       {   return mSettings.LoadOrder();       }


    
    private DownloadManager         mDownloadManager;
    private VersionManager          mVersionManager;
    private MessageFeed             mMessageFeed;
    private AppSettings             mSettings;

    /// <summary>
    /// True only while a status request is in flight, which makes UpdateStatus refuse a second one.
    /// </summary>
    private bool                    mStatusIsUpdating;
    
    
    /// <summary>
    /// Non-null while a code validation is pending; ValidateCode refuses new codes until the
    /// completion clears it.
    /// </summary>
    private OnlineContentDelegate   mCodeDelegate;
    private OnlineContentDelegate   mStatusDelegate;
    private MessageFeedDelegate     mMessageFeedDelegate;
    
    private static OnlineContentManager  g_Instance;

    /// <summary>
    /// mSettings is assigned before the VersionManager is built because its alternate URL is passed
    /// in, and the props callback is registered before settings load.
    /// </summary>
    private OnlineContentManager()
        {
        
        mDownloadManager        = new DownloadManager();
        mMessageFeed            = new MessageFeed();
        mSettings               = AppSettings.Instance();
        mVersionManager         = new VersionManager(mDownloadManager, mSettings.AltURL());

        mVersionManager.RegisterVersionCallback("props", PropertiesFileUpdated);
        LoadSystemSettings();
        }

    /// <summary>
    /// Creates the instance on first call; later calls return the same object.
    /// </summary>
    public static OnlineContentManager Instance()
        {
        if (g_Instance == null)
            g_Instance = new OnlineContentManager();
        return g_Instance;
        }

    private void PropertiesFileUpdated()
        {
        // During app start this message will fire. however the game wont be inited yet as the content manager
        // completes before the game does, which can cause an exception error with no UI open to handle the error. 
        if(!StateMachine.GameWasInited)
            return;
        // content manager is done with props, so now we can process them
        PropDatabase.PropDatabase.Instance.ReloadPropDatabase();
        TargetUnlockManager.Instance.ReloadUnlockProperties();

        // trigger the screne to release then refresh the code fanng screen
        if(MenuSystem.Instance.enterCodePanel != null)
            {
            MenuSystem.Instance.enterCodePanel.LoadScrollListData();
            }

        Achievements.instance.Reset();
        AchievementUnlocks.UnlockAchievements();
        }
    
    public DownloadManager DownloadManager()
        {
        return mDownloadManager;
        }
    
    public VersionManager VersionManager()
        {
        return mVersionManager;
        }
    
    public MessageFeed MessageFeed()
        {
        return mMessageFeed;
        }

    public bool RunContentManagementSystem()
        {
        if(!mVersionManager.CheckAndUpdateVersions())
            return false;
        return true;
        }

    /// <summary>
    /// Inverts CheckVersionsReady: true means version work is still under way.
    /// </summary>
    public bool Proccessing()
        {
        if(!mVersionManager.CheckVersionsReady())
            return true;
        return false;
        }

    public void LoadSystemSettings()
        {
        mSettings.LoadAppSettings(this);
        }

    public void _PropsDidUpdate()
        {
        if(LiveUpdateProps())
            {
            PropDatabase.PropDatabase.Instance.ReloadPropDatabase();
            }
        }

    public void _SettingsDidUpdate()
        {
        if(LiveUpdateSettings())
            {
            LoadSystemSettings();
            }
        }

    /// <summary>
    /// Compares the code against a fixed list of literal strings and returns the matching unlock
    /// name, or null when none matches. Some names go through the WithPrefab unlock call and others
    /// through the plain one.
    /// </summary>
    public string UnlockTheFunCodes(string code)
        {
        string unlockValue = null;
        // community free unlocks
        if ("6045508" == code)
            {
            unlockValue = "Yoda_Hilt";
            if(!DisableUnlockOnCode)
                TargetUnlockManager.Instance.SetTargetPermanentUnlockedWithPrefab(unlockValue);
            }
        else if ("07734618" == code)
            {
            unlockValue = "Jabba";
            if (!DisableUnlockOnCode)
                TargetUnlockManager.Instance.SetTargetPermanentUnlockedWithPrefab(unlockValue);
            }
        else if ("376616707" == code)
            {
            unlockValue = "Brisk_Hilt";
            if (!DisableUnlockOnCode)
                TargetUnlockManager.Instance.SetTargetPermanentUnlocked(unlockValue);
            }
        else if ("5508002" == code)
            {
            unlockValue = "Wookie";
            if (!DisableUnlockOnCode)
                TargetUnlockManager.Instance.SetTargetPermanentUnlocked(unlockValue);
            }
        else if ("063618" == code)
            {
            unlockValue = "Count_Dooku_Hilt";
            if(!DisableUnlockOnCode)
                TargetUnlockManager.Instance.SetTargetPermanentUnlockedWithPrefab(unlockValue);
            }
        else if ("573344614" == code)
            {
            unlockValue = "Queen";
            if (!DisableUnlockOnCode)
                TargetUnlockManager.Instance.SetTargetPermanentUnlocked(unlockValue);
            }   
        
        return unlockValue;
       }

    public bool ValidateCode(string code)
        {
        return ValidateCode(code, User.MainUser().UserName(), null);
        }

    public bool ValidateCode(string code, string userID, OnlineContentDelegate del)
        {
        if(mCodeDelegate != null)
            return false;
        if(code == null)
            return false;
        if(!EnableMainAPI())
            {
            if(del != null)
                del(false, "API Disabled", null);
            return false;
            }            
        
        // Locally known codes bypass the server: the delegate gets success with the unlock name as
        // data, and no request is sent.
        string codeValue = UnlockTheFunCodes(code);
        if(!string.IsNullOrEmpty(codeValue))
            {
            // yeah lets just fake the code result and return from here
            if (del != null)
                del(true, "Code Unlocked", codeValue);
            mCodeDelegate = null; 
            return true;
            }

        // server codes are 10 chars long AlphaNumeric
        int max = code.Length;
        // Anything other than exactly 10 letters or digits is rejected without a request;
        // "AB12CD34EF" passes while "AB12-D34EF" fails at the hyphen. char.IsLetterOrDigit also
        // accepts non-ASCII Unicode letters.
        if(max != 10)
            return false;
        
        for (int i = 0; i < max; i++)
            {
            char c = code[i];
            if(!char.IsLetterOrDigit(c))
                return false;
            }
		
		// The post sends the code, the runtime platform name under "uid" and the literal "NA"
		// under "guid".
		MDictionary postValues = new MDictionary();
		postValues.addValue (code, "code");
		postValues.addValue (Application.platform.ToString (), "uid");
		postValues.addValue ("NA", "guid");

        // Stored before the request starts so the completion method can reach it; the request uses
        // a 60-second timeout.
        mCodeDelegate = del;
		return mDownloadManager.AddDownload("ValidateCode", mSettings.MainURL() + "unlock", postValues, _ValidateDownloadCodeCompleted, 60.0f);
        }

    /// <summary>
    /// On success stores the response's "global_unlocked" value on the main user, or "0" when it is
    /// absent. On failure the message comes from the response's "description" when response data
    /// exists. The pending delegate then receives the handler as data and is cleared, which lets
    /// ValidateCode accept a new code.
    /// </summary>
    private void _ValidateDownloadCodeCompleted(string name, bool wasSuccess, DownloadHandler handler)
        {
        string message = null;
        if(wasSuccess)
            {
            User user       = User.MainUser();
            MDictionary dic = handler.DownloadData();
            
            MObject val     = (MObject)dic.objectWithKey("global_unlocked");
            if(val != null)
                {
                user.SetUserCommunityCodesEntered(val.valueAsString());
                }
            else
                user.SetUserCommunityCodesEntered("0");
            message = "Code Successfully Submitted";
            }
        else
            {
            if(handler.DownloadData() != null)
                {
                MObject stream = (MObject)handler.DownloadData().objectWithKey("description");
                if(stream == null)
                    message = "No Error Found";
                else
                    message = stream.valueAsString();
                }
            else
                message = "Invalid Message Stream";
            }
        
        if(mCodeDelegate != null)
            mCodeDelegate(wasSuccess, message, handler);
        mCodeDelegate = null;
        }



    /// <summary>
    /// Returns false at once while a previous status request is pending. When the main API is
    /// disabled, the delegate is called immediately with failure and nothing is sent.
    /// </summary>
    public bool UpdateStatus(OnlineContentDelegate del)
        {
        if(mStatusIsUpdating)
            return false;

        bool ret = false;
        if(EnableMainAPI())
            {
            MDictionary postDic = null;
            // When IsCanada is true a "ca" locale is posted; otherwise the post data stays null.
            if(AppSettings.Instance().IsCanada())
                {
                postDic = new MDictionary();
                postDic.addValue("ca", "locale");
                }
            mStatusDelegate     = del;
            ret = mDownloadManager.AddDownload("GeneralStatus", mSettings.MainURL() + "status", postDic,
                __UpdateStatusComplete);
            }
        else
            {
            if(del != null)
                del(false, "API Disabled", null);
            mStatusDelegate = null;
            }
        // The busy flag mirrors whether the download started, so a failed AddDownload does not
        // block later status requests.
        mStatusIsUpdating = ret;
        return ret;

        }

    /// <summary>
    /// Unlike code validation, a missing "global_unlocked" or any failure stores "-1" on the user
    /// rather than "0". A "time" value is passed to MTime.SetCurrentTime as an unsigned long. The
    /// busy flag is cleared last, after the delegate has run.
    /// </summary>
    private void __UpdateStatusComplete(string name, bool wasSuccess, DownloadHandler handler)
        {
        string message = null;
        if(wasSuccess)
            {
            User user       = User.MainUser();
            MDictionary dic = handler.DownloadData();
            
            MObject val     = (MObject)dic.objectWithKey("global_unlocked");
            if(val != null)
                {
                user.SetUserCommunityCodesEntered(val.valueAsString());
                }
            else
                user.SetUserCommunityCodesEntered("-1");
            
            val = (MObject)dic.objectWithKey("time");
            if(val != null)
                {
                MTime.SetCurrentTime(val.valueAsULong());
                }
            message = "Status Retrieved Successfully";
            }
        else
            {
            // flag the user object as an error
            User.MainUser().SetUserCommunityCodesEntered("-1");
            if(handler.DownloadData() != null)
                {
                MObject stream = (MObject)handler.DownloadData().objectWithKey("description");
                if(stream == null)
                    message = "No Error Found";
                else
                    message = stream.valueAsString();
                }
            else
                message = "Invalid Message Stream";
            }
        
        if(mStatusDelegate != null)
            mStatusDelegate(wasSuccess, message, handler);
        mStatusDelegate         = null;
        mStatusIsUpdating       = false;
        }

    public void UpdateWebContent()
        {
        UpdateWebContent(null);
        }
    
    /// <summary>
    /// Downloads the feed only when MessageFeed reports that more than a second has passed since
    /// the last load or that it never loaded. Otherwise the delegate is called straight away and
    /// the existing messages stay as they are.
    /// </summary>
    public void UpdateWebContent(MessageFeedDelegate del)
        {
        if(mMessageFeed.ShouldUpdateFeeds())
            {
            // The feed path is appended to the alternate URL, choosing the Canadian file when
            // IsCanada is true, and the int-cast ConstantTimeStamp is added as a p query value.
            string url = mSettings.AltURL();
            if (AppSettings.Instance().IsCanada())
                {
                url += "newsfeed/newsfeed_android_ca.json";
                }
            else
                {
                url += "newsfeed/newsfeed_android.json";
                }
            mDownloadManager.AddDownload("NewsFeed", url + "?p=" + (int)MTime.ConstantTimeStamp(),
                _DownloadNewsFeedComplete);
            mMessageFeedDelegate = del;
            }
        else
            {
            if(del != null)
                del();
            del = null;
            }
        }

    /// <summary>
    /// The feed is replaced only when the download succeeded and its data holds a "messages" array.
    /// In every case the stored delegate, if any, is then called and cleared.
    /// </summary>
    private void _DownloadNewsFeedComplete(string name, bool wasSuccess, DownloadHandler handler)
        {
        if(wasSuccess)
            {
            MDictionary dic = handler.DownloadData();
            if(dic != null)
                {
                MArray messages = (MArray)dic.objectWithKey("messages");
                if(messages != null)
                    {
                    mMessageFeed.SetFeeds(messages);
                    }
                }
            }
        if(mMessageFeedDelegate != null)
            mMessageFeedDelegate();
        mMessageFeedDelegate = null;
        }
    }
