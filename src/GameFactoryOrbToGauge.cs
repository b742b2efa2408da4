/*
 * Pools orb GameObjects in a light and a dark variant, using prefabs read from the ComboTextList
 * on the "ComboTexts" prefab. The prefabs and a parent GameObject are static and shared by all
 * entries. The variant matches the current game's side at construction. GetObj swaps the instance
 * when the game's side has changed since then. Returning an entry zeroes the orb's charge and
 * deactivates it, and the next handout reactivates it.
 */
using UnityEngine;

public class GameFactoryOrbToGauge : GameFactoryBaseObj
{
    private static GameObject orbPrefabLight = null;
    
    private static GameObject orbPrefabDark = null;

    private static GameObject orbParent = null;
    
    private bool isDark;
    
    public GameFactoryOrbToGauge(string id)
    {  
        // Each prefab is cached on its own, so a missing one is looked up again on every later
        // construction.
        if (orbPrefabLight == null)
        {
            if(AssetManager.Instance.FindPrefab("ComboTexts").GetComponent<ComboTextList>() != null)
            {
                orbPrefabLight = AssetManager.Instance.FindPrefab("ComboTexts").GetComponent<ComboTextList>().OrbToGaugePrefabLight;
            }
        }
        
        if (orbPrefabDark == null)
        {
            if (AssetManager.Instance.FindPrefab("ComboTexts").GetComponent<ComboTextList>() != null)
            {
                orbPrefabDark = AssetManager.Instance.FindPrefab("ComboTexts").GetComponent<ComboTextList>().OrbToGaugePrefabDark;
            }
        }
        
        if (orbParent == null)
        {
            // This parent is separate from the combo text parent even though both carry the same
            // name.
            orbParent = new GameObject("ComboText");
        }

        type = GameFactoryObjIDs.eOrbToGauge;
        
        // Set the default creation state to dark, because the default game to play is dark
        isDark = true;
        
        // With no current game the dark variant is used. If the chosen dark prefab is missing the
        // light one is used, and if that is missing too, obj stays null.
        if (GameMode.CurrentGame != null && !GameMode.CurrentGame.isDark)
        {
                isDark = false;
        }
        
        // Prefab gets created
        if (isDark && orbPrefabDark != null)
        {
               obj = GameObject.Instantiate(orbPrefabDark) as GameObject;
        }
        else if (orbPrefabLight != null)
        {
               obj = GameObject.Instantiate(orbPrefabLight) as GameObject;
        }
        
        if (obj == null)
        {
            return;
        }
        
        ((GameObject)obj).transform.parent = orbParent.transform;
        
    }
    
    public override void ObjectReturned()
    {
        base.ObjectReturned();
        
        if (obj != null)
        {
            // The charge is reset only when the orb has an OrbToGaugeData component.
            OrbToGaugeData orbData = ((GameObject)obj).GetComponent<OrbToGaugeData>();
            if(orbData != null)
            {
                orbData.charge = 0.0f;
            }

            ((GameObject)obj).SetActiveRecursively(false);
        }
    }
    
        public override object GetObj() 
        {
 
            // If an entry was built during a dark game and is handed out in a light game, the old
            // orb is destroyed and a light one is created and parented. With no current game the
            // orb is kept.
            if (GameMode.CurrentGame != null && isDark != GameMode.CurrentGame.isDark)
            {
                isDark = GameMode.CurrentGame.isDark;
                GameObject.Destroy((GameObject)obj);
                if (isDark && orbPrefabDark != null)
                {
                       obj = GameObject.Instantiate(orbPrefabDark) as GameObject;
                }
                else if (orbPrefabLight != null)
                {
                       obj = GameObject.Instantiate(orbPrefabLight) as GameObject;
                }
                ((GameObject)obj).transform.parent = orbParent.transform;
            }
            
           
            
            // The orb is reactivated here because ObjectReturned deactivated it.
            if (obj != null)
            {
                ((GameObject)obj).SetActiveRecursively(true);
            }
            
            return base.GetObj();
        }
    
    public override void Destroy()
    {
        if (obj == null)
        {
            return;
        }
        
        // Destroy ends early for an entry that holds no orb.
        GameObject.Destroy((GameObject)obj);

        base.Destroy();
    }
}
