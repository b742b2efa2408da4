using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Notes:
/// 
/// 1.) CurrentMultiplier should be initialized to 0
/// 2.) MutliplierGoal should greater than 0
/// 3.) Reset can call Condition.Reset()
/// 5.) AchievementTriggered
///     Updated: 9/9/12
///     Call Achievement Triggered with:
///     Variable: a float-value to be used to check against in the conditions
///     name: the name of a string value to check against in the conditions
///     nameList: a list of names to be checked against for each list used in the conditions
///     
///     The return value is IsAchievementComplete
///                                       
/// 6.) CheckConditions
///     This function will iterate through the Or and the And lists. It'll call CheckCondition passing in
///     the variable and nameList. If CheckCondition is true then it'll call the condition's handler - this happens for both lists.
///     
///     numOrConditionsMet is the number of Or conditions that were found to be true
///     numAndConditionsMet is the number of And conditions that were foundto be true
///     
///     Function returns true if all conditions pass
///     
/// 7.) HandleConditionComplete()
///     This will take an action dependent upon the inputted condition
///     If the condition's completion type if stay-complete then nothing happens
///     If the condition's completion type if Reset then the condition will reset
///     
///     
/// </summary>
/// 
public class Achievement  {

    /// <summary>
    /// Controls how each successful trigger moves CurrentMultiplier toward MultiplierGoal.
    /// </summary>
    public enum eMultiplierType {
        eConditionsMetIncrementOnce = 0,    // This will simply increment the CurrentMultiplier var by one once the conditions are met
        eIncrementByNumConditionsMet = 1,   // CurrentMultiplier increments by total numConditionsMet
        eIncrementByNumANDConditionsMet,    // CurrentMultiplier increments by total numANDConditionsMet
        eIncrementByNumORConditionsMet,     // CurrentMultiplier increments by total numORConditionsMet
        eIncrementByTriggerValue,           // CurrentMultiplier increments by the variable passed in
        eEqualTriggerValue,                 // CurrentMultiplier is equal to the variable passed in.
    };

    protected int m_NumericalID;
    protected string m_Name;
    protected string m_PreEarnedDescription;
    protected string m_EarnedDescription;
    protected List<Condition> m_OrConditions;
    protected List<Condition> m_AndConditions;

    protected float m_MultiplierGoal;
    protected float m_CurrentMultiplier;
    protected eMultiplierType m_MultiplierType;

    protected bool m_ResetOnGameModeStart;
    protected bool m_IsOF_GC_Achievement;
    protected int  m_Points;

    public string PrefabToUnlock = null;

    public Achievement(
        int numericalID, 
        string name, 
        string preEarnedDescription, 
        string earnedDescription, 
        float multiplierGoal, 
        float curMultiplier,
        eMultiplierType multiplierType,
        int points,
        bool inResetOnGameModeStart,
        bool inIsOF_GC_Achievement) {
        m_NumericalID               = numericalID;
        m_Name                      = name;
        m_PreEarnedDescription      = preEarnedDescription;
        m_EarnedDescription         = earnedDescription;
        m_MultiplierGoal            = multiplierGoal;
        m_CurrentMultiplier         = curMultiplier;
        m_MultiplierType            = multiplierType;
        m_Points                    = points;
        m_OrConditions              = new List<Condition>();
        m_AndConditions             = new List<Condition>();

        PrefabToUnlock = null;

        m_ResetOnGameModeStart = inResetOnGameModeStart;
        m_IsOF_GC_Achievement = inIsOF_GC_Achievement;
    }

	public int NumericalID {
		get { return m_NumericalID; }
	}

	public string Name {
		get { return m_Name; }
	}

	public string PreEarnedDescription {
		get { return m_PreEarnedDescription; }
	}

	public string EarnedDescription {
		get { return m_EarnedDescription; }
        set { m_EarnedDescription = value; }
	}

    public bool IsOF_GC_Achievement {
        get { return m_IsOF_GC_Achievement; }
    }

	public List<Condition> OrConditions {
		get { return m_OrConditions; }
	}

	public List<Condition> AndConditions {
		get { return m_AndConditions; }
	}

	public float MultiplierGoal {
		get { return m_MultiplierGoal; }
	}

	public float CurrentMultiplier {
		get { return m_CurrentMultiplier; }
        set { m_CurrentMultiplier = value; }
	}

	public eMultiplierType MultiplierType {
		get { return m_MultiplierType; }
	}

	public bool ResetOnGameModeStart {
		get { return m_ResetOnGameModeStart; }
	}

    public int Points {
        get { return m_Points; }
    }

    /// <summary>
    /// Resets the conditions and the multiplier
    /// </summary>
    public void Reset() {
        for (int i = 0, iz = m_OrConditions.Count; i < iz; ++i) {
            m_OrConditions[i].Reset();
        }

        for (int i = 0, iz = m_AndConditions.Count; i < iz; ++i) {
            m_AndConditions[i].Reset();
        }

        m_CurrentMultiplier = 0.0f;
    }

    /// <summary>
    /// Adds a condition to the achievements
    /// </summary>
    /// <param name="c"></param>
    /// <param name="isOrCondition"></param>
    public void AddCondition(Condition c, bool isOrCondition) {
        if (c == null) {
            return;
        }

        if (isOrCondition) {
            m_OrConditions.Add(c);
        } else {
            m_AndConditions.Add(c);
        }
    }
    
    /// <summary>
    /// Complete once the multiplier reaches the goal. A goal of 0 or below makes the achievement
    /// complete from the start.
    /// </summary>
    public bool IsAchievementComplete() {
        return m_CurrentMultiplier >= m_MultiplierGoal;
    }

