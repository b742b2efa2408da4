/*
 * Loads a game mode's settings and wave sequences from a versioned binary file and runs them.
 * GameModeEditorData reads and writes the file, and GameMode.LoadModeFromFile copies its values,
 * builds one WaveSequence per entry and gathers the target names the waves may spawn. Init and
 * Update then step through the sequences in groups: one sequence plus any directly following ones
 * marked eWithPrev. Each frame Update also drives the BossManager. The expected order is
 * LoadModeFromFile, Init, Update every frame, then CleanUp.
 */
using System;
using System.Collections.Generic;
using MTools;
using UnityEngine;

/// <summary>
/// Editable form of a game mode as stored on disk. Save and Load must keep the same field order.
/// </summary>
public class GameModeEditorData
{    
    /// <summary>
    /// Save writes into Resources/Data/Game_Modes below Application.dataPath, one .bytes file per
    /// mode name.
    /// </summary>
    private string DirectoryName = Application.dataPath + "/Resources/Data/Game_Modes/";
    
    public string Name;
    public bool IsDark;
    public float Gravity;
    public float VelocityMultiplier;
    public float SpeedMultiplier;
    public float SpeedMultiplierOverTime;
    public int HealthVolume;
    public float TimeLimit;
    /// <summary>
    /// Filled by Load; Save writes WaveSequences.Length instead.
    /// </summary>
    public int WaveSequencesCount;
    public float additionalDeadGravity;
    /// <summary>
    /// Index of the wave sequence a looped run restarts from.
    /// </summary>
    public int LoopedWaveStartIndex;
    public WaveSequenceEditorData[] WaveSequences;

    public GameModeEditorData()
    {
        Name                        = string.Empty;
        Gravity                     = 0.0f;
        VelocityMultiplier          = 0.0f;
        SpeedMultiplier             = 0.0f;
        SpeedMultiplierOverTime     = 0.0f;
        HealthVolume                = 0;
        TimeLimit                   = 0.0f;
        WaveSequencesCount          = 0;
        additionalDeadGravity       = 0.0f;
        LoopedWaveStartIndex        = 0;
        WaveSequences               = new WaveSequenceEditorData[0];
        IsDark                      = false;
    }

    public void Save()
    {
        // An empty name would produce a file called just .bytes, so saving is refused.
        if (Name.Equals( string.Empty ) )
        {
            Debug.Log("Game Mode Editor: Save failed because game mode has no name.");
            return;
        }

        MBinaryWriter Writer = new MBinaryWriter(DirectoryName + Name + ".bytes");

        if (!Writer.isOpen())
        {
            Debug.Log("Game Mode Editor: failed to create save file for game mode " + Name + ".");
            return;
        }

        // Load compares this version with the update constants to decide which optional fields are
        // present.
        BriskGameEditorVersioning.WriteVersion(Writer);

        Writer.Write(Name);
        // The flag is stored as an int, 1 for true.
        Writer.Write(IsDark == true ? 1 : 0);
        Writer.Write(Gravity);
        Writer.Write(VelocityMultiplier);
        Writer.Write(SpeedMultiplier);
        Writer.Write(SpeedMultiplierOverTime);
        Writer.Write(HealthVolume);
        Writer.Write(TimeLimit);
        Writer.Write(additionalDeadGravity);
        Writer.Write(WaveSequences.Length);

        for (int i = 0; i < WaveSequences.Length; i++)
        {
            WaveSequences[i].Save(Writer);
        }

        // The looped start index goes after the sequences, matching where Load reads it.
        Writer.Write(LoopedWaveStartIndex);

        Writer.Close();
    }

