/*
 * Holds the editor settings of one sub-wave and its spawn points, and reads and writes them in a
 * binary stream. Save writes fields in a fixed order and Load reads them back in that same order,
 * branching on the file version so older layouts still parse, so the two must change together.
 * When the shared-range flag is on, Save and Copy write the shared velocity and DOF ranges into
 * every spawn point, and Load rebuilds the shared ranges from the first point. Copy builds a new
 * instance with its own arrays.
 */
using UnityEngine;
using MTools;

/// <summary>
/// One spawn point, referenced by name, with the ranges a target spawned there gets:
/// Wave.SubWave.Init draws a speed uniformly between the two velocity magnitudes and passes both
/// DOF values to the target unchanged.
/// </summary>
public class SpawnPointEditorData
{
	public string name;
	public float minVelocityMagnitude, maxVelocityMagnitude;
	public float minDOF, maxDOF;

	public SpawnPointEditorData() {
		this.name = string.Empty;
		minVelocityMagnitude = maxVelocityMagnitude = minDOF = maxDOF = 0.0f;
	}	
}

public class SubWaveEditorData {
	public bool foldOut;
	/// <summary>
	/// When true, the shared ranges below stand for every spawn point; Save ignores the per-point
	/// ranges and Copy replaces them in the copy.
	/// </summary>
	public bool useSharedSpawnPointData;
	public int moveToIndex;
	/// <summary>
	/// How many targets Wave.SubWave.Init tries to spawn; fewer spawn if its filtered name pool
	/// runs out first.
	/// </summary>
	public int numTargets;
	public SpawnPointEditorData[] spawnPointDatas;
    public float sharedMinVelocityMagnitude, sharedMaxVelocityMagnitude;
    public float sharedMinDOF, sharedMaxDOF;
	public float minInterval, maxInterval;
	/// <summary>
	/// Load sets this to the length of targetTypes; Save writes the array length rather than this
	/// field.
	/// </summary>
	public int targetTypesCount;
    public bool targetTypesExpanded, spawnPointsExpanded;
	public string[] targetTypes;
	public float subWaveStartDelay;
    public string targetGroupName;
    /// <summary>
    /// Enum values are saved as their int value, so renumbering or reordering members changes what
    /// existing files mean.
    /// </summary>
    public enum SubWaveTargetSelectionType
    {
        /// <summary>
        /// eManual keeps an explicit targetTypes list; eTargetGroup stores only targetGroupName,
        /// which is resolved at spawn time through the current game's target groups manager.
        /// </summary>
        eManual = 0,
        eTargetGroup = 1,
    }
    public enum SubWaveSpawnPointSelectionType
    {
        /// <summary>
        /// eLinear cycles spawn points by target index; eRandom picks among points not occupied by
        /// the opposite side.
        /// </summary>
        eLinear = 0,
        eRandom = 1,
    }
    public enum SubWaveTargetSequenceType
    {
        /// <summary>
        /// These have implicit values 0 and 1; eWithPrev starts this sub-wave in the same group as
        /// the one before it, while eAfterPrev waits for the earlier group to finish.
        /// </summary>
        eWithPrev,
        eAfterPrev,
    }
    public SubWaveTargetSelectionType targetSelectionType = SubWaveTargetSelectionType.eManual;
    public SubWaveTargetSequenceType subWaveSequenceType = SubWaveTargetSequenceType.eAfterPrev;
    public SubWaveSpawnPointSelectionType subWaveSpawnPointSelectionType = SubWaveSpawnPointSelectionType.eRandom;
	
	public SubWaveEditorData() {
		// Starts with empty arrays rather than null so Copy, Save and the Length checks work on a
		// fresh instance.
		foldOut = targetTypesExpanded = spawnPointsExpanded = useSharedSpawnPointData = true;
		numTargets = targetTypesCount = moveToIndex = 0;
		minInterval = maxInterval = subWaveStartDelay = 0.0f;
		spawnPointDatas = new SpawnPointEditorData[0];
		targetTypes = new string[0];
        targetGroupName = string.Empty;
        sharedMinVelocityMagnitude = sharedMaxVelocityMagnitude = sharedMinDOF = sharedMaxDOF = 0.0f;
	}
	