    /// <summary>
    /// This searches throught the list for a condition that matches the id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public virtual Condition GetConditionWithID(int id) {
        Condition returnValue = null;

        // AND conditions are searched before OR conditions, so if both lists share an ID the AND
        // condition wins.
        for (int i = 0, iz = m_AndConditions.Count; i < iz; ++i) {
            if (id == m_AndConditions[i].ConditionID) {
                return m_AndConditions[i];
            }
        }

        for (int i = 0, iz = m_OrConditions.Count; i < iz; ++i) {
            if (id == m_OrConditions[i].ConditionID) {
                return m_OrConditions[i];
            }
        }

        return returnValue;
    }

    // This function is called with a float variable to compare against the conditions for this achievement.
    // This will also keep track of the current Multiplier
    public virtual bool AchievementTriggered(float variable, string name, List<string> nameList) {
        int numOrConditionsMet = 0;
        int numAndConditionsMet = 0;

        // The multiplier changes only when the conditions pass. The return value still reflects
        // completion either way.
        if (CheckConditions(variable, name, out numOrConditionsMet, out numAndConditionsMet, nameList)) {
            
            switch (m_MultiplierType) {
                case eMultiplierType.eConditionsMetIncrementOnce: {
                        m_CurrentMultiplier += 1.0f;
                        break;
                    }

                case eMultiplierType.eIncrementByTriggerValue: {
                        m_CurrentMultiplier += variable;
                        break;
                    }

                case eMultiplierType.eEqualTriggerValue: {
                        // This sets the value rather than adding to it, so a lower trigger value
                        // can lower progress.
                        m_CurrentMultiplier = variable;
                        break;
                    }

                case eMultiplierType.eIncrementByNumANDConditionsMet: {
                        m_CurrentMultiplier += numAndConditionsMet;
                        break;
                    }

                case eMultiplierType.eIncrementByNumORConditionsMet: {
                        m_CurrentMultiplier += numOrConditionsMet;
                        break;
                    }

                case eMultiplierType.eIncrementByNumConditionsMet: {
                        m_CurrentMultiplier += (numAndConditionsMet + numOrConditionsMet);
                        break;
                    }

            } // END eMultiplierType Switch

            // Progress is reported on every passing trigger, not only on completion.
            ReportProgress();

        } // END Conditions Check

        return IsAchievementComplete();
    }

    /// <summary>
    /// This function will take a variable to check against, and a nameList
    /// to check against if specified in the condition
    /// </summary>
    /// <param name="variable"></param>
    /// <param name="nameList"></param>
    /// <returns></returns>
    protected bool CheckConditions(float variable, string name, out int numOrConditionsMet, out int numAndConditionsMet, List<string> nameList) {
        bool returnVal = false;
        numOrConditionsMet = numAndConditionsMet = 0;

        // If m_OrConditions.Count == 0 then return value should be true (there are no Or Conditions)
        returnVal = (m_OrConditions.Count == 0) ? true : false;

        for (int i = 0, iz = m_OrConditions.Count; i < iz; ++i) {
            
            // Destroyed conditions are skipped, and they count toward neither met nor failed.
            if (m_OrConditions[i].Destroyed) {
                continue;
            }

            if (m_OrConditions[i].CheckCondition(variable, name, nameList) == true) {
                // HandleConditionComplete always returns false, so the index is never stepped
                // back.
                if (HandleConditionComplete(m_OrConditions[i], true)) {
                    --i;
                }

                // One passing OR condition is enough, but every OR condition is still checked and
                // handled.
                returnVal = true;
                ++numOrConditionsMet;
            }
        }
        
        for (int i = 0, iz = m_AndConditions.Count; i < iz; ++i) {
            
            if (m_AndConditions[i].Destroyed) {
                continue;
            }

            if (m_AndConditions[i].CheckCondition(variable, name, nameList) == true) {
                if (HandleConditionComplete(m_AndConditions[i], false)) {
                    --i;
                }
                ++numAndConditionsMet;
            } else {
                // No Condition is met...
                returnVal = false;
            }
        }

        return returnVal;
    }

    private bool HandleConditionComplete(Condition condition, bool isOrCondition) {
        switch (condition.CompletionType) {
            case Condition.eCompletionType.eStayComplete: {
                    break;
                }

            case Condition.eCompletionType.eReset: {
                    condition.Reset();
                    break;
                }

            case Condition.eCompletionType.eDestroy: {
                    condition.Destroyed = true;
                    return false;
                }

        }
        return false;
    }

    /// <summary>
    /// Forcing completion jumps straight to the goal, and clearing it zeroes the multiplier.
    /// Condition state is left untouched in both cases.
    /// </summary>
    public void SetIsComplete(bool complete) {
        if (IsAchievementComplete() == complete) {
            return;
        }

        if (complete) {
            CurrentMultiplier = MultiplierGoal;
        } else {
            CurrentMultiplier = 0f;
        }
    }

    public void ReportProgress() {
        if (m_IsOF_GC_Achievement) {
            bool notify = false;

            // Calculate the completion percentage
            float percentComplete = Mathf.Clamp01( MultiplierGoal != 0f ? CurrentMultiplier / MultiplierGoal : 1f ) * 100f;

            // Notify once the achievement is complete
            if (percentComplete >= 100f) {
                // The notify flag is true only when progress reaches 100%.
                notify = true;
            }

            // This adds the achievement to the progress queue being serviced
            StateMachine.MainInstance().OFUnlockAchievement(
                NumericalID,
                percentComplete,
                notify
            );

        }
    }
}
