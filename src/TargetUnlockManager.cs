using System;
using System.IO;
using UnityEngine;

using MTools;
using PropDatabase;

public class TargetUnlockManager
{
	// Listed items are used for populating Prefab gameobject's speicifed CodeStage value in the Target Unlock menu item.
	#region Public Content Indexes
	public const int kCharacterType = 0;
	public const int kHiltType = 1;
	public const int kBGType = 2;
	public const int kObjectType = 3;
	#endregion
	
    public const byte UnlockType_None = 0;
    public const byte UnlockType_Permanent = 1;
    public const byte UnlockType_Forced = 1;
    public const byte UnlockType_EasterEgg = 2;
    public const byte UnlockType_Temporary = 3;

	public class TargetUnlockData {
		public string 	prefabName;
		public string 	targetName;

		public string 	unlockRawTime;		// Untouched raw value defining when a target should be unlocked via the Server (184137 == 23rd April 2013)
		public long 	unlockTime;			// value converted to "seconds since epoch" count based on the given rawTime and product build's default timezone
		public long 	unlockTimeStart;	// timestamp.
		public long 	unlockAchievement;
		public float 	unlockLocalTime;	// This is the LEGACY version, will eventually be obsolete.

		public byte		unlockCurrentState;
		public byte		unlockInitialType;	// This is the saved value of the content from the database ( not the most up-to-date state )
		public byte 	contentType;		// This value could be ContentType_Hilt, ContentType_Background, or ContentType_Character

		public byte		unlocked;			// saved value for State
		public float 	unlockProgress;
		public string	unlockAlliegence;	// Named incorrectly , this defines Costume name (Leader Mode)
		public string	unlockColor;
		public string	unlockText;
        public string   achievementDescription; // This is the description provided in the Achievment Pop-Up panel
		
        // These values - start and end - are initially populated by the unlock database information. -1L here means their values aren't set ( valid value options are -1, 0 or greater than 0 ).
		// -1L represents that the STATE of the Target is being evaluated via the game server and isn't determined/set yet. 
        // 0L represents that the STATE of the Target is being evaluated via the server, but didn't find an exiting record of the target's timestamps ( these are usually reset when app purchased & resumed )
		// greater than 0L represents that the STATE of the Target is available via the last recorded save data of the Target's unlock state.
        public long unlockTempTimeStart = -1L;
        public long unlockTempTimeEnd = -1L;

		public bool visibleBeforeActive = true; // This value indicates whether or not the unlock data is available before the unlock start date.
        public bool IsTemporaryUnlock() { return (unlocked == 1 && unlockCurrentState == UnlockType_Temporary); }
        public bool IsPermanentUnlock() { return (unlocked == 1 && unlockCurrentState == UnlockType_Permanent); }
        public bool IsEasterEgg() { return (unlockInitialType == UnlockType_EasterEgg); }
        public bool IsEasterEggUnlocked() { return (unlockInitialType == UnlockType_EasterEgg && unlockCurrentState == UnlockType_Permanent && unlocked == 1); }
        public bool IsUnlocked() { return ( unlocked == 1 ); }
	};


	private MArray<TargetUnlockData> mUnlockableArray = null;
	private int mCurrentUnlockedIndex = -1;



	private static TargetUnlockManager instance = null;
	private static readonly object padlock = new object();

	public int LastUnlockedIndex { get { return (mCurrentUnlockedIndex-1); } }
	public int CurrentUnlockedIndex { get { return mCurrentUnlockedIndex; } }

	#region Construction and destruction

	private TargetUnlockManager()
	{
	}
	
	public static TargetUnlockManager Instance
	{
		get 
		{
			lock (padlock)  
			{
				if (instance==null) {
					instance = new TargetUnlockManager();
				}
				return instance;
			}
		}
	}

	#endregion

    #region Licensed Objects 

