/*
 * Runs one wave at play time: a Wave owns an array of SubWave objects, each of which spawns its
 * targets from GameFactory in Init and updates them until all are done. Wave.Init resets its
 * counters, counts the first group of sub-waves that start together, and calls SubWave.Init on
 * every sub-wave, so all targets are created up front. Each Wave.Update call ticks only the
 * current group, retires finished sub-waves from the front, and when the group empties opens the
 * next one, made of one sub-wave plus any following eWithPrev ones. Spawn point occupancy is
 * shared through GameMode.CurrentGame's occupiedByFriendly and occupiedByTarget lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MTools;

public class Wave {
	#region SubWave	
	public class SubWave {
        public SpawnPointEditorData[] spawnPointDatas;
        public SubWaveEditorData.SubWaveSpawnPointSelectionType subWaveSpawnPointSelectionType;
		public float minInterval, maxInterval;
		/// <summary>
		/// Wave.Update adds earlier delays to this when it opens a group, so the value can grow
		/// after construction.
		/// </summary>
		public float startDelay;
		/// <summary>
		/// Seconds counted while this sub-wave is updated, scaled by Time.timeScale; Init resets it
		/// to zero.
		/// </summary>
		float timeSinceStart;
		public int numTargets;
		public string[] targetNames; 
        public SubWaveEditorData.SubWaveTargetSelectionType targetSelectionType;
        public string targetGroupName;

		/// <summary>
		/// Targets borrowed from GameFactory; Update and CleanUp return them.
		/// </summary>
		public MArray targets;
        public SubWaveEditorData.SubWaveTargetSequenceType sequenceType;
		
        /// <summary>
        /// Stores the arrays as given; Init later swaps spawnPointDatas for fresh copies and may
        /// replace targetNames.
        /// </summary>
        public SubWave(SubWaveEditorData.SubWaveSpawnPointSelectionType inSubWaveSpawnPointSelectionType, SpawnPointEditorData[] inSpawnPointDatas, float inMinInterval, float inMaxInterval, float inStartDelay, 
                       int inNumTargets, string[] inTargetNames, string inTargetGroupName, SubWaveEditorData.SubWaveTargetSelectionType inTargetSelectionType, SubWaveEditorData.SubWaveTargetSequenceType inSequenceType)
        {
			spawnPointDatas = inSpawnPointDatas;
            subWaveSpawnPointSelectionType = inSubWaveSpawnPointSelectionType;
            targetSelectionType = inTargetSelectionType;
            targetGroupName = inTargetGroupName;
			minInterval = inMinInterval;
			maxInterval = inMaxInterval;
			startDelay = inStartDelay;
			numTargets = inNumTargets;
			targetNames = inTargetNames;
			sequenceType = inSequenceType;
			targets = new MArray();
		}
		
		
		/// <summary>
		/// Logs and returns false when a named spawn point cannot be found, when no target names
		/// are available, or when there are no spawn points; otherwise spawns up to numTargets
		/// targets and returns true.
		/// </summary>
		public bool Init() {
        	int spawnPointCount = spawnPointDatas.Length;
			MArray badSpawnPoints = MArrayFactory.MArray(spawnPointCount);
			for (int i = 0; i < spawnPointCount; ++i) {
                SpawnPointManager.SpawnPoint spawnPoint = SpawnPointManager.Instance.GetSpawnPointByName(spawnPointDatas[i].name);
				if (spawnPoint == null) {
					badSpawnPoints.addObject(i);
					Debug.Log("SubWave : failed to locate spawn point with name " + spawnPointDatas[i].name + ".");
					return false;
				}
			}
			int numBadPoints = badSpawnPoints.count();
			int numGoodPoints = spawnPointCount - numBadPoints;
			SpawnPointEditorData[] goodSpawnPoints = new SpawnPointEditorData[spawnPointCount];
			bool found = true;
			int goodCount = 0;
			for(int i = 0; i < numGoodPoints; i ++)
			{
				found = true;
				for(int k = 0; k < numBadPoints; k++)
				{
					if(i == (int)badSpawnPoints.objectAtIndex(k))
					{
						found = false;
						break;
					}
				}
				if(found)
				{
					SpawnPointEditorData newSpawnData = new SpawnPointEditorData();
					SpawnPointEditorData spawnData = spawnPointDatas[i];
					newSpawnData.name = spawnData.name;
					newSpawnData.minVelocityMagnitude = spawnData.minVelocityMagnitude;
					newSpawnData.maxVelocityMagnitude = spawnData.maxVelocityMagnitude;
					newSpawnData.minDOF = spawnData.minDOF;
					newSpawnData.maxDOF = spawnData.maxDOF;
					goodSpawnPoints[goodCount] = newSpawnData;
					goodCount++;
				}
			}
			// From here the sub-wave holds its own copies of the spawn point data.
			spawnPointDatas = goodSpawnPoints;
            MArrayFactory.ReturnMArray(badSpawnPoints);

			// Group mode discards any manual names and takes the group's names from the current
			// game; without a game, a manager or a matching group the list stays empty and the
			// check below fails.
			if (targetSelectionType == SubWaveEditorData.SubWaveTargetSelectionType.eTargetGroup) {
                targetNames = new string[0];
                if (GameMode.CurrentGame != null && GameMode.CurrentGame.targetGroupsManager != null) {
                    List<string> groupTargetNames = GameMode.CurrentGame.targetGroupsManager.GetTargetGroup(targetGroupName);
                    if (groupTargetNames != null) {
                        targetNames = groupTargetNames.ToArray();
                    }
                }
            }

            if (targetNames.Length <= 0) {
				Debug.Log("SubWave : sub wave cannot be created because no targets are assigned to spawn.");
				return false;
			}
			if (spawnPointDatas.Length <= 0) {
				Debug.Log("SubWave : sub wave cannot be created because no spawn points are assigned to wave.");
				return false;
			}

			// Clears leftovers from an earlier Init so new targets are not appended after old
			// ones.
			if (targets == null) {
				targets = new MArray();
			} else if (targets.count() != 0) {
				targets.fullClear();
			}
			
			
			string newTargetName;
			// Each target's spawn time grows by one random interval per target: with intervals
			// 1..2 and draws of 1.4 and 1.7, the first three targets start at 0, 1.4 and 3.1.
			float targetSpawnTime = 0.0f;
			//shuffle up names to get wider array of target options for this wave
			List<string> targetShuffle = new List<string>();
			List<Target> activeTargets = GameFactory.Instance.activeTargets;
			// A name enters the pool only if it is unlocked, no active target with that name is
			// unique, its editor data exists, and it may spawn here (NoSpawnInSurvival is false or
			// the game is a time trial).
			for (int i = 0; i < targetNames.Length; ++i) {
				if(TargetUnlockManager.Instance.IsTargetLocked(targetNames[i])){
					continue;
				}
				bool addShuffle = true;
				for (int j = 0; j < activeTargets.Count; ++j ) {
					Target inUse = activeTargets[j];
					if (inUse.name.Equals(targetNames[i])) {
                        if (inUse.isUnique) {
					        addShuffle = false;
                        }
                        break;
					}
				}
				if (addShuffle) {
					TargetEditorData ted = (TargetEditorData)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, targetNames[i]);
					if (ted != null) {
						if(!ted.NoSpawnInSurvival || BriskGame.Instance.TimeTrial)
                        {
                            // SharedUniqueTargets lists targets that may not appear together: if
                            // one is already in the pool, a coin flip keeps it or swaps it for
                            // this name; if one is already active, this name is left out.
                            for (int j = 0; j < ted.SharedUniqueTargets.Length; ++j) {
                                if (!addShuffle) {
                                    break;
                                }
                                //case where we're already shuffling something in that is similar to this one
                                for (int k = 0; k < targetShuffle.Count; ++k) {
                                    if (ted.SharedUniqueTargets[j].Equals(targetShuffle[k])) {
                                        addShuffle = false;
                                        if (UnityEngine.Random.Range(0.0f, 1.0f) >= 0.5f) {
                                            targetShuffle.RemoveAt(k);
                                            targetShuffle.Add(targetNames[i]);
                                        }
                                        break;
                                    }
                                }
                                
                                //case where a similar object is already being shot at
                                for (int k = 0; k < activeTargets.Count; ++k) {
                                    if (ted.SharedUniqueTargets[j].Equals(activeTargets[k].name)) {
                                        addShuffle = false;
                                        break;
                                    }
                                }
                            }
                            
                            if (addShuffle) {
                                targetShuffle.Add(targetNames[i]);                   
                            }
                        }
                        // The editor data is borrowed only for these checks and is returned
                        // whether or not the name was added.
                        GameFactory.Instance.ReturnObject(ted, GameFactoryBaseObj.GameFactoryObjIDs.eTargetEditorData, ted.Name);
					}
				}
			}			

			for(int i = 0; i < numTargets; i ++)
			{
				// The pool ran out, so fewer than numTargets targets spawn.
				if (targetShuffle.Count <= 0) {
					break;
				}
				// Picks are with replacement, so names can repeat; a unique target's name is
				// removed from the pool once picked.
				newTargetName = targetShuffle[UnityEngine.Random.Range(0, targetShuffle.Count)];
				Target target = (Target)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTarget, newTargetName);

                if (target.isUnique) {
					targetShuffle.Remove(newTargetName);
                }
				
				int spawnIndex;
                if (subWaveSpawnPointSelectionType == SubWaveEditorData.SubWaveSpawnPointSelectionType.eRandom)
                {
                    spawnIndex = ChooseRandomSpawnPoint(target);
                }
                else
                {
				    // Linear mode cycles through points by target index: 3 points and 5 targets
				    // use points 0, 1, 2, 0, 1.
				    spawnIndex = i % spawnPointDatas.Length;
                }

                SpawnPointEditorData spawnPointData = spawnPointDatas[spawnIndex];
                // Records the point as used by this target's side so ChooseRandomSpawnPoint can
                // steer later targets of the other side away from it.
                if (target.IsFriendly()) {
                    GameMode.CurrentGame.occupiedByFriendly.Add(spawnPointData.name);
                } else {
                    GameMode.CurrentGame.occupiedByTarget.Add(spawnPointData.name);
                }
                SpawnPointManager.SpawnPoint spawnPoint = SpawnPointManager.Instance.GetSpawnPointByName(spawnPointData.name);
				target.Initialize(spawnPoint.transform.position, spawnPoint.transform.rotation, UnityEngine.Random.Range(spawnPointData.minVelocityMagnitude, spawnPointData.maxVelocityMagnitude), spawnPointData.minDOF, spawnPointData.maxDOF, targetSpawnTime);
				targetSpawnTime += UnityEngine.Random.Range(minInterval, maxInterval);

                targets.addObject(target);
			}
			timeSinceStart = 0.0f;
			return true;
		}
		
		/// <summary>
		/// Picks uniformly among points missing from the opposite side's occupied list, so a
		/// friendly avoids points used by targets and the reverse. With points A, B, C and B taken
		/// by the other side, the result is 0 or 2; if every point is taken, any index may be
		/// returned.
		/// </summary>
		int ChooseRandomSpawnPoint(Target target) {
            List<string> occupied = target.IsFriendly() ? GameMode.CurrentGame.occupiedByTarget : GameMode.CurrentGame.occupiedByFriendly;
            List<int> choicePoints = new List<int>();
            
            for (int i = 0; i < spawnPointDatas.Length; ++i) {
                if (!occupied.Contains(spawnPointDatas[i].name)) {
                    choicePoints.Add(i);
                }
            }
            
            if (choicePoints.Count < 1) {
                return UnityEngine.Random.Range(0, spawnPointDatas.Length);
            }

            return choicePoints[UnityEngine.Random.Range(0, choicePoints.Count)];
        }
		
		/// <summary>
		/// Returns every held target to the factory and empties the list; a second call finds
		/// nothing to return.
		/// </summary>
		public void CleanUp() {
			for (int i = 0; i < targets.count(); i++) {
				Target target = (Target)targets.objectAtIndex(i);
				GameFactory.Instance.ReturnObject(target, GameFactoryBaseObj.GameFactoryObjIDs.eTarget, target.ID);
			}
			targets.fullClear();
		}
		
		
		public bool Update(float dt) {
			timeSinceStart += dt * Time.timeScale;//take into account increasing timescale.

			// Targets are not updated until the scaled clock passes startDelay, so a sub-wave
			// cannot finish before then; the targets themselves receive the unscaled dt.
			if (timeSinceStart < startDelay) {
				return false;
			}
			
			for (int i = 0; i < targets.count(); i++) {
				Target target = (Target)targets.objectAtIndex(i);
			
				if (target.UpdateTarget(dt)) {
					GameFactory.Instance.ReturnObject(target, GameFactoryBaseObj.GameFactoryObjIDs.eTarget, target.ID);
					// Stepping i back keeps the element that slides into slot i from being
					// skipped.
					targets.removeObjectAtIndex(i);
					i--;
				}
			}
			
			// True once every target has finished; a sub-wave with no targets reports done as soon
			// as its delay has passed.
			return targets.count() == 0;
		}	
	}
	#endregion
	
	public string ID;
	public int Difficulty;
	public SubWave[] SubWaves;
	
	/// <summary>
	/// subWaveIndex is the first unfinished sub-wave; subWavesUpdating is how many sub-waves from
	/// there are being updated.
	/// </summary>
	int subWaveIndex = 0;
    int subWavesUpdating = 0;

	public Wave(string inID, int inDifficulty, SubWave[] inSubWaves) {
		ID = inID;
		Difficulty = inDifficulty;
		SubWaves = inSubWaves;
	}
	
	public Wave() {
		ID = string.Empty;
		Difficulty = 0;
		SubWaves = new SubWave[0];
	}
	
	/// <summary>
	/// The window end, subWaveIndex + subWavesUpdating, stays fixed during the loop because
	/// retiring adds one to the index and subtracts one from the count. With types After, With,
	/// After and sub-wave 1 done first, nothing moves until sub-wave 0 finishes; then both retire
	/// in the same call and the group starting at 2 opens.
	/// </summary>
	public bool Update(float dt) {
		for (int i = subWaveIndex; i < SubWaves.Length && i < subWaveIndex + subWavesUpdating; i++) {
			SubWave subWave = SubWaves[i];
			if (subWave.Update(dt)) {
				// Only the front sub-wave retires; a later one that is done waits its turn and is
				// polled again, and it stays done because its target list is empty.
				if (i <= subWaveIndex) {
					subWaveIndex++;
					subWavesUpdating--;
					subWave.CleanUp();
				}
			}
		}
		
		if (subWaveIndex >= SubWaves.Length) {
			return true;
		} else if (subWavesUpdating <= 0) {
			// Opens the next group and makes its delays cumulative: delays 1, 2 and 0.5 become 1,
			// 3 and 3.5, each counted by that sub-wave's own clock, which only runs while it is
			// updated.
			float delay = 0.0f;
			for (int i = subWaveIndex; i < SubWaves.Length; i++) {
				if (i == subWaveIndex || SubWaves[i].sequenceType == SubWaveEditorData.SubWaveTargetSequenceType.eWithPrev) {
					subWavesUpdating++;
					SubWaves[i].startDelay += delay;
					delay = SubWaves[i].startDelay;
				} else {
					break;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Counts index 0 plus the unbroken run of eWithPrev sub-waves after it, so types After, With,
	/// With, After give a first group of 3. Every sub-wave is initialized here, so all targets
	/// exist before the first update.
	/// </summary>
	public void Init() {
        Debug.Log("Init Wave Name: " + ID);
		subWaveIndex = 0;
        subWavesUpdating = 0;
        bool stillAllWithPrev = true;
		for (int i = 0; i < SubWaves.Length; ++i) {
			if(stillAllWithPrev)
			{
				if(i ==0 || SubWaves[i].sequenceType == SubWaveEditorData.SubWaveTargetSequenceType.eWithPrev)
				{
					++subWavesUpdating;
				}
				else
				{
					stillAllWithPrev = false;
				}
			}
			SubWaves[i].Init();
		}
	}
	
	/// <summary>
	/// Returns the targets of every sub-wave, including those that have not started.
	/// </summary>
	public void CleanUp() {
		for (int i = 0; i < SubWaves.Length; i++) {
			SubWaves[i].CleanUp();
		}
	}
	
}
