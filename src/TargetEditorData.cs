/*
 * Editor-side record of one target's settings, stored as a versioned binary file. Save writes a
 * version header and then every field in a fixed order to a file named after the target. Load
 * reads the header, rejects files newer than the current version, and reads each later-added group
 * of fields only if the file's version is at least that group's constant, filling in defaults
 * otherwise. The write order in Save and the read order in Load must match field by field.
 */
using System;
using UnityEditor;
using UnityEngine;

public class TargetEditorData
{
	/// <summary>
	/// Built from Application.dataPath, so saved files land under the project's
	/// Resources/Data/Targets folder; Save appends the name and the .bytes extension.
	/// </summary>
	private string DirectoryName = Application.dataPath + "/Resources/Data/Targets/";

    /// <summary>
    /// Stored as its integer value, so reordering or inserting members changes what existing files
    /// mean.
    /// </summary>
    public enum TrajectoryType
    {
        eCharacter, 
        eRandomRotation, 
        eFlightPath, 
        eTable,
    }

    public string Name = string.Empty;
	public string TargetPrefab = string.Empty;
	public string SparkPrefab = string.Empty;
	public int Difficulty = 0;
	public int AttackPoints = 0;
	public int DamageMeter = 0;
	public float Mass = 1.0f;
    public bool  IsDark = false;
    public int ScorePoints = 0;
    public int MinScorePoints = 0;
    public bool IsBoss = false;
    public bool IsNeutral = false;
    public string ExplosionPrefab = string.Empty;
    public string ExplosionSound = string.Empty;
    public string VoiceSoundName = string.Empty;
    public bool IsUnique = false;
    /// <summary>
    /// Save writes the array lengths rather than these count fields, and only Load sets both, so
    /// after an array is edited its count can differ until the next Load.
    /// </summary>
    public int SharedUniqueTargetsCount = 0;
    public string[] SharedUniqueTargets = new string[0];
    public bool FillGauge = false;
    public bool NoSpawnInSurvival = false;
    public TrajectoryType trajectoryType = TrajectoryType.eCharacter;
    public float flightPathTrajectoryStartTilt;
    public float flightPathTrajectoryEndTilt;
    public string ProjectilePrefab = string.Empty;
    public string[] ProjectileAnims = new string[0];
    public int ProjectileAnimsCount = 0;
    public float ProjectileTime = 0.0f;
	
	public void Save()
	{
		// Name doubles as the file name, so an unnamed target cannot be saved.
		if ( Name.Equals(string.Empty) )
		{
			Debug.Log( "Target Editor Data: Save failed because target has no name." );
			
			return;
		}
		
        MTools.MBinaryWriter theWriter = new MTools.MBinaryWriter(DirectoryName + Name + ".bytes");
		
		if ( !theWriter.isOpen() )
		{
            Debug.Log("Target Editor Data: failed to create save file for target " + Name + ".");
			
			return;
		}

        // Load reads this header as an int to decide which groups follow. For Load to read back
        // every field written below, the version written here must be at least every
        // TARGET_UPDATE_VERSION constant.
        BriskGameEditorVersioning.WriteVersion(theWriter);

        theWriter.Write(Name);
        theWriter.Write(TargetPrefab);
        theWriter.Write(SparkPrefab);
        theWriter.Write(Difficulty);
        theWriter.Write(AttackPoints);
        theWriter.Write(DamageMeter);
        theWriter.Write(Mass);
        // Booleans are stored as int 1 or 0, and Load treats only 1 as true.
        theWriter.Write(IsDark ? 1 : 0);
        theWriter.Write(ScorePoints);
        theWriter.Write(MinScorePoints);
        theWriter.Write(IsBoss ? 1 : 0);
        theWriter.Write(IsNeutral ? 1 : 0);
        theWriter.Write(ExplosionPrefab);
        theWriter.Write(ExplosionSound);
        theWriter.Write(VoiceSoundName);
        theWriter.Write(IsUnique ? 1 : 0);
        theWriter.Write((int)trajectoryType);
        // The two tilts exist in the file only for flight-path targets; Load checks the same type
        // before reading them.
        if ( trajectoryType == TrajectoryType.eFlightPath )
        {
            theWriter.Write( flightPathTrajectoryStartTilt );
            theWriter.Write( flightPathTrajectoryEndTilt );
        }
        theWriter.Write(FillGauge ? 1 : 0);
        theWriter.Write(NoSpawnInSurvival ? 1 : 0);

        theWriter.Write(ProjectilePrefab);
        // Each array is written length-first and then its strings in order; Load sizes its array
        // from that length.
        theWriter.Write(ProjectileAnims.Length);
        for (int loopAnim = 0; loopAnim < ProjectileAnims.Length; loopAnim++)
        {
            theWriter.Write(ProjectileAnims[loopAnim]);
        }
        theWriter.Write(ProjectileTime);

        theWriter.Write(SharedUniqueTargets.Length);
        for (int loopTarget = 0; loopTarget < SharedUniqueTargets.Length; loopTarget++)
        {
            theWriter.Write(SharedUniqueTargets[loopTarget]);
        }

		theWriter.Close();
	}
	
