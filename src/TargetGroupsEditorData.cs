/*
 * Keeps named groups of target names, each an ordered list, and stores them all in one binary
 * file. Save writes a version header, the group count, then each group's name, name count and
 * names; Load reads the same layout back through ResourceUtils and replaces the whole group list.
 * Groups are looked up by exact name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MTools;

public class TargetGroupsEditorData
{
	/// <summary>
	/// showData is not saved, so every loaded group starts with it true.
	/// </summary>
	public class TargetGroupData {
		public string Name;
		public List<string> targetNames;
        public bool showData = true;
	}
    public List<TargetGroupData> targetGroups = new List<TargetGroupData>();
    /// <summary>
    /// Save writes under the project's Resources/Data/TargetGroups folder, which Load names
    /// relative to Resources as "Data/TargetGroups".
    /// </summary>
    private string DirectoryName = Application.dataPath + "/Resources/Data/TargetGroups/";
    public static string TargetGroupsFileName = "TargetGroups";
	
	/// <summary>
	/// Copies the names into a new list so later changes to the caller's array don't affect the
	/// group; duplicate group names are not checked, and FindGroup returns the first match.
	/// </summary>
	public void AddGroup(string name, string[] targetNames) {
		TargetGroupData data = new TargetGroupData();
        data.Name = name;
        data.targetNames = new List<string>();

        for (int i = 0; i < targetNames.Length; ++i) {
            data.targetNames.Add(targetNames[i]);
        }

		targetGroups.Add(data);
	}

    /// <summary>
    /// Linear scan with a case-sensitive ordinal string comparison; returns null when no group has
    /// the name.
    /// </summary>
    public TargetGroupData FindGroup(string name) {
        for (int i = 0; i < targetGroups.Count; ++i) {
            if (targetGroups[i].Name.Equals(name)) {
                return targetGroups[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Names come back in list order, so index i matches targetGroups[i].
    /// </summary>
    public string[] GetGroupNames()
    {
        string[] names = new string[targetGroups.Count];
        for (int i = 0; i < targetGroups.Count; i++) {
            names[i] = targetGroups[i].Name;
        }
        return names;
    }
 
	public void Save() {
        MBinaryWriter writer = new MBinaryWriter(DirectoryName + TargetGroupsFileName + ".bytes");
        
        if (!writer.isOpen()) {
            Debug.Log("TargetGroups Editor Data: failed to create save file for target group " + TargetGroupsFileName + ".");
            return;
        }
        
        BriskGameEditorVersioning.WriteVersion(writer);        
        writer.Write(targetGroups.Count);
    
		for (int i = 0; i < targetGroups.Count; i++)
		{
			writer.Write(targetGroups[i].Name);
            writer.Write(targetGroups[i].targetNames.Count);
            for (int j = 0; j < targetGroups[i].targetNames.Count; j++)
            {   
                writer.Write(targetGroups[i].targetNames[j]);
            }
		}

		writer.Close();
	}

	public bool Load() {
        MBinaryReader reader = ResourceUtils.GetFileStream(TargetGroupsFileName, "Data/TargetGroups", "bytes", ResourceUtils.ResourcePathType.Versioned);
    
        if (reader == null) {
            Debug.Log("TargetGroups Editor Data: file could not be open " + TargetGroupsFileName + ".");
            return false;
        }
    
        // The version is only compared against CURRENT_VERSION; this reader has no version
        // branches.
        int version = reader.ReadInt();
        if (version > BriskGameEditorVersioning.CURRENT_VERSION) {
            Debug.Log("TargetGroups Editor Data: file could not be open " + TargetGroupsFileName + " because this file version is not supported by the current system.  Do you have latest?");
        }
    
		int targetGroupCount = reader.ReadInt();
		// A new list replaces the old one, so groups added since the last load are dropped.
		targetGroups = new List<TargetGroupData>();
        for (int i = 0; i < targetGroupCount; i++) {
            TargetGroupData data = new TargetGroupData();

			data.Name = reader.ReadString();
            int numTargetNames = reader.ReadInt();
            data.targetNames = new List<string>();
            for (int j = 0; j < numTargetNames; j++) {
                data.targetNames.Add(reader.ReadString());
            }
			targetGroups.Add(data);
		}
	
        reader.Close();
        
		return true;
	}
}
