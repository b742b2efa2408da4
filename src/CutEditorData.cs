/*
 * Holds the tuning for cutting: combo tiers, force-gauge behaviour and saber force and width
 * values. Save writes it as a binary file named after Name into a Resources folder, with a version
 * header first. Load reads a file through ResourceUtils and checks that version number to decide
 * which fields exist and in what type. Save and Load must keep exactly the same field order,
 * because the format has no tags or field names.
 */
using UnityEngine;
using System;

public class CutEditorData 
{
	#region inner classes
	/// <summary>
	/// One combo tier. The other values apply when a combo reaches numKillsForCombo kills.
	/// </summary>
	public class CutComboEditorData
	{
		public int numKillsForCombo;
		public int additionPoints;
		public float forceCharge;
		public string pfxName;
		
		public CutComboEditorData ()
		{
			this.numKillsForCombo = 0;
			this.additionPoints = 0;
			this.forceCharge = 0.0f;
			this.pfxName = string.Empty;
		}		
	}
	
	public class ForceGaugeEditorData
	{
		public bool emptyOnMiss;
		public bool emptyOnFriendlyKill;
		public bool emptyOnNonComboKill;
		public float emptyGaugeLifeTime;
		public float slowTime;
		public float easeInTime;
		public float easeOutTime;
		/// <summary>
		/// Per-reward charge threshold, timer and bonus multiplier, used by ForceGauge.
		/// </summary>
		public ForceGauge.GaugeReward[] gaugeRewards;
		/// <summary>
		/// Set only by Load. Save writes the array length instead.
		/// </summary>
		public int gaugeRewardsCount;
		
		public ForceGaugeEditorData ()
		{
			this.emptyOnMiss = this.emptyOnFriendlyKill = this.emptyOnNonComboKill = false;
			this.emptyGaugeLifeTime = this.slowTime = this.easeInTime = this.easeOutTime = 0.0f;
			this.gaugeRewards = new ForceGauge.GaugeReward[0];
		}
	}
	#endregion
	
	public string Name = string.Empty;
	public CutComboEditorData[] cutComboEditorDatas = new CutComboEditorData[0];
	public ForceGaugeEditorData forceGaugeEditorData = new ForceGaugeEditorData();
	
	/// <summary>
	/// Filled by Load from the file's combo count. Save uses the array length, not this value.
	/// </summary>
	public int cutComboEditorDatasCount = 0;
	
	/// <summary>
	/// Save writes here, below the project's data path. Load instead reads by name from
	/// Data/CutDatas through ResourceUtils.
	/// </summary>
	private string DirectoryName = Application.dataPath + "/Resources/Data/CutDatas/";
	
	public float rotationForceMultiplier = 1.0f;
	public float splitForceMultiplier = 1.0f;
	public float saberForceMultiplier = 1.0f;
	public float saberWidth = 0.05f;
	
	public CutEditorData () 
	{	
	}
	
	public void Save()
	{		
		// An empty name would produce a file called just ".bytes", so saving stops with a log
		// message.
		if(this.Name.Equals(string.Empty))
		{
			Debug.Log("Cut Editor Data: Save failed because target has no name.");
			return;
		}
		
		MTools.MBinaryWriter writer = new MTools.MBinaryWriter(DirectoryName + this.Name + ".bytes"); 
		
		if(!writer.isOpen())
		{
			Debug.Log("Cut Editor Data: failed to create save file for target " + this.Name + ".");
			return;
		}
	
		// The version int must come first. Load reads it before anything else and branches on it.
		BriskGameEditorVersioning.WriteVersion(writer);
		
		//name,numcomboscombodata(numkills,additionpoints,pfxName,charge,emptyOnMiss,emptyOnFriendlyKill,emptyOnNonComboKill,emptyGaugeLifeTime,slow,easein,easeout,numgaugerewards,(chargeRequired,rewardtimer,bonusmulti)
		
		writer.Write(this.Name);
		// Count prefix. Load reads it and allocates that many combo entries before reading them.
		writer.Write(this.cutComboEditorDatas.Length);
		for(int i = 0; i < this.cutComboEditorDatas.Length; i++)
		{
			writer.Write(this.cutComboEditorDatas[i].numKillsForCombo);
			writer.Write(this.cutComboEditorDatas[i].additionPoints);
			writer.Write(this.cutComboEditorDatas[i].pfxName);
			writer.Write(this.cutComboEditorDatas[i].forceCharge);
		}
		
		// Booleans are stored as ints. Load turns only the value 1 back into true.
		writer.Write(this.forceGaugeEditorData.emptyOnMiss ? 1 : 0);
		writer.Write(this.forceGaugeEditorData.emptyOnFriendlyKill ? 1 : 0);
		writer.Write(this.forceGaugeEditorData.emptyOnNonComboKill ? 1 : 0);
		writer.Write(this.forceGaugeEditorData.emptyGaugeLifeTime);
		writer.Write(this.forceGaugeEditorData.slowTime);
		writer.Write(this.forceGaugeEditorData.easeInTime);
		writer.Write(this.forceGaugeEditorData.easeOutTime);
		writer.Write(this.forceGaugeEditorData.gaugeRewards.Length);
		for(int i = 0; i < this.forceGaugeEditorData.gaugeRewards.Length; i++)
		{
			writer.Write(this.forceGaugeEditorData.gaugeRewards[i].chargeRequired);
			writer.Write(this.forceGaugeEditorData.gaugeRewards[i].rewardTimer);
			writer.Write(this.forceGaugeEditorData.gaugeRewards[i].bonusMultiplier);
		}
		
		// The order here is rotation, saber, then split, not the declaration order. Load reads the
		// same order.
		writer.Write(this.rotationForceMultiplier);
		writer.Write(this.saberForceMultiplier);
		writer.Write(this.splitForceMultiplier);
		writer.Write(this.saberWidth);
		
		writer.Close();
	}
	
