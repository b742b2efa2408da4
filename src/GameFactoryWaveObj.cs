/*
 * Builds a Wave pool entry from WaveEditorData borrowed from the factory under the same id. Each
 * sub-wave record becomes a Wave.SubWave in the same order, and the data is then returned to its
 * pool. If no data is found, the entry holds null. The nested entry loads WaveEditorData for its
 * id and holds null when loading fails.
 */
using UnityEngine;

public class GameFactoryWaveObj : GameFactoryBaseObj
{
    public GameFactoryWaveObj(string id)
    {
        
        type = GameFactoryObjIDs.eWave;
        
        WaveEditorData waveData = (WaveEditorData)GameFactory.Instance.GetObject(GameFactoryObjIDs.eWaveEditorData, id);
        
        if (waveData == null)
        {
            obj = null;
            return;
        }
        
        // SubWaveCount sets both the array size and the loop bound, so the first SubWaveCount
        // records of SubWaves are read by index.
        Wave.SubWave[] subWaves = new Wave.SubWave[waveData.SubWaveCount];
        
        for (int i = 0; i < waveData.SubWaveCount; i++)
        {
            SubWaveEditorData subWaveEditorData = waveData.SubWaves[i];
            Wave.SubWave currentSubWave = new Wave.SubWave(
                subWaveEditorData.subWaveSpawnPointSelectionType, 
                subWaveEditorData.spawnPointDatas, 
                subWaveEditorData.minInterval, 
                subWaveEditorData.maxInterval, 
                subWaveEditorData.subWaveStartDelay,
                subWaveEditorData.numTargets, 
                subWaveEditorData.targetTypes, 
                subWaveEditorData.targetGroupName, 
                subWaveEditorData.targetSelectionType, 
                subWaveEditorData.subWaveSequenceType);
            
            subWaves[i] = currentSubWave;
        }
            
        

        obj = new Wave(
            id, 
            waveData.Difficulty,
            subWaves);
        
        // The data is returned under the id it was borrowed under, so its entry can be reused by
        // the next wave built with that id.
        GameFactory.Instance.ReturnObject(waveData, GameFactoryObjIDs.eWaveEditorData, id);
    }
    
    public class GameFactoryWaveEditorData : GameFactoryBaseObj
    {
        public GameFactoryWaveEditorData(string id)
        {
            type = GameFactoryObjIDs.eWaveEditorData;
            obj = new WaveEditorData();
            if (!((WaveEditorData)obj).Load(id)) { obj = null; }
        }
    }
}
