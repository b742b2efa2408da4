/*
 * Plays named waves one at a time. Init picks the first name (index 0, a random index, or from a
 * shuffled list), fetches that wave from GameFactory and draws a delay between minInterval and
 * maxInterval. Update counts the delay down and then updates the wave. When the wave is done,
 * GoNextWave returns it to the factory and fetches the next one. Update returns true once the
 * sequence has ended or holds no wave.
 */
using System.Collections;
using UnityEngine;

public class WaveSequence
{
	public float      minInterval;
	public float      maxInterval;
	public string[]   waveNames;
	public WaveSequenceEditorData.WaveSequenceSequenceType sequenceType;
	public WaveSequenceEditorData.WaveSelectionType waveSelectionType;
	
	Wave wave;
	
	int   waveIndex;
	public float waveDelay;

	//===========================================================================================
	public WaveSequence( float inMinInterval, float inMaxInterval, string[] inWaveNames, WaveSequenceEditorData.WaveSequenceSequenceType inSequenceType, WaveSequenceEditorData.WaveSelectionType inWaveSelectionType )
	{
		minInterval = inMinInterval;
		maxInterval = inMaxInterval;
		waveNames    = inWaveNames;
		sequenceType = inSequenceType;
		waveSelectionType = inWaveSelectionType;
		wave = null;
		waveDelay = 0.0f;
		waveIndex = 0;
	}
	
	void RandomizeWaves()
	{
		if ( null == waveNames || waveNames.Length == 0 )
			return;

		int length = waveNames.Length;
		ArrayList copy = new ArrayList();
		for ( int i = 0; i < length; ++i )
		{
			copy.Add( waveNames[i] );
		}

		waveNames = new string[length];
		for ( int i = 0; i < length; ++i )
		{
			// Picks from the shrinking copy so each name lands exactly once; for three names the
			// picks range over 3, then 2, then 1 remaining entries.
			int pos = Random.Range( 0, copy.Count );
			waveNames[i] = (string)copy[pos];
			copy.RemoveAt( pos );
		}

	}
	public void Init()
	{
		CleanUp();
		waveDelay = 0.0f;
		
		if ( waveNames.Length > 0 )
		{
			if ( WaveSequenceEditorData.WaveSelectionType.eRandom == waveSelectionType )
			{
				waveIndex = Random.Range( 0, waveNames.Length );
			}
			else
			{
				waveIndex = 0;
			}

			if ( waveSelectionType == WaveSequenceEditorData.WaveSelectionType.eRandomAll )
			{
				RandomizeWaves ();
			}

			wave = (Wave)GameFactory.Instance.GetObject( GameFactoryBaseObj.GameFactoryObjIDs.eWave, waveNames[waveIndex] );
			
		} 
		else
		{
			wave = null;
		}
		
		waveDelay = Random.Range( minInterval, maxInterval );
		if ( null != wave )
		{
			wave.Init();
		}

	}
	
	public bool Update( float dt )
	{
		if ( null != wave )
		{
			if ( waveDelay > 0 )
			{
				// Scaled by Time.timeScale, so at 0.5 a 2-second delay uses up 4 seconds' worth of
				// dt.
				waveDelay -= dt * Time.timeScale;
			}
			else
			{
				bool isCleared = wave.Update(dt);

				// Targets staying off screen past 5 on the shared timer also advance the sequence;
				// GoNextWave resets that timer.
				if ( isCleared || GameMode.CurrentGame.targetsNotOnScreenTimer > 5.0 )
				{
					return GoNextWave();
				}
			}
		}
		else
		{
			return true;
		}

		return false;
	}
	

	bool GoNextWave()
	{
		GameMode.CurrentGame.targetsNotOnScreenTimer = 0;

		int nextWaveIndex = waveIndex + 1;

		CleanUp();

		// In random mode one randomly chosen wave is the whole sequence, so clearing it ends the
		// sequence.
		if ( WaveSequenceEditorData.WaveSelectionType.eRandom == waveSelectionType )
		{
			return true;
		}

		if ( nextWaveIndex < waveNames.Length )
		{
			waveIndex = nextWaveIndex;
			waveDelay = Random.Range ( minInterval, maxInterval );
			wave = (Wave)GameFactory.Instance.GetObject( GameFactoryBaseObj.GameFactoryObjIDs.eWave, waveNames[waveIndex] );
			if ( null != wave )
			{
				wave.Init();
			}
			else
			{
				CleanUp();
				return true;
			}
		}
		else
		{
			return true;
		}
		
		return false;
	}

	public void CleanUp()
	{
		if ( null != wave )
		{
			wave.CleanUp();
			// The wave is returned under waveNames[waveIndex], and waveIndex is then reset, so
			// GoNextWave reads the next index before calling CleanUp.
			GameFactory.Instance.ReturnObject( wave, GameFactoryBaseObj.GameFactoryObjIDs.eWave, waveNames[waveIndex] );
			
			wave = null;
			waveIndex = 0;
		}
	}
}
