/*
 * Builds a ribbon mesh between a moving shank point and tip point on each DoUpdate call, drawn on
 * a child object that Start creates. Start must therefore run before DoUpdate, SetMaterial or
 * GoAway. While Emit(true) is set, samples are recorded when the shank moves far enough or the tip
 * path bends. Samples older than the lifetime are dropped on every call, emitting or not. With
 * IsToss set, a Catmull-Rom smoothed copy of the samples is built and drawn instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This creates the mesh for the motion-trail behind swords
public class WeaponTrail : MonoBehaviour{
	/// <summary>
	/// Base sample lifetime in seconds (0.1125). SetLifeTimeFactor scales it, so a factor of 2
	/// gives 0.225.
	/// </summary>
	private const float kLifeTime = 0.0375f * 3.0f;
	private const float kMinVertexDistance = 0.1f;
	private const float kMaxVertexDistance = 2.0f;
	private const float kMaxAngle = 3.0f;
	/// <summary>
	/// One trail sample: the two edge endpoints and the realtime clock value used to expire it.
	/// </summary>
	private class Point{
		public float timeCreated = 0.0f;
		public Vector3 shankPosition;
		public Vector3 tipPosition;
	}
	private float lifeTime = kLifeTime;
	public void SetLifeTimeFactor(float factor)
	{
		lifeTime = kLifeTime * factor;
	}
	
	private bool bEmit = false;
	public void Emit(bool bEnable)
	{
		bEmit = bEnable;
	}
	
	private GameObject trail;
	private Mesh trailMesh;
	private Vector3 lastPosition;
	private MeshRenderer ref_renderer;
	private MeshFilter ref_filter;
	
	// a list of active points along the trail
	private List< Point > points = new List< Point >();
	// a smoothed list that contains artificially added points which are rebuilt each Updates
	private List< Point > smoothedPoints = new List< Point >();
	//number of subdivisions each point will be split into to smooth the trail
	private int subdivisions = 4;
	
	void Start(){
		trail = new GameObject( "trail" );
		trail.transform.parent = transform;
		
		ref_filter = trail.AddComponent< MeshFilter >();
		ref_renderer = trail.AddComponent< MeshRenderer >();
		trailMesh = new Mesh();
		trailMesh.name = name + "_TrailMesh";
		ref_filter.mesh = trailMesh;
	}
	
	public void SetMaterial( Material weaponMaterial ){
		if( weaponMaterial == null || ref_renderer == null){			
			return;
		}
		ref_renderer.sharedMaterial = weaponMaterial;
	}
	
	public void SetTexture( Texture tex ){
		if( trail != null && tex != null ){
			// Writes to the shared material, so every renderer using that material also gets this
			// texture.
			ref_renderer.sharedMaterial.mainTexture = tex;
		}
	}
	
	public bool IsToss {get;set;}
	// Update
	public void DoUpdate(Vector3 shankPos, Vector3 tipPos) {
		// Uses the realtime clock, so trail expiry ignores Time.timeScale.
		float now = Time.realtimeSinceStartup;
		
		Vector3 position = shankPos;

		bool bSmoothing = IsToss;

		
		// How far the shank has moved since the last added point.
		float distance = (lastPosition - position).magnitude;
		
		// if our last point is different from where we are
		if(bEmit)
		{
			// A sample is added when the shank has moved more than 0.1 and one of these holds:
			// fewer than three samples exist, the move exceeds 2, or the angle between the last
			// two tip segments exceeds 3 degrees. Otherwise the newest sample is moved to the
			// current pose.
			if (distance > kMinVertexDistance) {
				bool add = false;
				if (points.Count < 3 || distance > kMaxVertexDistance) {
					add = true;
				} else {
					Vector3 l1 = points[points.Count - 2].tipPosition - points[points.Count - 3].tipPosition;
					Vector3 l2 = points[points.Count - 1].tipPosition - points[points.Count - 2].tipPosition;
					float angle = Vector3.Angle(l1, l2);
					add = angle > kMaxAngle;
				}
				if ( add ) {
					//add a new origin
					Point p = new Point();
					p.shankPosition = shankPos;
					p.tipPosition = tipPos;
					p.timeCreated = now;
					points.Add(p);
					lastPosition = position;
					
					if(bSmoothing)
					{
						
						// The smoothed list grows by one slot for the first sample and by
						// 1+subdivisions (5) slots for each later one. These slots reserve room
						// that the spline output then overwrites.
						if(points.Count == 1)
						{
							smoothedPoints.Add(p);
						}
						else if(points.Count > 1)
						{
							for(int i = 0; i < (1+subdivisions); i++)
							{
								smoothedPoints.Add(p);
							}
						}
						
						
						
						// Once four samples exist, spline points through the last four tips and
						// shanks overwrite the newest smoothed slots, aligned to the list end.
						// Their times are interpolated between the oldest and newest of those four
						// samples.
						if(points.Count >= 4)
						{
							Vector3[] controlPointsPos = new Vector3[] { points[points.Count-4].tipPosition, points[points.Count-3].tipPosition, points[points.Count-2].tipPosition, points[points.Count-1].tipPosition };
							IEnumerable<Vector3> newPoints = Interpolate .NewCatmullRom( controlPointsPos, subdivisions, false);
							
							Vector3[] controlPointsShank = new Vector3[] { points[points.Count-4].shankPosition, points[points.Count-3].shankPosition, points[points.Count-2].shankPosition, points[points.Count-1].shankPosition };
							IEnumerable<Vector3> shankPoints = Interpolate .NewCatmullRom( controlPointsShank, subdivisions, false);
							
							List<Vector3> interpolatedTipPositions = new List<Vector3>(newPoints);
							List<Vector3> interpolatedShankPositions = new List<Vector3>(shankPoints);
							
							float timeCreatedA = points[points.Count-4].timeCreated;
							float timeCreatedB = points[points.Count-1].timeCreated;
							
							for(int i=0; i<interpolatedTipPositions.Count; i++){
								
								int idx = smoothedPoints.Count - (interpolatedTipPositions.Count - i);
								if(idx > -1 && idx < smoothedPoints.Count ){
									Point ptt = new Point();
									ptt.shankPosition = interpolatedShankPositions[i];
									ptt.tipPosition = interpolatedTipPositions[i];
									ptt.timeCreated = Mathf.Lerp(timeCreatedA, timeCreatedB, ((float)i/interpolatedTipPositions.Count));
									
									smoothedPoints[idx] = ptt;		
								}						
							}
						}
					}
					else
					{
						// Without smoothing the smoothed list is emptied, so turning IsToss on
						// starts it again from the next sample.
						smoothedPoints.Clear();
					}
				} else {
					//otherwise update the end location
					points[points.Count - 1].shankPosition = shankPos;
					points[points.Count - 1].tipPosition = tipPos;
					if(smoothedPoints.Count > 0)
					{
						smoothedPoints[smoothedPoints.Count - 1].shankPosition = shankPos;
						smoothedPoints[smoothedPoints.Count - 1].tipPosition = tipPos;
					}
				}
			}
			else{
				if(points.Count > 0){
					points[points.Count - 1].shankPosition = shankPos;
					points[points.Count - 1].tipPosition = tipPos;
				}
				if(smoothedPoints.Count > 0)
				{
					smoothedPoints[smoothedPoints.Count - 1].shankPosition = shankPos;
					smoothedPoints[smoothedPoints.Count - 1].tipPosition = tipPos;
				}
			}
		}

				
		// Expired samples are collected first and removed afterwards, because a List cannot change
		// while foreach is walking it.
		List<Point> del = new List<Point>();	
		foreach( Point p in points ){
			 if(now - p.timeCreated > lifeTime ){
				 del.Add(p);
			 }
		}
		foreach( Point p in del ){
			points.Remove(p);
		}
		del.Clear();
		
		foreach(Point p in smoothedPoints)
		{
			if(now - p.timeCreated > lifeTime )
			{
				del.Add(p);
			}
		}
		foreach(Point p in del)
		{
			smoothedPoints.Remove(p);
		}
		
		List<Point> usingPoints = bSmoothing ? smoothedPoints : points;
		
		// Each sample becomes two vertices (shank at the even index, tip at the odd one), and each
		// adjacent pair of samples becomes a quad of two triangles. For example, 3 samples give 6
		// vertices and 12 triangle indices.
		if ( usingPoints.Count > 1) {
			// prepare vertices
			Vector3[] vertices = new Vector3[ usingPoints.Count * 2];
			Vector2[] uvs = new Vector2[ usingPoints.Count * 2];
			int[] triangles = new int[ (usingPoints.Count-1) * 6];
			
			Color[] colors = new Color[ usingPoints.Count * 2];
			
			for(int i=0; i<usingPoints.Count; i++){
				Point p = usingPoints[ i ];
				
				Color c = Color.white;
				float lifeFactor = 0.0f;
				
				Vector3 dirNormal = ( p.tipPosition - p.shankPosition );
				
				vertices[ i * 2 ] = p.shankPosition - dirNormal * ( lifeFactor * 0.5f);
				vertices[ i * 2 + 1 ] = p.tipPosition + dirNormal * ( lifeFactor * 0.5f);
				
				colors[ i*2 ] = colors[ i*2 +1 ] = c;
				
				// U runs from 0 up to (n-1)/n along the trail. V is 0 at the shank and 1 at the
				// tip.
				float uvDist = i / (float)usingPoints.Count;
				
				uvs[ i * 2 ] = new Vector2( uvDist, 0f );
				uvs[ i * 2 + 1 ] = new Vector2( uvDist, 1f );
				
				if(i > 0){
					triangles[ (i-1)*6 + 0] = ( i * 2 ) - 2;
					triangles[ (i-1)*6 + 1] = ( i * 2 ) - 1;
					triangles[ (i-1)*6 + 2] = ( i * 2 );
					
					triangles[ (i-1)*6 + 3] = ( i * 2 ) + 1;
					triangles[ (i-1)*6 + 4] = ( i * 2 );
					triangles[ (i-1)*6 + 5] = ( i * 2 ) - 1;
				}
			}
			
			// Clearing first lets the new triangles use a vertex count that differs from the
			// previous frame's.
			trailMesh.Clear();
			
			trailMesh.vertices = vertices;
			trailMesh.colors = colors;
			trailMesh.uv = uvs;
			trailMesh.triangles = triangles;
			
		}else{
			// Fewer than two samples cannot form a quad, so any earlier mesh is emptied.
			if(trailMesh.vertexCount > 0)
				trailMesh.Clear();
		}
	}
	
	public void GoAway(){
		
		points.Clear();
		smoothedPoints.Clear();
		trailMesh.Clear();
		
	}
}
