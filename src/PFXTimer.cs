/*
 * Keeps the original particle lifetime range of an autodestructing emitter and rescales it by the
 * current time scale on request. It leaves the factory's tracking list when destroyed.
 */
using UnityEngine;

public class PFXTimer : MonoBehaviour {
	public float startTime;
	private float minEnergy;
	private float maxEnergy;
	private ParticleEmitter emitter;
	
	public void Start(){
		startTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Returns false and removes this component when there is no ParticleEmitter, so callers must
	/// skip it. Otherwise it caches the unscaled energy range.
	/// </summary>
	public bool Init(){
		emitter = GetComponent<ParticleEmitter>();
		if( emitter == null ){
			Destroy( this );
			return false;
		}
		
		minEnergy = emitter.minEnergy;
		maxEnergy = emitter.maxEnergy;
		return true;
	}
	
	public void TimeAdjust(){
		if( Time.timeScale == BriskGame.Instance.InitialTimeScale )
			return;
		
		float timeScale = Time.timeScale;
		// Scales from the cached values, so minEnergy 2 at scale 0.5 becomes 1. A repeat call at
		// the same scale finds equal values and leaves live particles alone.
		float minE = minEnergy * timeScale;
		if( emitter.minEnergy != minE ){
			emitter.minEnergy = minE;
			emitter.maxEnergy = maxEnergy * timeScale;
			emitter.ClearParticles();
		}
	}
	
	public void OnDestroy() {
		if (ParticleEffectFactoryInterface.Instance != null)
		{
			ParticleEffectFactoryInterface.Instance.OnPfxDestroyed(this);
		}
	}
}