	public bool Load(string LoadFileName)
	{
        MTools.MBinaryReader theReader = ResourceUtils.GetFileStream( LoadFileName, "Data/Targets", "bytes", ResourceUtils.ResourcePathType.Versioned );
		
		// On a null reader Load returns false and leaves every field unchanged.
		if ( theReader == null )
		{
            Debug.Log("Target Editor Data: file could not be open " + LoadFileName + ".");
			
			return false;
		}

        int version = theReader.ReadInt();
        // Files newer than this build are rejected, while older ones load with defaults for the
        // groups they lack.
        if (version > BriskGameEditorVersioning.CURRENT_VERSION)
        {
            Debug.Log("Target Editor Data: file could not be open " + LoadFileName + " because this file version is not supported by the current system.  Do you have latest?");
            theReader.Close();
            return false;
        }

		Name = theReader.ReadString();
		TargetPrefab = theReader.ReadString();
		SparkPrefab = theReader.ReadString();
		Difficulty = theReader.ReadInt();
		AttackPoints = theReader.ReadInt();
		DamageMeter = theReader.ReadInt();
		Mass = theReader.ReadSingle();
        // Each gated block reads only if the file is at least that version. The else branch resets
        // the fields so that a reused object does not keep values from an earlier load.
        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_1)
        {
            IsDark = theReader.ReadInt() == 1 ? true : false;
            ScorePoints = theReader.ReadInt();
        }
        else
        {
            IsDark = false;
            ScorePoints = 0;
        }

        // MinScorePoints sits between ScorePoints and IsBoss in the file, so this version-7 group
        // must be read before the version-2 group.
        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_7)
        {
            MinScorePoints = theReader.ReadInt();
        }
        else
        {
            MinScorePoints = 0;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_2)
        {
            IsBoss = theReader.ReadInt() == 1 ? true : false;
        }
        else
        {
            IsBoss = false;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_3)
        {
            IsNeutral = theReader.ReadInt() == 1 ? true : false;
            ExplosionPrefab = theReader.ReadString();
        }
        else
        {
            IsNeutral = false;
            ExplosionPrefab = string.Empty;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_4)
        {
            ExplosionSound = theReader.ReadString();
            VoiceSoundName = theReader.ReadString();
            IsUnique = theReader.ReadInt() == 1 ? true : false;
        }
        else
        {
            ExplosionSound = string.Empty;
            VoiceSoundName = string.Empty;
            IsUnique = false;
        }

        // The tilts are cleared first because they are read only for flight-path files, so other
        // types do not keep old tilt values.
        flightPathTrajectoryEndTilt = flightPathTrajectoryStartTilt = 0.0f;
        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_5)
        {
            // The int is cast directly, so its meaning follows TrajectoryType's member order.
            trajectoryType = (TrajectoryType)theReader.ReadInt();
            if (trajectoryType == TrajectoryType.eFlightPath)
            {
                flightPathTrajectoryStartTilt = theReader.ReadSingle();
                flightPathTrajectoryEndTilt = theReader.ReadSingle();
            }
        }
        else
        {
            trajectoryType = TrajectoryType.eCharacter;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_6)
        {
            FillGauge = theReader.ReadInt() == 1 ? true : false;
        }
        else
        {
            FillGauge = false;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_8)
        {
            NoSpawnInSurvival = theReader.ReadInt() == 1 ? true : false;
        }
        else
        {
            NoSpawnInSurvival = false;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_9)
        {
            ProjectilePrefab = theReader.ReadString();
            ProjectileAnimsCount = theReader.ReadInt();
            // The array is sized from the stored count; a count of 0 gives an empty array,
            // matching what Save writes when there are no animations.
            ProjectileAnims = new string[ProjectileAnimsCount];
            for (int loopAnim = 0; loopAnim < ProjectileAnimsCount; ++loopAnim)
            {
                ProjectileAnims[loopAnim] = theReader.ReadString();
            }
            ProjectileTime = theReader.ReadSingle();
        }
        else
        {
            ProjectilePrefab = string.Empty;
            ProjectileAnims = new string[0];
            ProjectileAnimsCount = 0;
            ProjectileTime = 0.0f;
        }

        if (version >= BriskGameEditorVersioning.TARGET_UPDATE_VERSION_10)
        {
            SharedUniqueTargetsCount = theReader.ReadInt();
            // This uses the same length-prefixed layout as the projectile animations.
            SharedUniqueTargets = new string[SharedUniqueTargetsCount];
            for (int loopUniqueTarget = 0; loopUniqueTarget < SharedUniqueTargetsCount; ++loopUniqueTarget)
            {
                SharedUniqueTargets[loopUniqueTarget] = theReader.ReadString();
            }
        }
        else
        {
            SharedUniqueTargets = new string[0];
            SharedUniqueTargetsCount = 0;
        }

		// The reader is closed on both the success path and the version-rejection path.
		theReader.Close();
		
		return true;
	}
}
