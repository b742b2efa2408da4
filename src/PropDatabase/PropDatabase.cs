/*
 * Loads a tab-separated property file into tables of typed values and records the positions of
 * known tables and columns in static fields. Reading Instance builds a database and calls
 * ReloadPropDatabase. That call creates a PropTable, which hands its file to PropParser, and then
 * looks up each index by name. The parser reads a header row of typed column keys and converts
 * each later row into MObject cells by column type. The indices are valid only after a reload,
 * because they depend on the order of the file's headers.
 */
using UnityEngine;
using MTools;
using System;

namespace PropDatabase
{
	public class PropDatabase
	{
		/// <summary>
		/// Tables are keyed by table name, so index lookups and name lookups reach the same
		/// PropTable.
		/// </summary>
		MDictionary tables;
		
		/// <summary>
		/// The ID fields stay -1 until ReloadPropDatabase sets them.
		/// </summary>
		public static int UNLOCK_PROPS_TABLE_ID		= -1;
		public const string UNLOCK_PROPS_TABLE_NAME = "UnlockProps";
		
		public static int UNLOCK_ASSETS_TABLE_ID	= -1;
		public const string UNLOCK_ASSETS_TABLE_NAME= "UnlockAssets";
		
		/// <summary>
		/// Each UCI_ field holds the position of the column whose header key is the matching UCN_
		/// string.
		/// </summary>
		public static int UCI_NAME					= -1;
		public const string UCN_NAME	 			= "Name";
		public static int UCI_DISPLAY_NAME			= -1;
		public const string UCN_DISPLAY_NAME		= "DisplayName";
		public static int UCI_CROWED_COUNT			= -1;
		public const string UCN_CROWED_COUNT		= "CrowdCount";
		public static int UCI_LOCAL_COUNT			= -1;
		public const string UCN_LOCAL_COUNT			= "LocalCount";
		public static int UCI_UNLOCK_TIME			= -1;
		public const string UCN_UNLOCK_TIME			= "LocalTime";
		public static int UCI_UNLOCK_DATE			= -1;
		public const string UCN_UNLOCK_DATE			= "UnlockDate";
		public static int UCI_FORCE_UNLOCK			= -1;
		public const string UCN_FORCE_UNLOCK		= "ForceUnlock";
		public static int UCI_ITEM_TYPE				= -1;
		public const string UCN_ITEM_TYPE			= "ItemType";
		public static int UCI_ALLIEGIANCE			= -1;
		public const string UCN_ALLIEGIANCE			= "Allegiance";
		public static int UCI_COLOR					= -1;
		public const string UCN_COLOR				= "Color";
		public static int UCI_ACHIEVEMENT_ID		= -1;
		public const string UCN_ACHIEVEMENT_ID		= "AchievementID";
		public static int UCI_ACHIEVEMENT_NAME		= -1;
		public const string UCN_ACHIEVEMENT_NAME	= "AchievementName";
		public static int UCI_ACHIEVEMENT_ACTIVE_DATE = -1;
		public const string UCN_ACHIEVEMENT_ACTIVE_DATE	= "AchievementActiveDate";
		public static int UCI_ACHIEVEMENT_DESCRIPTION = -1;
		public const string UCN_ACHIEVEMENT_DESCRIPTION= "AchievementDescription";
		public static int UCI_UNLOCK_TEXT			= -1;
		public const string UCN_UNLOCK_TEXT			= "UnlockText";

		/// <summary>
		/// Each read creates a new database, reloads it from the file and stores it in mInstance.
		/// </summary>
		static public PropDatabase Instance {
			get {
				mInstance = new PropDatabase();
				mInstance.ReloadPropDatabase();
				return mInstance;
			}
		}
		static PropDatabase mInstance = null;
		
		/*
		Type of PropData
		 */
		public const Byte propDataType_int		= 0;
		/// <summary>
		/// These codes fill PropTable.dataTypes, and int (0) is used for any header whose first
		/// letter is not 's' or 'f'.
		/// </summary>
		public const Byte propDataType_string	= 1;
		public const Byte propDataType_float	= 2;
		
		/// <summary>
		/// Finds the table by its position in tables and returns all values of its column
		/// dictionary.
		/// </summary>
		public MArray Table(int nID)
		{
			return ((PropTable)tables.objectAtIndex(nID)).tableAlignment.allValues();
		}
		
