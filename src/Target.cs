/*
 * Drives one launchable target. Initialize sets a launch pose. UpdateTarget counts down the start
 * delay and calls Launch, which applies one impulse and sets the orientation for the trajectory
 * type. Later UpdateTarget calls pick Launching, Peaking or Falling from the vertical velocity and
 * turn the model to match. A half-second frustum check tracks when the target enters and leaves
 * view, and UpdateTarget returns true once the target is finished; Reset puts it back in
 * pre-launch. Friendly targets get a trigger box, and each overlapping target recorded in enemies
 * pushes them aside every physics step until the trigger exits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Target : MonoBehaviour {
    /// <summary>
    /// Per-enemy overlap record: the collider that entered the trigger, this target's velocity at
    /// that moment, and the push direction, which starts at zero and is filled in by
    /// SetupFriendlyCollision(Target).
    /// </summary>
    private struct CollisionData {
        public Collider collider;
        public Vector3 initialVelocity;
        public Vector3 forceDirection;

        public CollisionData(Collider c,Vector3 v) {
            collider = c;
            initialVelocity = v;
            forceDirection = Vector3.zero;
        }
    }
    /// <summary>
    /// Targets currently overlapping the friendly trigger, each recorded once.
    /// EnableFriendlyCollision clears it, and OnTriggerExit removes an entry when the recorded
    /// collider leaves.
    /// </summary>
    private Dictionary<Target,CollisionData> enemies = new Dictionary<Target,CollisionData>();
    /// <summary>
    /// Upper clamp for the collision distance in CalculateCollisionForce. It is replaced by the
    /// length of the model bounds' half-extent vector when the friendly box is first built, e.g.
    /// extents (0.1,0.2,0.2) give 0.3.
    /// </summary>
    private float radius = .23f;

    /// <summary>
    /// Cap on the impulse size UpdateFriendlyCollision applies in one physics step.
    /// </summary>
    private const float kMaxCollisionForce = 0.5f;

    //----------------------------------------------------------
    // data members
    public enum TargetStates {
        /// <summary>
        /// UpdateTarget never chooses eBossHit and has no case for it, so this state is only
        /// reached when SwitchState is called with it directly.
        /// </summary>
        ePreLaunch = 0,
        eLaunching,
        ePeaking,
        eFalling,
        eBossHit
    };
    private string id;
    public string voiceSoundName = string.Empty;
    private Vector3 launchPos;
    private Quaternion launchRot;
    private float launchMagnitude;
    private float minLaunchDOF;
    private float maxLaunchDOF;
    private float startDelay;
    private float timeSinceStart;
    /// <summary>
    /// Set once the target has been seen in view; before that, being out of view does not count as
    /// leaving the screen.
    /// </summary>
    private bool hasReachedFrustum;
    /// <summary>
    /// Accumulates dt so the frustum test in UpdateTarget runs at most once per half second.
    /// </summary>
    private float frustumCheckTimer;
    /// <summary>
    /// Last directional boss-hit animation played; eNumTargetAnimGroups means none, so the first
    /// hit is never swapped.
    /// </summary>
    private TargetModel.TargetAnimGroupIDs prevBossHitAnimID = TargetModel.TargetAnimGroupIDs.eNumTargetAnimGroups;
    /// <summary>
    /// A float so that boss penalties can remove fractions of a point; IsDead treats zero or below
    /// as dead.
    /// </summary>
    private float hitPoints;
    /// <summary>
    /// Lowers the damage of each non-friendly cut in HandleCut, where it is clamped to 0..0.4.
    /// </summary>
    public float bossHitPenalty;
    public TargetStates targetState;
    public TargetModel targetModel;
    public bool isDark;
    public bool isBoss;
    public bool isNeutral;
    public bool isUnique;
    public bool fillGauge;
    public bool noSpawnInSurvival;
    public bool wasInBossMode;
    public Vector3 randomRotation = Vector3.zero;
    public int InitialHitPoints;
    public int ScorePoints;
    public int MinScorePoints;
    public TargetGlowImg glowImg;
    public TargetEditorData.TrajectoryType trajectoryType;
    public float flightPathTrajectoryStartTilt;
    public float flightPathTrajectoryEndTilt;
    /// <summary>
    /// Roll angle for eFlightPath targets. It starts at flightPathTrajectoryStartTilt on launch and
    /// grows toward the end tilt while peaking.
    /// </summary>
    private float currentTilt;
    /// <summary>
    /// Shared by all targets and created by the first Awake, so every target is parented under one
    /// scene object.
    /// </summary>
    private static GameObject TargetsParent = null;
    //----------------------------------------------------------
    // cached variables
    Transform transform_ref;
    Rigidbody rigidbody_ref;
    private BoxCollider friendlyCollider;
    //----------------------------------------------------------
    #region encapsulation

    // HasReachedFrustum
    public bool HasReachedFrustum {
        get {
            return hasReachedFrustum;
        }
    }
    // HitPoints
    public float HitPoints {
        get {
            return hitPoints;
        }
    }
    /// <summary>
    /// kills the target if the user wanted to quit before it could be launched
    /// 
    /// </summary>
    public void Die() {
        hitPoints = 0;
    }
    // Transform_Ref
    public Transform Transform_Ref {
        get {
            return transform_ref;
        }
    }
    // Rigidbody_Ref
    public Rigidbody Rigidbody_Ref {
        get {
            return rigidbody_ref;
        }
    }
    // ID
    public string ID {
        get {
            return id;
        }
        set {
            id = value;
        }
    }
    //----------------------------------------------------------
    #region "init"

    private void Awake() {
        if (TargetsParent == null) {
            TargetsParent = new GameObject("Targets");
        }
        transform_ref = transform;
        // The Rigidbody is added here and kept kinematic until Launch, so the target holds its
        // launch pose.
        rigidbody_ref = gameObject.AddComponent<Rigidbody>();
        rigidbody_ref.isKinematic = true;
        rigidbody_ref.collisionDetectionMode = CollisionDetectionMode.Continuous;
        targetState = TargetStates.ePreLaunch;
        transform_ref.parent = TargetsParent.transform;
        // Score and hit values start at zero; Initialize later copies InitialHitPoints into
        // hitPoints.
        InitialHitPoints = ScorePoints = 0;
        bossHitPenalty = hitPoints = 0;
        wasInBossMode = false;
    }

    private void Start() {
        if(targetModel) {
            // Gives the four directional boss-hit animations a very short play time.
            targetModel.SetPlayTimeForAnimation(TargetModel.TargetAnimGroupIDs.eBossHitLeft,0.00125f);
            targetModel.SetPlayTimeForAnimation(TargetModel.TargetAnimGroupIDs.eBossHitUp,0.00125f);
            targetModel.SetPlayTimeForAnimation(TargetModel.TargetAnimGroupIDs.eBossHitDown,0.00125f);
            targetModel.SetPlayTimeForAnimation(TargetModel.TargetAnimGroupIDs.eBossHitRight,0.00125f);
        }
    }

    #endregion


    #region state_functions
    /// <summary>
    /// returns true if the target's current hit points such that if the target
    /// was cut now it would be destroyed
    /// 
    /// </summary>
    public bool IsDead() {
        return hitPoints <= 0;
    }

    /// <summary>
    /// return true if the target is a friendly target
    /// 
    /// </summary>
    public bool IsFriendly() {
        // Friendly means not neutral and having the same isDark as the current game; a neutral
        // target is never friendly.
        return !isNeutral && isDark == GameMode.CurrentGame.isDark; 
    }

    public void EnableFriendlyCollision(bool bEnable) {
        // Dropping every recorded enemy stops any push in progress; a pair is recorded again only
        // on its next trigger entry.
        enemies.Clear();
        if(friendlyCollider != null) {
            if(friendlyCollider.enabled != bEnable) {
                friendlyCollider.enabled = bEnable;   
            }
            // Mass changes only when a friendly box exists, so non-friendly targets keep their
            // mass.
            rigidbody.mass = (bEnable)?4.5f:5.0f;
        }
    }

    /// <summary>
    /// returns true if the target has died. dead might mean an actual destruction or
    /// it could also mean the target has gone off screen
    /// 
    /// </summary>
    public bool UpdateTarget(float dt) {
        // Frustum checks begin only after launch, so a pre-launch target is never reported as
        // finished.
        if(targetState != TargetStates.ePreLaunch) {
            frustumCheckTimer += dt;
            if(frustumCheckTimer >= 0.5f) {
                bool is_in_frustum = isInFrustum();
                bool bDestroy = false;
                // Leaving view ends the target only after it has entered view once, so a target
                // launched from offscreen is not finished on its way in.
                if(hasReachedFrustum) {
                    if(!is_in_frustum) {
                        bDestroy = true;
                    } else {
                    // While an entered target is visible, the game's offscreen timer is set back
                    // to zero.
                    GameMode.CurrentGame.targetsNotOnScreenTimer = 0;
                }
                } else  if(is_in_frustum) {
                    // The first time the target is seen, its friendly trigger is turned on.
                    hasReachedFrustum = is_in_frustum;
                    EnableFriendlyCollision(true);
                }
                // A dead target out of view is also finished, even if it never entered view.
                if(IsDead() && !is_in_frustum) {
                    bDestroy = true;
                }
                frustumCheckTimer = 0;
                if(bDestroy) {
                    // Out-of-bounds handling runs only for live targets, and dead ones just report
                    // true. The state machine gets an event and a boss notifies the boss manager.
                    // A target whose isDark differs from the game's starts an offscreen effect,
                    // unless it is a boss that was in boss mode.
                    if(!IsDead()) {
                        StateMachine sm = StateMachine.MainInstance();
                        SMEvent e = sm.CreateEvent("target_reached_out_of_bounds",this);
                        sm.PostEvent(e,null);
                        if (isBoss && GameMode.CurrentGame != null && GameMode.CurrentGame.bossManager != null) {
                            GameMode.CurrentGame.bossManager.BossReachedOutOfBounds(this);
                        }
                        if(isDark != GameMode.CurrentGame.isDark) {
                            if(isBoss == false || wasInBossMode == false) {
                                TargetOffscreenEffect.StartEffect(transform_ref.position);
                            }
                        }
                    }
                    // Returning true skips the state update below for this call.
                    return true;
                }
            }
        }
        
        switch(targetState) {
            case TargetStates.ePreLaunch: {
                timeSinceStart += dt;
                // Launch happens once the start delay has passed, or early while the force gauge
                // is in slow motion.
                if(targetState == TargetStates.ePreLaunch && timeSinceStart >= startDelay) {
                    Launch();
                }
                else if(BriskGame.Instance.cutManager != null && BriskGame.Instance.cutManager.forceGauge != null  && BriskGame.Instance.cutManager.forceGauge.IsInSlowMo == true) {
                    Launch();
                }
                break;
            }

            case TargetStates.eLaunching:
            case TargetStates.ePeaking:
            case TargetStates.eFalling: {
                // The state comes from vertical velocity alone. Between 0 and 1 is peaking, above
                // 1 is launching, and anything else, including exactly 1.0 and 0, is falling.
                // SwitchState ignores repeats of the current state.
                if(rigidbody_ref.velocity.y < 1.0f && rigidbody_ref.velocity.y > 0.0f) {
                    SwitchState(TargetStates.ePeaking);
                } else if(rigidbody_ref.velocity.y > 1.0f){
                    SwitchState(TargetStates.eLaunching);
                } else {
                    SwitchState(TargetStates.eFalling);
                }


                // Table targets face the camera while peaking. Otherwise they stand along the
                // velocity (reversed when falling) with a 90 degree yaw, whose sign depends on
                // whether the velocity points toward camera right. Slerp at dt*timeScale*5 eases
                // the turn instead of snapping it.
                if(trajectoryType == TargetEditorData.TrajectoryType.eTable) {
                    if(targetState == TargetStates.ePeaking) {
                        Quaternion rotation = Quaternion.LookRotation(-Camera.main.transform.forward,Camera.main.transform.up);
                        transform_ref.rotation = Quaternion.Slerp(transform_ref.rotation,rotation,dt*Time.timeScale*5.0f);
                    } else if(rigidbody_ref.velocity != Vector3.zero) {
                        Vector3 vel = rigidbody_ref.velocity;
                        float tilt_degree = 90.0f;
                        if(targetState == TargetStates.eFalling) {
                            vel = -vel;
                        }
                        if(Vector3.Dot(rigidbody_ref.velocity.normalized,Camera.main.transform.right.normalized) > 0.0f) {
                            tilt_degree = -tilt_degree;
                        }
                        Quaternion rotation = Quaternion.LookRotation(-Camera.main.transform.forward,vel);
                        rotation *= Quaternion.Euler(0,tilt_degree,0);
                        transform_ref.rotation = Quaternion.Slerp(transform_ref.rotation,rotation,dt*Time.timeScale*5.0f);
                    }
                } else if(trajectoryType == TargetEditorData.TrajectoryType.eFlightPath) {
                    // dynamically update tilt amount
                    if(targetState == TargetStates.ePeaking) {
                        // Tilt grows 100 degrees per scaled second while peaking, e.g. dt 0.02 at
                        // timeScale 1 adds 2 degrees, and stops at flightPathTrajectoryEndTilt.
                        currentTilt += dt*Time.timeScale*100.0f;
                        if(currentTilt > flightPathTrajectoryEndTilt) {
                            currentTilt = flightPathTrajectoryEndTilt;
                        }
                    }
                    // dynamically update orientation
                    if(rigidbody_ref.velocity != Vector3.zero) {
                        // Heading follows velocity, and the roll sign depends on whether the
                        // target faces away from camera right, as in the setup in Launch.
                        Quaternion rotation = Quaternion.LookRotation(rigidbody_ref.velocity,Vector3.up);
                        Vector3 rot = rotation.eulerAngles;
                        if(Vector3.Dot(transform_ref.forward.normalized,Camera.main.transform.right.normalized) < 0.0f) {
                            rotation = Quaternion.Euler(rot.x,rot.y,currentTilt);
                        } else {
                            rotation = Quaternion.Euler(rot.x,rot.y,-currentTilt);
                        }
                        transform_ref.rotation = Quaternion.Slerp(transform_ref.rotation,rotation,dt*Time.timeScale*2.5f);
                    }
                } else if(trajectoryType == TargetEditorData.TrajectoryType.eRandomRotation) {
                    // The spin axis was picked in Launch; the rate scales with dt and timeScale.
                    transform_ref.Rotate(randomRotation*dt*Time.timeScale*250.0f);
                }
                break;
            }
        }

        return false;
    }

    /// <summary>
    /// Switches the state.
    /// </summary>
    /// <param name='newState'>
    /// newState.
    /// </param>
    public void SwitchState(TargetStates newState) {
        // Repeats are ignored so that calling this every frame does not restart animations.
        if(newState == targetState) {
            return;
        }

        // newAnimGroup holds the animation of the state being left. It stays eIdle when leaving
        // ePreLaunch, and it is only used for the peaking animation timing.
        TargetModel.TargetAnimGroupIDs newAnimGroup = TargetModel.TargetAnimGroupIDs.eIdle;
        switch(targetState) {
            case TargetStates.ePreLaunch: {
                break;
            }
            case TargetStates.eLaunching: {
                newAnimGroup = TargetModel.TargetAnimGroupIDs.eLaunching;
                targetModel.StopAnimation(TargetModel.TargetAnimGroupIDs.eLaunching);
                break;
            }
            case TargetStates.ePeaking: {
                newAnimGroup = TargetModel.TargetAnimGroupIDs.ePeaking;
                targetModel.StopAnimation(TargetModel.TargetAnimGroupIDs.ePeaking);
                break;
            }
            case TargetStates.eFalling: {
                newAnimGroup = TargetModel.TargetAnimGroupIDs.eFalling;
                targetModel.StopAnimation(TargetModel.TargetAnimGroupIDs.eFalling);
                break;
            }
            case TargetStates.eBossHit: {
                newAnimGroup = TargetModel.TargetAnimGroupIDs.eBossHitBase;
                targetModel.StopAnimation(TargetModel.TargetAnimGroupIDs.eBossHitBase);
                break;
            }
        }

        switch(newState) {
            case TargetStates.ePreLaunch: {
                break;
            }
            case TargetStates.eLaunching: {
                targetModel.PlayAnimation(TargetModel.TargetAnimGroupIDs.eLaunching,true);
                break;
            }
            case TargetStates.ePeaking: {
                // determine the time before we reach the peak
                float seconds_to_peak = -rigidbody_ref.velocity.y/Physics.gravity.y;
                targetModel.SetPlayTimeForAnimation(TargetModel.TargetAnimGroupIDs.ePeaking,newAnimGroup,seconds_to_peak);
                targetModel.PlayAnimation(TargetModel.TargetAnimGroupIDs.ePeaking,false);
                break;
            }
            case TargetStates.eFalling: {
                targetModel.PlayAnimation(TargetModel.TargetAnimGroupIDs.eFalling,true);
                break;
            }
            case TargetStates.eBossHit: {
                targetModel.PlayAnimation(TargetModel.TargetAnimGroupIDs.eBossHitBase,true);
                // Entering boss-hit clears the last directional hit and turns the target to face
                // the camera.
                prevBossHitAnimID = TargetModel.TargetAnimGroupIDs.eNumTargetAnimGroups;
                transform_ref.rotation = Quaternion.LookRotation(-Camera.main.transform.forward,Camera.main.transform.up);
                break;
            }
        }
        // The state is stored last because the first switch above reads the old state.
        targetState = newState;
    }

    /// <summary>
    /// initializes the target
    /// 
    /// </summary>
    public void Initialize(Vector3 inLaunchPos,
                           Quaternion inLaunchRot,
                           float inLaunchMagnitude,
                           float inMinLaunchDOF,
                           float inMaxLaunchDOF,
                           float inStartDelay) {
        // Stores the launch parameters; Launch depends on the magnitude and pose set here.
        launchPos = inLaunchPos;
        launchRot = inLaunchRot;
        launchMagnitude = inLaunchMagnitude;
        minLaunchDOF = inMinLaunchDOF;
        maxLaunchDOF = inMaxLaunchDOF;
        startDelay = inStartDelay;
        // Friendly setup reads isDark, isNeutral and the current game, so those must be set before
        // this call.
        SetupFriendlyCollision();

        // scale magnitude
        launchMagnitude = launchMagnitude *0.02f;
        
        transform_ref.position = launchPos;
        transform_ref.rotation = launchRot;
        // Rolls the start pose about the camera's view axis by a random angle between minLaunchDOF
        // and maxLaunchDOF degrees, which tilts the later launch direction.
        transform_ref.RotateAround(transform_ref.position,Camera.main.transform.forward,UnityEngine.Random.Range(minLaunchDOF,maxLaunchDOF));
        
        // reset initial conditions
        timeSinceStart = 0;
        // The body stays kinematic and drag-free until Launch, and hit points restart from
        // InitialHitPoints.
        rigidbody_ref.isKinematic = true;
        rigidbody_ref.drag = 0.0f;
        hitPoints = InitialHitPoints;
    }

    /// <summary>
    /// launches the target
    /// 
    /// </summary>
    private void Launch() {
        // During the last wave the target stays pre-launch, so UpdateTarget keeps trying to launch
        // it.
        if (BriskGame.Instance.isLastWave == true) {
            return;
        }

        // Prevents a second launch and a second impulse.
        if(targetState != TargetStates.ePreLaunch) {
            return;
        }
        rigidbody_ref.isKinematic = false;
        // A single impulse along forward sets the whole path from here.
        rigidbody_ref.AddForce(transform_ref.forward*launchMagnitude,ForceMode.Impulse);
        wasInBossMode = false;

        // For dark boss with Ice Power ON
        if (targetModel != null && isBoss && isDark != GameMode.CurrentGame.isDark)
        {
            // Shortened cut end time for a boss whose isDark differs from the game's.
            targetModel.cutEndTime = 0.0375f;
        }

        // Friendly targets get a glow image from the factory, parented so it follows the target
        // and set to the light or dark sprite.
        if(IsFriendly()) {
            if (glowImg == null) {
                glowImg = (TargetGlowImg)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTargetGlowImg, GameFactoryTargetGlowImgObj.prefabName);
            }
            if(glowImg != null) {
                glowImg.transform.parent = transform;
                glowImg.transform.position = transform.position;
                glowImg.gameObject.SetActiveRecursively(true);
                glowImg.SetIsDark(isDark);
            }
        }

        switch(trajectoryType) {
            case TargetEditorData.TrajectoryType.eRandomRotation: {
                // Random spin axis with all components in 0..1, normalized.
                randomRotation = new Vector3(UnityEngine.Random.Range(0.0f,1.0f),
                                             UnityEngine.Random.Range(0.0f,1.0f),
                                             UnityEngine.Random.Range(0.0f,1.0f)).normalized;
                break;
            }
            case TargetEditorData.TrajectoryType.eFlightPath: {
                // Flight path: face forward with world up, then roll by the start tilt, with the
                // sign chosen by which side of the camera the target faces.
                Quaternion rotation = Quaternion.LookRotation(transform_ref.forward,Vector3.up);
                transform_ref.rotation = rotation;
                currentTilt = flightPathTrajectoryStartTilt;
                Vector3 rot = transform_ref.rotation.eulerAngles;
                if(Vector3.Dot(transform_ref.forward.normalized,Camera.main.transform.right.normalized) < 0.0f) {
                    transform_ref.rotation = Quaternion.Euler(rot.x,rot.y,currentTilt);
                } else {
                    transform_ref.rotation = Quaternion.Euler(rot.x,rot.y,-currentTilt);
                }
                break;
            }
            case TargetEditorData.TrajectoryType.eCharacter: {
                // Character: face the camera with the launch direction as up, yawed 90 degrees,
                // with the sign set by forward against camera right.
                transform_ref.rotation = Quaternion.LookRotation(transform_ref.forward,transform_ref.forward);
                float tilt_degree = 90.0f;
                if(Vector3.Dot(transform_ref.forward.normalized,Camera.main.transform.right.normalized) > 0.0f) {
                    tilt_degree = -tilt_degree;
                }
                Quaternion rotation = Quaternion.LookRotation(-Camera.main.transform.forward,transform_ref.forward);
                rotation *= Quaternion.Euler(0,tilt_degree,0);
                transform_ref.rotation = rotation;
                break;
            }
        }

        SwitchState(TargetStates.eLaunching);
        // The frustum state is taken at launch, so a target already in view can collide and later
        // count as leaving view.
        hasReachedFrustum = isInFrustum();
        EnableFriendlyCollision(hasReachedFrustum);
        frustumCheckTimer = 0f;
        if(targetModel != null) {
            targetModel.PlayAnimation(TargetModel.TargetAnimGroupIDs.eIdle,true);
        }
        // The voice plays for every boss and for any target whose isDark matches the game's; an
        // empty name plays nothing.
        if (isBoss == true && isDark != GameMode.CurrentGame.isDark
            || isDark == GameMode.CurrentGame.isDark)
        {            
            if (voiceSoundName != null && !voiceSoundName.Equals(string.Empty))
            {                
                AudioManager.Play(voiceSoundName);
            }
        }
        // Targets with this name share a static counter. Because the counter starts at the
        // threshold, the sound plays on the first such launch and then on every third one.
        if (name == wookieeSoundName)
        {
            ++numCurrentWookieeAppearances;
            if (numCurrentWookieeAppearances >= numWookieeAppearancesForSound)
            {
                AudioManager.Play(wookieeSoundName);
                numCurrentWookieeAppearances = 0;
            }
        }
    }

    private static int numWookieeAppearancesForSound = 3;
    private static int numCurrentWookieeAppearances = numWookieeAppearancesForSound;
    private static string wookieeSoundName = "wookie";
    /// <summary>
    /// Reset the target.
    /// 
    /// </summary>
    public void Reset(bool bIsDestruction = false) {
        // Returns the target to pre-launch: the trigger goes off, hit points are refilled, motion
        // is zeroed, animations are reset and the glow image goes back to the factory.
        bossHitPenalty = 0;
        timeSinceStart = 0f;
        hasReachedFrustum = false;
        EnableFriendlyCollision(false);
        hitPoints = InitialHitPoints;
        targetState = TargetStates.ePreLaunch;
        // Velocities are cleared with the body briefly non-kinematic, and then it is made
        // kinematic again.
        rigidbody_ref.isKinematic = false;
        rigidbody_ref.velocity = Vector3.zero;
        rigidbody_ref.angularVelocity = Vector3.zero;
        rigidbody_ref.isKinematic = true;
        prevBossHitAnimID = TargetModel.TargetAnimGroupIDs.eNumTargetAnimGroups;
        if(targetModel != null) {
            targetModel.Reset(bIsDestruction);
            targetModel.StopAnimation(TargetModel.TargetAnimGroupIDs.eIdle);
        }
        if(glowImg != null) {
            GameFactory.Instance.ReturnObject(glowImg,GameFactoryBaseObj.GameFactoryObjIDs.eTargetGlowImg,GameFactoryTargetGlowImgObj.prefabName);
            glowImg = null;
        }
    }

    private bool isInFrustum() {
        // Without a model the target never counts as visible, so it never reaches the frustum and
        // finishes only when it is dead.
        if(targetModel != null) {
            return targetModel.isInFrustrum();
        }
        return false;
    }
    public void HandleCut(Vector3 cutVelocity,bool skipAnims) {
        // Friendly targets die on any cut. Others lose 1 minus the penalty clamped to 0..0.4, e.g.
        // penalty 0.25 removes 0.75 and penalty 0.9 removes 0.6.
        if ( IsFriendly() )
        {
            // Ally targets cut: instant kill
            hitPoints = 0;           
        }
        else
        {
            hitPoints -= 1f - Mathf.Clamp(bossHitPenalty,0,0.4f);
        }

        // Boss-hit animations play only for a living boss already in eBossHit, and only when
        // skipAnims is false. A cut during a running directional hit animation still does damage
        // but starts no new animation.
        if(!skipAnims && isBoss && !IsDead() && targetState == TargetStates.eBossHit) {
            if(targetModel.IsAnimationPlaying(TargetModel.TargetAnimGroupIDs.eBossHitUp)
               || targetModel.IsAnimationPlaying(TargetModel.TargetAnimGroupIDs.eBossHitDown)
               || targetModel.IsAnimationPlaying(TargetModel.TargetAnimGroupIDs.eBossHitRight)
               || targetModel.IsAnimationPlaying(TargetModel.TargetAnimGroupIDs.eBossHitLeft)) {
                return;
            }
            
            // Direction comes from the screen-plane part of the cut. Above 0.5 along camera right
            // picks right, below -0.5 picks left, and anything between picks up or down by the
            // sign along camera up. E.g. a cut of (1,1,0) with an unrotated camera gives about
            // 0.707, so right.
            float dot_prod_surrounding_direction = Vector3.Dot(new Vector3(cutVelocity.x,cutVelocity.y,0.0f).normalized,Camera.main.transform.right.normalized);
            TargetModel.TargetAnimGroupIDs groupID;

            if(dot_prod_surrounding_direction < -0.5f) {
                groupID = TargetModel.TargetAnimGroupIDs.eBossHitLeft;
            } else if(dot_prod_surrounding_direction > 0.5f) {
                groupID = TargetModel.TargetAnimGroupIDs.eBossHitRight;
            } else {
                float up_prod_surrounding_direction = Vector3.Dot(new Vector3(cutVelocity.x,cutVelocity.y,0.0f).normalized,Camera.main.transform.up.normalized);
                if(up_prod_surrounding_direction > 0.0f) {
                    groupID = TargetModel.TargetAnimGroupIDs.eBossHitUp;
                } else {
                    groupID = TargetModel.TargetAnimGroupIDs.eBossHitDown;
                }
            }

            // Repeating the last direction swaps to the opposite one, so consecutive hits
            // alternate.
            if(prevBossHitAnimID == groupID) {
                if(prevBossHitAnimID == TargetModel.TargetAnimGroupIDs.eBossHitUp) {
                    groupID = TargetModel.TargetAnimGroupIDs.eBossHitDown;
                } else if(prevBossHitAnimID == TargetModel.TargetAnimGroupIDs.eBossHitDown) {
                    groupID = TargetModel.TargetAnimGroupIDs.eBossHitUp;
                } else if(prevBossHitAnimID == TargetModel.TargetAnimGroupIDs.eBossHitLeft) {
                    groupID = TargetModel.TargetAnimGroupIDs.eBossHitRight;
                } else if(prevBossHitAnimID == TargetModel.TargetAnimGroupIDs.eBossHitRight) {
                    groupID = TargetModel.TargetAnimGroupIDs.eBossHitLeft;
                }
            }
            prevBossHitAnimID = groupID;
            targetModel.PlayAnimation(groupID,false);
        }

        
    }


    /// <summary>
    /// Only friendly targets with a model build the trigger box. If the object has no BoxCollider,
    /// one is added and sized from the model's collider bounds (enabled briefly so they can be
    /// read) or the model's own bounds, and radius is derived from them. The trigger ends up off;
    /// UpdateTarget turns it on when the target enters view.
    /// </summary>
    private void SetupFriendlyCollision() {
        if(IsFriendly() == false) {
            return;
        }

        if(friendlyCollider == null && targetModel != null) {
            GameObject go = gameObject;
            friendlyCollider = go.GetComponent<BoxCollider>();
            if(friendlyCollider == null) {
                friendlyCollider = go.AddComponent<BoxCollider>();
                BoxCollider targetCollider = targetModel.GetComponent<BoxCollider>();
                Bounds b;
                if(targetCollider != null) {
                    targetCollider.enabled = true;
                    b = targetCollider.bounds;
                    targetCollider.enabled = false;
                } else {
                    b = targetModel.GetBounds();
                }
                friendlyCollider.size = b.size;
                friendlyCollider.center =  b.center;
                Vector3 v = b.extents;
                radius = Mathf.Sqrt(v.x*v.x + v.y*v.y + v.z*v.z);
            }
            friendlyCollider.isTrigger = true;
            go.layer = LayerMask.NameToLayer("Friendly");
        }
        EnableFriendlyCollision(false);
    }

    private void OnTriggerEnter(Collider other) {
        // Only colliders with a listener linked to a model and a target count. The first collider
        // from each enemy is recorded with this target's current velocity, and then the push
        // direction is set.
        TargetModelColliderListener listener = other.GetComponent<TargetModelColliderListener>();
        if(listener == null || listener.model == null) {
            return;
        }
       
        Target enemy = listener.model.target;
        if(enemy == null) {
            return;
        }
        if(enemies.ContainsKey(enemy)) {
            // already added
            return;
        }
        enemies[enemy] = new CollisionData(other,rigidbody_ref.velocity);
        SetupFriendlyCollision(enemy);
    }

    private void FixedUpdate() {
        // Each physics step pushes this target away from every recorded enemy.
        foreach(Target t in enemies.Keys) {
            UpdateFriendlyCollision(t);
        }
    }
    
    private void OnTriggerExit(Collider other) {
        // Only the collider recorded on entry ends the pair. Any velocity left along the push
        // direction is cancelled by an opposite impulse before the enemy is dropped.
        TargetModelColliderListener listener = other.GetComponent<TargetModelColliderListener>();
        if(listener == null || listener.model == null) {
            return;
        }
        Target enemy = listener.model.target;
        if(enemy == null) {
            return;
        }
        if(enemies.ContainsKey(enemy) == false) {
            return;
        }
        CollisionData data = enemies[enemy];
        if(data.collider == other) {
            float dotProd = Vector3.Dot(rigidbody_ref.velocity.normalized,data.forceDirection);
            if(dotProd > 0.0f) {
                rigidbody_ref.AddForce(data.forceDirection*-1.0f*dotProd,ForceMode.Impulse);
            }
            enemies.Remove(enemy);
        }
    }

    /// <summary>
    /// Uses the smaller of the centre distance and the distance to the enemy collider's bounds, and
    /// falls back to the centre direction when this position lies inside the bounds. The direction
    /// is normalized and then flattened to XY. The distance is clamped to 0.01..radius and squared,
    /// e.g. 0.2 with radius 0.3 gives 0.04.
    /// </summary>
    private void CalculateCollisionForce(Target enemy,CollisionData cd,out Vector3 forceDirection,out float forceDistance) {
        Vector3 pos = transform_ref.position;
        Vector3 enemyPos = enemy.Transform_Ref.position;
        Vector3 d = pos - enemyPos;
        float distance = d.magnitude;
        Vector3 boundsPos = cd.collider.ClosestPointOnBounds(pos);
        Vector3 bd = pos - boundsPos;
        float boundsDistance = bd.magnitude;
        bool zero_flag = (boundsDistance == 0.0f);
        if(zero_flag) {
            forceDistance = 0.01f;
            forceDirection = d;
        } else if(distance < boundsDistance || zero_flag) {
            forceDistance = distance;
            forceDirection = d;
        } else {
            forceDistance = boundsDistance;
            forceDirection = bd;

        }
        forceDirection.Normalize();
        forceDirection.Scale(new Vector3(1.0f,1.0f,0.0f));
        forceDistance = Mathf.Clamp(forceDistance,0.01f,radius);
        forceDistance = forceDistance*forceDistance;
    }

    /// <summary>
    /// Works out the push direction once per pair. If the squared distance is under 0.1 and the
    /// direction is within about 45 degrees of the enemy's heading, the push turns to whichever
    /// perpendicular of that heading is closer, so the target slides aside. Then 2.5 percent of the
    /// enemy's velocity is added as an impulse.
    /// </summary>
    private void SetupFriendlyCollision(Target enemy) {        
        CollisionData cd = enemies[enemy];
        Vector3 forceDirection;
        float forceDistance;
        CalculateCollisionForce(enemy,cd,out forceDirection,out forceDistance);
        
        const float kCoSin707Angle = 0.707f;
        const float kMinForceDistance = 0.1f;
        // enemies in front of direction of travel will push it aside
        if(forceDistance < kMinForceDistance) {
            Vector3 dir = enemy.Rigidbody_Ref.velocity.normalized;
            if(Vector3.Dot(forceDirection,dir) > kCoSin707Angle) {
                Vector2 dir1 = new Vector3(-dir.y,dir.x);
                Vector2 dir2 = new Vector3( dir.y,-dir.x);
                float axisDot1 = Vector3.Dot(dir1,forceDirection);
                float axisDot2 = Vector3.Dot(dir2,forceDirection);
                forceDirection = (axisDot1 > axisDot2) ? dir1 : dir2;
            }
        }
        cd.forceDirection = forceDirection;
        enemies[enemy] = cd;
        Vector3 vel = enemy.rigidbody.velocity*0.025f;
        rigidbody_ref.AddForce(vel,ForceMode.Impulse);
    }

    /// <summary>
    /// The push grows the more this target still moves along its entry velocity and the closer the
    /// enemy is, scales with 1 percent of the enemy's speed, and is capped at kMaxCollisionForce.
    /// E.g. dot 1, squared distance 0.04, unit push direction and enemy speed 4 give 25 times 0.04
    /// = 1.0, capped to 0.5.
    /// </summary>
    private void UpdateFriendlyCollision(Target enemy) {
        CollisionData cd = enemies[enemy];
        Vector3 forceDirection;
        float forceDistance;
        CalculateCollisionForce(enemy,cd,out forceDirection,out forceDistance);
        // Moving against the entry velocity gives no push, because the dot is clamped to 0..1.
        float dotProd = Mathf.Clamp01(Vector3.Dot(rigidbody_ref.velocity.normalized,cd.initialVelocity.normalized));
        float aspect = dotProd/forceDistance;
        Vector3 forceVel = cd.forceDirection*aspect;
        forceVel = forceVel*0.01f*enemy.rigidbody.velocity.magnitude;
        aspect = forceVel.magnitude;
        if(aspect > kMaxCollisionForce) {
            aspect = kMaxCollisionForce;
            forceVel = forceVel.normalized*aspect;
        }
        rigidbody_ref.AddForce(forceVel,ForceMode.Impulse);
    }
    #endregion state_functions
    #endregion
}