    // Next Valid Index is the one that would be unlocked BEYOND what we've already played as content
    public TargetUnlockData FindNextUnlockable()
    {
        if (mUnlockableArray == null)
        {
            return null;
        }

        TargetUnlockData nextUnlockable = null;
        int count = mUnlockableArray.count();
        for (int idx = mCurrentUnlockedIndex; idx < count; idx++)
        {
            if (idx < 0)
            {
                continue;
            }

            TargetUnlockData	unlockData		= mUnlockableArray[idx];
			
            // DO NOT - unlock Easter Eggs
            if ( unlockData.unlockInitialType == UnlockType_EasterEgg )
            {
                continue;
            }

            if ( unlockData.unlockCurrentState == TargetUnlockManager.UnlockType_None || unlockData.unlockCurrentState == TargetUnlockManager.UnlockType_Temporary )
            {
                nextUnlockable = unlockData;
                break;
            }
        }

        return nextUnlockable;
    }

    public int FindNextUnlockableIndex()
    {
        if (mUnlockableArray == null)
        {
            return -1;
        }

        int count = mUnlockableArray.count();
        int resultValue = -1;
        for (int idx = mCurrentUnlockedIndex; idx < count; idx++)
        {
            if (idx < 0)
            {
                continue;
            }

            TargetUnlockData unlockData = mUnlockableArray[idx];

            // DO NOT - unlock Easter Eggs
            if (unlockData.unlockInitialType == UnlockType_EasterEgg)
            {
                continue;
            }

            if (unlockData.unlockCurrentState == TargetUnlockManager.UnlockType_None || unlockData.unlockCurrentState == TargetUnlockManager.UnlockType_Temporary)
            {
                resultValue = idx;
                break;
            }
        }

        return resultValue;
    }

    public int FindUnlockableIndexWithPrefabName( string name )
    {
        if ( mUnlockableArray == null || name == null )
        {
            return -1;
        }

        int count = mUnlockableArray.count();
        int resultValue = -1;
        for (int idx = 0; idx < count; idx++)
        {
            TargetUnlockData unlockData = mUnlockableArray[idx];
            if ( unlockData.prefabName == name )
            {
                resultValue = idx;
                break;
            }
        }
        return resultValue;
    }
	#endregion

    #region Global Data

    public TargetUnlockData[] GetTargetUnlockArray()
    {
        return mUnlockableArray.array();
    }
    #endregion

    #region File Loading and Database walking
	public void LoadUserUnlockProperties()
	{
		if ( mUnlockableArray == null )
		{
			return;
		}

		if ( mUnlockableArray.count() == 0 )
		{
			return;
		}

		RefreshDates();

		bool bFirstTry = false;
		//check if this is the first time the user run the new date module 
		if(!PlayerPrefs.HasKey("TWOutButIn_OTR")) {
			bFirstTry = true;
			PlayerPrefs.SetString("TWOutButIn_OTR", "TWOutButIn_OTR");
		}

		MBinaryReader file = ResourceUtils.GetFileStream( "prefs", "/System/", "t", ResourceUtils.ResourcePathType.User );
		if ( file == null )
		{
			return;
		}

		if ( !file.IsOpen() )
		{
			return;
		}

		byte fileType = file.ReadByte();
		if ( fileType > 1 )
		{
		    return;
		}

		long now = MTime.ConstantTimeStamp();

		// Corrupt File 
		long timeTest = file.ReadLong();
		if ( timeTest > now ) // This is what causes the corrupt file issue
		{
		    return;
		}

		TargetUnlockData[]	allDataArray	= mUnlockableArray.array();
		int				nX				= mUnlockableArray.count();			
		int	nCount		= file.ReadInt();
		for ( int idx = 0; idx < nCount; idx++ )
		{
			string	prefabName	= file.ReadCharArrayAsString();

			// state is the first byte read of ushort
			// unlocked is the second byte read of ushort
			// file conditions this into a ushort for performance.
			ushort state8bitUnlocked8bit = file.ReadUShort();
			byte  state				= (byte)(0xFF & state8bitUnlocked8bit);
			byte  unlocked			= (byte)(state8bitUnlocked8bit >> 8);

			long  tempTimeEnd	= file.ReadLong();
			long  tempTimeStart	= file.ReadLong();

			for ( int idy = 0; idy < nX; idy++ )
			{
				TargetUnlockData	unlockData		= allDataArray[ idy ];
				if ( unlockData.prefabName == prefabName )
				{
					unlockData.unlockCurrentState = state;
					if ( fileType == 0 )
					{
						unlockData.unlocked		= unlocked;
					}
					else
					{
						unlockData.unlocked		= UnlockType_Permanent;
					}

					if ( bFirstTry == true )
					{
						unlockData.unlockTempTimeStart	= MTime.ConstantTimeStamp();
						unlockData.unlockTempTimeEnd	= unlockData.unlockTempTimeStart;

                        // If the value is greater than 12.0, they can boost slider to full gauge immediately (Server-Side error) (b/t 0 and 168) - eg. 10.0f = 10 hours unlocked
                        float tempTimeInHours = 1.0f;
                        if (unlockData.unlockLocalTime > 0.0f)
                        {
                            tempTimeInHours = unlockData.unlockLocalTime;
                        }

						// Clamp to max only 
						if ( tempTimeInHours > 12.0f )
						{
							tempTimeInHours = 12.0f;
						}

						unlockData.unlockTempTimeEnd  +=  (long) (tempTimeInHours * 3600.0f);
					}
					else
					{
						unlockData.unlockTempTimeEnd	= tempTimeEnd;
						unlockData.unlockTempTimeStart	= tempTimeStart;
					}
				}
				else
				{
				}
			}
		}

		file.Close();
		file = null;

		// The saved states go through the rules too: a temporary unlock may have run out since.
		RefreshDates();
	}