    public bool Load(string LoadFileName)
    {
        // Reads through ResourceUtils from Data/Game_Modes, not through DirectoryName.
        MBinaryReader Reader = ResourceUtils.GetFileStream(LoadFileName, "Data/Game_Modes", "bytes", ResourceUtils.ResourcePathType.Versioned);
        if (Reader == null)
        {
            Debug.Log("Game Mode Editor: file could not be open " + LoadFileName + ".");
            return false;
        }

        int Version = Reader.ReadInt();
        // Files newer than CURRENT_VERSION are refused. For older files, IsDark and
        // additionalDeadGravity keep their current values and LoopedWaveStartIndex becomes 0.
        if (Version > BriskGameEditorVersioning.CURRENT_VERSION)
        {
            Debug.Log("Wave Mode Editor: file could not be open " + LoadFileName + " because this file version is not supported by the current system.  Do you have latest?");
            Reader.Close();
            return false;
        }

        Name = Reader.ReadString();
        if (Version >= BriskGameEditorVersioning.GAME_MODE_UPDATE_VERSION_1)
        {
            // Any stored value other than 1 reads as false.
            IsDark = Reader.ReadInt() == 1 ? true : false;
        }
        Gravity = Reader.ReadSingle();
        VelocityMultiplier = Reader.ReadSingle();
        SpeedMultiplier = Reader.ReadSingle();
        SpeedMultiplierOverTime = Reader.ReadSingle();
        HealthVolume = Reader.ReadInt();
        TimeLimit = Reader.ReadSingle();

        if (Version >= BriskGameEditorVersioning.GAME_MODE_UPDATE_VERSION_2)
        {
            additionalDeadGravity = Reader.ReadSingle();
        }

        WaveSequencesCount = Reader.ReadInt();
        // Each sequence reads its own data given the file version, and the first failure stops the
        // load.
        WaveSequences = new WaveSequenceEditorData[WaveSequencesCount];

        for (int i = 0; i < WaveSequencesCount; i++)
        {
            WaveSequences[i] = new WaveSequenceEditorData();

            if (!WaveSequences[i].Load(Reader, Version))
            {
                // The earlier fields have already been overwritten.
                Reader.Close();
                return false;
            }
        }

        if (Version >= BriskGameEditorVersioning.GAME_MODE_UPDATE_VERSION_3)
        {
            LoopedWaveStartIndex = Reader.ReadInt();
        }
        else
        {
            LoopedWaveStartIndex = 0;
        }

        Reader.Close();

        return true;
    }
}

/// <summary>
/// Runtime game mode, holding the settings copied from a file, the wave sequences and which of them
/// are active.
/// </summary>
public class GameMode 
{
    public string id;

    public float gravity;
    public float velocityMultiplier;

    public float speedMultiplier;
    public float speedMultiplierOverTime;

    public int healthVolume;

    public float timeLimit;

    public bool isDark;

    public float additionalDeadGravity;

    public WaveSequence[] waveSequences;
    /// <summary>
    /// currentWaveSequenceIndex is the first active sequence, and waveSequencesUpdating is how many
    /// run starting there.
    /// </summary>
    private int currentWaveSequenceIndex;
    private int waveSequencesUpdating;

    private int loopedWaveStartIndex;

    /// <summary>
    /// Unlocked target names the loaded waves can spawn, each listed once.
    /// </summary>
    public List<string> PossibleTargetNames;

    /// <summary>
    /// Cleared when a run starts and whenever a new group of sequences begins.
    /// </summary>
    public List<string> occupiedByTarget = new List<string>();
    public List<string> occupiedByFriendly = new List<string>();

    public BossManager bossManager;
    public TargetGroupsManager targetGroupsManager = null;

    /// <summary>
    /// Grows by Time.deltaTime on each Update and is zeroed by Init.
    /// </summary>
    public float targetsNotOnScreenTimer;
    /// <summary>
    /// Points at the most recently constructed GameMode.
    /// </summary>
    public static GameMode CurrentGame = null;

    public GameMode() {
        this.id = string.Empty;

        this.gravity = 0.0f;
        this.velocityMultiplier = 0.0f;

        this.speedMultiplier = 0.0f;
        this.speedMultiplierOverTime = 0.0f;

        this.healthVolume = 0;

        this.timeLimit = 0.0f;

        this.additionalDeadGravity = 0.0f;

        targetsNotOnScreenTimer = 0f;

        this.isDark = false;

    this.waveSequences = new WaveSequence[0];
        this.currentWaveSequenceIndex = 0;
        this.waveSequencesUpdating = this.loopedWaveStartIndex = 0;

        // Construction also creates a BossManager, which registers with the StateMachine and reads
        // Camera.main. Both the StateMachine and a main camera must therefore be available.
        GameMode.CurrentGame = this;

        PossibleTargetNames = new List<string>();
        bossManager = new BossManager();
        targetGroupsManager = new TargetGroupsManager();
    }

