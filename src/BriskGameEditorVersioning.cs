/*
 * Defines the numbered file-format versions for editor data files and writes the current one as a
 * header. Loaders compare the stored number against these constants to decide which fields a file
 * contains.
 */
using UnityEngine;

public class BriskGameEditorVersioning
{
	// Add constants here defining versions.
	public static int TARGET_UPDATE_VERSION_1 = 1;
	public static int GAME_MODE_UPDATE_VERSION_1 = 2;
	public static int WAVE_SEQUENCE_UPDATE_VERSION_1 = 3;
	public static int SUB_WAVE_UPDATE_VERSION_1 = 4;
	public static int SUB_WAVE_UPDATE_VERSION_2 = 5;
	public static int GAME_MODE_UPDATE_VERSION_2 = 6;
	public static int TARGET_UPDATE_VERSION_2 = 7;
	public static int SUB_WAVE_UPDATE_VERSION_3 = 8;
	public static int TARGET_UPDATE_VERSION_3 = 9;
	public static int TARGET_UPDATE_VERSION_4 = 10;
	public static int CUT_UPDATE_VERSION_1 = 11;
	public static int CUT_UPDATE_VERSION_2 = 12;
	public static int TARGET_UPDATE_VERSION_5 = 13; 
	public static int TARGET_UPDATE_VERSION_6 = 14; 
	public static int TARGET_UPDATE_VERSION_7 = 15; 
	public static int TARGET_UPDATE_VERSION_8 = 16;
	public static int TARGET_UPDATE_VERSION_9 = 17;
	public static int TARGET_UPDATE_VERSION_10 = 18;
	public static int GAME_MODE_UPDATE_VERSION_3 = 19;	
	/// <summary>
	/// Save stamps every new file with this value, and loaders treat any larger stored number as
	/// unsupported. A new constant therefore needs the next number, and this line must point at it.
	/// </summary>
	public static int CURRENT_VERSION = BriskGameEditorVersioning.GAME_MODE_UPDATE_VERSION_3;

	
	/// <summary>
	/// Writes the version as a single int. Loaders read it back first, so it must be the first
	/// thing written to the file.
	/// </summary>
	public static void WriteVersion(MTools.MBinaryWriter writer) 
	{
		// Does nothing if the writer is null or not open, so the file then gets no header.
		if(writer != null && writer.isOpen()) 
		{
			writer.Write(BriskGameEditorVersioning.CURRENT_VERSION);
		}
	}
}
