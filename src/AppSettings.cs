/*
 * Holds the app's runtime configuration in one lazily created instance. Field initializers give
 * the defaults. LoadAppSettings overwrites them from the "settings" dictionary of the versioned
 * "system" JSON file and fills the bundle load order from its "bundles" array. While reading the
 * settings it also passes the repo id, the alternate API base URL and update callbacks to the
 * content manager's version manager. The getters return the current fields, so they report
 * defaults until a LoadAppSettings call has succeeded.
 */
using System;
using UnityEngine;
using MTools;

public class AppSettings {
	/// <summary>
	/// Bundle names from the "bundles" array, kept in file order. It is cleared at the start of
	/// every LoadAppSettings call, so a failed load leaves it empty.
	/// </summary>
	private MTools.MArray			mLoadOrder;
	
	private AppSettings() : base()
	{
		mLoadOrder = new MTools.MArray();
	}
	
	private static AppSettings g_Instance = null;
	
	// ------ Members
	private bool					m_bIsCanada;

	private bool					mSplitAndroidRepo;
	
	private string					mVersionSku = "us";
	private string					mVersionSkuProps = "Brisk-Saber-Unlock-Properties";
	private string					mVersionSkuAssets = "Brisk-Saber-Unlock-Assets";
	
	private bool					mVersionsDLC = true;
	private bool 					mLiveUpdateProps = true;
	private bool 					mLiveUpdateSettings = true;
	private bool 					mEnableMainAPI = true;
	private bool 					mSortGearByType = true;
	private bool					mVersionHasPromotion = true;
	private bool					mEnableLocalPushes = true;
	
	private string					mMainGameUrlAPI = "https://code.gameservice.example/brisk/api/";
	
	private string					mAltGameUrlAPI = "http://s3.amazonaws.com/example-bucket/";
	
	public string MainURL()
	{return mMainGameUrlAPI;}
	
	public string AltURL()
	{return mAltGameUrlAPI;}
	
	public string VersionSKU()
	{return mVersionSku;}
	
	public string VersionProps()
	{return mVersionSkuProps;}
	
	public string VersionAssets()
	{return mVersionSkuAssets;}
	
	public bool LocalPushedEnabled()
	{return mEnableLocalPushes;}
	
	public bool EnableDLC()
	{
		return mVersionsDLC;
	}
	
	public bool LiveUpdateProps()
	{return mLiveUpdateProps;}
	
	public bool LiveUpdateSettings()
	{return mLiveUpdateSettings;}
	
	public bool EnableMainAPI()
	{return mEnableMainAPI;}
	
	/// <summary>
	/// Reads the same flag as EnableMainAPI, and the "enabledcodesapi" setting is what sets it.
	/// </summary>
	public bool EnableCodesAPI()
	{return mEnableMainAPI;}
	
	public bool SortGearByType()
	{return mSortGearByType;}
	
	public bool SplitAndroidRepo()
	{return mSplitAndroidRepo;}

	public bool	IsCanada()
	{
		return m_bIsCanada;
	}
	
	public MTools.MArray LoadOrder()
	{return mLoadOrder;}
	
	
	/// <summary>
	/// Creates the instance on the first call and returns that same object afterwards. The
	/// constructor is private, so this is the only way to get one.
	/// </summary>
	public static AppSettings Instance()
	{
		if(g_Instance == null)g_Instance = new AppSettings();
		return g_Instance;
	}
	
