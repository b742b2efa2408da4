/*
 * Pools on-screen combo texts built from the prefab listed on the "ComboTexts" prefab's
 * ComboTextList. The list and a parent GameObject are static, filled by the first construction
 * that finds them missing, and shared by all entries. An id is either an audio name or "Random".
 * The GameObject name keeps the id, so GetObj can re-roll the text on each handout of a "Random"
 * entry. Returning an entry hides its text, and Destroy removes its GameObject.
 */
using System;
using UnityEngine;

public class GameFactoryComboTextObj : GameFactoryBaseObj
{
    /// <summary>
    /// Shared by all combo text entries; it is looked up again on each construction while it is
    /// still null.
    /// </summary>
    private static ComboTextList comboTextList = null;
    
    private static GameObject ComboTextParent = null;
    
    public GameFactoryComboTextObj(string id)
    {
        if (comboTextList == null)
        {
            comboTextList = AssetManager.Instance.FindPrefab("ComboTexts").GetComponent<ComboTextList>();
        }
        
        if (ComboTextParent == null)
        {
            ComboTextParent = new GameObject("ComboText");
        }
        
        type = GameFactoryObjIDs.eComboText;
        
        // If the list or its prefab is missing, obj stays unset and the entry holds no object.
        if (comboTextList == null || comboTextList.ComboTextPrefab == null)
        {
            return;
        }
        
        GameObject comboTextObject = GameObject.Instantiate(comboTextList.ComboTextPrefab) as GameObject;
        obj = comboTextObject.GetComponent<ComboText>();
        
        if (obj == null)
        {
            return;
        }
        
        ComboTextList.ComboTextAudioVisual comboTextData;
        
        // "Random" is a reserved id. Its first text is picked here and replaced on every later
        // handout.
        if (id.Equals("Random"))
        {
            comboTextData = comboTextList.GetRandomComboText();
        }
        else
        {
            comboTextData = comboTextList.GetComboTextWithAudioName(id);
        }
        
        if (comboTextData == null)
        {
            // Unknown audio names drop the entry and its instantiated object.
            GameObject.Destroy(comboTextObject);
            // Clearing obj means GetObj and Destroy treat this entry as empty.
            obj = null;   
            return;
        }
        
        ComboText comboText = (ComboText)obj;
        // GetObj reads this name back to spot "Random" entries.
        comboText.gameObject.name = id;
        // For a named entry the id itself is the audio file to play. "Random" entries get this
        // value overwritten in GetObj.
        comboText.audioFileNameToPlay = id;
        comboText.comboText.Text = comboTextData.text.ToUpper();
        // The multiplier text starts empty.
        comboText.multiplierText.Text = string.Empty;
        comboText.gameObject.transform.parent = ComboTextParent.transform;

    }
    
    public override void ObjectReturned()
    {
        base.ObjectReturned();
        
        if (obj != null)
        {
            ((ComboText)obj).EnableText(false);
        }
    }
    
    /// <summary>
    /// Each handout of a "Random" entry picks a fresh text and audio file. If no pick is available,
    /// the previous one stays.
    /// </summary>
    public override object GetObj()
    {
        
        if (obj != null)
        {
            ComboText comboText = (ComboText)obj;
            
            if (comboText.gameObject.name.Equals("Random"))
            {
                ComboTextList.ComboTextAudioVisual comboTextData = comboTextList.GetRandomComboText();
                
                if (comboTextData != null)
                {
                    comboText.audioFileNameToPlay = comboTextData.audioFile;
                    comboText.comboText.Text = comboTextData.text.ToUpper();
                }
            }
        }
        
        return base.GetObj();
    }
    
    public override void Destroy()
    {
        // An entry with no object returns early, so base.Destroy is not reached for it.
        if (obj == null)
        {
            return;
        }
        
        ComboText comboText = (ComboText)obj;
        GameObject.Destroy(comboText.gameObject);

        base.Destroy();
    }
    
}
