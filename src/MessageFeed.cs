/*
 * Holds the current list of news messages parsed from feed data and reports when a refresh is due.
 * SetFeeds replaces the whole list with one tMessage per dictionary and stamps the refresh time.
 * ShouldUpdateFeeds compares that stamp with a one-second interval, and MessageCount and Message
 * read the list.
 */
using System;
using UnityEngine;
using MTools;
using PropDatabase;

public class MessageFeed
    {
    
    public enum Button_Type
        {
        WEB = 0,
        APP,
        LOCAL
        }
    
    /// <summary>
    /// One parsed entry; any field whose key is missing from the source dictionary stays null.
    /// </summary>
    public class tMessage
        {
        public string           MessageText;
        public string           MessageTitle;
        public string           MessageDate;
        public string           ButtonAddress;
        public string           ButtonText;
        public string           ButtonImage;
        public Button_Type      ButtonType;
        }
    
    /// <summary>
    /// Zero until the first SetFeeds with non-null data, which ShouldUpdateFeeds treats as never
    /// fetched.
    /// </summary>
    private float               mLastFeedTime;
    private float               mFeedInterval = 1.0f;   // one second interval
    private MArray              mMessageArray = new MArray();
    
    public MessageFeed()
        {
        
        }
    
    public void ResetFeeds()
        {
        mMessageArray.clear();
        }

    public bool ShouldUpdateFeeds()
        {
        // Example: feeds set at 10.0 s real time; at 10.5 s the gap 0.5 is not above 1.0 so this
        // returns false, at 11.2 s it returns true.
        if(Time.realtimeSinceStartup - mLastFeedTime > mFeedInterval || mLastFeedTime == 0.0f)
            return true;
        return false;
        }
    
    public int MessageCount()
        {
        return mMessageArray.count();
        }
    
    public tMessage Message(int idx)
        {
        // An out-of-range index returns null instead of throwing.
        if(idx < 0 || idx >= mMessageArray.count())
            return null;
        return (tMessage)mMessageArray.objectAtIndex(idx);
        }

    public void SetFeeds(MArray feedData)
        {
        ResetFeeds();
        // A null feed empties the list but leaves mLastFeedTime unchanged.
        if(feedData == null) return;
        mMessageArray.clear();
        int count = feedData.count();
        for(int i = 0; i < count; i++)
            {
            MDictionary message         = (MDictionary)feedData.objectAtIndex(i);
            tMessage msg                = new tMessage();
            msg.MessageDate             = _GetFeedString("date", message);
            msg.MessageTitle            = _GetFeedString("message_title", message);
            msg.MessageText             = _GetFeedString("message_text", message);
            msg.ButtonAddress           = _GetFeedString("button_addr", message);
            msg.ButtonText              = _GetFeedString("button_text", message);
            msg.ButtonImage             = _GetFeedString("button_img", message);
            string buttonType           = _GetFeedString("button_type", message);
            // Matching ignores case: "Web" gives WEB, "app" gives APP, other text gives LOCAL, and
            // a missing key leaves the enum default WEB.
            if(buttonType != null)
                {
                buttonType = buttonType.ToLower();
                if(buttonType == "web")             msg.ButtonType = Button_Type.WEB;
                else if(buttonType == "app")        msg.ButtonType = Button_Type.APP;
                else                                msg.ButtonType = Button_Type.LOCAL;
                }
            mMessageArray.addObject(msg);
            }
        mLastFeedTime = Time.realtimeSinceStartup;
        }

    private string _GetFeedString(string name, MDictionary feed)
        {
        // Returns null when the key is absent, otherwise the value converted by valueAsString.
        MObject ret = (MObject)feed.objectWithKey(name);
        if(ret == null) return null;
        return ret.valueAsString();
        }
    }
