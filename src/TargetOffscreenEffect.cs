/*
 * Marks an offscreen hit. It projects the given position onto the nearest edge of the main
 * camera's view rectangle, emits an inward flash there, and emits a blast aimed at a HUD element.
 * The effect objects and their emitter arrays are static and are created on first use, so they
 * persist between calls until Clear destroys them. HUD target positions are mapped from the tagged
 * GUI camera into main-camera world space once and cached. A sentinel vector means "not found
 * yet", so lookups retry on later calls until they succeed.
 */
using UnityEngine;

public class TargetOffscreenEffect
{
	static ParticleEmitter[] flashEmitters = null;
	static ParticleEmitter[] blastEmitters = null;
	
	static GameObject flashEmitterObj = null;
	static GameObject blastEmitterObj = null;
	
	static Vector3 healthPosNull = new Vector3(-99999, -99999, -99999);
	static Vector3 healthPos = healthPosNull;
	static Vector3 gaugePosNull = new Vector3(-99999, -99999, -99999);
	static Vector3 gaugePos = gaugePosNull;
	
	/// <summary>
	/// The world rectangle seen by the main camera, centred on it, with width and height twice the
	/// distance to the right and top screen edges. As a static initializer it is computed once and
	/// does not follow later camera movement.
	/// </summary>
	static Bounds cameraBounds = new Bounds( Camera.main.transform.position,
			new Vector3((Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth,0,0)).x - Camera.main.transform.position.x)*2,
				(Camera.main.ScreenToWorldPoint(new Vector3(0,Camera.main.pixelHeight, 0)).y - Camera.main.transform.position.y)*2, 
				1) 
			);
	
	public static void Clear()
	{
		flashEmitters = null;
		blastEmitters = null;
		if(flashEmitterObj != null)
		{
			Object.Destroy(flashEmitterObj.gameObject);
		}
		
		if(blastEmitterObj != null)
		{
			Object.Destroy(blastEmitterObj.gameObject);
		}
		
		flashEmitterObj = null;
		blastEmitterObj = null;
	}
	
	public static void StartEffect(Vector3 position)
	{
		// Sounds play only when the flash object is newly created: the first plays at once, and
		// the second is delayed by half the first clip's length.
		if(flashEmitterObj == null)
		{
			flashEmitterObj = ParticleEffectFactoryInterface.Instance.InstantiatePfx("pflash_bottom");
			AudioSource sound = AudioManager.Play("npc_fire_blaster");
			if(sound != null)
			{
				AudioManager.Play("player_hurt", 0.5f*sound.clip.length);
			}
		}
		
		if(flashEmitterObj == null)
		{
			return;
		}
		
		// Turning off automatic emission and clearing particles leaves only the particles emitted
		// manually below.
		flashEmitters = flashEmitterObj.GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter emitter in flashEmitters)
		{
			emitter.emit = false;
			emitter.ClearParticles();
		}
		
		if(blastEmitterObj == null)
		{
			blastEmitterObj = ParticleEffectFactoryInterface.Instance.InstantiatePfx("pflash");
		}
		
		blastEmitters = blastEmitterObj.GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter emitter in blastEmitters)
		{
			emitter.emit = false;
			emitter.ClearParticles();
		}
		
		
		Vector3[] edgePoints = new Vector3[4];
		// left
		edgePoints[0] = ClosestPointOnLine(new Vector3(cameraBounds.min.x, cameraBounds.max.y, position.z), new Vector3(cameraBounds.min.x, cameraBounds.min.y, position.z), position);
		// bottom
		edgePoints[1] = ClosestPointOnLine(new Vector3(cameraBounds.max.x, cameraBounds.min.y, position.z), new Vector3(cameraBounds.min.x, cameraBounds.min.y, position.z), position);
		// right
		edgePoints[2] = ClosestPointOnLine(new Vector3(cameraBounds.max.x, cameraBounds.min.y, position.z), new Vector3(cameraBounds.max.x, cameraBounds.max.y, position.z), position);
		// top
		edgePoints[3] = ClosestPointOnLine(new Vector3(cameraBounds.min.x, cameraBounds.max.y, position.z), new Vector3(cameraBounds.max.x, cameraBounds.max.y, position.z), position);
		
		// position becomes the one closer to position
		int idx = 0;
		// The left edge (index 0) is the default, emitting at 90 degrees along +x. A later edge
		// replaces it only when it is strictly closer, so ties keep the earlier edge.
		float dist = Vector3.Distance(edgePoints[0], position);
		float emitDir = 90f;
		Vector3 dirNormal = Vector3.right; 
		for(int i = 1; i < 4; i++)
		{
			float edgeDist = Vector3.Distance(edgePoints[i], position);
			if(edgeDist < dist)
			{
				dist = edgeDist;
				idx = i;
				
				switch(i)
				{
				case 1: // bottom
					emitDir = 0f; 
					dirNormal = Vector3.up;
				break;
				case 2: // right
					emitDir = -90; 
					dirNormal = -Vector3.right;
				break;
				case 3: // top
					emitDir = 180; 
					dirNormal = -Vector3.up;
				break;
				}
			}
		}
		
		// Example: with x in [-5,5], y in [-3,3] and position (8,1), the right-edge point (5,1) is
		// 3 away. That beats top (5,3) at 3.6 and bottom (5,-3) at 5, so the flash sits at (5,1)
		// pointing -x.
		position = edgePoints[idx];
		
		// do flash at the position.
		foreach(ParticleEmitter emitter in flashEmitters)
		{
			float emitterLocalVelocity = emitter.localVelocity.magnitude;
			emitter.Emit(position, dirNormal*emitterLocalVelocity, Random.Range(emitter.minSize, emitter.maxSize), Random.Range(emitter.minEnergy, emitter.maxEnergy), Color.white, emitDir, 0f);
		}
		
		// Uses the middle health icon (Count/2), mapping it through GUI-camera screen space into
		// main-camera world space.
		if(healthPos == healthPosNull)
		{
			GameObject guiCamObj = GameObject.FindWithTag("GUICamera");
			Camera guiCam = null;
			if(guiCamObj != null)
			{
				guiCam = guiCamObj.GetComponent<Camera>();
			}
			if(guiCam != null && GameSystem.Instance != null && GameSystem.Instance.hudPanel != null && GameSystem.Instance.hudPanel.healthIcons != null && GameSystem.Instance.hudPanel.healthIcons.Count > 0)
			{
				healthPos = GameSystem.Instance.hudPanel.healthIcons[GameSystem.Instance.hudPanel.healthIcons.Count/2].transform.position;
				healthPos = guiCam.WorldToScreenPoint(healthPos);
				healthPos = Camera.main.ScreenToWorldPoint(healthPos);
			}
		}
		
		if(gaugePos == gaugePosNull)
		{
			GameObject guiCamObj = GameObject.FindWithTag("GUICamera");
			Camera guiCam = null;
			if(guiCamObj != null)
			{
				guiCam = guiCamObj.GetComponent<Camera>();
			}
			if(guiCam != null && GameSystem.Instance != null && GameSystem.Instance.hudPanel != null && GameSystem.Instance.hudPanel.gaugeButton != null)
			{
				gaugePos = GameSystem.Instance.hudPanel.gaugeButton.transform.position;
				gaugePos = guiCam.WorldToScreenPoint(gaugePos);
				gaugePos = Camera.main.ScreenToWorldPoint(gaugePos);
			}
		}
		
		// In TimeTrial the blast aims at the gauge, otherwise at the health icons. The target's z
		// is set to the edge point's z so the direction stays in the view plane. If the target is
		// unknown, the inward edge direction stays.
		if(BriskGame.Instance.TimeTrial)
		{
			if(gaugePos != gaugePosNull)
			{
				gaugePos.z = position.z;
				dirNormal = (gaugePos - position).normalized;
				emitDir = AngleSigned(dirNormal, Vector3.up, Vector3.forward);
			}
		}
		else if(healthPos != healthPosNull)
		{
			healthPos.z = position.z;
			dirNormal = (healthPos - position).normalized;
			emitDir = AngleSigned(dirNormal, Vector3.up, Vector3.forward);
		}
		
		// do flash at the position(health/gauge position)
		foreach(ParticleEmitter emitter in blastEmitters)
		{
			float emitterLocalVelocity = emitter.localVelocity.magnitude;
			emitter.Emit(position, dirNormal*emitterLocalVelocity, Random.Range(emitter.minSize, emitter.maxSize), Random.Range(emitter.minEnergy, emitter.maxEnergy), Color.white, emitDir, 0f);
		}
	}
	
	/// <summary>
	/// Signed angle in degrees from v1 to v2 about axis n. For example, v1=+x, v2=+y and n=+z give
	/// atan2(1,0) = 90.
	/// </summary>
	static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
		return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}
	
	//	returns closest point on the line defined by vA,vB closes to the vPoint
	static Vector3 ClosestPointOnLine(Vector3 vA, Vector3 vB, Vector3 vPoint)
	{
	    var vVector1 = vPoint - vA;
	    var vVector2 = (vB - vA).normalized;
		float dist = Vector3.Distance(vA, vB);
	    var t = Vector3.Dot(vVector2, vVector1);

	    // t is vPoint's projection along the segment. Clamping it to 0 and to the segment length
	    // keeps the result on the segment, so points past either end snap to that end.
	    if (t <= 0)
	        return vA;

		if (t >= dist)
	        return vB;

	    var vVector3 = vVector2 * t;

	    var vClosestPoint = vA + vVector3;

	    return vClosestPoint;
	}
}