	public void SaveUserUnlockProperties()
	{
		// refuse the call
		if ( mUnlockableArray == null )
		{
			return;
		}

		// Just incase we've hit this before the unloack array is filled with data
		if ( mUnlockableArray.count() == 0 )
		{
			return;
		}

		// header only has one byte ( prefs tupe )
		// body is unlock data
		string filePath = ResourceUtils.GetWriteFilePath( "prefs.t", "/System/", ResourceUtils.ResourcePathType.User );
		string dirName = System.IO.Path.GetDirectoryName( filePath );
		if( !System.IO.Directory.Exists( dirName ) )
		{
			System.IO.Directory.CreateDirectory( dirName );
		}

		MBinaryWriter file = new MBinaryWriter( filePath );
		if ( file == null )
		{
			return;
		}
		
		if ( !file.isOpen() )
		{
			return;
		}

		RefreshDates();

		// local act as file version to protect against break-able changes
		file.Write( (byte) 1 );

		// Extend for multiple unlock types.		
		TargetUnlockData[] allDataArray	=	mUnlockableArray.array();
		int nX = mUnlockableArray.count();


		file.Write( MTime.ConstantTimeStamp() );

		// Currently Locked targets should not be detailed. 
		int    nUnlocked = 0;
		for ( int idx = 0; idx < nX; idx++ )
		{
			if ( allDataArray[ idx ].unlocked != 0 )
			{
				nUnlocked++;
			}
		}

		// first we need to know how many items we'll be writing ( for porting, don't save items set as lock off ( ResetLock ) )
		file.Write( nUnlocked );

		for ( int idx = 0; idx < nX; idx++ )
		{
			TargetUnlockData unlockData = allDataArray[ idx ];
			if ( unlockData.unlocked != 0 )
			{
				file.WriteCharArrayAsString( unlockData.prefabName );
				
				// only the current state is written; this file version marks every saved entry as unlocked
				ushort currentstateAsParity	= (ushort) 0;

				currentstateAsParity   = unlockData.unlockCurrentState;
				file.Write( currentstateAsParity );

				// writing the start/end time for the products unlockable in FUTURE for availability playing.
				file.Write( unlockData.unlockTempTimeEnd );
				file.Write( unlockData.unlockTempTimeStart );

			}
		}

        //NOTE: Due to infrastructure changes which we don't want to touch, we have to preserve this
        //existing structure where we write directly to the prefs.t file instead of to a packed object file like preferences.xml
        file.Close();
        file = null;

#if UNITY_IPHONE //updated iOS
        ResourceUtils.UpdateUserSeedInfo();
#endif
	}

