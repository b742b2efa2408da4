/*
 * Pool entry that loads cut editor data for its id and holds null if loading fails.
 */
using UnityEngine;

public class GameFactoryCutEditorObj : GameFactoryBaseObj
{
    public GameFactoryCutEditorObj(string id)
    {
        type = GameFactoryObjIDs.eCutEditorData;
        obj = new CutEditorData();
        if(!((CutEditorData)obj).Load(id)) { obj = null; }
    }
}
