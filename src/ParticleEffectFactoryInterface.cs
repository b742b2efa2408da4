/*
 * Spawns named particle prefabs as children of this object and can play a sound with them. Every
 * child with an autodestructing ParticleAnimator gets a PFXTimer. Those timers share one list with
 * the slow-motion handling: OnBeginSlowMotion rescales every tracked timer and sets a flag, so
 * effects spawned later are rescaled too until OnEndSlowMotion clears it. Each timer removes
 * itself from the list when destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleEffectFactoryInterface : MonoBehaviour {
	private static ParticleEffectFactoryInterface instance = null;
	public static ParticleEffectFactoryInterface  Instance {
		get {
			// Finds the scene instance on first access and caches it. When none exists it logs and
			// returns null, so callers must check.
			if (instance == null) {
				instance = UnityEngine.Object.FindObjectOfType(typeof(ParticleEffectFactoryInterface)) as ParticleEffectFactoryInterface;
			}
			
			if (instance == null)
			{		
				Debug.Log("Could not locate an ParticleEffectFactoryInterface object.");
			}
			return instance;
		}	
	}
	
	void OnApplicationQuit() {
		// Clearing the cache makes the getter search the scene again on its next use.
		instance = null;
	}
	
	public GameObject[] particleEffectPrefabs;
	
	private bool bDoTimeAdjust = false;
	private List<PFXTimer> liveAutoDestructs = new List<PFXTimer>();
	
	public void Awake(){
		if( particleEffectPrefabs == null )
			particleEffectPrefabs = new GameObject[0];
	}
	
	private GameObject FindParticlePrefab( string name ){
		// Linear search by GameObject name. Null slots are skipped, and when names repeat the
		// first match wins.
		for( int i=0; i<particleEffectPrefabs.Length; i++){
			if( particleEffectPrefabs[i] != null && particleEffectPrefabs[i].name == name ){
				return particleEffectPrefabs[i];
			}
		}
		return null;
	}
	
	public GameObject InstantiatePfx(string pfxName, Transform where, string soundName = null)
	{
		GameObject pfx = InstantiatePfx(pfxName, soundName);
		if(pfx != null && where != null)
		{
			
			pfx.transform.position = where.position;
			pfx.transform.rotation = where.rotation;
		}
		
		return pfx;
	}
	
	public GameObject InstantiatePfx(string pfxName, Vector3 position)
	{
		GameObject pfx = InstantiatePfx(pfxName);
		if(pfx != null)
		{
			
			pfx.transform.position = position;
		}
		
		return pfx;
	}
	
	public GameObject InstantiatePfx(string pfxName, Vector3 position, Quaternion rotation){
		GameObject pfx = InstantiatePfx(pfxName, position);
		if(pfx != null)
		{
			pfx.transform.rotation = rotation;
		}
		
		return pfx;
	}
	
	public GameObject InstantiatePfx( string pfxName, string soundName = null ){
		// Returns null for a null name or an unknown prefab. The clone is renamed to pfxName, so
		// it is not named after the usual clone naming, and it is parented under this object.
		if( pfxName == null )
			return null;
		
		GameObject pfx = FindParticlePrefab( pfxName );
		if( pfx == null )
			return null;
		
		GameObject go = Instantiate( pfx ) as GameObject;
		if(go != null){
			go.name = pfxName;
			go.transform.parent = this.transform;
			if(soundName != null && !soundName.Equals(string.Empty)){
				AudioManager.Play(soundName);
			}
			
			TimeAdjustPfx( go );
		}
		
		return go;
	}
	
	public void OnPfxDestroyed( PFXTimer pfx ){
		liveAutoDestructs.Remove( pfx );
	}
	
	public void OnBeginSlowMotion(){
		bDoTimeAdjust = true;
		foreach( PFXTimer pfx in liveAutoDestructs ){
			pfx.TimeAdjust();
		}
	}
	
	public void OnEndSlowMotion(){
		bDoTimeAdjust = false;
	}
	
	public void DeleteLiveAutoDestructs(){
		foreach( PFXTimer pfx in liveAutoDestructs ){
			Destroy( pfx.gameObject );
		}
		liveAutoDestructs.Clear();
	}
	
	public void TimeAdjustPfx(GameObject go){
		ParticleAnimator[] systems = go.GetComponentsInChildren<ParticleAnimator>();
		for( int i=0; i<systems.Length; i++){
			if( systems[i].autodestruct ){
				PFXTimer pfx = systems[i].gameObject.AddComponent<PFXTimer>();
				// Init fails and destroys the timer when that child has no ParticleEmitter, so the
				// timer is never tracked.
				if( !pfx.Init() )
					continue;
				
				liveAutoDestructs.Add( pfx );
				if( bDoTimeAdjust )
					pfx.TimeAdjust();
			}
		}
	}
}
