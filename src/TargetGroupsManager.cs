/*
 * Gives game code a lookup from a group name to its target names, using a target groups data
 * object borrowed from GameFactory between Init and CleanUp.
 */
using System.Collections.Generic;
using UnityEngine;
using MTools;

public class TargetGroupsManager
{
	TargetGroupsEditorData data;
	
	public void Init() {
		// Returns any previously borrowed data first, so calling Init twice does not keep two
		// objects out of the factory.
		CleanUp();
		data = (TargetGroupsEditorData)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTargetGroupsEditorData, TargetGroupsEditorData.TargetGroupsFileName);
	}
	
	public void CleanUp() {
		if (data != null) {
			GameFactory.Instance.ReturnObject(data, GameFactoryBaseObj.GameFactoryObjIDs.eTargetGroupsEditorData, TargetGroupsEditorData.TargetGroupsFileName);
			data = null;
		}
	}
	
	public List<string> GetTargetGroup(string GroupName) {
		if (data == null) {
			return null;	
		}
		
		TargetGroupsEditorData.TargetGroupData group = data.FindGroup(GroupName);
		if (group == null) {
			Debug.Log("TargetGroupsManager: Could not find target group for name: " + GroupName);
			return null;
		}
		
		// This is the group's own list, not a copy; SubWave.Init turns it into an array.
		return group.targetNames;
	}
}
