/*
 * Pool entries for targets and for their glow images, with a nested entry that loads target editor
 * data. A target entry builds a Target GameObject. It borrows editor data from the factory, copies
 * its fields, instantiates a model prefab under the target and then returns the data. Handing out
 * a target registers it in activeTargets. Returning it resets it, parks it far away and
 * unregisters it. Prefabs are found by asset name, first in the shared "Targets" bundle and then
 * in a side-specific bundle.
 */
using UnityEngine;

public class GameFactoryTargetGlowImgObj : GameFactoryBaseObj
{
    public static string prefabName = "TargetGlowImg";
    
    public GameFactoryTargetGlowImgObj()
    {
        type = GameFactoryObjIDs.eTargetGlowImg;
        GameObject targetGlowImgObj = GameFactoryTargetObj.FindPrefabForTarget(prefabName);
        if(targetGlowImgObj != null)
        {
            // The pool holds the TargetGlowImg component, not the GameObject.
            obj = (GameObject.Instantiate(targetGlowImgObj) as GameObject).GetComponent<TargetGlowImg>();
            if(obj != null)
            {
                ((TargetGlowImg)obj).gameObject.transform.parent = ParticleEffectFactoryInterface.Instance.transform;
            }
        }
        return;
    }
    /// <summary>
    /// Returning moves the image back under the particle effect factory's transform, from whatever
    /// parent it had while in use, and deactivates it.
    /// </summary>
    public override void ObjectReturned()
    {
        base.ObjectReturned();
        if(obj == null)
        {
            return;
        }
        ((TargetGlowImg)obj).gameObject.transform.parent = ParticleEffectFactoryInterface.Instance.transform;
        ((TargetGlowImg)obj).gameObject.SetActiveRecursively(false);
    }
    
    public override void Destroy()
    {
        if(obj == null)
        {
            return;
        }
        GameObject.Destroy(((TargetGlowImg)obj).gameObject);
        // Clearing obj makes a second Destroy call return early.
        obj = null;
    }
}

public class GameFactoryTargetObj : GameFactoryBaseObj
{
    /// <summary>
    /// Returned targets are parked at this position instead of being deactivated.
    /// </summary>
    private static readonly Vector3 farAway = new Vector3(0, 0, -10000);
    
    public static string TargetsLight = "TargetsLight";
    public static string TargetsDark = "TargetsDark";
    
    public GameFactoryTargetObj(string id)
    {
        type = GameFactoryObjIDs.eTarget;
        GameObject goTarget = new GameObject(id);
        obj = goTarget.AddComponent<Target>();
        Target target  = (Target)obj;

        // Borrowing through the factory loads each id's editor data once and reuses it; the data
        // is returned at the end of the constructor.
        TargetEditorData data = (TargetEditorData)GameFactory.Instance.GetObject(GameFactoryObjIDs.eTargetEditorData, id);
        // With no editor data the current game's side picks fallback data.
        if (data == null)
        {
            // Missing data is replaced by a fixed fallback id for the current side. With no
            // current game, or if the fallback fails too, the constructor stops and the target
            // keeps only its component and default fields.
            if (GameMode.CurrentGame != null)
            {
                if (GameMode.CurrentGame.isDark)
                {
                    data = (TargetEditorData)GameFactory.Instance.GetObject(GameFactoryObjIDs.eTargetEditorData, "jarjar");
                }
                else
                {
                    data = (TargetEditorData)GameFactory.Instance.GetObject(GameFactoryObjIDs.eTargetEditorData, "battle_droid");
                }
            }
            
            if (data == null)
            {
                return;
            }
        }

        target.ID = id;
        target.isDark = data.IsDark;
        target.isBoss = data.IsBoss;
        target.isNeutral = data.IsNeutral;
        target.isUnique = data.IsUnique;
        target.fillGauge = data.FillGauge; 
        target.noSpawnInSurvival = data.NoSpawnInSurvival;
        target.InitialHitPoints = data.DamageMeter;
        target.ScorePoints = data.ScorePoints;
        target.MinScorePoints = data.MinScorePoints;
        target.voiceSoundName = data.VoiceSoundName;
        target.trajectoryType = data.trajectoryType;
        target.flightPathTrajectoryStartTilt = data.flightPathTrajectoryStartTilt;
        target.flightPathTrajectoryEndTilt = data.flightPathTrajectoryEndTilt;
        target.gameObject.layer = LayerMask.NameToLayer("Targets");

        if (target.Rigidbody_Ref != null)
        {
            target.Rigidbody_Ref.mass = data.Mass;
        }

        GameObject prefab = FindPrefabForTarget(data.TargetPrefab);
        
        
        // If the named prefab is not found, a fixed fallback prefab for the current side is tried.
        // If none is found, the target keeps its data fields but gets no model.
        if (prefab == null)
        {
            Debug.LogWarning("Target Factory: Unable to locate prefab for target: "  + data.TargetPrefab);
            
            if (GameMode.CurrentGame != null)
            {
                if (GameMode.CurrentGame.isDark)
                {
                    prefab = FindPrefabForTarget("JarJar");
                }
                else
                {
                    prefab = FindPrefabForTarget("Battle_Droid");
                }
            }
            
            else
            {
                prefab = null;   
            }
            
            if (prefab == null)
            {
                return;
            }
        }


        GameObject goTargetModel =  GameObject.Instantiate(prefab) as GameObject;
        TargetModel model = goTargetModel.GetComponent<TargetModel>();
        model.transform.parent = target.Transform_Ref;
        model.transform.position = target.Transform_Ref.position;
        model.transform.rotation = target.Transform_Ref.rotation;

        model.target = target;
        model.sparkPrefabName = data.SparkPrefab;
        model.explosionPrefabName = data.ExplosionPrefab;
        model.explosionSoundName = data.ExplosionSound;
        // The animation names are cloned so the model does not share the array of the pooled
        // editor data. An empty array, or an empty prefab name on the next line, becomes null.
        model.projectileAnimNames = data.ProjectileAnims.Length == 0 ? null : (string[])data.ProjectileAnims.Clone();
        model.projectilePrefab = data.ProjectilePrefab == string.Empty ? null : data.ProjectilePrefab;
        model.projectileAnimTime = data.ProjectileTime;
        model.SetupShaders();
        target.targetModel = model;

        // The data goes back under data.Name, which has to match the id it was borrowed under for
        // ReturnObject to find its list.
        GameFactory.Instance.ReturnObject(data, GameFactoryObjIDs.eTargetEditorData, data.Name);
    }
    