	public void ReloadUnlockProperties()
	{		
		SaveUserUnlockProperties();

		mCurrentUnlockedIndex = -1;
		int nCount = 0;
		PropDatabase.PropDatabase mDatabase	= PropDatabase.PropDatabase.Instance;
		MArray		databaseRef			= null;
		
		try
		{
			databaseRef = mDatabase.Table( PropDatabase.PropDatabase.UNLOCK_PROPS_TABLE_ID );
			nCount = databaseRef.count();
		}
		catch {}
		
		mUnlockableArray = new MArray<TargetUnlockData>( nCount );
		
		if ( nCount == 0 )
		{
			Debug.Log("TargetUnlockManager: Error: Unable to load properties file");
			return;
		}
		
		for ( int idx = 0; idx < nCount; idx++ )
		{
			MObject[]  recordSet = (MObject[]) databaseRef.objectAtIndex( idx );

			// [name, displayname, unlockdate, grandfathered, hiltbutton, background, bookmark, kcgbutton, kcgbookmark]
			MObject rawTimeAttr		= recordSet[ PropDatabase.PropDatabase.UCI_UNLOCK_DATE ];   // From Server Data / Simplistic
			MObject targetTypeAttr	= recordSet[ PropDatabase.PropDatabase.UCI_ITEM_TYPE ];		// From Server Data / Simplistic
			MObject titleLockValue	= recordSet[  PropDatabase.PropDatabase.UCI_FORCE_UNLOCK ]; // From Server Data / Detailed

			
			MObject nameIndex		= recordSet[ PropDatabase.PropDatabase.UCI_NAME ];
			MObject displayIndex	= recordSet[ PropDatabase.PropDatabase.UCI_DISPLAY_NAME ];			
			MObject localtimeIndex	= recordSet[ PropDatabase.PropDatabase.UCI_UNLOCK_TIME ];
			MObject allieIndex		= recordSet[ PropDatabase.PropDatabase.UCI_ALLIEGIANCE ];
			MObject colorIndex		= recordSet[ PropDatabase.PropDatabase.UCI_COLOR ];
            MObject achievementDescIndex = recordSet[PropDatabase.PropDatabase.UCI_ACHIEVEMENT_DESCRIPTION];
			MObject startTimeIndex	= recordSet[ PropDatabase.PropDatabase.UCI_ACHIEVEMENT_ACTIVE_DATE ];

			TargetUnlockData targetData = new TargetUnlockData();
			targetData.unlockRawTime			= rawTimeAttr.valueAsString();
			targetData.unlockTime				= MTime.ParseForServerTime( targetData.unlockRawTime);
			targetData.unlockText			    = null;
			targetData.visibleBeforeActive      = true;
			targetData.unlockAchievement		= 0;
			targetData.prefabName				= nameIndex.valueAsString();
            targetData.targetName				= displayIndex.valueAsString();
			targetData.unlockInitialType		= (byte) titleLockValue.valueAsInt();
			targetData.unlockCurrentState		= targetData.unlockInitialType;					// Default Current to > Initial , can be changed if device has save file

			targetData.unlocked					= (byte) ( (UnlockType_Forced==targetData.unlockInitialType) ? UnlockType_Permanent : UnlockType_None);

			bool isActiveDateValid = false;
			if ( startTimeIndex != null ) 
			{
				string startTimeValue = startTimeIndex.valueAsString();
				if ( string.IsNullOrEmpty(startTimeValue) == false )
				{
					isActiveDateValid = true;
				}
			}

			if ( isActiveDateValid == false )
			{
				targetData.unlocked					= UnlockType_Permanent;
				targetData.unlockCurrentState		= UnlockType_Permanent;
				targetData.unlockInitialType		= UnlockType_Permanent;
 
				// Still need to parse target time for other locking procedures
				targetData.unlockTimeStart			= targetData.unlockTime;
			}
			else
			{
				targetData.unlockTimeStart = MTime.ParseForServerTime( startTimeIndex.valueAsString() );
			}
			
			if ( achievementDescIndex != null )
			{
                targetData.achievementDescription = achievementDescIndex.valueAsString();
			}

			targetData.unlockProgress			= 0;
			targetData.unlockTempTimeEnd		= 0L;	// If untouched value is zero, means ServerTime hasn't been connected
			targetData.unlockTempTimeStart		= 0L;

			targetData.unlockAlliegence			= allieIndex.valueAsString();
			targetData.unlockColor				= colorIndex.valueAsString();
			targetData.unlockLocalTime			= localtimeIndex.valueAsFloat();

			string targetTypeString = targetTypeAttr.valueAsString();
			if ( string.IsNullOrEmpty( targetTypeString ) == false )
			{
				if ( Char.ToLower( targetTypeString[ 0 ] ) == 'h' )
				{		
					targetData.contentType = TargetUnlockManager.kHiltType;
				}
				else if ( Char.ToLower( targetTypeString[ 0 ] ) == 'b' )
				{
					targetData.contentType = TargetUnlockManager.kBGType;
				}
				else if ( Char.ToLower( targetTypeString[ 0 ] ) == 'o' )
				{
					targetData.contentType = TargetUnlockManager.kObjectType;
				}
				else
				{
					targetData.contentType = TargetUnlockManager.kCharacterType;
				}
			}
			else
			{
				targetData.contentType = TargetUnlockManager.kCharacterType;
			}

            mUnlockableArray.addObject( targetData );

		}

		long now = MTime.ConstantTimeStamp();
		for ( int idx = 0; idx < nCount; idx++ )
		{
			if ( mUnlockableArray[ idx ].visibleBeforeActive == false && mUnlockableArray[ idx ].unlockTimeStart < now )
			{
				mUnlockableArray.removeObjectAtIndex( idx );
				idx--;
				nCount--;
			}
		}
		
		// perform a bubble sort on this array
		for ( int idx = 0; idx < nCount; idx++ )
		{
			for ( int idy = idx + 1; idy < nCount; idy++ )
			{
				if ( mUnlockableArray[ idx ].unlockTime > mUnlockableArray[ idy ].unlockTime )
				{
					mUnlockableArray.swapObjects( idx, idy );
				}
			}
		}

		// Walk the fully sorted array fixing initial states..
		now = MTime.ConstantTimeStamp();
		float last_progress = 0.0f;
		bool isCanada = AppSettings.Instance().IsCanada();


		// Unlock first item in list
        mUnlockableArray[0].unlockProgress = 1.0f;

		for ( int idx = 1/*skip first item in sorted list */; idx < nCount; idx++ )
		{
			TargetUnlockData targetData = mUnlockableArray[ idx ];
			long targetTime  = targetData.unlockTime;

			if (isCanada) {
				if (targetTime < now || targetData.unlockCurrentState == TargetUnlockManager.UnlockType_Permanent || UIPreferences.IsForceUnlockAll ) {
					targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
					targetData.unlockProgress     = 1.0f;
					targetData.unlocked	 	  = TargetUnlockManager.UnlockType_Permanent;
					mCurrentUnlockedIndex		  = idx;
				} else {
					targetData.unlockCurrentState = targetData.unlockInitialType;
					targetData.unlockProgress     = 0.0f;
					targetData.unlocked			  = TargetUnlockManager.UnlockType_None;
				}
			} else {

				if ( targetData.unlockCurrentState == TargetUnlockManager.UnlockType_Temporary )
				{
					// This item was unlocked by the user via music-unlock
					if ( targetData.unlockTempTimeEnd > now )
					{
						// They are still valid
						targetData.unlocked	   = TargetUnlockManager.UnlockType_Permanent;
						targetData.unlockProgress = 1.0f;
					}
					else
					{
						targetData.unlocked				= TargetUnlockManager.UnlockType_None;
						targetData.unlockTempTimeEnd	= 0L;
						targetData.unlockTempTimeStart	= 0L;
						targetData.unlockCurrentState	= TargetUnlockManager.UnlockType_None;
						targetData.unlockProgress		= 0.0f;
					}
				}
				
				if ( targetData.IsEasterEgg() && UIPreferences.IsForceUnlockAll == false )
				{
					if ( targetTime < now )
					{
						// Easter Egg Shouldn't be used unless active...
						targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
						targetData.unlockProgress     = 1.0f;
						targetData.unlocked	 	  = TargetUnlockManager.UnlockType_Permanent;
					}
					else
					{
						targetData.unlockProgress     = 1.0f * targetData.unlocked;
					}
				}
				else if ( targetData.unlockCurrentState == TargetUnlockManager.UnlockType_Permanent || UIPreferences.IsForceUnlockAll == true || targetTime < now   )
				{
					// This item was originally unlocked by the App purchase.
					targetData.unlockProgress	= 1.0f;
					targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
					targetData.unlocked			= TargetUnlockManager.UnlockType_Permanent;
				}
				else
				{
					// This item is fresh off the list/release and needs to be re-figured based off the last known unlocked value.
					// Base progress to attempt to bubsort
					float progress = 0.0f;

					if ( mCurrentUnlockedIndex != -1 )
					{
						if ( mUnlockableArray[ mCurrentUnlockedIndex ].unlockTime == targetTime )
						{
							progress = last_progress;
						}
						else
						{
							progress		 = 0.0f;
						}
					}
					else
					{
						mCurrentUnlockedIndex = idx;
					
						float startValue = (float) now - (float) mUnlockableArray[ idx ].unlockTimeStart;
						float endValue	 = (float) targetTime - (float) mUnlockableArray[ idx ].unlockTimeStart;
						
						if ( endValue != 0 )
						{
				        	progress = startValue / endValue;
							last_progress = progress;
						}
						else
						{
							progress = 0.0f;
							last_progress = progress;
						}
					}

					if ( progress > 1.0f )
					{
						progress = 1.0f;
					}
					else if ( progress < 0.0f )
					{
						progress = 0.0f;
					}

					if ( progress >= 1.0f )
					{
						targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
						targetData.unlocked			= TargetUnlockManager.UnlockType_Permanent;
					}

					targetData.unlockProgress		= progress;
				}

			}
		}
		
		LoadUserUnlockProperties();
	}

