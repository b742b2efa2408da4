/*
 * Pools reusable objects by category and string id, so each is built once and handed out again
 * after it is returned. Each category has its own table of ids, and each id maps to a list of pool
 * entries that wrap the real objects. GetObject reuses the first entry that is not in use, or
 * builds one through CreateObject and appends it. ReturnObject finds the entry that wraps the
 * object and calls its ObjectReturned. Target entries add and remove themselves in the shared
 * activeTargets list. ClearType, Clear and PreloadTargets tear pools down, and Clear works only on
 * targets.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameFactory
{
    /// <summary>
    /// One table per GameFactoryObjIDs value, indexed by the enum's int value; each maps id to an
    /// ArrayList of pool entries.
    /// </summary>
    protected Hashtable[] objs;
    
    /// <summary>
    /// Target entries add their target here on each handout and remove it on return, and Clear
    /// removes it too, so the list holds targets currently handed out.
    /// </summary>
    public List<Target> activeTargets = new List<Target>();
    
    /// <summary>
    /// Returns true at the first active target whose rigidbody has a nonzero velocity. An empty
    /// list returns false.
    /// </summary>
    public bool AreTargetsActive()
    {
        foreach(Target target in activeTargets)
        {
            if(target.Rigidbody_Ref.velocity != Vector3.zero)
            {
                return true;
            }
        }
        return false;
    }
    
    private GameFactory()
    {
        // The array is indexed by the enum's int value, so only values below eNumTypes can be used
        // as a category in any method here.
        objs = new Hashtable[(int)GameFactoryBaseObj.GameFactoryObjIDs.eNumTypes];
        for(int i = 0; i < objs.Length; ++i)
        {
            objs[i] = new Hashtable();
        }
    }
    #region Singleton
        private static GameFactory instance = null;
        private static readonly object padlock = new object();
    
        public static GameFactory Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // calls still get a single instance.
                lock (padlock)
                {
                    if (instance==null)
                    {
                        instance = new GameFactory();
                    }
                    return instance;
                }
            }
        }
    #endregion

    /// <summary>
    /// An object is matched to its entry only through EqualsObject inside the list for the given
    /// type and id. If the type or id is wrong, or the object is null, the call only logs and the
    /// entry keeps its state.
    /// </summary>
    public void ReturnObject(object obj, GameFactoryBaseObj.GameFactoryObjIDs type, string id)
    {
        if(obj == null)
        {
            Debug.Log("GameFactory : trying to return a null obj");
            return; // already dead
        }
        // An id has no list if GetObject was never called for it, or if ClearType or Clear has
        // removed it.
        if(!objs[(int)type].ContainsKey(id))
        {
            Debug.Log("GameFactory: returned an obj not created by factory: " + obj);
            return;
        }
        
        ArrayList list = (ArrayList)objs[(int)type][id];
             
        for(int i = 0; i < list.Count; ++i)
        {
            if(((GameFactoryBaseObj)list[i]).EqualsObject(obj))
            {
                ((GameFactoryBaseObj)list[i]).ObjectReturned();
                return;
            }
        }
        Debug.Log ("GameFactory : trying to return an obj that was not created by the factory");
        
    }
    
    /// <summary>
    /// Returns the wrapped object, not the entry. Given entries A (in use) and B (free), B's object
    /// is handed out; if all are busy a new entry is appended. Entries whose load failed still sit
    /// in the pool, and callers here such as the target and wave entries check for a null result.
    /// </summary>
    public object GetObject(GameFactoryBaseObj.GameFactoryObjIDs type, string id)
    {
        GameFactoryBaseObj retval = null;
        if(!objs[(int)type].ContainsKey(id))
        {   // if there isn't an array list of the pool id, create it
            // Creating the list even on a first request lets ReturnObject recognise this id later.
            objs[(int)type][id] = new ArrayList();
        }
        
        ArrayList list = (ArrayList)objs[(int)type][id];
             
        for(int i = 0; i < list.Count; ++i)
        {
            // InUse is kept by the entry's base class; this loop only reads it, and the first free
            // entry in insertion order wins.
            if(!((GameFactoryBaseObj)list[i]).InUse)
            {
                retval = (GameFactoryBaseObj)list[i];
                break;
            }
        }
        
        if(retval == null)
        {
            // Adding the new entry to the list is what lets it be matched on return and reused
            // afterwards.
            retval = CreateObject(type, id);
            list.Add(retval);
        }
        return retval.GetObj();
    }
    
    /// <summary>
    /// Maps each category to its entry class and passes the id to every class except the glow image
    /// entry. An unknown category logs and returns null.
    /// </summary>
    public GameFactoryBaseObj CreateObject(GameFactoryBaseObj.GameFactoryObjIDs type, string id)
    {
        switch(type)
        {
            case GameFactoryBaseObj.GameFactoryObjIDs.eTarget:
                return new GameFactoryTargetObj(id); 
            case GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData:
                return new GameFactoryTargetObj.GameFactoryTargetEditorData(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eWave:
                return new GameFactoryWaveObj(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eWaveEditorData:
                return new GameFactoryWaveObj.GameFactoryWaveEditorData(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eCutEditorData:
                return new GameFactoryCutEditorObj(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eComboText:
                return new GameFactoryComboTextObj(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eTargetGroupsEditorData:
                return new GameFactoryTargetGroupsEditorDataObj(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eOrbToGauge:
                return new GameFactoryOrbToGauge(id);
            case GameFactoryBaseObj.GameFactoryObjIDs.eTargetGlowImg:
                return new GameFactoryTargetGlowImgObj();

            default:
                Debug.Log("GameFactory: Trying to create a factory object type id that does not exist.");
                return null;
        }
    }
    
    public void ClearType(GameFactoryBaseObj.GameFactoryObjIDs type)
    {
        // The keys are copied first because removing entries from a Hashtable while enumerating
        // its Keys would break the enumeration.
        object[] keys = new object[objs[(int)type].Keys.Count];
        objs[(int)type].Keys.CopyTo(keys, 0);
        foreach(object key in keys)
        {
            // Every entry under the id is destroyed, whether it is in use or not, and the id's
            // list is then dropped.
            ArrayList list = (ArrayList)objs[(int)type][key];
            for(int i = 0; i < list.Count; ++i)
            {
                ((GameFactoryBaseObj)list[i]).Destroy();
            }
            list.Clear();
            objs[(int)type].Remove(key);
        }
    }
    
    public void Clear(List<string> preserveList = null)
    {
        // Only the target category is cleared, using the same copy-the-keys step as ClearType.
        object[] keys = new object[objs[(int)GameFactoryBaseObj.GameFactoryObjIDs.eTarget].Keys.Count];
        objs[(int)GameFactoryBaseObj.GameFactoryObjIDs.eTarget].Keys.CopyTo(keys, 0);
        foreach(object key in keys)
        {
            // A null preserveList clears every target id. With preserveList ["a"] and pools "a"
            // and "b", only "b" is removed.
            if (preserveList != null && preserveList.Contains((string)key))
            {
                continue;
            }
            
            ArrayList list = (ArrayList)objs[(int)GameFactoryBaseObj.GameFactoryObjIDs.eTarget][key];
            Target target = null;
            for(int i = 0; i < list.Count; ++i)
            {
                // This goes through the target entry's GetObj, which adds the target to
                // activeTargets, so the removal below must follow it.
                target = (Target)((GameFactoryBaseObj)list[i]).GetObj();
                
                if(target != null)
                {
                    target.Reset(true);
                    activeTargets.Remove(target);
                    // The target GameObject is destroyed here directly rather than through the
                    // entry's Destroy.
                    GameObject.DestroyImmediate(target.gameObject);
                }
            }
            list.Clear();
            objs[(int)GameFactoryBaseObj.GameFactoryObjIDs.eTarget].Remove(key);
        }
    }
    
    public void PreloadTargets(int numOfEachType, bool unloadUnnecessary)
    {
        // With no current game or no target names, nothing is unloaded.
        if(GameMode.CurrentGame == null || GameMode.CurrentGame.PossibleTargetNames == null)
        {
            return;
        }

        List<string> preserveList = GameMode.CurrentGame.PossibleTargetNames;

        if(unloadUnnecessary)
        {
            // Drops the pool of every target id not among the current game's possible targets.
            Clear(preserveList);
        }
    }

    
}