	/// <summary>
	/// When shared data is on, the copy folds the shared ranges into every spawn point, so it keeps
	/// no per-point values.
	/// </summary>
	public SubWaveEditorData Copy() {
		SubWaveEditorData wave = new SubWaveEditorData();
		wave.useSharedSpawnPointData = this.useSharedSpawnPointData;
		wave.moveToIndex = this.moveToIndex;
		wave.foldOut = this.foldOut;
		wave.numTargets = this.numTargets;
		wave.spawnPointDatas = new SpawnPointEditorData[this.spawnPointDatas.Length];
        wave.sharedMinVelocityMagnitude = this.sharedMinVelocityMagnitude;
        wave.sharedMaxVelocityMagnitude = this.sharedMaxVelocityMagnitude;
        wave.sharedMinDOF = this.sharedMinDOF;
        wave.sharedMaxDOF = this.sharedMaxDOF;
		for (int i = 0; i < this.spawnPointDatas.Length; ++i) {

            // Each point gets a new object, so later edits to the copy's spawn points never reach
            // the original's objects.
            wave.spawnPointDatas[i] = new SpawnPointEditorData();
            if (useSharedSpawnPointData) {
    			wave.spawnPointDatas[i].name = this.spawnPointDatas[i].name;
    			wave.spawnPointDatas[i].minVelocityMagnitude = this.sharedMinVelocityMagnitude;
    			wave.spawnPointDatas[i].maxVelocityMagnitude = this.sharedMaxVelocityMagnitude;
    			wave.spawnPointDatas[i].minDOF = this.sharedMinDOF;
    			wave.spawnPointDatas[i].maxDOF = this.sharedMaxDOF;
            } else {
                wave.spawnPointDatas[i].name = this.spawnPointDatas[i].name;
    			wave.spawnPointDatas[i].minVelocityMagnitude = this.spawnPointDatas[i].minVelocityMagnitude;
    			wave.spawnPointDatas[i].maxVelocityMagnitude = this.spawnPointDatas[i].maxVelocityMagnitude;
    			wave.spawnPointDatas[i].minDOF = this.spawnPointDatas[i].minDOF;
    			wave.spawnPointDatas[i].maxDOF = this.spawnPointDatas[i].maxDOF;
            }
		}	
		wave.minInterval = this.minInterval;
		wave.maxInterval = this.maxInterval;
		wave.targetTypesCount = this.targetTypesCount;
		wave.targetTypesExpanded = this.targetTypesExpanded;
		// Strings are immutable, so copying element references is enough for an independent array.
		wave.targetTypes = new string[this.targetTypes.Length];
        wave.subWaveStartDelay = this.subWaveStartDelay;
        wave.targetSelectionType = this.targetSelectionType;
        wave.subWaveSequenceType = this.subWaveSequenceType;
        wave.subWaveSpawnPointSelectionType = this.subWaveSpawnPointSelectionType;
		for (int i = 0; i < this.targetTypes.Length; ++i) {
			wave.targetTypes[i] = this.targetTypes[i];
		}
        wave.targetGroupName = this.targetGroupName;
		return wave;
	}
	
	public void Save(MBinaryWriter writer)
    {   
        // Field order here must match Load exactly, since nothing in the stream is tagged;
        // numTargets always comes first.
        writer.Write(numTargets);
        // The selection type precedes the spawn point count, which is the layout Load expects from
        // SUB_WAVE_UPDATE_VERSION_1 on.
        writer.Write((int)subWaveSpawnPointSelectionType);
		writer.Write(spawnPointDatas.Length);
		for (int i = 0; i < spawnPointDatas.Length; i++)
		{
            // Shared mode writes the same ranges for every point: shared velocity 2..5 with points
            // A and B writes A,2,5,... then B,2,5,...; Load then recovers the shared values from
            // point 0.
            if (useSharedSpawnPointData) {
                writer.Write(spawnPointDatas[i].name);
                writer.Write(sharedMinVelocityMagnitude);
                writer.Write(sharedMaxVelocityMagnitude);
                writer.Write(sharedMinDOF);
                writer.Write(sharedMaxDOF);
            } else {
                writer.Write(spawnPointDatas[i].name);
                writer.Write(spawnPointDatas[i].minVelocityMagnitude);
                writer.Write(spawnPointDatas[i].maxVelocityMagnitude);
                writer.Write(spawnPointDatas[i].minDOF);
                writer.Write(spawnPointDatas[i].maxDOF);
            }
        }			
        // Written as an int rather than a bool; Load treats only the value 1 as true.
        writer.Write(useSharedSpawnPointData ? 1 : 0);
		writer.Write(minInterval);
		writer.Write(maxInterval);
        writer.Write((int)targetSelectionType);
        // Only one of targetTypes or targetGroupName is written, chosen by targetSelectionType,
        // which Load reads first to know which one follows.
        if (targetSelectionType == SubWaveTargetSelectionType.eManual)
        {
		    writer.Write(targetTypes.Length);
		    for (int i = 0; i < targetTypes.Length; i++)
		    {
			    writer.Write(targetTypes[i]);
		    }
        }
        else
        {
            writer.Write(targetGroupName);
        }
        writer.Write(subWaveStartDelay);
        writer.Write((int)subWaveSequenceType);
	}
	