    public void ResetLockDates() {

        for ( int idx = 0, nCount = mUnlockableArray.count(); idx < nCount; idx++ ) 
		{
	    	mUnlockableArray[ idx ].unlocked			= TargetUnlockManager.UnlockType_None;
			mUnlockableArray[ idx ].unlockCurrentState	= mUnlockableArray[ idx ].unlockInitialType;
		}

		RefreshDates();
    }

	public void RefreshDates()
	{		
		// Update compared to current date and state...
		long now = MTime.ConstantTimeStamp();
		
		// Unlock first item in list
        mUnlockableArray[0].unlockProgress = 1.0f;

		int nCount = mUnlockableArray.count();
		float last_progress = 0.0f;

		mCurrentUnlockedIndex = -1;
		bool isCanada = AppSettings.Instance().IsCanada();
		// Walk the fully sorted array fixing initial states..
		for ( int idx = 1/*skip first item in sorted list */; idx < nCount; idx++ )
		{
			TargetUnlockData	targetData = mUnlockableArray[ idx ];
			long targetTime			= targetData.unlockTime;

			if (isCanada) {
				if (targetTime < now || targetData.unlockCurrentState == TargetUnlockManager.UnlockType_Permanent || UIPreferences.IsForceUnlockAll ) {
					targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
					targetData.unlockProgress     = 1.0f;
					targetData.unlocked	 	  = TargetUnlockManager.UnlockType_Permanent;
					mCurrentUnlockedIndex		  = idx;
				} else {
					targetData.unlockCurrentState = targetData.unlockInitialType;
					targetData.unlockProgress     = 0.0f;
					targetData.unlocked			  = TargetUnlockManager.UnlockType_None;
				}
			} else {
				if ( targetData.unlockCurrentState == TargetUnlockManager.UnlockType_Temporary )
				{
					// This item was unlocked by the user via music-unlock
					if ( targetData.unlockTempTimeEnd >= now )
					{
						// They are still valid
						targetData.unlocked	   = TargetUnlockManager.UnlockType_Permanent;
						targetData.unlockProgress = 1.0f;
					}
					else
					{
						targetData.unlocked				= TargetUnlockManager.UnlockType_None;
						targetData.unlockTempTimeEnd	= 0L;
						targetData.unlockTempTimeStart	= 0L;
						targetData.unlockCurrentState	= TargetUnlockManager.UnlockType_None;
						targetData.unlockProgress		= 0.0f;
					}
				}
				
				if ( targetData.IsEasterEgg() && UIPreferences.IsForceUnlockAll == false )
				{
					if ( targetTime < now )
					{
						// Easter Egg Shouldn't be used unless active...
						targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
						targetData.unlockProgress     = 1.0f;
						targetData.unlocked	 	  = TargetUnlockManager.UnlockType_Permanent;
					}
					else
					{
						targetData.unlockProgress     = 1.0f * targetData.unlocked;
					}
				}
				else if ( targetData.unlockCurrentState == TargetUnlockManager.UnlockType_Permanent || UIPreferences.IsForceUnlockAll == true || targetTime < now   )
				{
					// This item was originally unlocked by the App purchase.
					targetData.unlockProgress	= 1.0f;
					targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
					targetData.unlocked			= TargetUnlockManager.UnlockType_Permanent;
				}
				else
				{
					// This item is fresh off the list/release and needs to be re-figured based off the last known unlocked value.
					// Base progress to attempt to bubsort
					float progress = 0.0f;

					if ( mCurrentUnlockedIndex != -1 )
					{
						if ( mUnlockableArray[ mCurrentUnlockedIndex ].unlockTime == targetTime )
						{
							progress = last_progress;
						}
						else
						{
							progress		 = 0.0f;
						}
					}
					else
					{
						mCurrentUnlockedIndex = idx;
					
						float startValue = (float) now - (float) mUnlockableArray[ idx ].unlockTimeStart;
						float endValue	 = (float) targetTime - (float) mUnlockableArray[ idx ].unlockTimeStart;
						
						if ( endValue != 0 )
						{
				        	progress = startValue / endValue;
							last_progress = progress;
						}
						else
						{
							progress = 0.0f;
							last_progress = progress;
						}
					}

					if ( progress > 1.0f )
					{
						progress = 1.0f;
					}
					else if ( progress < 0.0f )
					{
						progress = 0.0f;
					}

					if ( progress >= 1.0f )
					{
						targetData.unlockCurrentState = TargetUnlockManager.UnlockType_Permanent;
						targetData.unlocked			= TargetUnlockManager.UnlockType_Permanent;
					}

					targetData.unlockProgress		= progress;
				}

			}
		}

	}
	#endregion
	
