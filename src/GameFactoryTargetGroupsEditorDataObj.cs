/*
 * Pool entry that loads the one target groups data set, ignores its id, and holds null on failure.
 */
using UnityEngine;

public class GameFactoryTargetGroupsEditorDataObj : GameFactoryBaseObj
{
    public GameFactoryTargetGroupsEditorDataObj(string id)
    {
        type = GameFactoryObjIDs.eTargetGroupsEditorData;
        obj = new TargetGroupsEditorData();
        if(!((TargetGroupsEditorData)obj).Load()) { obj = null; }
    }
}