    public GameMode(string inID, bool inIsDark, float inGravity, float inVelocityMultiplier, float inSpeedMultiplier, float inSpeedMultiplierOverTime, int inHealthVolume, float inTimeLimit, WaveSequence[] inWaveSequences)
    {
        this.id                         = inID;
        this.isDark                     = inIsDark;
        this.gravity                    = inGravity;
        this.velocityMultiplier         = inVelocityMultiplier;
        this.speedMultiplier            = inSpeedMultiplier;
        this.speedMultiplierOverTime    = inSpeedMultiplierOverTime;
        this.healthVolume               = inHealthVolume;
        this.timeLimit                  = inTimeLimit;

        this.waveSequences              = inWaveSequences;

        GameMode.CurrentGame = this;

        this.waveSequencesUpdating = this.loopedWaveStartIndex = 0;

        targetsNotOnScreenTimer = 0f;

        PossibleTargetNames = new List<string>();
        bossManager = new BossManager();
        targetGroupsManager = new TargetGroupsManager();
    }

    public void LoadModeFromFile(string fileName)
    {
        // Target groups are initialised first because the name scan below looks groups up by name.
        targetGroupsManager.Init();

        GameModeEditorData gameModeData = new GameModeEditorData();

        // On a failed load the mode keeps its previous settings and sequences.
        if (!gameModeData.Load(fileName))
        {
            return;
        }

        // The file name doubles as the mode id.
        this.id                         = fileName;
        this.isDark                     = gameModeData.IsDark;
        this.gravity                    = gameModeData.Gravity;
        this.velocityMultiplier         = gameModeData.VelocityMultiplier;
        this.speedMultiplier            = gameModeData.SpeedMultiplier;
        this.speedMultiplierOverTime    = gameModeData.SpeedMultiplierOverTime;
        this.healthVolume               = gameModeData.HealthVolume;
        this.timeLimit                  = gameModeData.TimeLimit;
        this.additionalDeadGravity      = gameModeData.additionalDeadGravity;
        this.loopedWaveStartIndex = gameModeData.LoopedWaveStartIndex;

        this.PossibleTargetNames.Clear();

        // Any running boss sequence is ended before the new data takes over.
        bossManager.Reset();

        this.waveSequences = new WaveSequence[gameModeData.WaveSequencesCount];
        for (int i = 0; i < gameModeData.WaveSequencesCount; i++)
        {
            WaveSequenceEditorData waveSequenceData = gameModeData.WaveSequences[i];
            // The waves each sequence names are opened below only to collect target names.
            WaveSequence waveSequence = new WaveSequence(waveSequenceData.minInterval, waveSequenceData.maxInterval, waveSequenceData.waveTypes, waveSequenceData.sequenceType, waveSequenceData.waveSelectionType);
            this.waveSequences[i] = waveSequence;
            
            for (int j = 0; j < waveSequenceData.waveTypes.Length; j++)
            {
                // Wave and target data come from the GameFactory and are returned after use.
                WaveEditorData waveData = (WaveEditorData)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eWaveEditorData, waveSequenceData.waveTypes[j]);
                for (int subwaveIndex = 0; subwaveIndex < waveData.SubWaves.Length; subwaveIndex++)
                {
                    SubWaveEditorData subWaveData = waveData.SubWaves[subwaveIndex];
                    // A sub-wave names its targets either through a target group or as an explicit
                    // list, and both paths apply the same filter.
                    if (subWaveData.targetSelectionType == SubWaveEditorData.SubWaveTargetSelectionType.eTargetGroup)
                    {
                        List<string> targetGroup = targetGroupsManager.GetTargetGroup(subWaveData.targetGroupName);
                        for (int targetTypeIndex = 0; targetTypeIndex < targetGroup.Count; targetTypeIndex++)
                        {
                            // A name is added only if it is unlocked, not already listed and has
                            // target data, and if it is allowed in survival or the game is a time
                            // trial.
                            if (!TargetUnlockManager.Instance.IsTargetLocked(targetGroup[targetTypeIndex]) &&
                            !PossibleTargetNames.Contains(targetGroup[targetTypeIndex]))
                            {
                                TargetEditorData targetData = (TargetEditorData)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, targetGroup[targetTypeIndex]);

                                if (targetData != null)
                                {
                                    if (!targetData.NoSpawnInSurvival || BriskGame.Instance.TimeTrial)
                                    {
                                        PossibleTargetNames.Add(targetGroup[targetTypeIndex]);
                                    }
                                    GameFactory.Instance.ReturnObject(targetData, GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, targetData.Name);
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int targetTypeIndex = 0; targetTypeIndex < subWaveData.targetTypes.Length; targetTypeIndex++)
                        {
                            if (!TargetUnlockManager.Instance.IsTargetLocked(subWaveData.targetTypes[targetTypeIndex]) &&
                                !PossibleTargetNames.Contains(subWaveData.targetTypes[targetTypeIndex]))
                            {
                                TargetEditorData targetData = (TargetEditorData)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, subWaveData.targetTypes[targetTypeIndex]);

                                if (targetData != null)
                                {
                                    if (!targetData.NoSpawnInSurvival || BriskGame.Instance.TimeTrial)
                                    {
                                        PossibleTargetNames.Add(subWaveData.targetTypes[targetTypeIndex]);
                                    }
                                    GameFactory.Instance.ReturnObject(targetData, GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, targetData.Name);
                                }
                            }
                        }
                    }                    
                }

                GameFactory.Instance.ReturnObject(waveData, GameFactoryBaseObj.GameFactoryObjIDs.eWaveEditorData, waveSequenceData.waveTypes[j]);
            }
        }
    }

    /// <summary>
    /// CleanUp runs first because it ends the sequences in the old window, which the next lines
    /// overwrite.
    /// </summary>
    public void Init(bool isLoop) {
        this.CleanUp();

        targetGroupsManager.Init();

        // The stored value is negated onto y, so a positive gravity pulls down.
        Physics.gravity = new Vector3(0.0f, -this.gravity, 0.0f);

        // A looped run skips ahead to loopedWaveStartIndex.
        currentWaveSequenceIndex = isLoop ? loopedWaveStartIndex : 0;
        this.waveSequencesUpdating = 0;

        targetsNotOnScreenTimer = 0f;

        occupiedByTarget.Clear();
        occupiedByFriendly.Clear();

        // The first group is the start sequence plus each directly following eWithPrev sequence.
        // For example, types [any, eWithPrev, other, eWithPrev] started from 0 run sequences 0 and
        // 1, so waveSequencesUpdating is 2.
        for (int i = currentWaveSequenceIndex; i < waveSequences.Length; i++) {
            if (i == currentWaveSequenceIndex || waveSequences[i].sequenceType == WaveSequenceEditorData.WaveSequenceSequenceType.eWithPrev) {
                this.waveSequencesUpdating++;
                waveSequences[i].Init();
            }
            else {
                break;
            }
        }
    }

    /// <summary>
    /// Returns true once every sequence has finished, false while the mode is still running.
    /// </summary>
    public bool Update(float dt)
    {
        bossManager.Update(dt);

        // Uses Time.deltaTime rather than dt.
        targetsNotOnScreenTimer += Time.deltaTime;

        for (int i = currentWaveSequenceIndex; i < waveSequences.Length && i < currentWaveSequenceIndex + waveSequencesUpdating; i++) {
            WaveSequence waveSequence = waveSequences[i];

            if (waveSequence.Update(dt)) {
                // A finished sequence advances the window only when it is the head. When the head
                // advances, the loop bound moves with it, so the next sequence becomes the head in
                // the same pass and also advances if its Update reports true.
                if (i > currentWaveSequenceIndex) {
                    continue;
                }

                currentWaveSequenceIndex++;
                waveSequencesUpdating--;

                waveSequence.CleanUp();
            }
        }

        if (currentWaveSequenceIndex >= waveSequences.Length) {
            return true;
        }

        // Once the group is exhausted, the next group starts at once, after the occupancy lists
        // and pending model cleanup are cleared.
        if (waveSequencesUpdating == 0) {
            float waveDelayTotal = 0.0f;

            occupiedByTarget.Clear();
            occupiedByFriendly.Clear();

            // Handle ongoing model destroyal between waves
            TargetModel.HandleBetweenWaveCleanup();

            for (int i = currentWaveSequenceIndex; i < waveSequences.Length; i++) {
                if (i == currentWaveSequenceIndex || waveSequences[i].sequenceType == WaveSequenceEditorData.WaveSequenceSequenceType.eWithPrev) {
                    this.waveSequencesUpdating++;
                    waveSequences[i].Init();

                    // Each waveDelay is increased by the previous sequence's total, so delays 1, 2
                    // and 0.5 become 1, 3 and 3.5.
                    waveSequences[i].waveDelay += waveDelayTotal;
                    waveDelayTotal = waveSequences[i].waveDelay;
                }
                else {
                    break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Ends any boss sequence, cleans up target groups and cleans each sequence still in the active
    /// window. The window indices themselves are left for Init to reset.
    /// </summary>
    public void CleanUp() {
        bossManager.Reset();
        targetGroupsManager.CleanUp();

        for (int i = currentWaveSequenceIndex; i < waveSequences.Length && i < currentWaveSequenceIndex + waveSequencesUpdating; i++) {
            waveSequences[i].CleanUp();
        }
    }
}