	#region Locked/Unlocked helpers
	
	// Considered DEPRECATED
	public bool IsTargetLocked( string name )
	{
		return IsTargetLocked( name, true );
	}

	// Considered DEPRECATED
	// Use this to prevent data lookup by filename, if the filename isn't known, just use the prefab name
	public bool IsTargetLockedWithPrefab( string name )
	{
		return IsTargetLocked( name, false );
	}
	
	// Considered DEPRECATED
	private bool IsTargetLocked( string name, bool isFileName )
	{
		if ( isFileName )
		{

			TargetEditorData data =(TargetEditorData)GameFactory.Instance.GetObject
				(GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, name );
			
			if ( data != null )
			{
				GameFactory.Instance.ReturnObject( data, GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, name );
				name = data.TargetPrefab;
			}
		}
		
		// Default to locked
		bool isLocked = true;
		
		if ( name != null  )
		{
			TargetUnlockData unlockedData = GetUnlockedTargetData( name );
			
			if ( unlockedData != null )
			{
				isLocked = ( unlockedData.unlocked == UnlockType_None );
			}
		}
		
		return ( isLocked );
	}
	
	// Fairly Standard for setting things to "not available"
	// Considered DEPRECATED
	public void SetTargetTemporaryUnlocked( string name )
	{
		SetTargetUnlocked( name, true, false, true );
	}

