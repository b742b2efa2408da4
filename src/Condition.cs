using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// One goal check. Once met it stays met until Reset, and a destroyed condition always reports
/// false. The check type picks the inputs and the compare type picks the rule.
/// </summary>
public class Condition 
{
	public enum eConditionType
	{
		eTriggerValue,
		eTriggerValueAndName,
		eNameList,
		eGameIsTimeMode,
		eGameIsSurvivalMode,
		eTargetKillList,
	}
	
	public enum eCompareType
	{
		eEqualsLimit,
		eLessThanEqualLimit,
		eGreaterThanEqualLimit,
		eLessThanLimit,
		eGreaterThanLimit,
		eEqualsNameList,
		eEqualsName,
		eEqualsLimitAndName,
		eNameListHasKey,
	}
	
	public enum eCompletionType
	{
		eStayComplete,
		eReset,
		eDestroy,
	}
	
	private int						m_ConditionID;
	private eConditionType			m_ConditionType;
	private eCompareType			m_CompareType;
	private eCompletionType			m_CompletionType;
	private float					m_Limit;
	private string					m_Name;
	private List<string>			m_NameList;

	private bool					m_ConditionMet;
	private bool					m_Destroyed;
	
	/*
	 * Constructor
	 */
	public Condition(int conditionID, eConditionType conditionType, eCompareType compareType, eCompletionType completionType, float limit, string name, List<string> nameList = null)
	{
		m_ConditionID = conditionID;
		m_ConditionType = conditionType;
		m_CompareType = compareType;
		m_CompletionType = completionType;
		m_Limit = limit;
		m_Name = name;
		m_NameList = nameList;
		m_ConditionMet = false;
		m_Destroyed = false;
	}
	
	/*
	 * Public Accessors 
	 */
	public int ConditionID {
		get {
			return m_ConditionID;
		}
	}
	
	public bool ConditionMet {
		get {
			return m_ConditionMet;
		}
		set {
			m_ConditionMet = value;
		}
	}
	
	public eConditionType ConditionType {
		get {
			return m_ConditionType;
		}
	}
	
	public eCompareType CompareType {
		get {
			return m_CompareType;
		}
	}
	
	public eCompletionType CompletionType {
		get {
			return m_CompletionType;
		}
	}
	
	public bool Destroyed {
		get {
			return m_Destroyed;
		}
		set {
			m_Destroyed = value;
		}
	}

	/*
	 * Public Methods
	 */
	public void Reset()
	{
		m_ConditionMet = false;
		m_Destroyed = false;
	}
	
	//  calls the proper check methods specified by the condition type
	public bool CheckCondition(float variable, string name, List<string> nameList)
	{
		// bail out early if the condition reports that it has been destroyed
		if(m_Destroyed)	return false;
	
		// bail out early if the condition has already been fulfilled
		if(m_ConditionMet)	return true;
	
		// check the provided values against the condition
		switch(m_ConditionType)                                
		{                                                      
		case eConditionType.eTriggerValue:    
			if(Compare(variable))
			{
				m_ConditionMet = true;
			}
			break;
			
		case eConditionType.eTriggerValueAndName:                  
			// String == is used, so a null name matches when m_Name is also null.
			if((name == m_Name) && Compare(variable))
			{
				m_ConditionMet = true;
			}
			break;
			
		case eConditionType.eNameList:                   
			if(CompareNameList(nameList))
			{
				m_ConditionMet = true;
			}
			break;
		
		case eConditionType.eGameIsTimeMode:
			// The mode cases assign rather than latch. A false result is re-read on each check,
			// and a true one is kept by the early ConditionMet return.
			m_ConditionMet = BriskGame.Instance.TimeTrial;
			break;
			
		case eConditionType.eGameIsSurvivalMode:
			m_ConditionMet = BriskGame.Instance.TimeTrial == false;
			break;
			
		case eConditionType.eTargetKillList:
			// The kill table only passes with eEqualsLimitAndName or eNameListHasKey. Any other
			// compare type never completes this condition.
			if(CompareHash(BriskGame.Instance.cutManager.numTargetsKilledForType))
			{
				m_ConditionMet = true;
			}
			break;
		}
		
		// report whether the condition has been met
		return m_ConditionMet;
	}

#region Special Hashtable Stuff
	
	//  called by the check condition methods if the condition has
	//  a compare type between a list of names and another list of names
	private bool CompareNameList(List<string> nameList)
	{
		// args check & make sure the provided name list exists and the local list exists
		if((m_NameList == null) || (nameList == null))	return false;
	
		switch(m_CompareType)
		{			
		case eCompareType.eEqualsNameList:
			// Leftovers is always true here. Local [a,b] is met by [b,a,c] but not by [a,a].
			return EqualsNameList(nameList, true);
		
		case eCompareType.eEqualsName:
			return EqualsName(nameList);
		}
		
		// Compare types other than the two name-list ones never complete an eNameList condition.
		return false;	
	}
	