    public override object GetObj()
    {
        // The base call runs only for its side effects, and its return value is ignored.
        base.GetObj();
        if(obj == null)
        {
            return null;
        }
        Target target = (Target)obj;

        if (target.targetModel != null)
        {
            target.targetModel.ResetParentage();
        }
        
        // Adding the target on every handout makes it count in AreTargetsActive until it is
        // returned or cleared.
        GameFactory.Instance.activeTargets.Add(target);
        
        return target;
    }
    
    public override void ObjectReturned()
    {
        base.ObjectReturned();
        
        if(obj == null)
        {
            return;
        }
        
        Target target = (Target)obj;
        // using the actual destory code as we don't want half the reset on targets going back into the factory array
        target.Reset();
        // The position is reset after target.Reset, so the target ends up parked whatever Reset
        // did.
        target.Transform_Ref.position = farAway;   

        GameFactory.Instance.activeTargets.Remove(target);
    }
    
    public override void Destroy()
    {
        if(obj == null)
        {
            return;
        }
        Target target = (Target)obj;
        target.Reset();
        GameObject.Destroy(target.gameObject);
        obj = null;
    }
    
    /// <summary>
    /// For a name missing from "Targets", the light bundle is searched when the current game is
    /// dark and the dark bundle otherwise.
    /// </summary>
    public static GameObject FindPrefabForTarget(string prefabName)
    {

        GameObject targetObject = FindTargetFromBundle(prefabName, "Targets");
        if(targetObject == null)
        {
            targetObject = FindTargetFromBundle(prefabName, GameMode.CurrentGame.isDark ? TargetsLight : TargetsDark);
        }
        
        return targetObject;
    }
    
    /// <summary>
    /// Searches the bundle's asset list in order by name and returns the first match. It returns
    /// null if the bundle, its AssetBundleBase or the name is missing, or if the asset is not a
    /// GameObject.
    /// </summary>
    private static GameObject FindTargetFromBundle(string prefabName, string bundleName)
    {
        GameObject asset = AssetManager.Instance.FindPrefab(bundleName);
        if(asset == null)
        {
            return null;
        }
        
        AssetBundleBase targetsBundle = asset.gameObject.GetComponent<AssetBundleBase>();
        if(targetsBundle == null)
        {
            return null;
        }
        
        for(int i = 0; i < targetsBundle.assets.Count; ++i)
        {
            if(targetsBundle.assets[i].name == prefabName)
            {
                return targetsBundle.assets[i] as GameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Holds the TargetEditorData loaded for its id, or null when loading fails.
    /// </summary>
    public class GameFactoryTargetEditorData : GameFactoryBaseObj
    {
        public GameFactoryTargetEditorData(string id)
        {
            type = GameFactoryObjIDs.eTargetEditorData;
            obj = new TargetEditorData();
            if (!((TargetEditorData)obj).Load(id)) { obj = null; }
        }
    }
}