		public MArray Table(string sID)
		{
			return ((PropTable)tables.objectWithKey(sID)).tableAlignment.allValues();
		}
		
		public MDictionary Tables()
		{
			return tables;
		}
		
		
		/// <summary>
		/// Rebuilds the tables from the versioned props file named by AppSettings, then resolves
		/// table and column positions by name. Column lookups must come after loading, since
		/// positions come from the file's header row.
		/// </summary>
		public void ReloadPropDatabase( )
		{
			if(tables != null)
				tables.clear();
			
			PropParser parser = new PropParser();
			
			tables = new MDictionary();
			// The unlock props file is stored under UNLOCK_PROPS_TABLE_NAME, which the next lines
			// use to find its index.
			tables.addValue(new PropTable(AppSettings.Instance().VersionProps(), parser), UNLOCK_PROPS_TABLE_NAME);
			
			UNLOCK_PROPS_TABLE_ID = tables.indexOfObjectWithKey(UNLOCK_PROPS_TABLE_NAME);
			UNLOCK_ASSETS_TABLE_ID= tables.indexOfObjectWithKey(UNLOCK_ASSETS_TABLE_NAME);
			
			PropTable UnlockPropTable = (PropTable)tables.objectAtIndex(UNLOCK_PROPS_TABLE_ID);
			// Each lookup searches the parsed header keys, which have the type prefix already
			// removed.
			UCI_NAME				= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_NAME);
            UCI_DISPLAY_NAME		= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_DISPLAY_NAME );
			UCI_CROWED_COUNT		= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_CROWED_COUNT);
            UCI_LOCAL_COUNT			= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_LOCAL_COUNT );
            UCI_UNLOCK_TIME			= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_UNLOCK_TIME );
        	UCI_UNLOCK_DATE			= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_UNLOCK_DATE );
        	UCI_FORCE_UNLOCK		= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_FORCE_UNLOCK );
        	UCI_ITEM_TYPE			= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_ITEM_TYPE );
        	UCI_ALLIEGIANCE			= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_ALLIEGIANCE );
        	UCI_COLOR				= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_COLOR );
        	UCI_ACHIEVEMENT_ID		= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_ACHIEVEMENT_ID);
        	UCI_ACHIEVEMENT_NAME	= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_ACHIEVEMENT_NAME );
        	UCI_ACHIEVEMENT_ACTIVE_DATE 
									= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_ACHIEVEMENT_ACTIVE_DATE );
        	UCI_ACHIEVEMENT_DESCRIPTION 
									= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_ACHIEVEMENT_DESCRIPTION);
        	UCI_UNLOCK_TEXT			= UnlockPropTable.tableAlignment.indexOfObjectWithKey(UCN_UNLOCK_TEXT );
        	
        	
		}
	}


	/// <summary>
	/// The parser fills dataTypes and tableAlignment, and the parameterless constructor leaves both
	/// unset.
	/// </summary>
	public class PropTable
	{
		public byte[] dataTypes;
		public MDictionary tableAlignment;

		public PropTable(string inFilePath, PropParser parser)
		{
			LoadTableDataFromFile(inFilePath, parser);
		}
		
		public PropTable()
		{
			
		}
		
		public MArray Table()
		{
			return tableAlignment.allValues();
		}
		
		public MArray TableColumn(int nIDX)
		{
			// Takes the nIDX-th value of the column dictionary and casts it to MArray.
			return (MArray)tableAlignment.allValues().objectAtIndex(nIDX);
		}
		
		public MArray TableColumn(string sIDX)
		{
			return (MArray)tableAlignment.objectWithKey(sIDX);
		}
		
		
		public bool LoadTableDataFromFile(string inPathName, PropParser parser)
		{
            // Row 1 is the header row, so row 0 is skipped and data starts at row 2.
            return parser.LoadPropDataFromFile(inPathName, this, 1);
		}
		
	}
	
	
	
	
	

	public class PropParser
	{ 
		public PropParser()
		{
		}

		/// <summary>
		/// Splits the text into rows on newlines and into cells on tabs. It reads the column types
		/// and keys from inInstructionRow and converts every later row into MObject cells.
		/// </summary>
		public bool LoadPropData(string inStringToParse, PropTable table, int inInstructionRow)
		{
			if (inStringToParse == null)
			{
				Debug.Log("inStringToParse == null");
				return false;
			}
		
			char[] newlineDelimiter = {'\n'};
			char[] tabDelimiter = { '\t' };
			// Commas are removed from the whole text, so a cell "1,000" parses as 1000 and string
			// cells lose their commas.
			inStringToParse = inStringToParse.Replace(",", string.Empty);
			
		  	//find where each row's value is
		  	string[] rowStrings = inStringToParse.Split(newlineDelimiter);
		  	
		  	//find each column's instruction to determine what type it is
		  	string[] propTypes = rowStrings[inInstructionRow].Split(tabDelimiter);
		  	int nStartDataRow = inInstructionRow + 1;   
		
		 	int nCount = propTypes.Length;
		    byte[] dataTypes = new byte[nCount];					//data types table
		    string[] dataKeys = new string[nCount];

            if (propTypes.Length > 0)
            {
            	int i = 0;
            	int j = 0;				
				for(i=0; i < nCount; ++i	)
				{
					string str = propTypes[i];
					// A header's first letter gives the type and its key starts at index 2, so
					// "s_Name" becomes a string column keyed "Name".
					char ch = str[0];
					ch = Char.ToLower(ch);
					if(ch == 's')
						dataTypes[i] = PropDatabase.propDataType_string;
					else if(ch == 'f')
						dataTypes[i] = PropDatabase.propDataType_float;
					else
						dataTypes[i] = PropDatabase.propDataType_int;
						
					dataKeys[i] = str.Substring(2, str.Length - 2);
				}

				// For example, five lines with the header at row 1 give 5 - 2 = 3 data rows.
				int nRow = rowStrings.Length - nStartDataRow;
    			MArray dataMatrix = new MArray(nRow);
				string[] rowProp = new string[]{string.Empty};

 
				for(j = 0; j < nRow; ++j	)
				{
					// Every cell gets an MObject, but cells past the end of a short row are left
					// without a value.
					MObject[] matRow = new MObject[nCount];
					dataMatrix.addObject(matRow);
					
  					rowProp = rowStrings[j + nStartDataRow].Split(tabDelimiter);
                    int nProfCount = rowProp.Length;
					for(i = 0; i < nCount; ++i	)
					{
						matRow[i] = new MObject();
						if(i < nProfCount) {
							if(dataTypes[i] == PropDatabase.propDataType_int)
							{
								try
								{
									int nValue = 0;
									// If TryParse fails, nValue is set to 0, so a cell "abc" in an
									// int column stores 0.
									int.TryParse(rowProp[i], out nValue);
									matRow[i].setValueAsInt(nValue);
								}
								catch
								{
								}
							}
							else if(dataTypes[i] == PropDatabase.propDataType_float)
							{
								try
								{
									float nValue = 0;
									// An unparsable float cell likewise stores 0.
									float.TryParse(rowProp[i], out nValue);
									matRow[i].setValueAsFloat(nValue);
								}
								catch
								{
								}
							}
							else 
								matRow[i].setValueAsString(rowProp[i]);
						}
					}//for i
				}//for j
	
				
			 	//load dataMatrix into the dictionary
				table.tableAlignment = new MDictionary(dataKeys, dataMatrix);
				// The column types are kept in header order, matching dataKeys.
				table.dataTypes = dataTypes;
            }

            
            return true;
		}
		
		
		public bool LoadPropDataFromFile(string inFilePath, PropTable table, int inInstructionRow)
		{
		    // load versioned resource file
		    byte[] fileBytes = ResourceUtils.GetFileBytes(inFilePath, "Properties", "tsv", ResourceUtils.ResourcePathType.Versioned);
            if (fileBytes == null)
            {
                Debug.LogWarning("PropParser: Failed to load property file");
                return false;
            }

            // convert to string
		    string fileData = System.Text.Encoding.UTF8.GetString(fileBytes, 0, fileBytes.Length);
            LoadPropData(fileData, table, inInstructionRow);
			
            // The method returns true once the bytes are read, whatever LoadPropData returns.
            return true;
		}
	}
}