	// handles special operations with hashtables
	private bool CompareHash(Hashtable tbl)
	{
		// args check
		if(tbl == null)	return false;
		
		switch(m_CompareType)
		{
		case eCompareType.eEqualsLimitAndName:
			// not really a hashtable method -- necessarily, this compare type
			// is going to be called when a hash table is being compared though
			return HashTblEqualsLimitAndName(tbl);
			
		case eCompareType.eNameListHasKey:
			return HashTblNameListHasKey(tbl);
		}
		
		return false;
	}
	
#endregion
	
#region Comparison Helpers
	
	// returns true if the condition is completed based on comparison of the provided variable
	// to the local limit variable
	private bool Compare(float variable)
	{
		// Name compare types reach the final false. eEqualsLimit is exact float equality, so
		// 2.9999 does not meet 3.
		switch(m_CompareType)
		{		
		case eCompareType.eEqualsLimit:
			return (m_Limit == variable);
			
		case eCompareType.eLessThanEqualLimit:
			return (variable <= m_Limit);
			
		case eCompareType.eGreaterThanEqualLimit:
			return (variable >= m_Limit);
			
		case eCompareType.eLessThanLimit:
			return (variable < m_Limit);
			
		case eCompareType.eGreaterThanLimit:
			return (variable > m_Limit);
		}
		
		return false;
	}
	
	/*
	 * Returns true if every key in the provided hash table relates to
	 * a name in our own list.
	 */
	private bool HashTblNameListHasKey(Hashtable tbl)
	{
		// args check
		if(tbl == null || m_NameList == null)	return false;
		
		// get a copy of our list
		List<string> tmpList = new List<string>(m_NameList.Count);
		for(int i = 0; i < m_NameList.Count; ++i)
		{
			tmpList.Add(m_NameList[i]);
		}
		
		// go through all the keys in the hashtable and look for a match
		// in our temp list
		foreach(DictionaryEntry entry in tbl)
		{	
			// Each key must equal some local name. A key that cannot be converted to a string
			// fails the whole check.
			string val = string.Empty;
			
			try
			{
				val = Convert.ToString(entry.Key);
			}
			catch
			{
				return false;
			}
			
			bool bFoundMatch = false;
			for(int i = 0; i < tmpList.Count; ++i)
			{
				if(val == tmpList[i])
				{
					bFoundMatch = true;
					break;
				}
			}
			
			if(bFoundMatch == false)
			{
				return false;
			}
		}
	
		// An empty table passes, since no key fails the search.
		return true;
	}
	
	// returns true if the provided hash table has a key with our name and the value
	// attached to that key equals our limit
	private bool HashTblEqualsLimitAndName(Hashtable tbl)
	{
		// args check
		if(tbl == null)	return false;
		
		if(tbl.ContainsKey(m_Name) == false)	return false;
		
		try
		{
			// Convert.ToSingle accepts ints and numeric strings, so a count of 3 meets a limit of
			// 3.0. An unconvertible value gives false.
			float val = Convert.ToSingle(tbl[m_Name]);
			return val == m_Limit;
		}
		catch
		{
			
		}
		
		return false;
	}
	
	// returns true if all of the names provided are equal to our name
	private bool EqualsName(List<string> nameList)
	{
		// need a name list with contents
		if(nameList.Count <= 0)	return false;
		
		// An empty list is rejected above. After that, every entry must equal m_Name.
		for(int i = 0; i < nameList.Count; ++i)
		{
			if(nameList[i] != m_Name)	return false;
		}
		
		// all names are true
		return true;
	}
	
	// compares the provided name list to local name list by removing names in
	// the provided list that match a name in the local list
	//
	// leftovers parameter supplies how we want to compare them 
	// leftovers = true means we will have more matches than are in our list
	// leftovers = false means we will have the exact number of macthes as we have locally
	private bool EqualsNameList(List<string> nameList, bool leftovers)
	{
		// args check first
		if(nameList == null || m_NameList == null)	return false;
		
		List<string> tmpList = new List<string>(m_NameList.Count);
		for(int i = 0; i < m_NameList.Count; ++i)
		{
			tmpList.Add(m_NameList[i]);
		}
		
		for(int i = 0; i < nameList.Count; ++i)
		{
			// if leftovers = false that means exact match
			// so if temp list is empty, we're guaranteed not equal
			//
			// if leftovers = true which means > match, we could still match.
			// any number of leftovers is an exact match for this condition
			
			if(leftovers == false && tmpList.Count <= 0)	return false;
			
			int foundAt = -1;
			
			for(int j = 0; j < tmpList.Count; ++j)
			{
				if(nameList[i] == tmpList[j])
				{
					foundAt = j;
					break;
				}
			}
			
			// Each match removes one local entry, so duplicates count. Local [a,a] needs two a's
			// in the provided list.
			if(foundAt != -1)
			{
				tmpList.RemoveAt(foundAt);
			}
		}
		
		// list is empty
		return tmpList.Count == 0;
	}

#endregion
}
