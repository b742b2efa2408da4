/*
 * Drives a target's visible model. At Awake it gathers renderers or Animation components into a
 * list of model parts, gives each part a trigger collider and a parent part, and records each
 * part's original parent and pose. Each frame, Update plays the highest-numbered animation group
 * that has been requested, optionally inserting a transition clip, and spawns projectile effects
 * at a set time. Hits come in through AddCut, which queues parts and opens a short cut window;
 * EndCut then filters the queue and calls Cut, which moves pieces onto pooled rigidbody body
 * chunks and pushes them apart. Pieces stay reparented until ResetParentage runs, either directly
 * on destruction or for every queued model in HandleBetweenWaveCleanup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class TargetModel : MonoBehaviour
{
	/// <summary>
	/// NOTE: You should almost NEVER change the values in this enum.
	/// This can cause existing assets to break and return 'null' animation state.
	/// </summary>
	public enum TargetAnimGroupIDs : int
	{
		/// <summary>
		/// Values index animationInfos and transitionAnimationNames, and their order is the
		/// priority: GetHighestPriorityAnimIDPlaying scans from the highest value down, so any
		/// requested boss hit group wins over idle, launching, falling or peaking.
		/// </summary>
		eIdle = 0,
		eLaunching,
		eFalling,
		ePeaking,
		eBossHitBase,
		eBossHitUp,
		eBossHitDown,
		eBossHitLeft,
		eBossHitRight,
		/// <summary>
		/// Count marker, not a playable group; it sizes both lookup tables and is the upper bound
		/// in every group-id range check.
		/// </summary>
		eNumTargetAnimGroups
	}

	/// <summary>
	/// Inspector entry that maps a clip name to a group; Awake adds it with AddAnimation only when
	/// verifyAnimationWithName finds the clip, and several entries may share one group.
	/// </summary>
	[Serializable]
	public class TargetModelInspectorAnimInfo
	{
		public string AnimationName;
		public TargetAnimGroupIDs TargetAnimGroupID;
	}
	
	/// <summary>
	/// Inspector entry for a clip played once when the shown group changes from FromAnimGroupID to
	/// ToAnimGroupID; when several entries share the same pair, Update picks one at random.
	/// </summary>
	[Serializable]
	public class TargetModelInspectorTransitionAnimInfo
	{
		public string AnimationName;
		public TargetAnimGroupIDs FromAnimGroupID;
		public TargetAnimGroupIDs ToAnimGroupID;
	}
	
	public TargetModelInspectorAnimInfo[] TargetModelInspectorAnimations;

	public TargetModelInspectorTransitionAnimInfo[] TargetModelInspectorTransitionAnimInfos;

	/// <summary>
	/// Per-group runtime state; animIndex is -1 while the group is not requested, and otherwise
	/// indexes the clip PlayAnimation chose, so it doubles as the playing flag.
	/// </summary>
	private class AnimInfo
	{
		public bool isLooping;
		public MTools.MArray animNames;		// STRING
		public int animIndex;				// STRING INDEX WITHIN 'animNames'
	}

	/// <summary>
	/// One separable piece of the model: the object that carries its renderers, its bone (the
	/// transform that gets reparented when the piece is cut off), and rootTx; parts that share a
	/// rootTx are treated as still attached to each other.
	/// </summary>
	public class ModelPartInfo // Sorry, this needs to be public for outside use.
	{
		public GameObject gameObject;
		public Animation aanim;
		public MTools.MArray meshRenderers;
		public MTools.MArray sparks;
		/// <summary>
		/// The child named '&lt;part name&gt;_spark', found by FindSparks; it is null when the part
		/// has no such child or when weapon sparks are skipped.
		/// </summary>
		public Transform sparkForThisJoint;
		public Quaternion startRotation;
		/// <summary>
		/// Number of parentPart links up to a part that has none, so a top part has depth 0.
		/// </summary>
		public int depth;
		/// <summary>
		/// Cut, DetachPart, UpdatePartRoots and ExplodeModel change this when pieces move to a body
		/// chunk, and ResetParentage sets it back to DefaultRootTx.
		/// </summary>
		public Transform rootTx;
		public Transform bone;
		public ModelPartInfo parentPart;
		/// <summary>
		/// The skinned mesh's bone array from before DetachSkinnedMesh swapped in dummies; a
		/// non-null value tells ResetParentage to destroy the dummies and restore this array.
		/// </summary>
		public Transform[] savedBones;

		/// <summary>
		/// Linear search by exact name over the sparks gathered under this part; DoCutPfx uses it
		/// to find the spark on one side of a cut that matches the joint spark on the other side.
		/// </summary>
		public  Transform FindSparkWithName(string name)
		{
			for (int i = 0; i < sparks.count(); ++i)
			{
				if (((Transform)sparks.objectAtIndex(i)).name.Equals(name) == true)
				{
					return (Transform)sparks.objectAtIndex(i);
				}
			}

			return null;
		}

		/// <summary>
		/// Averages the collider bounds centres of the part's renderers, reading the BoxCollider
		/// that SetUpModelParts added; for example, centres (0,0,0) and (2,0,0) give (1,0,0). With
		/// no renderers the result is Vector3.zero, and with exactly one the division is skipped.
		/// </summary>
		public Vector3 GetCenter()
		{
			Vector3 center = Vector3.zero;
			int rendererCount = meshRenderers.count();
			for (int i = 0; i < rendererCount; ++i)
			{
				center += ((Renderer)meshRenderers.objectAtIndex(i)).collider.bounds.center;	// yes, there's a collider on the visual asset.
			}
			if (rendererCount > 1)
			{
				center /= rendererCount;
			}
			return center;
		}

		/// <summary>
		/// Starts from the first renderer's collider bounds and grows them by each later renderer's
		/// max and min corners; with no renderers it returns a zero-size Bounds at the origin.
		/// </summary>
		public Bounds GetBounds()
		{
			Bounds bounds = new Bounds();	
			for (int i = 0, l = meshRenderers.count(); i< l; i++)
			{
				Bounds rendererBounds = ((Renderer)meshRenderers.objectAtIndex(i)).collider.bounds;	// yes, there's a collider on the visual asset.
				if ( i == 0)
				{
					bounds = rendererBounds;
				}
				else
				{
					// yes, we're encapsulating the max/min
					// since Bounds.Encapsulate(bounds) wasn't working correctly.
					bounds.Encapsulate(rendererBounds.max);
					bounds.Encapsulate(rendererBounds.min);
				}
			}
			return bounds;
		}

		/// <summary>
		/// Returns the part's skinned mesh only if the part has a bone, exactly one renderer, that
		/// renderer is a SkinnedMeshRenderer, and it sits on the part's own GameObject; for any
		/// other layout it returns null, and DetachSkinnedMesh and ResetParentage then leave the
		/// bones alone.
		/// </summary>
		public SkinnedMeshRenderer GetDetachableSkinnedMesh()
		{
			if (bone == null)
			{
				return null;
			}
			if (meshRenderers.count() != 1)
			{
				return null;
			}
			SkinnedMeshRenderer smr = meshRenderers.objectAtIndex(0) as SkinnedMeshRenderer;
			if (smr == null)
			{
				return null;
			}
			if (smr.gameObject != gameObject)
			{
				return null;
			}
			return smr;
		}
	}
	
	/// <summary>
	/// What Update is showing: the clip name, whether it is a one-off transition, the elapsed time,
	/// the length in seconds adjusted for clip speed, and the group id that owns it.
	/// </summary>
	public class CurrentAnimation // Sorry, this needs to be public for outside use.
	{
		public string animationName;
		public bool isTransition;
		public float time;
		public float length;
		public int animGroupID;
	}

	/// <summary>
	/// Snapshot of a transform's parent and local pose, taken in Awake so that ResetParentage can
	/// put the transform back.
	/// </summary>
	private struct Parentage
	{
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion localRotation;
	}
	
	/// <summary>
	/// These are matched against object names with Contains or EndsWith; unlike kModelPartTag, they
	/// are not Unity tags.
	/// </summary>
	private const string	kWeaponTag		= "weapon";
	private const string	kBladeTag		= "saber_blade";
	private const string	kBoneTag		= "_bone";

	/// <summary>
	/// Number of pooled body chunks created by the first Awake; FindBodyChunkGameObject adds one
	/// more whenever none is free.
	/// </summary>
	private const int		kInitialNumBodyChunks	= 30;
	
	/// <summary>
	/// A Unity tag written onto every part by NewModelPart; the renderer, spark, projectile and
	/// pivot searches use it to stop at, or pick out, other parts' objects.
	/// </summary>
	private const string	kModelPartTag		= "ModelPart";
	
	private const string	kDummySuffix		= ".dummy";

	/// <summary>
	/// Shared parent of the pooled chunk objects for all TargetModels; a chunk with no children
	/// counts as free for reuse.
	/// </summary>
	private static GameObject	BodyChunks	= null;	
	/// <summary>
	/// Cut and AddCut ignore hits once cutCount reaches this value; at int.MaxValue the limit is
	/// effectively off.
	/// </summary>
	private static int	maxCutCount		= int.MaxValue;		// The number of depth we can cut into the model.
															// For instance, on a human: 1 = Split in half, 2 = Max depth cutting; the spine.
	private static LightSaber	sLightSaber	= null;
	
	/// <summary>
	/// Spark effects spawned by DoSparkPfx and ExplodeModel; ClearParticleEffects destroys them.
	/// </summary>
	private MTools.MArray	particleEffects	= new MTools.MArray();
	
#region Projectiles
	/// <summary>
	/// When the current clip's name is in projectileAnimNames, Update spawns projectilePrefab at
	/// each projectile joint once the clip has run projectileAnimTime seconds.
	/// </summary>
	public string[]	projectileAnimNames;
	public string   projectilePrefab;
	public float	projectileAnimTime;
	/// <summary>
	/// Transforms whose names contain 'projectile', collected by SetUpModelParts from each
	/// non-skipped part's bone subtree.
	/// </summary>
	private MTools.MArray projectileJoints	= new MTools.MArray();
	/// <summary>
	/// Effects spawned on projectileJoints; a non-empty list stops Update from spawning them a
	/// second time during the same clip.
	/// </summary>
	private MTools.MArray	projectileParticles	= new MTools.MArray();
#endregion
	
#region Boss Stuff
	/// <summary>
	/// Optional trigger volume; for a living boss whose isDark differs from the game's, AddCut
	/// drops hits unless the saber bounds overlap it.
	/// </summary>
	public BoxCollider	bossHitBox;
	/// <summary>
	/// Set by Update once the saber no longer overlaps bossHitBox, and set by Reset; the next boss
	/// hit then zeroes bossHitPenalty, while repeated hits without leaving the box keep raising it.
	/// </summary>
	private bool		bossResetCutPenalty;
	/// <summary>
	/// Flipped after every third penalised hit; while it is true, EndCut plays no swoosh and calls
	/// Cut only on a killing hit.
	/// </summary>
	private bool		skipAnimSoundForBossHit;
	private int			skipAnimSoundForBossHitCount;
#endregion

#region Saber Cutting Stuff
	[HideInInspector]
	public string sparkPrefabName;
	[HideInInspector]
	public string explosionPrefabName;
	[HideInInspector]
	public string explosionSoundName;
	[HideInInspector]
	public Target target;
	/// <summary>
	/// Length of the window after the first hit during which more hit parts are queued before
	/// EndCut resolves them; it is compared against real time, so slow motion does not stretch it.
	/// </summary>
	public float cutEndTime	= 0.075f;	// in seconds
	/// <summary>
	/// Saber slash velocity captured at StartCut; Cut uses it to aim the forces, and EndCut clears
	/// it.
	/// </summary>
	private Vector2 cutVelocity	= Vector2.zero;
	/// <summary>
	/// Parts hit during the current window; EndCut prunes the queue and then empties it.
	/// </summary>
	private MTools.MArray piecesToCut	= new MTools.MArray();
#endregion

#region Model Parts
	/// <summary>
	/// ModelPartInfo entries in discovery order; index i matches parentages[i].
	/// </summary>
	private MTools.MArray modelParts;
	/// <summary>
	/// One entry per part bone, plus a final entry for the first part's root transform.
	/// </summary>
	private Parentage[] parentages;
#endregion
	
#region Animation
	/// <summary>
	/// Models reset during a wave whose parts may still sit on body chunks;
	/// HandleBetweenWaveCleanup restores them all and empties the list.
	/// </summary>
	private static List<TargetModel> needsResetParentage = new List<TargetModel>();
	
	/// <summary>
	/// Indexed by group id; the slot is null for a group with no verified clip, and every public
	/// group method treats a null slot as unusable.
	/// </summary>
	private	AnimInfo[]		animationInfos;
	/// <summary>
	/// Lists of transition clip names indexed by [from, to]; an entry is null when no transition
	/// was registered for that pair.
	/// </summary>
	private MTools.MArray[ , ]	transitionAnimationNames;		// STRING NAMES
	/// <summary>
	/// Set when exactly one Animation exists under this object; all clips then play on it, and
	/// parts come from renderers. Otherwise each part carries its own Animation.
	/// </summary>
	private Animation		theOneAnimation;
	private CurrentAnimation	currentAnimation;
	/// <summary>
	/// Set by StopAnimation when the stopped group is the one being shown, so that the next Update
	/// drops currentAnimation and picks again.
	/// </summary>
	private bool			bStopCurrentAnimation;
#endregion

#region Cut States
	// The number of times the model has been cut.
	private int				cutCount;
	
	// are we currently being cut ?
	private bool			isCutting;
	
	// When we started being cut
	private float			cutStartTime;

	// Depending on the model, we may not want to include sparks from the weapon model.
	private bool			bWeaponSparks;
	
	// Do we have at least 1 unattached model part ? (Used primarily for air targets.)
	private bool IsPartDetachedAlone(ModelPartInfo info)
	{
		// Returns false as soon as another part shares info's rootTx, so true means this part is
		// the whole remaining piece; with a single part the loop finds no other and returns true.
		for (int i = modelParts.count(), j = 0; j < i; ++j)
		{
			ModelPartInfo partInfo = (ModelPartInfo)modelParts.objectAtIndex(j);
			if ((partInfo != info) && (partInfo.rootTx == info.rootTx))
			{
				return false;
			}
		}
		return true;	// i == 1, only 1 model part
	}
#endregion
	
#region Rim Lighting
	/// <summary>
	/// Looked up by name once in SetupShaders and then shared by all models.
	/// </summary>
	private static Shader kRimShader		= null;

	/// <summary>
	/// Shader for friendly targets; SetupShaders changes nothing for a friendly target while this
	/// is null.
	/// </summary>
	private static Shader kBombShader		= null;
	private static float kBombRimPower		= 2f;
	/// <summary>
	/// Rim colour with channels written as 0–255 values divided by 255 and alpha 0.
	/// </summary>
	private static Color kBombColor			= new Color(255/255f, 162/255f, 0/255f, 0f);

	/// <summary>
	/// These are not read-only: UpdateRimShader overwrites them at runtime.
	/// </summary>
	private static float kTargetShininess	= 0.4f;
	private static float kTargetRimPower	= 3.8f;
	private static float kTargetSpecWidth	= 0.2f;
#endregion

	/// <summary>
	/// True only for the single-Animation layout that FindModelParts detects.
	/// </summary>
	public bool IsCharacter
	{
		get
		{
			return (theOneAnimation != null);
		}
	}

	/// <summary>
	/// The transform all parts share as rootTx while uncut: the Animation's transform in the
	/// single-Animation layout, or this object otherwise.
	/// </summary>
	public Transform DefaultRootTx
	{
		get
		{
			return (theOneAnimation != null) ? theOneAnimation.transform : transform;
		}
	}
	
	/// <summary>
	/// The order matters here: the chunk pool must exist before any cut, SetUpModelParts must fill
	/// modelParts before parentages is sized from it, and both lookup tables must be allocated
	/// before AddAnimation and AddTransitionAnimation write into them.
	/// </summary>
	void Awake()
	{
		// Cache the LightSaber for performance reasons.
		if (sLightSaber == null)
		{
			sLightSaber= LightSaber.Instance;
		}

		// Initialize our BodyChunks if they don't exist.
		if (BodyChunks == null)
		{
			BodyChunks = new GameObject("Body Parts");
			BodyChunks.AddComponent<Acceleration>();
			for (int i = 0; i < kInitialNumBodyChunks; ++i)
			{
				GameObject chunk = new GameObject("BodyChunk");
				InitBodyChunk(chunk);
			}
		}
		
		// Initialize our animation and parent chains.
		SetUpModelParts();

		animationInfos = new AnimInfo[(int)TargetAnimGroupIDs.eNumTargetAnimGroups];
		for (int i = 0; i < (int)TargetAnimGroupIDs.eNumTargetAnimGroups; ++i)
		{
			animationInfos[i] = null;
		}
		
		transitionAnimationNames = new MTools.MArray[(int)TargetAnimGroupIDs.eNumTargetAnimGroups, (int)TargetAnimGroupIDs.eNumTargetAnimGroups];
		for (int i = 0; i < (int)TargetAnimGroupIDs.eNumTargetAnimGroups; ++i)
		{
			for (int j = 0; j < (int)TargetAnimGroupIDs.eNumTargetAnimGroups; ++j)
			{
				transitionAnimationNames[i, j] = null;
			}
		}
		
		int numModelParts = modelParts.count();
		// The extra final slot holds the first part's root parentage, which ResetParentage reads
		// as the default for every part's root.
		parentages = new Parentage[numModelParts + 1];
		
		for (int i = 0; i < numModelParts; ++i)
		{
			Transform tx = ((ModelPartInfo)modelParts.objectAtIndex(i)).bone;
			parentages[i].parent = tx.parent;
			parentages[i].localPosition = tx.localPosition;
			parentages[i].localRotation = tx.localRotation;
		}
		
		// Every part's rootTx is DefaultRootTx at this point, so the first part's root parent
		// serves as the common restore target.
		ModelPartInfo root = (ModelPartInfo)modelParts.objectAtIndex(0);
		if (root.rootTx.parent != null)
		{
			parentages[numModelParts].parent = root.rootTx.parent;
			parentages[numModelParts].localPosition = root.rootTx.localPosition;
			parentages[numModelParts].localRotation = root.rootTx.localRotation;
		}
		else
		{
			// A null default parent makes ResetParentage leave every root where it is.
			parentages[numModelParts].parent = null;
		}

		// Clips that are missing from the Animation(s) are dropped without notice, so a group
		// whose clips are all missing stays null and requests for it are ignored.
		if (TargetModelInspectorAnimations != null)
		{
			foreach (TargetModelInspectorAnimInfo info in TargetModelInspectorAnimations)
			{
				if (verifyAnimationWithName(info.AnimationName))
				{
					AddAnimation(info.AnimationName, info.TargetAnimGroupID);
				}
			}
		}

		if (TargetModelInspectorTransitionAnimInfos != null)
		{
			foreach (TargetModelInspectorTransitionAnimInfo info in TargetModelInspectorTransitionAnimInfos)
			{
				if (verifyAnimationWithName(info.AnimationName))
				{
					AddTransitionAnimation(info.AnimationName, info.FromAnimGroupID, info.ToAnimGroupID);
				}
			}
		}
		
		// Forced to be a trigger on the Targets layer, so it reports saber overlap without
		// colliding physically.
		if (bossHitBox != null)
		{
			bossHitBox.isTrigger	= true;
			bossHitBox.gameObject.layer	= LayerMask.NameToLayer("Targets");
		}
	}
	
	/// <summary>
	/// Spawns one projectilePrefab effect per projectile joint and parents it to that joint, so the
	/// effect follows the animated joint.
	/// </summary>
	private void CreateProjectileParticles()
	{
		if (projectilePrefab == null)
		{
			return;
		}
		
		for (int i = 0; i < projectileJoints.count(); ++i)
		{
			GameObject go = ParticleEffectFactoryInterface.Instance.InstantiatePfx(projectilePrefab, (Transform)projectileJoints.objectAtIndex(i), null);
			if (go)
			{
				go.transform.parent = (Transform)projectileJoints.objectAtIndex(i);
				projectileParticles.addObject(go);
			}
		}
	}
	
	/// <summary>
	/// Destroys the spawned projectile effects and empties the list, which lets Update spawn them
	/// again for a later clip.
	/// </summary>
	private void DestroyProjectileParticles()
	{
		for (int i = 0; i < projectileParticles.count(); ++i)
		{
			Destroy(((GameObject)projectileParticles.objectAtIndex(i)).gameObject);
		}
		
		projectileParticles.clear();
	}
	
	/// <summary>
	/// Advances emitters by the extra time that slow motion holds back, so they run at unscaled
	/// speed. For example, InitialTimeScale 1, timeScale 0.5 and deltaTime 0.01 give a ratio of 2
	/// and an extra 0.02 − 0.01 = 0.01; at normal speed the extra is 0.
	/// </summary>
	private void UpdateProjectileParticles(float deltaTime)
	{
		float timeScaleRatio	= 1f / (Time.timeScale / BriskGame.Instance.InitialTimeScale);
		deltaTime = (deltaTime * timeScaleRatio) - deltaTime;

		for (int i = 0; i < projectileParticles.count(); ++i)
		{
			GameObject go = (GameObject)projectileParticles.objectAtIndex(i);
			if (go == null)
			{
				continue;
			}
			ParticleEmitter[] particles = go.GetComponents<ParticleEmitter>();
			foreach (ParticleEmitter pe in particles)
			{
				pe.Simulate(deltaTime);
			}
		}
	}
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		// Nothing runs before the game starts, including the cut-window timeout below.
		if (BriskGame.Instance.GameStarted == false)
		{
			return;
		}
		if ((bossHitBox != null) && (bossResetCutPenalty == false) && (sLightSaber != null))
		{
			// we reset the 'bossHitPenalty' once our light saber no longer intersects our boss hit box.
			Bounds saberBounds = sLightSaber.GetColliderBounds();
			// The blade's collider bounds get depth kBladeLength in z, so the whole blade length
			// counts for the overlap; AddCut builds the same box.
			saberBounds.size	= new Vector3(saberBounds.size.x, saberBounds.size.y, sLightSaber.kBladeLength);
			bossResetCutPenalty	= !bossHitBox.bounds.Intersects(saberBounds);
		}
		if (isCutting == true)
		{
			// Compared against realtime, so the window length ignores Time.timeScale.
			if (Time.realtimeSinceStartup - cutStartTime >= cutEndTime)
			{
				EndCut();
			}
		}
		
		// Don't update animation if we don't have a model.
		if (modelParts.count() <= 0)
		{
			return;
		}

		// Only update animation if we're not cutting this time around.
		if (cutCount == 0)
		{
			// -1 stands for 'nothing shown', which also keeps the transition lookup below from
			// indexing with it.
			int oldAnimationGroupID = (currentAnimation != null) ? currentAnimation.animGroupID : -1;
			// The highest-numbered group with animIndex != -1, or -1 if no group is requested.
			int newAnimationGroupID = GetHighestPriorityAnimIDPlaying();
			
			if (bStopCurrentAnimation == true)
			{
				// A stop request for the shown group is applied here; that group then no longer
				// competes, so a lower requested group takes over below, or Update returns if none
				// is requested.
				currentAnimation		= null;
				bStopCurrentAnimation	= false;
				DestroyProjectileParticles();
			}
			
			// A new clip starts only when nothing is shown or a higher-priority group has been
			// requested; a lower group requested later waits until the current clip ends.
			if ((currentAnimation == null) || (newAnimationGroupID > currentAnimation.animGroupID))
			{
				if (newAnimationGroupID == -1)
				{
					// No animations playing.
					return;
				}
				DestroyProjectileParticles();
				if (currentAnimation == null)
				{
					currentAnimation = new CurrentAnimation();
				}

				// A transition is used only when the old group is known and at least one clip was
				// registered for old→new; for example, going from eIdle (0) to eBossHitLeft (7)
				// reads transitionAnimationNames[0,7].
				if ((oldAnimationGroupID != -1) && 
					(transitionAnimationNames[oldAnimationGroupID, newAnimationGroupID] != null) && 
					 (transitionAnimationNames[oldAnimationGroupID, newAnimationGroupID].count() > 0))
				{
					// transitioning from 'oldAnimationGroupID' to 'newAnimationGroupID', 
					// NOTE: but we don't update 'animIndex', as when we transition back
					// from 'newAnimationGroupID' we need to replay the same animation, but
					// back in reverse.
					currentAnimation.isTransition	= true;
					// The integer Random.Range excludes its upper bound, so every registered
					// transition clip can be picked and the index stays in range.
					currentAnimation.animationName	= (string)transitionAnimationNames[oldAnimationGroupID, newAnimationGroupID].objectAtIndex(UnityEngine.Random.Range(0, transitionAnimationNames[oldAnimationGroupID, newAnimationGroupID].count()));
				}
				else
				{
					// not transitioning from 'oldAnimationGroupID'
					currentAnimation.animationName	= (string)animationInfos[newAnimationGroupID].animNames.objectAtIndex(animationInfos[newAnimationGroupID].animIndex);
					currentAnimation.isTransition	= false;
				}
				
				currentAnimation.animGroupID = newAnimationGroupID;
			}
			else
			{
				// The current clip is still running: advance the projectile effects and the clip
				// time, and maybe spawn projectiles.
				UpdateProjectileParticles(Time.deltaTime);
				
				currentAnimation.time	+= Time.deltaTime;
				if (currentAnimation.time < currentAnimation.length)
				{
					// Spawns at most once per clip: the empty-list check prevents repeats, and
					// only a clip named in projectileAnimNames qualifies, at or after
					// projectileAnimTime.
					if(projectileParticles.count() == 0 
					   && projectileAnimNames != null
					   && projectilePrefab != null 
					   && currentAnimation.time >= projectileAnimTime)
					{
						for (var i = 0; i < projectileAnimNames.Length; ++i)
						{
							if (projectileAnimNames[i] == currentAnimation.animationName)
							{
								CreateProjectileParticles();
							}
						}
					}
					return;
				}
				
				// The clip has run its length, so its projectile effects are removed first.
				DestroyProjectileParticles();

				// After a transition, the group's own clip follows. After a non-looping clip, the
				// group is stopped and Update returns. A looping clip falls through and restarts
				// from time zero.
				if (currentAnimation.isTransition == true)
				{
					// ending the transition, replay previous animation
					currentAnimation.animationName	= (string)animationInfos[currentAnimation.animGroupID].animNames.objectAtIndex(animationInfos[currentAnimation.animGroupID].animIndex);
					currentAnimation.isTransition	= false;
				}
				else if (StopAnimationIfNotLooping((TargetAnimGroupIDs)currentAnimation.animGroupID))
				{
					return;
				}
			}
		
			if (currentAnimation == null)
			{
				return;
			}
			
			Animation aanim	= GetAnimation();
			if (aanim == null)
			{
				return;
			}

			AnimationState aaniState= aanim[currentAnimation.animationName];	// ContainsKey test earlier on level load.
			// Length in seconds at the clip's speed; for example, a 2 s clip at speed 0.5 lasts 4
			// s. Speed 0 divides by float.MinValue, the most negative float, which gives a
			// negative length, so the clip ends on the next frame.
			currentAnimation.length	= aaniState.length / ((aaniState.speed != 0f) ? aaniState.speed : float.MinValue);
			currentAnimation.time	= 0f;

			// Time is reset before StartAnimating so the new clip is timed from zero.
			StartAnimating();
		}
	}
	
	/// <summary>
	/// Derives the part name used to find '&lt;name&gt;_bone' and '&lt;name&gt;_spark'. Without an
	/// Animation it keeps the text after the last ':', so 'mdl:arm_L' gives 'arm_L', and a name
	/// with no ':' is kept whole. With an Animation it keeps the underscore-separated pieces after
	/// the last 'rig' piece, so 'x_rig_arm_L' gives 'arm_L'.
	/// </summary>
	public static string GetBodyPartName(ModelPartInfo info)
	{
		string objName = info.gameObject.name;
		
		if (objName == null)
		{
			return string.Empty;	// this shouldn't happen for us to get name, but in case.
		}
		if (info.aanim == null)
		{
			int delimIndex = objName.LastIndexOf(":");
			return objName.Remove(0, delimIndex + 1);	
		}
		
		string animationRootName = string.Empty;
		string [] split = objName.Split('_');
		for (int i = split.Length - 1; i >= 0; --i)
		{
			if (split[i].Equals("rig"))
			{
				break;
			}
			animationRootName = animationRootName.Insert(0, split[i] + "_");
		}
		animationRootName = animationRootName.Remove(animationRootName.Length - 1);
		return animationRootName;
	}
	
	/// <summary>
	/// Builds the part graph in passes that depend on each other: names first; then colliders and
	/// renderer-to-bone parenting, which may set info.bone; then parentPart links, which read
	/// info.bone; then depths, sparks and projectile joints, which read parentPart and bone.
	/// </summary>
	private void SetUpModelParts()
	{	
		FindModelParts();
		
		string[] modelPartNames = new string[modelParts.count()];
		for (int i = 0; i < modelParts.count(); ++i)
		{
			modelPartNames[i] = GetBodyPartName((ModelPartInfo)modelParts.objectAtIndex(i));	
		}
		
		// Set up parentage.
		for (int i = 0; i < modelParts.count(); ++i)
		{
			ModelPartInfo info = (ModelPartInfo)modelParts.objectAtIndex(i);
			// The first descendant, depth first, whose name ends with 'root', searched under the
			// part's Animation or, for a part without one, under this object.
			Transform rigRoot = FindRigRoot(info);
			
			FindSkinnedMeshRenderers(info);
			
			for (int j = 0; j < info.meshRenderers.count(); ++j)
			{
				Renderer skinnedMeshRenderer = (Renderer)info.meshRenderers.objectAtIndex(j);
				
				// Each renderer gets a trigger BoxCollider and a listener that points back at this
				// part and model, which lets a hit on the renderer reach this part; GetCenter and
				// GetBounds also read this collider.
				BoxCollider skinnedCollider = skinnedMeshRenderer.gameObject.AddComponent<BoxCollider>();
				skinnedCollider.isTrigger = true;
				
				TargetModelColliderListener listener = skinnedMeshRenderer.gameObject.AddComponent<TargetModelColliderListener>();
				listener.partInfo = info;
				listener.model = this;
				
				skinnedCollider.gameObject.layer = LayerMask.NameToLayer("Targets");
				
				// Without a rig root, the renderer stays where it is and the part keeps its own
				// transform as bone.
				if (rigRoot == null)
				{
					continue;
				}
				// If the rig root sits under this renderer, moving the renderer onto a bone would
				// parent it beneath its own descendant, so that renderer is skipped.
				Transform renderTx = rigRoot.transform;
				bool bIsChildOfRenderer = false;
				while (renderTx != null)
				{
					Renderer renderer = renderTx.gameObject.GetComponent<Renderer>();
					if ((renderer != null) && (renderer == skinnedMeshRenderer))
					{
						bIsChildOfRenderer = true;
						break;
					}
					renderTx = renderTx.parent;
				}
				if (bIsChildOfRenderer == true)
				{
					continue;
				}
				// Otherwise the renderer moves under the bone named '<part name>_bone'; for a part
				// found from renderers, that bone becomes the part's bone, so a later cut moves
				// that branch of the skeleton.
				string boneName = modelPartNames[i] + kBoneTag;
				Transform bone = FindChildByNameEnding(rigRoot.gameObject.transform, boneName);
				if (bone != null)
				{
					skinnedMeshRenderer.gameObject.transform.parent = bone;
					if (info.aanim == null)
					{
						info.bone = bone;
					}
				}
			}
		}

		for (int i = 0; i < modelParts.count(); ++i)
		{
			// info is a parent
			ModelPartInfo info = (ModelPartInfo)modelParts.objectAtIndex(i);
			// The parent link comes from one of two sources: a tagged parent object that is itself
			// a part, or, for bone-driven parts, the nearest ancestor whose name ends in '_bone'
			// and that is another part's bone.
			GameObject parent = info.gameObject.transform.parent.gameObject;
			if (parent.CompareTag(kModelPartTag) == true)
			{
				for (int j = 0; j < modelParts.count(); ++j)
				{
					ModelPartInfo find = (ModelPartInfo)modelParts.objectAtIndex(j);
					if (find == info)
					{
						continue;
					}
					if (parent == find.gameObject)
					{
						info.parentPart = find;
						break;
					}
				}
			}
			else if (info.bone != null)
			{
				// info.gameObject is the actual rendering, this dude has to deal with animating the skinned mesh bone
				Transform boneTx = info.bone.parent;
				while (boneTx != null && (boneTx.name.EndsWith(kBoneTag) == false))	// we skip transforms that don't have bone right off.
				{
					// traverse up the parent transforms until we find a bone
					boneTx = boneTx.parent;
				}
				if (boneTx == null)
				{
					continue;
				}

				// search for our model part with our bone
				for (int j = 0; j < modelParts.count(); ++j)
				{
					ModelPartInfo find = (ModelPartInfo)modelParts.objectAtIndex(j);
					if (find == info)
					{
						continue;
					}
					if (boneTx == find.bone)
					{
						info.parentPart = find;
						break;
					}
				}
			}
		}
		
		// Cleared first so that repeated setups do not pile up joints.
		projectileJoints.clear();
		for (int i = 0; i < modelParts.count(); ++i)
		{
			ModelPartInfo info = (ModelPartInfo)modelParts.objectAtIndex(i);
			info.depth = 0;
			info.sparks.clear();
			info.sparkForThisJoint = null;
			ModelPartInfo traverse = info.parentPart;
			// depth counts parentPart steps; for example, hand → arm → torso gives the hand depth
			// 2.
			while (traverse != null)
			{
				info.depth++;
				traverse = traverse.parentPart;
			}
			// When bWeaponSparks is false, weapon-named parts get no sparks and also no projectile
			// joints, because the continue skips FindProjectileJoints too.
			if ((bWeaponSparks == false) && (info.gameObject.name.Contains(kWeaponTag) == true))
			{
				// we don't want weapon sparks for this model ?
				continue;
			}
			// Every name containing 'spark' under the bone is collected; the one named exactly
			// '<part>_spark' becomes this joint's own spark.
			string jointSparkName = modelPartNames[i] + "_spark";
			FindSparks(info.bone, info.sparks, jointSparkName, ref info.sparkForThisJoint);
			FindProjectileJoints(info.bone);
		}
	}
	
	private Transform FindRigRoot(ModelPartInfo info)
	{
		Transform objTx	= (info.aanim == null) ? transform : info.aanim.transform;
		Transform rigRoot	= FindChildByNameEnding(objTx, "root");
		return rigRoot;
	}
	
	/// <summary>
	/// Collects the part's own renderer and then every renderer below it, skipping children tagged
	/// as parts together with their subtrees.
	/// </summary>
	private void FindSkinnedMeshRenderers(ModelPartInfo info)
	{
		info.meshRenderers.clear();
		Renderer renderer = info.gameObject.GetComponent<Renderer>();
		if (renderer != null)
		{
			info.meshRenderers.addObject(renderer);
		}
		FindSkinnedMeshRenderers(info.gameObject, info.meshRenderers);
	}
	
	private void FindSkinnedMeshRenderers(GameObject obj, MTools.MArray inSkinnedMeshRenderers)
	{
		foreach (Transform child in obj.transform)
		{
			if (child.CompareTag(kModelPartTag))
			{
				continue;	
			}
			Renderer renderer = child.gameObject.GetComponent<Renderer>();
			if (renderer != null)
			{
				inSkinnedMeshRenderers.addObject(renderer);
			}
			FindSkinnedMeshRenderers(child.gameObject, inSkinnedMeshRenderers);
		}
	}
	
	/// <summary>
	/// Depth-first walk below parent that does not enter other parts; if several children match
	/// jointSparkName, the last one visited wins.
	/// </summary>
	private void FindSparks(Transform parent, MTools.MArray sparkTransforms, string jointSparkName, ref Transform sparkForThisJoint)
	{
		foreach (Transform child in parent)
		{
			if (child.CompareTag(kModelPartTag))
			{
				continue;	
			}
			if (child.name.Contains("spark") == true)
			{
				sparkTransforms.addObject(child);
			}
				
			if (child.name == jointSparkName)
			{
				sparkForThisJoint = child;
			}
			
			FindSparks(child, sparkTransforms, jointSparkName, ref sparkForThisJoint);
		}
	}

	/// <summary>
	/// Depth-first walk like FindSparks, so joints under another tagged part are collected only
	/// when that part's bone is walked.
	/// </summary>
	private void FindProjectileJoints(Transform parent)
	{
		foreach (Transform child in parent)
		{
			if (child.CompareTag(kModelPartTag))
			{
				continue;
			}
			
			if (child.name.Contains("projectile") == true)
			{
				projectileJoints.addObject(child);
			}
			
			FindProjectileJoints(child);
		}
	}
	
	/// <summary>
	/// Chooses the layout by counting Animation components below this object. With exactly one,
	/// every renderer except blade pieces becomes a part, and the blades are reparented onto the
	/// last weapon-named renderer so they separate with it. With zero or several, each Animation's
	/// object becomes a part, so zero Animations leave the list empty.
	/// </summary>
	private void FindModelParts()
	{
		if (modelParts == null)
		{
			modelParts = new MTools.MArray();
		}
		else
		{
			modelParts.fullClear();
		}
		
		Animation[] animations = GetComponentsInChildren<Animation>();
		if (animations.Length == 1)
		{
			// We have one animation object, all parts are attached to it.
			theOneAnimation = animations[0];
			// Resize bounds to fit dimensions of targets
			theOneAnimation.localBounds = new Bounds(Vector3.zero, Vector3.one * 10);
			
			// Find the model pieces.
			List<GameObject> saberBlades = new List<GameObject>();
			GameObject weaponObject = null;
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in renderers)
			{
				if (renderer.name.Contains(kBladeTag))
				{
					// Saber blade pieces/meshes/whatever need to be attached to their parent meshes so we can separate them if we need to.
					saberBlades.Add(renderer.gameObject);
				}
				else
				{
					if (renderer.name.Contains(kWeaponTag))
					{
						// An object that contains 'kWeaponTag' in its name, usually the backpack which contains the weapon if we have one.
						weaponObject = renderer.gameObject;
					}
					NewModelPart(renderer.gameObject);
				}
			}
			
			if (weaponObject != null)
			{
				foreach (GameObject saberBlade in saberBlades)
				{
					saberBlade.transform.parent = weaponObject.transform;
				}
			}
		}
		else
		{
			// each model part has its own animation object, no problem here.
			foreach (Animation anim in animations)
			{
				NewModelPart(anim.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Tags the object so the searches treat it as a boundary, and starts the part as its own bone
	/// with DefaultRootTx as its root; DefaultRootTx reads theOneAnimation, which FindModelParts
	/// sets before calling this.
	/// </summary>
	private void NewModelPart(GameObject obj)
	{
		obj.tag = kModelPartTag;
		ModelPartInfo info = new ModelPartInfo();
		info.gameObject = obj;
		info.aanim = obj.GetComponent<Animation>();
		info.meshRenderers = new MTools.MArray();
		info.sparks = new MTools.MArray();
		info.depth = 0;
		info.sparkForThisJoint = null;
		info.startRotation = obj.transform.localRotation;
		info.rootTx = DefaultRootTx;
		info.bone = obj.transform;
		info.parentPart = null;
		info.savedBones = null;
		modelParts.addObject(info);
		
		if (info.aanim != null)
		{
			// Resize bounds to fit dimensions of targets
			info.aanim.localBounds = new Bounds(Vector3.zero, Vector3.one * 10);
		}
	}
	
	/// <summary>
	/// Walks up from obj; on reaching a direct child of BodyChunks it stores that child, the chunk,
	/// in bodyChunk and returns true. obj itself counts if it is a chunk.
	/// </summary>
	private bool IsChildOfBodyChunkTransform(GameObject obj, ref GameObject bodyChunk)
	{
		while (obj.transform.parent != null)
		{
			if (obj.transform.parent == BodyChunks.transform)
			{
				bodyChunk = obj;
				return true;
			}
			obj = obj.transform.parent.gameObject;
		}
		return false;
	}
	
	/// <summary>
	/// A null AnimationState or an exception from the lookup both count as 'not found'. In the
	/// per-part layout, a name is valid if any one part's Animation has it.
	/// </summary>
	private bool verifyAnimationWithName(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return false;
		}
		
		if (theOneAnimation != null)
		{
			AnimationState aaniState;
			try
			{
				aaniState= theOneAnimation[name];
			}
			catch
			{
				aaniState	= null;
			}
			return (aaniState != null);
		}

		for (int i = 0; i < modelParts.count(); ++i)
		{
			Animation aanim;
			AnimationState aaniState;
			try
			{
				aanim	= ((ModelPartInfo)modelParts.objectAtIndex(i)).aanim;
				if (aanim == null)
				{
					continue;
				}
				aaniState = aanim[name];
			}
			catch
			{
				aaniState = null;
			}
			if (aaniState != null)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Creates the group on first use with animIndex -1 (not playing) and appends the name;
	/// out-of-range ids are ignored. Duplicate names are kept, which makes that clip more likely in
	/// PlayAnimation's random pick.
	/// </summary>
	private void AddAnimation(string animationName, TargetAnimGroupIDs targetAnimGroupID)
	{
		if (((int)targetAnimGroupID < 0) || ((int)targetAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups))
		{
			return;
		}
		
		if (animationInfos[(int)targetAnimGroupID] == null)
		{
			animationInfos[(int)targetAnimGroupID]			= new AnimInfo();
			animationInfos[(int)targetAnimGroupID].animIndex	= -1;
			animationInfos[(int)targetAnimGroupID].animNames	= new MTools.MArray();
			animationInfos[(int)targetAnimGroupID].isLooping	= false;
		}
		animationInfos[(int)targetAnimGroupID].animNames.addObject(animationName);
	}

	/// <summary>
	/// Appends the clip to the [from, to] list, creating the list on first use; out-of-range ids on
	/// either side are ignored.
	/// </summary>
	private void AddTransitionAnimation(string animationName, TargetAnimGroupIDs fromAnimGroupID, TargetAnimGroupIDs toAnimGroupID)
	{
		if (((int)fromAnimGroupID < 0) || ((int)fromAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups))
		{
			return;
		}
			
		if (((int)toAnimGroupID < 0) || ((int)toAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups))
		{
			return;
		}

		if (transitionAnimationNames[(int)fromAnimGroupID, (int)toAnimGroupID] == null)
		{
			transitionAnimationNames[(int)fromAnimGroupID, (int)toAnimGroupID] = new MTools.MArray();
		}
		transitionAnimationNames[(int)fromAnimGroupID, (int)toAnimGroupID].addObject(animationName);
	}
	
	/// <summary>
	/// Requests a group by picking a random clip index, unless the group is already requested, in
	/// which case only isLooping changes and the earlier pick stays. Update does the actual playing
	/// on its next frame.
	/// </summary>
	public void PlayAnimation(TargetAnimGroupIDs targetAnimGroupID, bool isLooping)
	{
		if (((int)targetAnimGroupID < 0) || ((int)targetAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups) || (animationInfos[(int)targetAnimGroupID] == null))
		{
			return;
		}
		
		AnimInfo info	= animationInfos[(int)targetAnimGroupID];
		info.isLooping	= isLooping;
		
		if (info.animIndex != -1)
		{
			// animation group already playing.
			return;
		}
		
		info.animIndex = UnityEngine.Random.Range(0, info.animNames.count());
	}
	
	/// <summary>
	/// True from PlayAnimation until StopAnimation, Reset, or the end of a non-looping clip.
	/// </summary>
	public bool IsAnimationPlaying(TargetAnimGroupIDs targetAnimGroupID)
	{
		if (((int)targetAnimGroupID < 0) || ((int)targetAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups) || (animationInfos[(int)targetAnimGroupID] == null))
		{
			return false;
		}
		
		AnimInfo info	= animationInfos[(int)targetAnimGroupID];
		return (info.animIndex != -1);
	}
	
	/// <summary>
	/// Clears the request; if the group is the one being shown, Update drops it on the next frame,
	/// and otherwise it simply stops competing.
	/// </summary>
	public void StopAnimation(TargetAnimGroupIDs targetAnimGroupID)
	{
		if (((int)targetAnimGroupID < 0) || ((int)targetAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups) || (animationInfos[(int)targetAnimGroupID] == null))
		{
			return;
		}
		
		AnimInfo info = animationInfos[(int)targetAnimGroupID];
		info.animIndex		= -1;
		info.isLooping		= false;
		if ((currentAnimation != null) && (currentAnimation.animGroupID == (int)targetAnimGroupID))
		{
			bStopCurrentAnimation = true;
		}
	}
	
	/// <summary>
	/// Returns true when it stopped the group; a looping group stays requested and false is
	/// returned, so Update replays the group's clip.
	/// </summary>
	private bool StopAnimationIfNotLooping(TargetAnimGroupIDs targetAnimGroupID)
	{
		if (((int)targetAnimGroupID < 0) || ((int)targetAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups) || (animationInfos[(int)targetAnimGroupID] == null))
		{
			return false;
		}

		AnimInfo info = animationInfos[(int)targetAnimGroupID];
		if (info.isLooping == false)
		{
			StopAnimation(targetAnimGroupID);
		}
		
		return (info.isLooping == false);
	}
	
	/// <summary>
	/// Scans ids from high to low, so the first requested group found wins; for example, with
	/// eFalling (2) and eBossHitUp (5) both requested it returns 5.
	/// </summary>
	private int GetHighestPriorityAnimIDPlaying()
	{
		int animGroupWithHighestPriority = -1;
	
		// iterate through the animation groups backwards, to get the 
		// currently playing animation with the highest priority.
		for (int i = (int)TargetAnimGroupIDs.eNumTargetAnimGroups - 1; i >= 0; --i)
		{
			if (animationInfos[i] == null)
			{
				continue;
			}
			
			AnimInfo info = animationInfos[i];
			if (info.animIndex != -1)
			{
				// animation group [i] is ready to be played, as it is currently playing...
				animGroupWithHighestPriority = i;
				break;
			}
		}
		
		return animGroupWithHighestPriority;
	}
	
	/// <summary>
	/// Uses DestroyImmediate, so the effects are removed at once rather than at the end of the
	/// frame.
	/// </summary>
	public void ClearParticleEffects()
	{
		for (int i = 0; i < particleEffects.count(); ++i)
		{
			GameObject obj = (GameObject)particleEffects.objectAtIndex(i);
			if (obj != null)
			{
				DestroyImmediate(obj.gameObject);
			}
		}
		particleEffects.clear();
	}
	
	/// <summary>
	/// Forgets the queued models without restoring their parentage.
	/// </summary>
	public static void Clear()
	{
		needsResetParentage.Clear();
	}

	/// <summary>
	/// Fully resets the parentage of all of the models in the prior wave.
	/// </summary>
	public static void HandleBetweenWaveCleanup()
	{
		// Calls ResetParentage(false) so the list is not changed while it is being iterated; the
		// list is emptied afterwards in one step.
		foreach (TargetModel model in needsResetParentage)
		{
			model.ResetParentage(false);
		}
		needsResetParentage.Clear();
		// Moves the shared chunk parent, together with every chunk still holding parts, far below
		// the play area.
		BodyChunks.transform.position	= new Vector3(0, -1000, 0);
	}
	
	/// <summary>
	/// Removing this model keeps HandleBetweenWaveCleanup from calling into a destroyed model.
	/// </summary>
	public void OnDestroy()
	{
		ClearParticleEffects();
		needsResetParentage.Remove(this);
	}
	
	/// <summary>
	/// Returns the model to an uncut, idle state: cutEndTime goes back to 0.075,
	/// bossResetCutPenalty starts true so the first boss hit resets the penalty, and all groups are
	/// unrequested. Parentage is restored now only when bIsDestruction is true; otherwise the model
	/// is queued for HandleBetweenWaveCleanup.
	/// </summary>
	public void Reset(bool bIsDestruction = false)
	{
		ClearParticleEffects();
		
		ResetBodyChunks();
		
		cutEndTime	= 0.075f;
		cutCount	= 0;
		isCutting	= false;
		cutStartTime= 0;
		cutVelocity	= Vector2.zero;
		piecesToCut.clear();

		currentAnimation			= null;
		bStopCurrentAnimation		= false;
		bossResetCutPenalty		= true;
		skipAnimSoundForBossHit	= false;
		skipAnimSoundForBossHitCount = 0;

		StopAnimating();
		
		if (bIsDestruction == true)
		{
			// this was called from MonoBehavior.Destroy();
			// we can skip the parentage resetting; as we're being destroyed.
			ResetParentage(true);
		}
		else
		{
			if (needsResetParentage.Contains(this) == false)
			{
				needsResetParentage.Add(this);
			}
		}
		
		for (int i = 0; i < (int)TargetAnimGroupIDs.eNumTargetAnimGroups; ++i)
		{
			if (animationInfos[i] == null)
			{
				continue;
			}
			AnimInfo info	= animationInfos[i];
			info.animIndex	= -1;
			info.isLooping	= false;
		}
	}
	
	/// <summary>
	/// Splits the attached piece that contains modelPartInfo into two chunks, or frees it as one
	/// chunk when it is already alone. On a dead target it then throws the chunks apart, increments
	/// cutCount and posts a 'cut' event; sparks and explosions follow on kills and on out-of-step
	/// boss hits.
	/// </summary>
	private void Cut(ModelPartInfo modelPartInfo, bool wasKill)
	{
		if ((cutCount >= maxCutCount) || (modelPartInfo == null))
		{
			return;
		}
		
		// Uses the root's own rigidbody when it has one, as it does once the piece rides a chunk,
		// and the target's rigidbody otherwise.
		Rigidbody rigidbody	= modelPartInfo.rootTx.gameObject.rigidbody;
		if (rigidbody == null)
		{
			rigidbody		= target.Rigidbody_Ref;
		}
		Vector3 oldVelocity	= rigidbody.velocity;
		Vector3 oldAngularVelocity	= rigidbody.angularVelocity;
		
		// create a bunch of infos stating which parts are attached to 'modelPartInfo',
		// so we can permanently detach 'modelPartInfo' from 'parentInfoToDetach'.
		MTools.MArray attachedPartInfos	= FindPartInfosAttachedWithPartInfo(modelPartInfo);
		
		// When this part is the only one under its root, there is nothing to split it from, and
		// the whole piece is simply thrown.
		bool				detachedAlone	= IsPartDetachedAlone(modelPartInfo);

		ModelPartInfo detachParts		= null;
		if (detachedAlone == false)
		{
			// If the parent part is still attached, the cut falls between this part and its
			// parent.
			if (isPartInfoAttachedWithPartInfo(modelPartInfo, modelPartInfo.parentPart))
			{
				detachParts = modelPartInfo.parentPart;
			}
			
			// Otherwise this part becomes the side to detach, and its partner is an attached part
			// at the same depth or, failing that, one of its attached direct children.
			if (detachParts == null)
			{
				// the line below allows for certain models to cut in the middle and take its parent with it when split.
				// Needed for the missile bots.
				detachParts = modelPartInfo;
				modelPartInfo = null;
				
				for (int i = 0; i < attachedPartInfos.count(); ++i)
				{
					ModelPartInfo info = (ModelPartInfo)attachedPartInfos.objectAtIndex(i);
					if ((info != detachParts) && (info.depth == detachParts.depth))
					{
						modelPartInfo = info;
						break;
					}
				}
				if (modelPartInfo == null)
				{
					for (int i = 0; i < attachedPartInfos.count(); ++i)
					{
						if (detachParts == ((ModelPartInfo)attachedPartInfos.objectAtIndex(i)).parentPart)
						{
							modelPartInfo = (ModelPartInfo)attachedPartInfos.objectAtIndex(i);
							break;
						}
					}
				}
			}
		}
		
		if (detachedAlone == false)
		{
			// Without a partner the piece cannot be split, and the hit is dropped.
			if ((detachParts == null) || (modelPartInfo == null))
			{
				return;
			}
		}
		
		// make sure we cut from there correct direction
		if ((detachParts != null) && (modelPartInfo != null) && (modelPartInfo.depth > detachParts.depth))
		{
			ModelPartInfo swap	= modelPartInfo;
			modelPartInfo		= detachParts;
			detachParts		= swap;
		}
			
		// Only a dead target is split; a living boss gets only the effects at the end.
		bool bIsDead	= target.IsDead();
		if (bIsDead == true)
		{
			// detach and add rigidbody to 'modelPartInfo'
			GameObject chunk1	= DetachPart(modelPartInfo, oldVelocity, oldAngularVelocity, (detachParts != null) && (detachParts.depth != modelPartInfo.depth));
			
			CutEditorData data	= (CutEditorData)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eCutEditorData, "CutData01");
			// Slash speed is capped at 75, and only its direction in the screen plane is kept; for
			// example, cutVelocity (30, 40) gives magnitude 50 and direction (0.6, 0.8, 0).
			float cutVelocityMagnitude	= Mathf.Clamp(cutVelocity.magnitude, 0, 75f);
			Vector3 forceVelocity	= new Vector3(cutVelocity.x, cutVelocity.y, 0);
			forceVelocity		= forceVelocity.normalized;
		
			if (detachedAlone == false)
			{
				// detach and add rigidbody to 'parentInfoToDetach'
				GameObject chunk2	= DetachPart(detachParts, oldVelocity, oldAngularVelocity, modelPartInfo.depth == 0 && detachParts.depth == 0);
				
				// (−y, x) is the slash direction turned 90°; when it points downward it is turned
				// to point up, for example a slash (1, −1) gives (1, 1) and a slash (−1, 1) gives
				// (1, 1) after normalising.
				Vector3 torqueDirection	= new Vector3(-cutVelocity.y, cutVelocity.x, 0);	// perpendicular with cutVelocity
				torqueDirection = torqueDirection.normalized;
				if (torqueDirection.y < 0)
				{
					if (torqueDirection.x < 0)
					{
						torqueDirection = new Vector3(-torqueDirection.x, -torqueDirection.y, 0);
					}
					else
					{
						torqueDirection = new Vector3(torqueDirection.x, -torqueDirection.y, 0);
					}
				}
				
				// Projects each chunk's x,y position onto that direction. When neither dot is zero
				// and the two differ, the chunk lying further along the direction ends up with
				// dot1's sign chosen so that it is pushed along the direction and the other chunk
				// against it, so the halves fly apart.
				float dot1	= Vector3.Dot(torqueDirection, new Vector3(chunk1.transform.position.x, chunk1.transform.position.y, 0));
				float dot2	= Vector3.Dot(torqueDirection, new Vector3(chunk2.transform.position.x, chunk2.transform.position.y, 0));
				
				if (dot1 > 0 && dot2 > 0)
				{
					if (dot1 < dot2)
					{
						dot1 = -dot1;
					}
				}
				else if (dot1 < 0 && dot2 < 0)
				{
					if(dot1 > dot2)
					{
						dot1 = -dot1;
					}
				}
				
				Vector3 cameraChunk1	= (Camera.main.transform.position - chunk1.transform.position).normalized;
				Vector3 cameraChunk2	= (Camera.main.transform.position - chunk2.transform.position).normalized;
				// Both chunks first get the same push along the slash, scaled by
				// saberForceMultiplier from the CutData01 editor data.
				chunk1.rigidbody.AddForce(forceVelocity * (cutVelocityMagnitude * data.saberForceMultiplier), ForceMode.Impulse);
				chunk2.rigidbody.AddForce(forceVelocity * (cutVelocityMagnitude * data.saberForceMultiplier), ForceMode.Impulse);
				
				// dot3 compares the slash with the camera's right; its sign sets the spin
				// direction, so left and right slashes spin the halves opposite ways about each
				// chunk's line to the camera.
				float dot3	= Vector3.Dot(new Vector3(cutVelocity.x, cutVelocity.y, 0).normalized, Camera.main.transform.right.normalized);
				if (dot1 > 0)
				{  //chunk1 is the one on the side of the torque 
					chunk1.rigidbody.AddForce(torqueDirection * (cutVelocityMagnitude * data.splitForceMultiplier), ForceMode.Impulse);
					chunk2.rigidbody.AddForce(-torqueDirection * (cutVelocityMagnitude * data.splitForceMultiplier), ForceMode.Impulse);
						
					chunk1.rigidbody.AddTorque(cameraChunk1 * (cutVelocityMagnitude  * (dot3 < 0 ? 1 : -1 ) * data.rotationForceMultiplier), ForceMode.Impulse);
					chunk2.rigidbody.AddTorque(-cameraChunk2 * (cutVelocityMagnitude * (dot3 < 0 ? 1 : -1 ) * data.rotationForceMultiplier), ForceMode.Impulse);
				}
				else
				{   //chunk 2 is the one on the side of the torque
					chunk1.rigidbody.AddForce(-torqueDirection * (cutVelocityMagnitude * data.splitForceMultiplier), ForceMode.Impulse);
					chunk2.rigidbody.AddForce(torqueDirection * (cutVelocityMagnitude * data.splitForceMultiplier), ForceMode.Impulse);
					
					chunk1.rigidbody.AddTorque(-cameraChunk1 * (cutVelocityMagnitude  * (dot3 < 0 ? 1 : -1 ) * data.rotationForceMultiplier), ForceMode.Impulse);
					chunk2.rigidbody.AddTorque(cameraChunk2 * (cutVelocityMagnitude * (dot3 < 0 ? 1 : -1 ) * data.rotationForceMultiplier), ForceMode.Impulse);
				}
				
				// Once the model has been split, its animation stops.
				StopAnimating();
			}
			else
			{
				// A piece freed alone gets only the push along the slash.
				chunk1.rigidbody.AddForce(forceVelocity * (cutVelocityMagnitude * data.saberForceMultiplier), ForceMode.Impulse);   //add forces to single chunks
			}
			
			// A non-zero cutCount also stops Update from driving animation.
			++cutCount;
			
			// notify our listeners.
			CutEventData cutEventData		= new CutEventData();
			cutEventData.target				= target;
			cutEventData.bodyPart1			= modelPartInfo;
			cutEventData.bodyPart2			= detachParts;
			cutEventData.isKill				= wasKill;
			StateMachine sm					= StateMachine.MainInstance();
			SMEvent evt						= sm.CreateEvent("cut", cutEventData);
			sm.PostEvent(evt);
			
			// Returns the borrowed editor data to the factory.
			GameFactory.Instance.ReturnObject(data, GameFactoryBaseObj.GameFactoryObjIDs.eCutEditorData, data.Name);
		}
		
		// Effects play on every cut of a dead target, and also on hits to a boss whose isDark
		// differs from the game's while it is still alive.
		if ((bIsDead == true) || ((target.isBoss == true) && (target.isDark != GameMode.CurrentGame.isDark)))
		{
			// show a big explosion for boss hits
			DoCutPfx(modelPartInfo, detachParts);
		}
	}
	
	/// <summary>
	/// Moves part onto a chunk rigidbody and gives it the pre-cut velocities. If the part, or with
	/// bTakeRoot its root, already sits on a chunk, that chunk is reused as it is. Otherwise a free
	/// chunk is placed at the part's centre and takes the root or just the bone, and
	/// UpdatePartRoots points each part below it at the chunk.
	/// </summary>
	private GameObject DetachPart(ModelPartInfo part, Vector3 velocity, Vector3 angularVelocity, bool bTakeRoot = false)
	{
		GameObject chunk;
		if ((part.bone.parent.parent == BodyChunks.transform) ||
			(bTakeRoot == true && part.rootTx.parent == BodyChunks.transform)) 
		{
			chunk = part.rootTx.gameObject;
		}
		else
		{
			chunk = FindBodyChunkGameObject();
			chunk.transform.position	= part.GetCenter();
			Transform takeOverTx		= (bTakeRoot == true) ? part.rootTx : part.bone;
			// Moving this object itself would carry the whole target along, so instead its tagged
			// part children, under an optional 'PivotOffset' child, are moved onto the chunk one
			// by one.
			if (takeOverTx == this.transform)
			{
				// This is for the Robots and their pivot point configurations.
				Transform pivotTx			= takeOverTx;
				if (bTakeRoot == false)
				{
					// Without bTakeRoot, the pivot comes from the root of the topmost part in the
					// parentPart chain.
					ModelPartInfo rootPart	= part;
					while (rootPart.parentPart != null)
					{
						rootPart = rootPart.parentPart;
					}
					pivotTx					= rootPart.rootTx;
				}
				if (pivotTx.Find("PivotOffset") != null)
				{
					pivotTx					= pivotTx.Find("PivotOffset");
				}
				List<ModelPartInfo> subParts	= new List<ModelPartInfo>();
				foreach (Transform tx in pivotTx)
				{
					if (tx.CompareTag(kModelPartTag) == false)
					{
						continue;
					}
					for (int i = 0; i < modelParts.count(); ++i)
					{
						ModelPartInfo info = (ModelPartInfo)modelParts.objectAtIndex(i);
						if (info.gameObject == tx.gameObject)
						{
							subParts.Add(info);	
							break;
						}
					}
				}
				foreach (ModelPartInfo info in subParts)
				{
					info.bone.parent = chunk.transform;
					UpdatePartRoots(info.bone, chunk.transform);	
				}
			}
			else
			{
				takeOverTx.parent = chunk.transform;
				UpdatePartRoots(takeOverTx, chunk.transform);
			}
			
			// Only a bone-level detach splits the skinned mesh; taking the root keeps the rest of
			// the mesh together.
			if (bTakeRoot == false)
			{
				DetachSkinnedMesh(part);
			}
		}
		
		// Chunks wait in the pool as kinematic bodies; physics takes over from here.
		chunk.rigidbody.isKinematic	= false;
		chunk.rigidbody.velocity	= velocity;
		chunk.rigidbody.angularVelocity	= angularVelocity;
		
		return chunk;
	}
	
	/// <summary>
	/// Chooses a matching pair of spark points across the cut. If only one side has its own joint
	/// spark, that spark is used and the other side looks up a spark with the same name; if both or
	/// neither have one, the deeper part's own spark is used, with ties going to modelPartInfo2.
	/// </summary>
	private void DoCutPfx(ModelPartInfo modelPartInfo1, ModelPartInfo modelPartInfo2)
	{
		if ((modelPartInfo1 == null) && (modelPartInfo2 == null))
		{
			return;
		}

		Transform spark1	= null;
		Transform spark2	= null;
		Transform sparkToPlayAudio	= null;
		
		if ((modelPartInfo1 != null) && (modelPartInfo2 != null))
		{
			if ((modelPartInfo1.sparkForThisJoint == null) && (modelPartInfo2.sparkForThisJoint != null))
			{
				spark2	= modelPartInfo2.sparkForThisJoint;
				spark1	= modelPartInfo1.FindSparkWithName(spark2.name);
			}
			else if ((modelPartInfo2.sparkForThisJoint == null) && (modelPartInfo1.sparkForThisJoint != null))
			{
				spark1	= modelPartInfo1.sparkForThisJoint;
				spark2	= modelPartInfo2.FindSparkWithName(spark1.name);
			}
			else if (modelPartInfo1.depth <= modelPartInfo2.depth)
			{
				spark2	= modelPartInfo2.sparkForThisJoint;
				if (spark2 != null)
				{
					spark1	= modelPartInfo1.FindSparkWithName(spark2.name);
				}
			}
			else
			{
				spark1	= modelPartInfo1.sparkForThisJoint;
				if (spark1 != null)
				{
					spark2	= modelPartInfo2.FindSparkWithName(spark1.name);
				}
			}
		}
		else
		{
			if ((modelPartInfo1 != null) && (modelPartInfo1.sparkForThisJoint != null))
			{
				spark1 = modelPartInfo1.sparkForThisJoint;
			}
			if ((modelPartInfo2 != null) && (modelPartInfo2.sparkForThisJoint))
			{
				spark2 = modelPartInfo2.sparkForThisJoint;
			}
		}
		
		// For a living boss no sparks are shown, but one spark position is kept for the flash.
		if ((target.isBoss == true) && (target.IsDead() == false))
		{
			// we don't play the PFX on the first cut, boss target.
			sparkToPlayAudio	= (spark2 != null) ? spark2 : spark1;
			spark2				= null;
			spark1				= null;
		}
		
		if (spark1 != null)
		{
			DoSparkPfx(spark1);
			sparkToPlayAudio = spark1;
		}
		if (spark2 != null)
		{
			DoSparkPfx(spark2);
			sparkToPlayAudio = spark2;
		}
		
		// With no spark point nothing more plays, and from the second cut on only the sparks play.
		if (sparkToPlayAudio == null)
		{
			return;
		}
		else
		{
			if (cutCount > 1)
			{
				// don't play an explosion for 2nd cuts.
				return;
			}
		}
		
		bool playedExplosion = false;
		if (playedExplosion == false)
		{
			if (target.IsDead() == true)
			{
				// The explosion with its sound plays only on a dead target; the ImpactFlash plays
				// in either case at the spark's x,y and keeps its own z.
				ParticleEffectFactoryInterface.Instance.InstantiatePfx(explosionPrefabName, sparkToPlayAudio, explosionSoundName);
			}

		}
		
		GameObject pfx = ParticleEffectFactoryInterface.Instance.InstantiatePfx("ImpactFlash");

		if (pfx != null)
		{
			pfx.transform.position = new Vector3(sparkToPlayAudio.position.x, sparkToPlayAudio.position.y, pfx.transform.position.z);
		}
	}
	
	/// <summary>
	/// Spawns one spark effect parented to the spark point so that it moves with the chunk, emits
	/// it once, and records it for ClearParticleEffects.
	/// </summary>
	private void DoSparkPfx(Transform sparkTx)
	{
		if (sparkPrefabName == null)
		{
			return;
		}
		
		GameObject spark	= ParticleEffectFactoryInterface.Instance.InstantiatePfx(sparkPrefabName);
		
		if (spark != null)
		{
			spark.transform.parent		= sparkTx;
			spark.transform.position	= sparkTx.position;
			spark.transform.rotation	= sparkTx.rotation;
			
			spark.GetComponent<ParticleEmitter>().Emit();
			
			particleEffects.addObject(spark);
		}	
	}
	
	/// <summary>
	/// In the single-Animation layout it returns that Animation; otherwise it returns a part's
	/// Animation, which Update uses only to read the clip length.
	/// </summary>
	private Animation GetAnimation()
	{
		if (theOneAnimation != null)
		{
			return theOneAnimation;
		}
		
		Animation aanim = null;
		
		for (int i = 0; (i < modelParts.count()) && (aanim == null); aanim = ((ModelPartInfo)modelParts.objectAtIndex(i)).aanim, ++i);
		
		return aanim;
	}
		
	/// <summary>
	/// The crossfade is 0.2 s, or 90% of the clip for clips shorter than that, so a 0.1 s clip
	/// fades over 0.09 s. In the per-part layout, every part that has clips plays the same name
	/// with a fixed 0.2 s fade.
	/// </summary>
	private void StartAnimating()
	{
		string animToPlay = currentAnimation.animationName;
		if (theOneAnimation != null)
		{
			theOneAnimation.Rewind();
			theOneAnimation.CrossFade(animToPlay, (0.2f > currentAnimation.length) ? (0.9f * currentAnimation.length) : 0.2f);
			return;
		}

		for (int i = 0; i < modelParts.count(); ++i)
		{
			Animation aanim = ((ModelPartInfo)modelParts.objectAtIndex(i)).aanim;
			if ((aanim != null) && (aanim.GetClipCount() > 0))
			{
				aanim.Rewind();
				aanim.CrossFade(animToPlay, 0.2f);
			}
		}
	}
	
	private void StopAnimating()
	{
		if (theOneAnimation != null)
		{
			theOneAnimation.Stop();
			return;
		}
		
		for (int i = 0; i < modelParts.count(); ++i)
		{
			Animation aanim = ((ModelPartInfo)modelParts.objectAtIndex(i)).aanim;
			if (aanim != null)
			{
				aanim.Stop();
			}
		}
	}
	
	/// <summary>
	/// Parts that share partInfo's rootTx, including partInfo itself.
	/// </summary>
	private MTools.MArray FindPartInfosAttachedWithPartInfo(ModelPartInfo partInfo)
	{
		MTools.MArray attachedParts = new MTools.MArray();
		
		for (int i = 0; i < modelParts.count(); ++i)
		{
			if (isPartInfoAttachedWithPartInfo(partInfo, (ModelPartInfo)modelParts.objectAtIndex(i)))
			{
				attachedParts.addObject(modelParts.objectAtIndex(i));
			}
		}
		return attachedParts;
	}
	
	/// <summary>
	/// 'Attached' means sharing the same rootTx; a null on either side counts as not attached.
	/// </summary>
	private bool isPartInfoAttachedWithPartInfo(ModelPartInfo partInfo1, ModelPartInfo partInfo2)
	{
		if ((partInfo1 == null) || (partInfo2 == null))
		{
			return false;
		}
		return (partInfo1.rootTx == partInfo2.rootTx);
	}
	
	/// <summary>
	/// Walks up from the child's transform looking for the parent's transform; a part is not
	/// counted as its own child.
	/// </summary>
	private bool IsPartChildOfPart(ModelPartInfo parentInfo, ModelPartInfo childInfo)
	{
		if ((parentInfo == null) || (childInfo == null))
		{
			return false;
		}
		if (parentInfo == childInfo)
		{
			return false;	
		}
	
		Transform traverse = childInfo.gameObject.transform;
		while (traverse != null)
		{
			if (traverse == parentInfo.gameObject.transform)
			{
				return true;
			}
			traverse = traverse.parent;
		}
		return false;
	}
	
	/// <summary>
	/// A chunk with no children is free; its rigidbody is made non-kinematic while its velocities
	/// are zeroed and then made kinematic again. When every chunk is busy, the pool grows by one.
	/// </summary>
	private GameObject FindBodyChunkGameObject()
	{
		// first, try to find an inactive body chunk
		foreach (Transform tx in BodyChunks.transform)
		{
			if (tx.childCount == 0)
			{
				// this one's inactive
				Rigidbody body	= tx.gameObject.rigidbody;
				if (body != null)
				{
					body.isKinematic		= false;
					body.velocity			= Vector3.zero;
					body.angularVelocity	= Vector3.zero;
					body.isKinematic		= true;
				}
				return tx.gameObject;
			}
		}
		
		// return a new body chunk, as there wasn't any inactive ones.	
		GameObject chunk	= new GameObject("BodyChunk");
		InitBodyChunk(chunk);
		return chunk;
	}
	
	/// <summary>
	/// Chunks start kinematic with continuous dynamic collision on the Targets layer, parented
	/// under BodyChunks, which must already exist.
	/// </summary>
	private static void InitBodyChunk(GameObject chunk)
	{
		if (chunk == null)
		{
			return;
		}
		
		Rigidbody body 				= chunk.AddComponent<Rigidbody>();
		body.isKinematic			= true;
		body.collisionDetectionMode	= CollisionDetectionMode.ContinuousDynamic;
		chunk.transform.parent		= BodyChunks.transform;
		chunk.layer				= LayerMask.NameToLayer("Targets");
	}
	
	/// <summary>
	/// Stops the chunks this model's parts still sit on; the parts stay on them until
	/// ResetParentage moves them back.
	/// </summary>
	private void ResetBodyChunks()
	{			
		for (int i = 0; i < modelParts.count(); ++i)
		{
			ModelPartInfo info	= (ModelPartInfo)modelParts.objectAtIndex(i);
			if (info.rootTx.parent != BodyChunks.transform)
			{
				continue;
			}
			Rigidbody body		= info.rootTx.gameObject.rigidbody;
			if (body == null)
			{
				continue;
			}
			body.isKinematic		= false;
			body.velocity			= Vector3.zero;
			body.angularVelocity	= Vector3.zero;
			body.isKinematic		= true;
		}
	}
	
	/// <summary>
	/// Undoes every cut. Each part gets DefaultRootTx back; the root returns to its Awake parent
	/// and pose; dummy bones made by IsolateSkinnedMesh are destroyed and the saved bone array is
	/// restored; and each bone returns to the parent recorded in Awake.
	/// </summary>
	public void ResetParentage(bool bRemoveFromList = true)
	{
		if ((parentages == null) || (modelParts == null))
		{
			return;
		}
		int numModelParts = modelParts.count();
		Parentage defaultParentage = parentages[numModelParts];

		for (int i = 0; i < numModelParts; ++i)
		{
			ModelPartInfo info	= (ModelPartInfo)modelParts.objectAtIndex(i);
			
			info.rootTx			= DefaultRootTx;
			
			// Skipped when Awake found no parent for the root.
			if ((defaultParentage.parent != null) && (defaultParentage.parent != info.rootTx.parent))
			{
				// Detach rendered mesh object from attachment GameObject(s) and go back to default parent.
				info.rootTx.parent			= defaultParentage.parent;
				info.rootTx.localPosition	= defaultParentage.localPosition;
				info.rootTx.localRotation	= defaultParentage.localRotation;
			}

			if (info.savedBones != null)
			{
				// Destroy the smr bone dummy objects created in DetachSkinnedMesh.
				SkinnedMeshRenderer smr = info.GetDetachableSkinnedMesh();
				if (smr != null)
				{
					foreach (Transform dummyTransform in smr.bones)
					{
						if (dummyTransform.gameObject.name.EndsWith(kDummySuffix) == true)
						{
							DestroyImmediate(dummyTransform.gameObject);
						}
					}
					// Restoring savedBones rebinds the mesh to the real skeleton once the dummies
					// are gone.
					smr.bones = info.savedBones;
				}
				info.savedBones = null;
			}
			
			// iterate over the bones that have been parented, and unparent them; bringing them back to their default parents.
			Transform boneTx 		= info.bone;
			// parentages[i] belongs to modelParts[i], so the part order must not change after
			// Awake.
			Parentage bonePrivateAttachments		= parentages[i];
			if (boneTx.parent != bonePrivateAttachments.parent)
			{
				// unparent bone
				boneTx.parent = bonePrivateAttachments.parent;
				boneTx.localPosition = bonePrivateAttachments.localPosition;
				boneTx.localRotation = bonePrivateAttachments.localRotation;
			}
		}
		
		if (bRemoveFromList == true)
		{
			needsResetParentage.Remove(this);
		}
	}
	
	/// <summary>
	/// Returns one AnimationState per clip name in the single layout, or one per clip per part
	/// Animation otherwise; an entry may be null where an Animation lacks the clip, and the callers
	/// here skip nulls.
	/// </summary>
	public MTools.MArray GetAnimationStatesForAnimation(TargetAnimGroupIDs targetAnimGroupID)
	{
		MTools.MArray animationStates	= new MTools.MArray();
		
		if (((int)targetAnimGroupID < 0) || ((int)targetAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups) || (animationInfos[(int)targetAnimGroupID] == null))
		{
			return animationStates;
		}
			
		AnimInfo info = animationInfos[(int)targetAnimGroupID];
			
		for (int animNameIndex = 0; animNameIndex < info.animNames.count(); ++animNameIndex)
		{
			string animName = (string)info.animNames.objectAtIndex(animNameIndex);
			if (theOneAnimation != null)
			{
				animationStates.addObject(theOneAnimation[animName]);
			}
			else
			{
				for (int modelPartIndex = 0; modelPartIndex < modelParts.count(); ++modelPartIndex)
				{
					Animation aanim = ((ModelPartInfo)modelParts.objectAtIndex(modelPartIndex)).aanim;
					if (aanim != null)
					{
						animationStates.addObject(aanim[animName]);
					}
				}
			}
		}
		
		return animationStates;
	}

	/// <summary>
	/// Same as GetAnimationStatesForAnimation, but for the clips registered for the [from, to]
	/// transition; an unknown pair gives an empty list.
	/// </summary>
	public MTools.MArray GetAnimationStatesForTransition(TargetAnimGroupIDs fromAnimGroupID, TargetAnimGroupIDs toAnimGroupID)
	{
		MTools.MArray animationStates	= new MTools.MArray();
		
		if (((int)fromAnimGroupID < 0) || ((int)fromAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups) ||
			((int)toAnimGroupID < 0) || ((int)toAnimGroupID >= (int)TargetAnimGroupIDs.eNumTargetAnimGroups))
		{
			return animationStates;
		}
			
		if (transitionAnimationNames[(int)fromAnimGroupID, (int)toAnimGroupID] == null)
		{
			return animationStates;
		}
		
		MTools.MArray animNames	= transitionAnimationNames[(int)fromAnimGroupID, (int)toAnimGroupID];
		if (animNames.count() == 0)
		{
			return animationStates;
		}
			
		for (int animNameIndex = 0; animNameIndex < animNames.count(); ++animNameIndex)
		{
			string animName = (string)animNames.objectAtIndex(animNameIndex);
			if (theOneAnimation != null)
			{
				animationStates.addObject(theOneAnimation[animName]);
			}
			else
			{
				for (int modelPartIndex = 0; modelPartIndex < modelParts.count(); ++modelPartIndex)
				{
					Animation aanim = ((ModelPartInfo)modelParts.objectAtIndex(modelPartIndex)).aanim;
					if (aanim != null)
					{
						animationStates.addObject(aanim[animName]);
					}
				}
			}
		}
		
		return animationStates;
	}
	
	/// <summary>
	/// Sets each clip's speed so that it lasts time seconds, using speed = length / time; for
	/// example, a 3 s clip with time 1.5 gets speed 2. A time of 0 divides by float.MinValue and
	/// gives a tiny negative speed.
	/// </summary>
	public void SetPlayTimeForAnimation(TargetAnimGroupIDs targetAnimGroupID, float time)
	{
		MTools.MArray animationStates	= GetAnimationStatesForAnimation(targetAnimGroupID);
		
		for (int i = 0; i < animationStates.count(); ++i)
		{
			AnimationState aaniState	= (AnimationState)animationStates.objectAtIndex(i);
			if (aaniState == null)
			{
				continue;
			}
			aaniState.speed				= aaniState.length / ((time != 0f) ? time : float.MinValue);
		}
	}
	
	/// <summary>
	/// Sets the play time for the given animation.
	/// </summary>
	/// <param name="targetAnimGroupID">
	/// Target animation to set time on.
	/// </param>
	/// <param name="fromTargetAnimGroupID">
	/// The 'from' target anim group. As the animation time is split between animation group, and the transition animation group.
	/// </param>
	/// <param name="time">
	/// Time to set.
	/// </param>
	public void SetPlayTimeForAnimation(TargetAnimGroupIDs targetAnimGroupID, TargetAnimGroupIDs fromTargetAnimGroupID, float time)
	{
		// Splits time between the transition clip and the group clip in proportion to their
		// longest lengths. For example, a longest hit clip of 2 s, a longest transition of 1 s and
		// a time of 1.5 give a ratio of 1/3, so the transition plays in 0.5 s and the hit in 1 s.
		MTools.MArray bossHitAnimationStates		= GetAnimationStatesForAnimation(targetAnimGroupID);
		AnimationState aaniState;
		float bossHitLengthSecs	= 0;
		for (int i = 0; i < bossHitAnimationStates.count(); ++i)
		{
			aaniState	= (AnimationState)bossHitAnimationStates.objectAtIndex(i);
			if (aaniState == null)
			{
				continue;
			}
			if (bossHitLengthSecs < aaniState.length)
			{
				bossHitLengthSecs		= aaniState.length;
			}
		}

		MTools.MArray transitionBossHitAnimationStates	= GetAnimationStatesForTransition(fromTargetAnimGroupID, targetAnimGroupID);
		float transitionBossHitLengthSecs	= 0;
		for (int i = 0; i < transitionBossHitAnimationStates.count(); ++i)
		{
			aaniState	= (AnimationState)transitionBossHitAnimationStates.objectAtIndex(i);
			if (aaniState == null)
			{
				continue;
			}
			if (transitionBossHitLengthSecs < aaniState.length)
			{
				transitionBossHitLengthSecs	= aaniState.length;
			}
		}
		
		float	bossHitToTransitionLengthRatio	= transitionBossHitLengthSecs / (transitionBossHitLengthSecs + bossHitLengthSecs);
		transitionBossHitLengthSecs	= bossHitToTransitionLengthRatio * time;
		bossHitLengthSecs			= (1 - bossHitToTransitionLengthRatio) * time;
		
		for (int i = 0; i < bossHitAnimationStates.count(); ++i)
		{
			aaniState	= (AnimationState)bossHitAnimationStates.objectAtIndex(i);
			if (aaniState == null)
			{
				continue;
			}
			aaniState.speed				= aaniState.length / ((bossHitLengthSecs != 0f) ? bossHitLengthSecs : float.MinValue);
		}
		
		for (int i = 0; i < transitionBossHitAnimationStates.count(); ++i)
		{
			aaniState	= (AnimationState)transitionBossHitAnimationStates.objectAtIndex(i);
			if (aaniState == null)
			{
				continue;
			}
			aaniState.speed				= aaniState.length / ((transitionBossHitLengthSecs != 0f) ? transitionBossHitLengthSecs : float.MinValue);
		}
	}

	// Call this to add a model part to our cut list.
	// This will get called the next time we're cut.
	//		Remember to return after each call so that the targeted 
	//		body part can play its animation to the end of its cycle.
	public void AddCut(ModelPartInfo modelPartInfo)
	{
		// Friendly collision is switched off on every call, including hits that are ignored below.
		target.EnableFriendlyCollision(false);
		
		if ((cutCount >= maxCutCount) || (modelPartInfo == null))
		{
			// we don't want to handle cuts PAST our MAX cut count, also
			// we don't want to handle NULL model part infos.
			return;
		}
		
		// Boss filtering applies only to a living boss that is out of step with the game's isDark,
		// and only while no cut window is open.
		if ((bossHitBox != null) && (isCutting == false) && (target.IsDead() == false) && (target.isBoss == true) && (target.isDark != GameMode.CurrentGame.isDark))
		{
			if (sLightSaber != null)
			{
				Bounds saberBounds = sLightSaber.GetColliderBounds();
				saberBounds.size	= new Vector3(saberBounds.size.x, saberBounds.size.y, sLightSaber.kBladeLength);
				if (bossHitBox.bounds.Intersects(saberBounds) == false)
				{
					return;
				}
			}
			// The first hit after the saber leaves the box resets the penalty p. Each later hit
			// adds (1.75 + p²) · deltaTime, scaled up in slow motion; for example, p = 1,
			// deltaTime 0.02 and no slow motion add 2.75 × 0.02 = 0.055.
			if (bossResetCutPenalty == true)
			{
				target.bossHitPenalty		= 0;
				bossResetCutPenalty	= false;
				skipAnimSoundForBossHit = false;
			}
			else
			{
				target.bossHitPenalty		+= (1.75f + (target.bossHitPenalty * target.bossHitPenalty)) * Time.deltaTime * (BriskGame.Instance.InitialTimeScale / ((Time.timeScale != 0) ? Time.timeScale : 1e-9f)); 
				skipAnimSoundForBossHitCount++;
				// Every third penalised hit flips skipAnimSoundForBossHit.
				if (skipAnimSoundForBossHitCount >= 3)
				{
					skipAnimSoundForBossHit			= !skipAnimSoundForBossHit;
					skipAnimSoundForBossHitCount	= 0;
				}
			}
		}
		
		// Parts that are not in modelParts are ignored.
		for (int i = 0; i < modelParts.count(); ++i)
		{
			// make sure that modelInfo is indeed in our model parts list.
			if ((ModelPartInfo)modelParts.objectAtIndex(i) == modelPartInfo)
			{
				break;
			}
			// we should have found the model part, by now; so since we didn't, return.
			if (i == (modelParts.count() - 1))
			{
				return;
			}
		}
		
		// The part is only queued here; StartCut opens the window on the first hit and ignores
		// later calls until EndCut closes it.
		piecesToCut.addObject(modelPartInfo);
		
		StartCut();
	}
	
	/// <summary>
	/// Opens the cut window once: it records the realtime start and the saber's current slash
	/// velocity, and on the model's first cut starts the cut decal unless the target is a boss out
	/// of step with isDark. With endCutInstantly, the window closes at once.
	/// </summary>
	private void StartCut(bool endCutInstantly = false)
	{
		if (isCutting == true)
		{
			return;
		}
		if (sLightSaber == null)
		{
			return;
		}

		isCutting		= true;
		cutStartTime	= Time.realtimeSinceStartup;
		cutVelocity		= sLightSaber.SaberInputSlashVelocity;
		
		if (cutCount == 0)
		{
			if ((target.isBoss == false) || ((target.isBoss == true) && (GameMode.CurrentGame.isDark == target.isDark)))
			{
				sLightSaber.StartCutDecal(target.transform.position);
			}
		}
		
		if (endCutInstantly == true)
		{
			EndCut();
		}
	}
	
	/// <summary>
	/// Resolves the queued parts: it plays the swoosh, prunes the queue, runs target.HandleCut and
	/// Cut for each remaining part, and then empties the queue and the slash velocity.
	/// </summary>
	private void EndCut()
	{
		if (isCutting == false)
		{
			return;
		}
		isCutting 	= false;
		
		// play a cool swoosh sound for the saber
		if (skipAnimSoundForBossHit == false)
		{
			if ((target.isBoss == true) && (GameMode.CurrentGame.isDark != target.isDark))
			{
				AudioManager.Play("fast_attack");
			}
			else
			{
				AudioManager.Play("LSwall");
			}
		}
		
		if (piecesToCut.count() <= 0)
		{
			return;
		}
		
		// Remove parent/children pairs from the model parts to cut.
		for (int i = 0; i < (piecesToCut.count() - 1); ++i)
		{
			// Of two different queued parts that share a rootTx, only the shallower one stays, and
			// on equal depth the later one stays; for example, [arm depth 1, hand depth 2] on the
			// same root becomes [arm].
			ModelPartInfo partInfo1 = (ModelPartInfo)piecesToCut.objectAtIndex(i);
			for (int j = i + 1; j < piecesToCut.count(); ++j)
			{
				ModelPartInfo partInfo2 = (ModelPartInfo)piecesToCut.objectAtIndex(j);
				if (partInfo1 == partInfo2)
				{
					continue;	
				}
				if (isPartInfoAttachedWithPartInfo(partInfo1, partInfo2))
				{
					// We've found the object chunk(s) to detatch...
					if (partInfo1.depth < partInfo2.depth)
					{
						// remove partInfo2
						piecesToCut.removeObjectAtIndex(j);
						--j;
					}
					else
					{
						// remove partInfo1
						piecesToCut.removeObjectAtIndex(i);
						partInfo1 = (ModelPartInfo)piecesToCut.objectAtIndex(i);
						j =	i;
					}
				}
			}
		}
		
		// A living boss that is out of step with isDark takes only the first queued part per
		// window.
		if ((target.isBoss == true) && (target.IsDead() == false) && (target.isDark != GameMode.CurrentGame.isDark))
		{
			while (piecesToCut.count() > 1)
			{
				piecesToCut.removeObjectAtIndex(1);
			}
		}
		
		for (int i = 0; i < piecesToCut.count(); i++)
		{
			// wasKill is true only for the HandleCut call that turns IsDead from false to true;
			// with two queued parts where the first kills, the second reports false.
			bool isKill = target.IsDead();
			bool wasKill = false;
			target.HandleCut(cutVelocity, skipAnimSoundForBossHit);
			if (isKill != target.IsDead()) wasKill = true;
			if (wasKill)
			{
				// things have been cut and target is toast
				if (target.glowImg != null) {
					// Hides the glow image once the target dies.
					target.glowImg.gameObject.SetActiveRecursively(false);
				}
				
				// handle "friendly" kills.
				if (target.IsFriendly())
				{
					string pfx = "friendly_kill";
					if (target.name == "sith_droid") pfx = "sith_droid_death";
					GameObject kill = ParticleEffectFactoryInterface.Instance.InstantiatePfx("friendly",pfx);
					if (kill != null)
					{
						kill.transform.position = new Vector3(target.transform.position.x, target.transform.position.y, kill.transform.position.z);
					}
					// Slow motion starts only outside boss mode and when the force gauge is not
					// already in slow motion.
					if (GameMode.CurrentGame.bossManager.IsInBossMode == false && BriskGame.Instance.cutManager.forceGauge.IsInSlowMo == false)
					{
						BriskGame.Instance.BeginSlowTime(-1f, 0f, FriendCutEffectDone);
					}
				}

				if (target.name == "briskbottle") AudioManager.Play("bottle_kill");
			}
				
			// While boss sounds are skipped, non-killing hits skip both Cut and the boss_hit
			// event; a killing hit still goes through Cut.
			if (skipAnimSoundForBossHit == false || wasKill == true)
			{
				Cut((ModelPartInfo)piecesToCut.objectAtIndex(i), wasKill);
				
				// send out an event
				if (target.isBoss == true && target.IsFriendly() == false)
				{
					StateMachine sm 				= StateMachine.MainInstance();
					SMEvent evt = sm.CreateEvent("boss_hit", target);
					sm.PostEvent(evt);
				}
			}
		}
		
		piecesToCut.clear();
		cutVelocity = Vector2.zero;
	}
	
	/// <summary>
	/// Functionally the same as Unity's Rigidbody.AddExplosionForce, but moves models apart by their center vs. their pivot +center.
	/// </summary>
	public void ExplodeModel(float minExplosionForce, float maxExplosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
	{
		// Breaks every part onto its own chunk, keeping horizontal velocity from a chunk it
		// already rode or else from the target. It then gives each chunk an explosion force, a
		// push away from the average part centre and a random-signed spin about its line to the
		// camera, and finally kills the target.
		GameObject bodyChunk	= null;
		ModelPartInfo info		= null;
		Vector3 oldVelocity;
		Vector3 oldAngularVelocity;
		// Sum of the part centres, later divided into their average, which the parts are pushed
		// away from.
		Vector3 progressiveSum	= Vector3.zero;
		
		// prevent parentage detachment/reattaching when we can. (speed)
		cutCount	+= modelParts.count();

		StopAnimating();
		
		int modelPartCount		= modelParts.count();
		for (int i = 0; i < modelPartCount; ++i)
		{
			info			= (ModelPartInfo)modelParts.objectAtIndex(i);
			bodyChunk		= null;
			oldVelocity		= target.Rigidbody_Ref.velocity;
			oldAngularVelocity	= target.Rigidbody_Ref.angularVelocity;

			// check if we've been cut/detached.
			// if we have; get our rigidbody attchment data from our bodyChunk.
			Rigidbody body;
			if ((IsChildOfBodyChunkTransform(info.gameObject, ref bodyChunk) == true) && (bodyChunk != null))
			{
				// We've been cut/detached, retrieve the rigidbody settings before we reparent
				body	= bodyChunk.rigidbody;
				if (body != null)
				{
					oldVelocity		= body.velocity;
					oldAngularVelocity	= body.angularVelocity;	
				}
			}
			bodyChunk		= FindBodyChunkGameObject();
			
			Vector3 center	= info.GetCenter();
			progressiveSum	+= center;
			bodyChunk.transform.position	= center;	// reset the position of the body chunk first (as it may have been used before), then reparent.
			// Both bone and rootTx now point at the chunk, so each part counts as detached on its
			// own.
			info.bone.parent	= info.rootTx	= bodyChunk.transform;
			
			body				= bodyChunk.rigidbody;
			body.isKinematic	= false;
			// Vertical velocity is dropped when the saved velocity is carried over.
			body.velocity = new Vector3(oldVelocity.x, 0f, oldVelocity.z);
			body.angularVelocity	= oldAngularVelocity;
		}
		
		// Runs after every part has moved, so each skinned mesh is split against the final roots.
		for (int i = 0; i < modelPartCount; ++i)
		{
			DetachSkinnedMesh((ModelPartInfo)modelParts.objectAtIndex(i));
		}
		
		// For example, centres (0,0,0) and (2,0,0) average to (1,0,0), so a chunk at (2,0,0) is
		// pushed along +x.
		progressiveSum = (modelPartCount > 0) ? progressiveSum / modelPartCount : Vector3.zero;
		
		for (int i = 0; i < modelPartCount; ++i)
		{
			info			= (ModelPartInfo)modelParts.objectAtIndex(i);
			bodyChunk		= null;
			// we can assume we're a body chunk, since we've just set the bone's parent to bodyChunk.transform.
			IsChildOfBodyChunkTransform(info.gameObject, ref bodyChunk);
			if ((bodyChunk != null) && (bodyChunk.rigidbody != null))
			{
				// I need to rotate the parts separately, because the parts move apart in a straight line.
				Vector3 cameraToTarget	= (Camera.main.transform.position - bodyChunk.transform.position).normalized;
				Rigidbody body = bodyChunk.rigidbody;
				body.AddExplosionForce(UnityEngine.Random.Range(minExplosionForce, maxExplosionForce), explosionPosition, explosionRadius, upwardsModifier, mode);
				body.AddForce((bodyChunk.transform.position - progressiveSum).normalized * UnityEngine.Random.Range(minExplosionForce, maxExplosionForce), mode);
				// The integer Random.Range(0, 2) returns 0 or 1, so the spin factor is +5 or −5
				// with even odds.
				body.AddTorque(cameraToTarget * UnityEngine.Random.Range(minExplosionForce, maxExplosionForce) * ((UnityEngine.Random.Range(0, 2) < 1) ? 5 : -5), mode);
			}
			
			// Each part that has its own joint spark gets one spark effect, tracked for
			// ClearParticleEffects.
			if (info.sparkForThisJoint != null)
			{
				// play the spark sounds
				GameObject spark	= ParticleEffectFactoryInterface.Instance.InstantiatePfx(sparkPrefabName);
				
				if (spark != null)
				{
					spark.transform.parent		= info.sparkForThisJoint;
					spark.transform.position	= info.sparkForThisJoint.position;
					spark.transform.rotation	= info.sparkForThisJoint.rotation;
					
					spark.GetComponent<ParticleEmitter>().Emit();
					
					particleEffects.addObject(spark);
				}
			}
		}
		
		// Make sure target is marked as dead. Also send HUD update event.
		target.Die();
	}
	
	/// <summary>
	/// Points every part whose object lies at or below parent to newRoot, so the attachment checks
	/// follow the move.
	/// </summary>
	private void UpdatePartRoots(Transform parent, Transform newRoot)
	{
		for (int i = 0, l = modelParts.count(); i < l; i++)	// This is for-loop optimized.
		{
			ModelPartInfo partInfo = (ModelPartInfo)modelParts.objectAtIndex(i);
			if (IsChild(parent, partInfo.gameObject.transform))
			{
				partInfo.rootTx = newRoot;
			}
		}
	}
	
	/// <summary>
	/// In boss mode it tests renderer bounds against the game's camera frustum planes; otherwise it
	/// relies on Renderer.isVisible. Either way it returns true on the first renderer that passes.
	/// </summary>
	public bool isInFrustrum()
	{
		// we don't raycast; as this is called a lot, and raycasting is expensive.
		
		if (GameMode.CurrentGame != null && GameMode.CurrentGame.bossManager != null && GameMode.CurrentGame.bossManager.IsInBossMode == true)
		{
			// This is a workaround for the boss targets that have a culling issue. (they disappear when you turn around.)
			ModelPartInfo info		= null;
			Renderer renderer		= null;
			for (int partIndex = 0; partIndex < modelParts.count(); ++partIndex)
			{
				info				= (ModelPartInfo)modelParts.objectAtIndex(partIndex);
				for (int rendererIndex = 0; rendererIndex < info.meshRenderers.count(); ++rendererIndex)
				{
					renderer		= (Renderer)info.meshRenderers.objectAtIndex(rendererIndex);
					if (GeometryUtility.TestPlanesAABB(BriskGame.Instance.cameraPlanes, renderer.bounds))
					{
						return true;
					}
				}
			}
			return false;
		}

		ModelPartInfo partInfo		= null;
		Renderer partRenderer		= null;
		int modelPartCount	= modelParts.count();
		int meshRenderersCount	= 0;
		for (int partIndex = 0; partIndex < modelPartCount; ++partIndex)
		{
			partInfo			= (ModelPartInfo)modelParts.objectAtIndex(partIndex);
			meshRenderersCount	= partInfo.meshRenderers.count();
			for (int rendererIndex = 0; rendererIndex < meshRenderersCount; ++rendererIndex)
			{
				partRenderer	= (Renderer)partInfo.meshRenderers.objectAtIndex(rendererIndex);
				if (partRenderer.isVisible == true)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Same growth scheme as ModelPartInfo.GetBounds, applied over the parts; an empty model gives
	/// a zero-size Bounds at the origin.
	/// </summary>
	public Bounds GetBounds()
	{
		Bounds bounds	= new Bounds();
		
		for (int i = 0, l = modelParts.count(); i < l; i++)
		{
			ModelPartInfo info	= (ModelPartInfo)modelParts.objectAtIndex(i);
			Bounds infoBounds	= info.GetBounds();
			if (i == 0)
			{
				bounds = infoBounds;
			}
			else
			{
				// yes, we're encapsulating the max/min
				// since Bounds.Encapsulate(bounds) wasn't working correctly.
				bounds.Encapsulate(infoBounds.max);
				bounds.Encapsulate(infoBounds.min);
			}
		}
		return bounds;
	}
	
	// Setup target shader.
	public void SetupShaders()
	{
		// Friendly targets get the bomb shader and all others the rim shader; only the first
		// SkinnedMeshRenderer found, or else the first MeshRenderer, is used.
		if (kRimShader == null)
		{
			kRimShader	= Shader.Find("Shaders/DirectionalRimLight");
		}
		
		bool bIsBomb		= target.IsFriendly();
		
		Shader newShader	= (bIsBomb == true) ? kBombShader : kRimShader;
		
		if (newShader == null)
		{
			return;
		}

		Renderer targetRenderer	= base.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if (targetRenderer == null)
		{
			// some targets may have MeshRenderers and not SkinnedMeshRenderers.
			targetRenderer	= base.gameObject.GetComponentInChildren<MeshRenderer>();
		}
		
		SetupShader(targetRenderer, newShader);
	}
	
	/// <summary>
	/// Edits sharedMaterial, so every renderer using that material changes as well; when the shader
	/// name already matches, it returns without setting any parameters.
	/// </summary>
	private void SetupShader(Renderer targetRenderer, Shader newShader)
	{
		if (targetRenderer == null)
		{
			return;
		}
		
		Material material		= targetRenderer.sharedMaterial;
		if (material.shader.name == newShader.name)
		{
			return;
		}
		material.shader = newShader;
		if (newShader == kBombShader)
		{
			material.SetFloat("_RimPower", kBombRimPower);
			material.SetColor("_RimColor", kBombColor);
		}
		else
		{
			material.SetFloat("_Shininess", kTargetShininess);
			material.SetFloat("_RimPower", kTargetRimPower);
			material.SetFloat("_SpecWidth", kTargetSpecWidth);
		}
	}
	
	// For Shader Customizer Debug Menu
	public static void UpdateRimShader(string param, float newValue)
	{
		// Stores the new value for the named parameter, and unknown names change nothing;
		// SetupShaders then runs for every active target.
		if (param == "_Shininess")
		{
			kTargetShininess = newValue;
		}
		if (param == "_RimPower")
		{
			kTargetRimPower = newValue;
		}
		if (param == "_SpecWidth")
		{
			kTargetSpecWidth = newValue;
		}
		
		List<Target> list = GameFactory.Instance.activeTargets;
		foreach(Target t in list)
		{
			t.targetModel.SetupShaders();
		}
	}

	/// <summary>
	/// Depth-first pre-order search: each child is tested before its own children, the first match
	/// in that order is returned, and parent itself is not tested.
	/// </summary>
	public static Transform FindChildByNameEnding(Transform parent, string childNameEnding)
	{
		foreach (Transform child in parent)
		{	
			if (child.name.EndsWith(childNameEnding))
			{
				return child;
			}
			Transform found = FindChildByNameEnding(child, childNameEnding);
			if ( found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// True when findChild is parent or lies anywhere below it; the search goes down from parent
	/// rather than up from findChild.
	/// </summary>
	public static bool IsChild(Transform parent, Transform findChild)
	{
		if (parent == findChild)
		{
			return true;
		}
		foreach (Transform child in parent)
		{
			if (IsChild(child, findChild))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Splits skinned meshes along the cut. This part's mesh has its bones outside info.bone
	/// replaced by dummies, and each skinned part on another root has its bones inside info.bone
	/// replaced, so no mesh stays bound to the other piece's bones. The first call per part saves
	/// the original bone array for ResetParentage.
	/// </summary>
	public bool DetachSkinnedMesh(ModelPartInfo info)
	{
		SkinnedMeshRenderer smr	= info.GetDetachableSkinnedMesh();
		if (smr == null)
		{
			return false;
		}

		if (info.savedBones == null)
		{
			info.savedBones	= smr.bones;
		}
		
		IsolateSkinnedMesh(smr, info.bone);
		
		for (int partIndex = 0; partIndex < modelParts.count(); ++partIndex)
		{	
			ModelPartInfo partInfo	= (ModelPartInfo)modelParts.objectAtIndex(partIndex);
			// Parts still on the same root share the skeleton and keep their bones.
			if (partInfo.rootTx == info.rootTx)
			{
				continue;
		 	}
			smr		= partInfo.GetDetachableSkinnedMesh();
			if (smr == null)
			{
				continue;
			}
			if (partInfo.savedBones == null)
			{
				partInfo.savedBones	= smr.bones;
			}
			IsolateSkinnedMesh(smr, info.bone, partInfo.bone);
		}
		return true;
	}
	
	/// <summary>
	/// Without smrBone, bones outside parentBone get dummies; with smrBone, bones inside parentBone
	/// do. Each dummy copies the bone's world pose and is parented to smrBone, or else to
	/// parentBone, and the edited array is assigned back to smr.bones.
	/// </summary>
	public static void IsolateSkinnedMesh(SkinnedMeshRenderer smr, Transform parentBone, Transform smrBone = null)
	{
		// we might need to create dummies.
		Transform smrParentBone	= (smrBone == null) ? parentBone : smrBone;
		
		Transform[] bones		= smr.bones;
		for (int i = 0; i < bones.Length; ++i)
		{
			bool bIsolateBone	= !IsChild(parentBone, bones[i]);
			if (smrBone != null)
			{
				bIsolateBone	= !bIsolateBone;
			}
			if (bIsolateBone == true)
			{
				Transform newSmrBone	= new GameObject(bones[i].name + kDummySuffix).transform;	// needed for animation.
				newSmrBone.parent		= smrParentBone;
				newSmrBone.position		= bones[i].position;
				newSmrBone.rotation		= bones[i].rotation;
				bones[i]				= newSmrBone;
			}
		}
		smr.bones						= bones;
	}
	
	/// <summary>
	/// Callback passed to BeginSlowTime after a friendly kill; it ends the slow motion.
	/// </summary>
	private void FriendCutEffectDone()
	{
		BriskGame.Instance.EndSlowTime(-1f, null);
	}
}