	public bool AppHasPromotions()
	{
		return mVersionHasPromotion;
	}
	
	
	/// <summary>
	/// A null argument falls back to the content manager's shared instance. Every setting key is
	/// optional: a missing key leaves its field at the default or at whatever an earlier call
	/// stored. Integer flags treat any nonzero value as true.
	/// </summary>
	public void LoadAppSettings(OnlineContentManager pm)
	{
		OnlineContentManager pmm = pm;
		if(pmm == null)pmm = OnlineContentManager.Instance();
		
		mLoadOrder.clear();
		
		MTools.MDictionary dict = MTools.MJson.LoadVersionedJSONFile("system","System");
		if(dict == null) 
		{
			UnityEngine.Debug.Log("AppSettings: Error: Failed to retrieve dictionary");
			// Returning here keeps all earlier field values but leaves the load order empty,
			// because it was already cleared.
			return;
		}
		
		// Grab the settings
		MTools.MDictionary setting = (MTools.MDictionary)dict.objectWithKey("settings");
		if(setting != null)
		{
			MTools.MObject var = (MTools.MObject)setting.objectWithKey("propsdb");
			if(var != null) mVersionSkuProps = var.valueAsString();
			var = (MTools.MObject)setting.objectWithKey("propsassets");
			if(var != null) mVersionSkuAssets = var.valueAsString();
			// --
			var = (MTools.MObject)setting.objectWithKey("sku");
			if(var != null) 
			{
				mVersionSku = var.valueAsString();
				
				// The comparison ignores case, so "Canada" also sets the flag. The flag is only
				// recomputed when an "sku" key is present.
				m_bIsCanada = (mVersionSku.ToLower() == "canada");
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("promotional");
			if(var != null) mVersionHasPromotion = (var.valueAsInt() != 0);
			// --
			var = (MTools.MObject)setting.objectWithKey("dlc");
			if(var != null) 
			{
				mVersionsDLC = (var.valueAsInt() != 0);
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("repo");
			if(var != null) 
			{
				pmm.VersionManager().SetVersionID(var.valueAsString());
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("localpush");
			if(var != null) 
			{
				mEnableLocalPushes = (var.valueAsInt() != 0);
			}
			var = (MTools.MObject)setting.objectWithKey("split_android_repo");
			if(var != null) 
			{
				mSplitAndroidRepo = (var.valueAsInt() != 0);
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("livesettings");
			if(var != null) 
			{
				mLiveUpdateSettings = (var.valueAsInt() != 0);
				// The callback is registered whenever the key exists, even when its value is 0 and
				// the flag becomes false.
				pmm.VersionManager().RegisterVersionCallback("settings",new VersionManager.VersionFilesUpdatedDelegte(pmm._SettingsDidUpdate));
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("mainurlapi");
			if(var != null) 
			{
				mMainGameUrlAPI = var.valueAsString();
			}
			var = (MTools.MObject)setting.objectWithKey("verurlapi");
			if(var != null) 
			{
				mAltGameUrlAPI = var.valueAsString();
				// The alternate URL is also copied to the version manager's base API.
				pmm.VersionManager().VersionBaseAPI = mAltGameUrlAPI;
			}
			var = (MTools.MObject)setting.objectWithKey("enabledcodesapi");
			if(var != null) 
			{
				mEnableMainAPI = (var.valueAsInt() != 0);
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("sortgeartypes");
			if(var != null) 
			{
				mSortGearByType = (var.valueAsInt() != 0);
			}
			// --
			var = (MTools.MObject)setting.objectWithKey("liveprops");
			if(var != null) 
			{
				mLiveUpdateProps = (var.valueAsInt() != 0);
				// As with "livesettings", the props callback is registered whenever the key
				// exists, whatever its value.
				pmm.VersionManager().RegisterVersionCallback("props",new VersionManager.VersionFilesUpdatedDelegte(pmm._PropsDidUpdate));
			}
			
		}
		
		// Load up the bundle order
		MTools.MArray order = (MTools.MArray)dict.objectWithKey("bundles");
		if(order != null)
		{
			for(int i = 0;i < order.count();i++)
			{
				MTools.MObject bundleName = (MTools.MObject)order.objectAtIndex(i);
				// Each entry is appended as its string value, so array order is kept.
				mLoadOrder.addObject(bundleName.valueAsString());
			}
		}
	}
	
	
}
