/*
 * Holds a scene's list of spawn points and serves them by index, by transform name or at random,
 * through a lazily found singleton. Instance first searches loaded objects. Failing that, it
 * creates a new GameObject with a fresh component, so callers always get an instance, but it may
 * have no spawn points. The four mode strings are public inspector fields that this class never
 * reads.
 */
using UnityEngine;

public class SpawnPointManager : MonoBehaviour {

	[System.Serializable]
	public class SpawnPoint 
	{
		public Transform transform;
	}
	
	public SpawnPoint[] spawnPoints;
	
	public string SurvivalDark = string.Empty;
	public string SurvivalLight = string.Empty;
	public string TimeModeDark = string.Empty;
	public string TimeModeLight = string.Empty;

	private static SpawnPointManager instance = null;

	public static SpawnPointManager Instance
	{
		get{

			if(instance == null)
			{
				instance = GameObject.FindObjectOfType(typeof(SpawnPointManager)) as SpawnPointManager;
			}

			if(instance == null)
			{
				GameObject singleton = new GameObject("SpawnPointManager");
				instance = singleton.AddComponent(typeof(SpawnPointManager)) as SpawnPointManager;
				Debug.Log("Could not locate an SpawnPointManager object. \n SpawnPointManager was Generated Automaticly.");
			}

			return instance;
		}
	}

	/// <summary>
	/// Clearing the static reference at quit stops a later Instance lookup from returning a
	/// component from the ended session.
	/// </summary>
	void OnApplicationQuit() 
	{
		instance = null;
	}

	// Use this for initialization
	void Start () {
	}

	public SpawnPoint GetSpawnPointByIndex(int index)
	{
		if(spawnPoints == null)
		{
			return null;
		}
		
		SpawnPoint spawn = null;
		
		// Out-of-range indexes are logged and return null rather than throwing.
		if(index < 0 || index >= spawnPoints.Length)
		{
			Debug.Log("SpawnPointManager : no spawn point at index " + index + " exists.");
		}
		else
		{
			spawn = spawnPoints[ index ];
		}
		
		return spawn;
	}
	
	public SpawnPoint GetSpawnPointByName(string name)
	{
		if(spawnPoints == null)
		{
			return null;
		}
		
		SpawnPoint spawn = null;
		
		for(int i=0; i<spawnPoints.Length; i++)
		{
			// The name comparison is exact and case-sensitive, and the first match wins when names
			// repeat.
			if(spawnPoints[i].transform.name.Equals(name))
			{
				spawn = spawnPoints[i];
				break;
			}
		}
		
		if(spawn == null)
		{
			Debug.Log("SpawnPointManager : no spawn point with name " + name + " exists.");
		}
		
		return spawn;
	}
	
	public SpawnPoint GetRandomSpawnPoint()
	{
		if(spawnPoints == null || spawnPoints.Length == 0)
		{
			return null;
		}
		
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
		// be picked.
		return spawnPoints[ Random.Range(0, spawnPoints.Length) ];
	}
	
	public string[] GetSpawnPointNames()
	{
		if(spawnPoints == null)
		{
			return null;
		}
		
		string[] names = new string[ spawnPoints.Length ];
		
		for(int i=0; i<spawnPoints.Length; i++)
		{
			// A missing transform gives an empty name, which keeps the result aligned index for
			// index with spawnPoints.
			if(spawnPoints[i].transform != null)
			{
				names[i] = spawnPoints[i].transform.name;
			}
			else
			{
				names[i] = string.Empty;
			}
		}
		
		return names;
	}
}
