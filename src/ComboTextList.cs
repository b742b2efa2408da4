/*
 * Holds editable pairs of combo label text and audio file name, and returns an entry by either
 * field or at random.
 */
using UnityEngine;

public class ComboTextList : MonoBehaviour
{
	[System.Serializable]
	public class ComboTextAudioVisual
	{
		public string text;
		public string audioFile;
	}
	
	public ComboTextAudioVisual[] comboInfos;
	
	public GameObject ComboTextPrefab;
	public GameObject OrbToGaugePrefabLight;
	public GameObject OrbToGaugePrefabDark;
	
	///------------------------------------------------------------------
	public ComboTextAudioVisual GetComboTextWithAudioName( string audioName )
	{
		// This linear scan returns the first entry whose audioFile matches, or null. Equals is
		// called on the stored string, so each entry's audioFile must be set.
		for ( int i = 0; i < comboInfos.Length; ++i )
		{
			if ( comboInfos[i].audioFile.Equals( audioName ) )
			{
				return comboInfos[i];
			}
		}
		
		return null;
	}
	
	///------------------------------------------------------------------
	public ComboTextAudioVisual GetComboTextWithTextName( string textName )
	{
		for ( int i = 0; i < comboInfos.Length; ++i )
		{
			if ( comboInfos[i].text.Equals( textName ) )
			{
				return comboInfos[i];
			}
		}
		
		return null;
	}
	
	///------------------------------------------------------------------
	public ComboTextAudioVisual GetRandomComboText()
	{
		if ( comboInfos.Length > 0 )
		{
			// The int overload of Random.Range excludes the maximum, so index runs 0 to Length −
			// 1; an empty list returns null.
			int index = Random.Range( 0, comboInfos.Length );
			return comboInfos[index];
		}
		return null;
	}
}
