/*
 * Holds one wave's name, difficulty and sub-wave settings and stores them as a binary file named
 * after the wave. Save writes a version header, name, difficulty and sub-wave count, then hands
 * the writer to each SubWaveEditorData.Save; Load reads the same order back and passes the file
 * version on to each sub-wave.
 */
using System;
using UnityEngine;
using MTools;

public class WaveEditorData
{
	public string WaveName = string.Empty;
	public int Difficulty;
	/// <summary>
	/// Set by Load from the file; Save writes SubWaves.Length instead.
	/// </summary>
	public int SubWaveCount;
	public SubWaveEditorData[] SubWaves = new SubWaveEditorData[0];

    private string DirectoryName = Application.dataPath + "/Resources/Data/Waves/";
		
	public void Save()
    {
        // The wave name becomes the file name, so an empty name is refused.
        if (WaveName.Equals(string.Empty))
        {
            Debug.Log("Wave Editor Data: Save failed because wave has no name.");
            return;
        }

        MBinaryWriter writer = new MBinaryWriter(DirectoryName + WaveName + ".bytes");
        
        if (!writer.isOpen()) {
            Debug.Log("Wave Editor Data: failed to create save file for wave " + WaveName + ".");
            return;
        }
      
        BriskGameEditorVersioning.WriteVersion(writer);        
        writer.Write(WaveName);
		writer.Write(Difficulty);
		writer.Write(SubWaves.Length);

		for (int i = 0; i < SubWaves.Length; i++)
			SubWaves[i].Save(writer);
			
		writer.Close();
	}
	
	public bool Load(string LoadFileName) {
        MBinaryReader reader = ResourceUtils.GetFileStream(LoadFileName, "Data/Waves", "bytes", ResourceUtils.ResourcePathType.Versioned);
    
        if (reader == null) {
            Debug.Log("Wave Mode Editor: file could not be open " + LoadFileName + ".");
            return false;
        }
    
        int version = reader.ReadInt();
        // Files newer than this build are refused before any wave field is read.
        if (version > BriskGameEditorVersioning.CURRENT_VERSION) {
            Debug.Log("Wave Mode Editor: file could not be open " + LoadFileName + " because this file version is not supported by the current system.  Do you have latest?");
            reader.Close();
            return false;
        }
    
        WaveName = reader.ReadString();
        Difficulty = reader.ReadInt();
		SubWaveCount = reader.ReadInt();
		


		// Replaces the array, so sub-waves from an earlier load are not kept.
		SubWaves = new SubWaveEditorData[SubWaveCount];
		for (int i = 0; i < SubWaveCount; i++) {
			SubWaves[i] = new SubWaveEditorData();
			// The version is passed down so each sub-wave can skip or default the fields its file
			// version lacks.
			if (!SubWaves[i].Load(reader, version)) {
				reader.Close();
				return false;
			}
		}


        reader.Close();
		reader = null;
        
		return true;
	}
}