	public bool Load(string LoadFileName)
	{
		MTools.MBinaryReader reader = ResourceUtils.GetFileStream(LoadFileName, "Data/CutDatas", "bytes", ResourceUtils.ResourcePathType.Versioned);
		if(reader == null)
		{
			Debug.Log("Cut Editor Data: file could not be open " + LoadFileName + ".");
			return false;
		}
		
		// Later reads branch on this value to match the layout of older files.
		int version = reader.ReadInt();
		
		if(version > BriskGameEditorVersioning.CURRENT_VERSION)
		{
			Debug.Log("Cut Editor Data: file could not be open " + LoadFileName + " because this file version is not supported by the current system.  Do you have latest?");
		}
		
		//name,numcomboscombodata(numkills,additionpoints,pfxName,charge,emptyOnMiss,emptyOnFriendlyKill,emptyOnNonComboKill,emptyGaugeLifeTime,slow,easein,easeout,numgaugerewards,(chargeRequired,rewardtimer,bonusmulti)

		this.Name = reader.ReadString();
		// A count of 0 gives an empty array, and the loop below reads nothing.
		this.cutComboEditorDatasCount = reader.ReadInt();
		this.cutComboEditorDatas = new CutComboEditorData[this.cutComboEditorDatasCount];
		for(int i = 0; i < this.cutComboEditorDatas.Length; i++)
		{
			this.cutComboEditorDatas[i] = new CutComboEditorData();
			this.cutComboEditorDatas[i].numKillsForCombo = reader.ReadInt();
			this.cutComboEditorDatas[i].additionPoints = reader.ReadInt();
			this.cutComboEditorDatas[i].pfxName = reader.ReadString();
			
			// Files older than CUT_UPDATE_VERSION_2 (12) have no charge per combo, so it is not
			// read and is set to 0.
			if (version >= BriskGameEditorVersioning.CUT_UPDATE_VERSION_2)
			{
				this.cutComboEditorDatas[i].forceCharge = reader.ReadSingle();	
			} else {
				this.cutComboEditorDatas[i].forceCharge = 0.0f;	
			}
		}
		
		this.forceGaugeEditorData.emptyOnMiss = reader.ReadInt() == 1 ? true : false;
		this.forceGaugeEditorData.emptyOnFriendlyKill = reader.ReadInt() == 1 ? true : false;
		this.forceGaugeEditorData.emptyOnNonComboKill = reader.ReadInt() == 1 ? true : false;
		this.forceGaugeEditorData.emptyGaugeLifeTime = reader.ReadSingle();
		this.forceGaugeEditorData.slowTime = reader.ReadSingle();
		this.forceGaugeEditorData.easeInTime = reader.ReadSingle();
		this.forceGaugeEditorData.easeOutTime = reader.ReadSingle();
		this.forceGaugeEditorData.gaugeRewardsCount = reader.ReadInt();
		this.forceGaugeEditorData.gaugeRewards = new ForceGauge.GaugeReward[this.forceGaugeEditorData.gaugeRewardsCount];
		for(int i = 0; i < this.forceGaugeEditorData.gaugeRewards.Length; i++)
		{
			this.forceGaugeEditorData.gaugeRewards[i] = new ForceGauge.GaugeReward();
			// Before version 12, chargeRequired was stored as an int. Here it is read as an int
			// and converted to float, so the bytes line up with the older layout.
			if (version >= BriskGameEditorVersioning.CUT_UPDATE_VERSION_2)
			{
				this.forceGaugeEditorData.gaugeRewards[i].chargeRequired = reader.ReadSingle();
			} else {
				this.forceGaugeEditorData.gaugeRewards[i].chargeRequired = reader.ReadInt();
			}
			
			
			this.forceGaugeEditorData.gaugeRewards[i].rewardTimer = reader.ReadSingle();
			this.forceGaugeEditorData.gaugeRewards[i].bonusMultiplier = reader.ReadSingle();
		}
		this.rotationForceMultiplier = reader.ReadSingle();
		this.saberForceMultiplier = reader.ReadSingle();
		this.splitForceMultiplier = reader.ReadSingle();
		
		
		// Saber width exists only from CUT_UPDATE_VERSION_1 (11). For older files the field keeps
		// its current value, which is 0.05 on a fresh object.
		if(version >= BriskGameEditorVersioning.CUT_UPDATE_VERSION_1)
		{
			this.saberWidth = reader.ReadSingle();
		}

		
		reader.Close();
		
		return true;
	}
}