	// UpdateBackground and AssociatePrefightWithTitleSelection
	// Considered DEPRECATED
	public void SetTargetPermanentUnlocked( string name )
	{
		SetTargetUnlocked( name, true, true, true );
	}

	// Considered DEPRECATED
	// Use this to prevent data lookup by filename, if the filename isn't known, just use the prefab name
	public void SetTargetTemporaryUnlockedWithPrefab( string name )
	{
		SetTargetUnlocked( name, true, false, false );
	}

	// Considered DEPRECATED
	// Use this to prevent data lookup by filename, if the filename isn't known, just use the prefab name
	public void SetTargetPermanentUnlockedWithPrefab( string name )
	{
		SetTargetUnlocked( name, true, true, false );
	}
	
	// Considered DEPRECATED
	private void SetTargetUnlocked( string name, bool locked, bool permanent, bool isFileName )
	{
		if ( isFileName )
		{
			TargetEditorData data =(TargetEditorData)GameFactory.Instance.GetObject
				(GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, name );
			
			if ( data != null )
			{
				GameFactory.Instance.ReturnObject( data, GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, name );
				name = data.TargetPrefab;
			}
		}
		
		int unlocked = (locked) ? 1 : 0;
		
		if ( name != null )
		{
		    TargetUnlockData unlockData =  UnlockDataWithName(  name  ); 
			if ( unlockData != null )
			{
				unlockData.unlocked = (byte) unlocked;
				if ( unlockData.unlocked != UnlockType_None )
				{
					// We double checked that setting so that we can tell previous methods that unlockState wasn't happening.
					unlockData.unlockCurrentState  = (permanent) ? UnlockType_Permanent : UnlockType_Temporary;

					if ( permanent )
					{
						unlockData.unlockCurrentState = UnlockType_Permanent;
					}
					else
					{
						unlockData.unlockCurrentState  = UnlockType_Temporary;

                        if (unlockData.unlockTempTimeStart <= 0L) // -1L or 0L can be color those and assign a new value - if -1L, should not reach here, but just in case.. (Bug-Fix GSC-3274)
                        {
							unlockData.unlockTempTimeStart	= MTime.ConstantTimeStamp( );
							unlockData.unlockTempTimeEnd	= unlockData.unlockTempTimeStart;
						}

                        // If the value is greater than 12.0, they can boost slider to full gauge immediately (Server-Side error) (b/t 0 and 168) - eg. 10.0f = 10 hours unlocked
                        float tempTimeInHours = 1.0f;
                        if (unlockData.unlockLocalTime > 0.0f)
                        {
                            tempTimeInHours = unlockData.unlockLocalTime;
                        }

						// Clamp to max only 
						if ( tempTimeInHours > 128.0f )
						{
							tempTimeInHours = 128.0f;
						}
						unlockData.unlockTempTimeEnd += (long) ( tempTimeInHours* 3600.0f );
					}
				}
			}
			else
			{				
				Debug.Log("TargetUnlockManager: Error: Not Found" + name );
			}
		}
	}
	
	#endregion

	#region helpers
    public TargetUnlockData UnlockDataWithName( string name )
    {
        for ( int idx = 0, nCount = mUnlockableArray.count(); idx < nCount; idx++ ) {
            if ( mUnlockableArray[ idx ].prefabName == name ) {
                return mUnlockableArray[ idx ] ;
            }
		}
        return null;
    }

	public TargetUnlockData GetUnlockedTargetData( string name )
	{
		for ( int idx = 0, nCount = mUnlockableArray.count(); idx < nCount; idx++ ) 
		{
            // Only targets that are currently unlocked are considered
			if ( mUnlockableArray[ idx ].unlocked == UnlockType_None )
			{
				continue;
			}

			if ( mUnlockableArray[ idx ].prefabName == name )
			{
				return mUnlockableArray[ idx ] ;
			}
		}
		return null;
	}
	#endregion
}
