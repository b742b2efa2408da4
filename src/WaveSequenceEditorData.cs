/*
 * Holds the editor settings for one entry of a wave sequence: how its wave is chosen, from a list
 * of wave names or by a difficulty range, and whether it starts with the previous entry or after
 * it. Save and Load use the same field order, and waveSelectionType decides which of the two
 * choice payloads follows it. Copy builds an instance with its own waveTypes array.
 */
using UnityEngine;
using MTools;

public class WaveSequenceEditorData {
    /// <summary>
    /// Both enums are saved as ints in declaration order, so reordering members changes what
    /// existing files mean.
    /// </summary>
    public enum WaveSelectionType
    {
        eRandom,
        eDifficulty,
        eLinear,
        eRandomAll,
    }
    public enum WaveSequenceSequenceType
    {
        eWithPrev,
        eAfterPrev,
    }
	public bool foldOut;
	public string name;
	public int moveToIndex;
	public float minInterval, maxInterval;
	public int minWaveDifficulty;
	public int maxWaveDifficulty;
	public int waveTypesCount;
	public WaveSelectionType waveSelectionType = WaveSelectionType.eRandom;
    public WaveSequenceSequenceType sequenceType = WaveSequenceSequenceType.eAfterPrev;
	public string[] waveTypes;
	public bool waveTypesExpanded;
	
	public WaveSequenceEditorData() {
		foldOut = waveTypesExpanded = true;
		minInterval = maxInterval = moveToIndex = 0;
		waveTypesCount = minWaveDifficulty = maxWaveDifficulty = 0;
		waveSelectionType = WaveSelectionType.eRandom;
    	sequenceType = WaveSequenceSequenceType.eAfterPrev;
		waveTypes = new string[0];
        name = string.Empty;
	}
	
	public WaveSequenceEditorData Copy() {
		WaveSequenceEditorData wave = new WaveSequenceEditorData();
		wave.foldOut = this.foldOut;
        wave.name = this.name;
		wave.moveToIndex = this.moveToIndex;
		wave.minInterval = this.minInterval;
		wave.maxInterval = this.maxInterval;
		wave.minWaveDifficulty = this.minWaveDifficulty;
		wave.maxWaveDifficulty = this.maxWaveDifficulty;
		wave.waveTypesCount = this.waveTypesCount;
		wave.waveSelectionType = this.waveSelectionType;
		wave.sequenceType = this.sequenceType;
		// A new array, so editing the copy's list does not change the original.
		wave.waveTypes = new string[this.waveTypes.Length];
		for (int i = 0; i < this.waveTypes.Length; ++i) {
			wave.waveTypes[i] = this.waveTypes[i];
		}
		wave.waveTypesExpanded = this.waveTypesExpanded;
		return wave;
	}
	
	public void Save(MBinaryWriter writer) {
		writer.Write(minInterval);
		writer.Write(maxInterval);
        writer.Write(name);
        writer.Write((int)sequenceType);
		writer.Write((int)waveSelectionType);
		// eDifficulty is the only type that stores a difficulty range; the other three store the
		// wave name list.
		if (waveSelectionType == WaveSelectionType.eRandom || waveSelectionType == WaveSelectionType.eLinear || waveSelectionType == WaveSelectionType.eRandomAll) {
			writer.Write(waveTypes.Length);
			for (int i = 0; i < waveTypes.Length; i++) {
				writer.Write(waveTypes[i]);
			}
		} else {
			writer.Write(minWaveDifficulty);
			writer.Write(maxWaveDifficulty);
		}
        
	}
	
	public bool Load(MBinaryReader reader, int version) {
		minInterval = reader.ReadSingle();
		maxInterval = reader.ReadSingle();
        // Files from before WAVE_SEQUENCE_UPDATE_VERSION_1 lack name and sequenceType, which then
        // keep their current values (empty and eAfterPrev on a new instance).
        if (version >= BriskGameEditorVersioning.WAVE_SEQUENCE_UPDATE_VERSION_1) {
    		name = reader.ReadString();
			sequenceType = (WaveSequenceSequenceType)reader.ReadInt();
		}
		waveSelectionType = (WaveSelectionType)reader.ReadInt();
		if (waveSelectionType == WaveSelectionType.eRandom || waveSelectionType == WaveSelectionType.eLinear || waveSelectionType == WaveSelectionType.eRandomAll) {
			waveTypesCount = reader.ReadInt();
			waveTypes = new string[waveTypesCount];
			for (int i = 0; i < waveTypesCount; i++) {
				waveTypes[i] = reader.ReadString();
			}
			// Clears the payload the loaded type does not use, so the fields match that type.
			minWaveDifficulty = maxWaveDifficulty = 0;
		} else {
			minWaveDifficulty = reader.ReadInt();
			maxWaveDifficulty = reader.ReadInt();
			waveTypesCount = 0;
			waveTypes = new string[waveTypesCount];
		}
	
		// Always returns true in this code.
		return true;
	}	
}