	public bool Load(MBinaryReader reader, int version)
    {   
        // Reads in the same order Save writes; each version threshold below gates fields that
        // older files lack.
        numTargets = reader.ReadInt();
		// Older files store exactly one spawn point and no selection type, so
		// subWaveSpawnPointSelectionType keeps whatever value it already had (eRandom on a new
		// instance).
		if (version < BriskGameEditorVersioning.SUB_WAVE_UPDATE_VERSION_1)
		{
			spawnPointDatas = new SpawnPointEditorData[1];
			spawnPointDatas[0] = new SpawnPointEditorData();
			spawnPointDatas[0].name = reader.ReadString();
			spawnPointDatas[0].minVelocityMagnitude = reader.ReadSingle();
			spawnPointDatas[0].maxVelocityMagnitude = reader.ReadSingle();
			spawnPointDatas[0].minDOF = reader.ReadSingle();
			spawnPointDatas[0].maxDOF = reader.ReadSingle();
		}
		else
        {
            subWaveSpawnPointSelectionType = (SubWaveSpawnPointSelectionType)reader.ReadInt();
			int spawnPointCount = reader.ReadInt();
			spawnPointDatas = new SpawnPointEditorData[spawnPointCount];
			for (int i = 0; i < spawnPointCount; i++)
			{
				SpawnPointEditorData data = new SpawnPointEditorData();
				data.name = reader.ReadString();
				data.minVelocityMagnitude = reader.ReadSingle();
				data.maxVelocityMagnitude = reader.ReadSingle();
				data.minDOF = reader.ReadSingle();
				data.maxDOF = reader.ReadSingle();
				spawnPointDatas[i] = data;
			}
		}	
        // Files from before SUB_WAVE_UPDATE_VERSION_2 have no shared flag and load with per-point
        // ranges.
        if (version >= BriskGameEditorVersioning.SUB_WAVE_UPDATE_VERSION_2) {
            useSharedSpawnPointData = (reader.ReadInt() == 1) ? true : false;
    	    // Shared ranges are not stored separately; they come from the first spawn point, which
    	    // Save wrote with the shared values. With no spawn points the shared fields keep their
    	    // current values.
    	    if (useSharedSpawnPointData && spawnPointDatas.Length > 0) {
                sharedMaxDOF = spawnPointDatas[0].maxDOF;
                sharedMinDOF = spawnPointDatas[0].minDOF;
                sharedMaxVelocityMagnitude = spawnPointDatas[0].maxVelocityMagnitude;
                sharedMinVelocityMagnitude = spawnPointDatas[0].minVelocityMagnitude;
            }
        } else {
            useSharedSpawnPointData = false;
        }
		minInterval = reader.ReadSingle();
		maxInterval = reader.ReadSingle();
        targetSelectionType = (SubWaveTargetSelectionType)reader.ReadInt();
        if (targetSelectionType == SubWaveTargetSelectionType.eManual)
        {
		    targetTypesCount = reader.ReadInt();
		    // Sizing from the stored count keeps targetTypesCount equal to the array length.
		    targetTypes = new string[targetTypesCount];
		    for (int i = 0; i < targetTypesCount; i++)
		    {
			    targetTypes[i] = reader.ReadString();
		    }
        }
        else
        {
            // Older group-mode files held two ints here; they are read and discarded to keep the
            // stream aligned, and the group name is left empty.
            if (version < BriskGameEditorVersioning.SUB_WAVE_UPDATE_VERSION_3) {
                int unused1 = reader.ReadInt();
                int unused2 = reader.ReadInt();
                targetGroupName = string.Empty;
            } else {
                targetGroupName = reader.ReadString();
            }
            
            // Group mode clears the manual list so no names from an earlier load remain.
            targetTypesCount = 0;
            targetTypes = new string[targetTypesCount];
        }
        subWaveStartDelay = reader.ReadSingle();
        subWaveSequenceType = (SubWaveTargetSequenceType)reader.ReadInt();
        
		// Always true in this code; callers still check it.
		return true;
	}
}
