/*
 * Runs the slow-motion close-up on a boss target. A "boss_hit" event from the StateMachine reaches
 * HandleBossCut, which starts the sequence, shakes the camera or explodes a dead boss. Each frame,
 * Update walks the states in turn: it eases the camera onto the boss while lowering
 * Time.timeScale, holds for bossCutTimeLimit seconds, then eases the camera and time scale back.
 * EndBossMode then calls Reset to restore the camera, time scale and HUD. Every camera move is
 * followed by FixCameraOutOfBounds, and the owner must call Update every frame for any transition
 * to progress.
 */
using UnityEngine;

public class BossManager : ISMEventDelegate {

    // Boss Modes
    private enum BossState {
        eNone,
        eTransToBoss,
        eAtTarget,
        eTransFromBoss
    }

    /// <summary>
    /// The boss being shown. StartBossMode sets it, and Reset and BossReachedOutOfBounds clear it.
    /// </summary>
    private Target bossTarget;
    private bool isInBossMode;
    private BossState bossState;

    /// <summary>
    /// Seconds spent in the current state. Each state change sets it back to zero, and
    /// HandleBossCut also reads it to score a kill.
    /// </summary>
    private float transitionTime;
    /// <summary>
    /// Length of the hold in eAtTarget before the player takes damage and the camera pulls out.
    /// </summary>
    private float bossCutTimeLimit;

    /// <summary>
    /// Boss position captured when eTransFromBoss begins. The outro eases away from this snapshot,
    /// not from the live boss, which may have moved or been cleared.
    /// </summary>
    private Vector3 transFromBossStartPos;

    // Camera
    private Camera camera;
    /// <summary>
    /// Camera position and orthographic size captured by StartBossMode. The outro returns to
    /// cameraStartPosition, and Reset restores both if boss mode is still active.
    /// </summary>
    private Vector3 cameraStartPosition;
    private float cameraStartOrthographicSize;
    private float cameraEndOrthographicSize;
    private float cameraTransitionTime;
    /// <summary>
    /// Radius of the circle around the boss on which each shake end point lies.
    /// </summary>
    private float cameraShakeRadius;
    private float cameraShakeTotalTime;
    private float cameraShakeCurrentTime;
    private Vector3 cameraShakeEndPos;
    private Vector3 cameraShakeStartPos;
    /// <summary>
    /// Vertical drift added to shake end points, kept within cameraShakeRadius of the boss.
    /// cameraShakeYOffsetCurMovement is its signed step per shake, and zero means no direction has
    /// been chosen yet.
    /// </summary>
    private float cameraShakeYOffset;
    private float cameraShakeYOffsetMaxMovement;
    private float cameraShakeYOffsetCurMovement;
    private bool isCameraShaking;

    // Slow motion
    private float startTimeScale;
    /// <summary>
    /// Time.timeScale reached at the end of the intro. startTimeScale holds the value it lerps
    /// from.
    /// </summary>
    private float slowSpeed;
    private float speedTransitionTime;

    // Camera out of bounds
    private Bounds startCameraBounds;

    // Explosions
    private float cameraExplosionTransitionTime;
    /// <summary>
    /// Duration of the speed ramp back up after a kill. cameraExplosionTransitionTime is the base
    /// for the two camera phases of the explosion outro.
    /// </summary>
    private float slowExplosionTransitionTime;
    /// <summary>
    /// Set once a dead boss is exploded. It blocks a second explosion and stops ApplyDamage from
    /// hurting the player in that sequence.
    /// </summary>
    private bool bossWasKilled;

    // Prevent damage being done multiple times
    private bool damageWasDone;

    // Constructor
    public BossManager() {
        // Only boss_hit events are delivered to this object.
        StateMachine.MainInstance().RegisterEventDelegate("BossManager", this, new string[] { "boss_hit" });
        // Reset must run first because it assigns camera from Camera.main, which the bounds
        // calculation below reads.
        Reset();

        // Calculate camera bounds for no overclipping
        float maxWidth = (camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, 0, 0)).x - camera.transform.position.x) * 2.0f;
        float maxHeight = (camera.ScreenToWorldPoint(new Vector3(0, camera.pixelHeight, 0)).y - camera.transform.position.y) * 2.0f;
        startCameraBounds = new Bounds(camera.transform.position, new Vector3(maxWidth, maxHeight, 1.0f));
    }

    // Handle StateMachine Events
    bool ISMEventDelegate.OnPost(SMEvent ev) {
        // All three delivery paths end in OnEvent.
        return OnEvent(ev);
    }

    bool ISMEventDelegate.OnPostedEvent(SMEvent ev) {
        return OnEvent(ev);
    }

    bool ISMEventDelegate.OnBroadcaseEvent(SMEvent ev) {
        return OnEvent(ev);
    }

    public bool IsInBossMode {
        get {
            return this.isInBossMode;
        }
    }

    /// <summary>
    /// Returns everything to idle and reloads the default tuning values. The camera is restored
    /// only while isInBossMode is still true, and this must happen before cameraStartPosition is
    /// zeroed below.
    /// </summary>
    public void Reset() {
        if (isInBossMode && camera != null) {
            camera.transform.position = cameraStartPosition;
            camera.orthographicSize = cameraStartOrthographicSize;
        }

        cameraStartPosition = cameraShakeStartPos = cameraShakeEndPos = Vector3.zero;
        cameraStartOrthographicSize = 0.0f;

        // Time scale held during the close-up, a small fraction of normal speed.
        slowSpeed = 0.0125f;

        cameraTransitionTime = 0.5f;
        speedTransitionTime = 0.5f;

        cameraEndOrthographicSize = 0.3f;

        cameraShakeRadius = 0.045f;
        cameraShakeTotalTime = 0.075f;
        cameraShakeCurrentTime = 0.0f;

        cameraShakeYOffset = 0.0f;
        cameraShakeYOffsetMaxMovement = 0.01f;
        cameraShakeYOffsetCurMovement = 0.0f;

        bossCutTimeLimit = 5.0f;

        // Explosion Variables
        cameraExplosionTransitionTime = 1.0f;
        slowExplosionTransitionTime = 0.6f;

        isCameraShaking = false;

        transFromBossStartPos = Vector3.zero;

        bossWasKilled = false;
        damageWasDone = false;

        bossTarget = null;
        isInBossMode = false;
        bossState = BossState.eNone;
        // Re-read on every reset, so the manager uses whatever Camera.main returns at that moment.
        camera = Camera.main;
        this.transitionTime = 0.0f;

        // Puts game speed and the physics step back to their starting values, undoing any slow
        // motion left from a sequence.
        Time.timeScale = BriskGame.Instance.InitialTimeScale;
        Time.fixedDeltaTime = BriskGame.Instance.InitialFixedDeltaTime;

        if (GameSystem.Instance != null && GameSystem.Instance.hudPanel != null) {
            GameSystem.Instance.hudPanel.EndBossMode();
        }
    }

    // Update
    public void Update(float dt) {
        // eNone has no case, so an idle manager leaves the camera and time scale alone.
        switch (bossState) {
            case BossState.eTransToBoss:
                this.transitionTime += dt;

                bool toBossDone = false;

                // Lerp camera towards boss and zoom
                float lTrans = Mathf.Clamp(cameraTransitionTime == 0.0f ? 1.0f : (transitionTime / cameraTransitionTime), 0.0f, 1.0f);
                toBossDone = lTrans == 1.0f;
                lTrans = Mathf.Sin(lTrans * Mathf.PI * 0.5f); 

                // Only x and y follow the boss; the camera keeps its own z.
                camera.transform.position = Vector3.Lerp(cameraStartPosition, new Vector3(bossTarget.Transform_Ref.position.x, bossTarget.Transform_Ref.position.y, camera.transform.position.z), lTrans);
                camera.orthographicSize = Mathf.Lerp(cameraStartOrthographicSize, cameraEndOrthographicSize, lTrans);

                // Keep camera in bounds
                FixCameraOutOfBounds();

                // Lerp speed down
                lTrans = Mathf.Clamp(speedTransitionTime == 0.0f ? 1.0f : (transitionTime / speedTransitionTime), 0.0f, 1.0f);
                toBossDone = toBossDone && lTrans == 1.0f;
                lTrans = Mathf.Sin(lTrans * Mathf.PI * 0.5f);

                Time.timeScale = Mathf.Lerp(startTimeScale, slowSpeed, lTrans);
                // Scaling the physics step with timeScale keeps the number of physics steps per
                // real second unchanged while the game slows.
                Time.fixedDeltaTime = Time.timeScale * BriskGame.Instance.InitialFixedDeltaTime;

                // toBoss done
                if (toBossDone) {
                    this.bossState = BossState.eAtTarget;
                    this.transitionTime = 0.0f;

                    ParticleEffectFactoryInterface.Instance.OnBeginSlowMotion();
                }

                break;

            case BossState.eAtTarget:
                this.transitionTime += dt;

                // A shake lasts cameraShakeTotalTime and moves the camera linearly to the computed
                // end point without returning.
                if (isCameraShaking) {
                    cameraShakeCurrentTime += dt;

                    float lShake = Mathf.Clamp(cameraShakeTotalTime == 0.0f ? 1.0f : (cameraShakeCurrentTime / cameraShakeTotalTime), 0.0f, 1.0f);
                    camera.transform.position = Vector3.Lerp(cameraShakeStartPos, cameraShakeEndPos, lShake);

                    // Keep camera in bounds
                    FixCameraOutOfBounds();

                    if (this.cameraShakeCurrentTime >= this.cameraShakeTotalTime) {
                        this.isCameraShaking = false;
                        this.cameraShakeCurrentTime = 0.0f;
                    }
                }

                // This'll only be valid once or not at all
                if (this.transitionTime >= bossCutTimeLimit) {
                    this.bossState = BossState.eTransFromBoss;

                    ApplyDamage();

                    // The outro eases away from this snapshot, so later boss movement does not
                    // drag the camera.
                    transFromBossStartPos = bossTarget.Transform_Ref.position;
                    this.transitionTime = 0.0f;
                }

                if (bossTarget != null && GameSystem.Instance != null && GameSystem.Instance.hudPanel != null) {
                    // The HUD gets two 0..1 fractions, boss health left and hold time left, each 0
                    // when its divisor is 0. For example, 2 s into a 5 s hold gives 1 - 2/5 = 0.6.
                    GameSystem.Instance.hudPanel.UpdateBossMode(bossTarget.InitialHitPoints == 0 ? 0.0f : Mathf.Clamp01(bossTarget.HitPoints / bossTarget.InitialHitPoints), bossCutTimeLimit == 0.0f ? 0.0f : Mathf.Clamp01(1.0f - (transitionTime / bossCutTimeLimit)));
                }

                break;

            case BossState.eTransFromBoss:
                this.transitionTime += dt;

                bool fromBossDone = false;

                // Boss trans out
                float lOut;
                // Without a kill, the camera eases straight back over cameraTransitionTime. It
                // moves from the boss snapshot to the start position and from the close-up size to
                // the game's initial size.
                if (!bossWasKilled) {
                    lOut = Mathf.Clamp(this.cameraTransitionTime == 0.0f ? 1.0f : (this.transitionTime / this.cameraTransitionTime), 0.0f, 1.0f);
                    fromBossDone = lOut == 1.0f;

                    lOut = Mathf.Sin(lOut * Mathf.PI * 0.5f);

                    this.camera.transform.position = Vector3.Lerp(new Vector3(transFromBossStartPos.x, transFromBossStartPos.y, camera.transform.position.z), cameraStartPosition, lOut);
                    this.camera.orthographicSize = Mathf.Lerp(cameraEndOrthographicSize, BriskGame.Instance.InitialCameraOrthoSize, lOut);
                }
                else {
                    // A kill gets a two-phase pull-out, each phase lasting
                    // cameraExplosionTransitionTime * 0.6, which is 0.6 s with the defaults.
                    float zoomOutMult = 0.6f;
                    lOut = Mathf.Clamp(cameraExplosionTransitionTime * zoomOutMult == 0.0f ? 1.0f : (transitionTime / (cameraExplosionTransitionTime * zoomOutMult)), 0.0f, 1.0f);

                    Vector3 pos1 = new Vector3(transFromBossStartPos.x, transFromBossStartPos.y, camera.transform.position.z);
                    // pos2 is halfway between the boss snapshot and the start position.
                    Vector3 pos2 = pos1 + (cameraStartPosition - pos1) * 0.5f;

                    if (lOut < 1) {
                        // This curve is 0 at lOut = 0 and reaches 1 as lOut reaches 1, but swings
                        // past 1 in between. At lOut = 0.5 it is (sin(0.805) * 0.5^2.2 + 0.5) *
                        // 1.6, about 1.05, just beyond pos2.
                        lOut = (Mathf.Sin(lOut * Mathf.PI * (0.2f + 2.5f * lOut * lOut * lOut)) * Mathf.Pow(1.0f - lOut, 2.2f) + lOut) * (1.0f + (1.2f * (1.0f - lOut)));

                        camera.transform.position = pos1 + (pos2 - pos1) * lOut;
                        camera.orthographicSize = cameraEndOrthographicSize + (BriskGame.Instance.InitialCameraOrthoSize * zoomOutMult - cameraEndOrthographicSize) * lOut;
                    }
                    else {
                        // The second phase times itself from the end of the first and eases with
                        // smoothstep. It goes from pos2 and 60% of the initial size back to the
                        // start position and full size, and only this phase can finish the outro.
                        lOut = Mathf.Clamp(cameraExplosionTransitionTime * zoomOutMult == 0.0f ? 1.0f : ((transitionTime - cameraExplosionTransitionTime * zoomOutMult) / (cameraExplosionTransitionTime * zoomOutMult)), 0.0f, 1.0f);
                        fromBossDone = lOut == 1.0f;

                        lOut = lOut * lOut * (3.0f - 2.0f * lOut);

                        camera.transform.position = Vector3.Lerp(pos2, cameraStartPosition, lOut);
                        camera.orthographicSize = Mathf.Lerp(BriskGame.Instance.InitialCameraOrthoSize * zoomOutMult, BriskGame.Instance.InitialCameraOrthoSize, lOut);
                    }
                }

                // Keep camera in bounds
                FixCameraOutOfBounds();

                // Lerp speed up
                if (!bossWasKilled) {
                    // Speed returns over speedTransitionTime normally, or
                    // slowExplosionTransitionTime after a kill. It ramps from slowSpeed even if
                    // the intro had not yet reached it.
                    lOut = Mathf.Clamp(this.speedTransitionTime == 0.0f ? 1.0f : (this.transitionTime / this.speedTransitionTime), 0.0f, 1.0f);
                }
                else {
                    lOut = Mathf.Clamp(slowExplosionTransitionTime == 0.0f ? 1.0f : (transitionTime / slowExplosionTransitionTime), 0.0f, 1.0f);
                }

                // The outro ends only when both the camera and the speed ramp have finished.
                fromBossDone = fromBossDone && lOut == 1.0f;
                
                lOut = Mathf.Sin(lOut * Mathf.PI * 0.5f);

                Time.timeScale = Mathf.Lerp(slowSpeed, BriskGame.Instance.InitialTimeScale, lOut);
                Time.fixedDeltaTime = Time.timeScale * BriskGame.Instance.InitialFixedDeltaTime;

                if (fromBossDone) {
                    EndBossMode();
                }

                break;
        }
    }

    /// <summary>
    /// Begins a sequence for a live boss. It records the camera state and time scale to return to,
    /// and marks the target so HandleBossCut never starts a second sequence for it.
    /// </summary>
    private void StartBossMode(Target target) {
        if (target == null) {
            return;
        }

        this.isInBossMode = true;
        // A kill outside boss mode left this set; the new sequence starts without it.
        this.bossWasKilled = false;
        target.wasInBossMode = true;

        this.bossTarget = target;
        target.SwitchState(Target.TargetStates.eBossHit);
        this.bossState = BossState.eTransToBoss;

        // These snapshots are the start of the intro lerp and the end of the outro return.
        this.cameraStartPosition = camera.transform.position;
        this.cameraStartOrthographicSize = this.camera.orthographicSize;
        this.transitionTime = 0.0f;

        this.startTimeScale = Time.timeScale;

        // Force-gauge slow motion is ended after startTimeScale has already been read.
        if (BriskGame.Instance.cutManager != null && BriskGame.Instance.cutManager.forceGauge != null) {
            BriskGame.Instance.cutManager.forceGauge.EndSlowMotion();
        }

        if (GameSystem.Instance != null && GameSystem.Instance.hudPanel != null) {
            GameSystem.Instance.hudPanel.StartBossMode();
        }
    }

    /// <summary>
    /// Hurts the player at most once per sequence, and not at all once the boss was killed. The
    /// hold timeout and EndBossMode both call it; damageWasDone turns the second call into a no-op
    /// until Reset clears it.
    /// </summary>
    public void ApplyDamage() {
        if (!bossWasKilled && !damageWasDone) {
            GameSystem.Instance.hudPanel.RemoveHealth();
       
            ParticleEffectFactoryInterface.Instance.InstantiatePfx("Boss_Attack", "player_hurt");

            AudioManager.Play("player_hurt", 0.85f);

            this.damageWasDone = true;
        }
    }

    /// <summary>
    /// ApplyDamage does nothing here if the timeout already hurt the player or the boss was killed.
    /// Reset then runs while isInBossMode is still true, so the camera returns to its recorded
    /// start before the flag clears.
    /// </summary>
    private void EndBossMode() {
        ApplyDamage();

        // A living boss that is not already falling is dropped.
        if (bossTarget != null && !bossTarget.IsDead() && this.bossTarget.targetState != Target.TargetStates.eFalling) {
            bossTarget.SwitchState(Target.TargetStates.eFalling);
        }

        Reset();

        ParticleEffectFactoryInterface.Instance.OnEndSlowMotion();
    }

    /// <summary>
    /// A first hit on a live boss that has never had a sequence starts one. Later hits on the
    /// current boss explode it if it is now dead, or otherwise shake the camera. While a sequence
    /// runs, hits on other bosses are ignored.
    /// </summary>
    private void HandleBossCut(Target target) {
        if (target == null || !target.isBoss) {
            return;
        }

        if (!isInBossMode && !target.IsDead() && !target.wasInBossMode) {
            StartBossMode(target);
        }
        else if (!isInBossMode || target == bossTarget) {
            // Target dead and boss hit - explode it!
            if (!bossWasKilled && target.IsDead()) {
                // Outside boss mode any dead boss can explode; inside, only before the outro has
                // started.
                if (!isInBossMode || (bossState == BossState.eAtTarget || bossState == BossState.eTransToBoss)) {
                    target.targetModel.ExplodeModel(0.5f, 1.0f, target.Transform_Ref.position, target.targetModel.GetBounds().extents.magnitude);
                    // Outside boss mode this stays set until StartBossMode or Reset clears it, and
                    // meanwhile no other dead boss explodes through this branch.
                    bossWasKilled = true;

                    if (isInBossMode) {
                        if (bossState == BossState.eTransToBoss) {
                            // A kill during the intro scores as if no hold time had passed, so the
                            // point text gets the full fraction 1.
                            this.transitionTime = 0.0f;
                        }

                        bossState = BossState.eTransFromBoss;

                        transFromBossStartPos = bossTarget.Transform_Ref.position;
                    }
                    else {
                        // Outside boss mode the timer is set to the limit, so the point text below
                        // gets 1 - 5/5 = 0.
                        this.transitionTime = bossCutTimeLimit;
                    }

                    // The fraction is the share of hold time still left; a kill 2 s into a 5 s
                    // hold gives 0.6.
                    BriskGame.Instance.cutManager.CreateBossPointText(target, 1.0f - Mathf.Clamp01(bossCutTimeLimit != 0.0f ? transitionTime / bossCutTimeLimit : 1.0f));

                    // Restarts the clock for the outro, which Update times from zero.
                    this.transitionTime = 0.0f;

                    return;
                }
            }

            // But target not dead and boss hit - CAMERA SHAKE!!
            if (!target.IsDead() && bossState == BossState.eAtTarget && !isCameraShaking) {
                this.isCameraShaking = true;
                this.cameraShakeCurrentTime = 0.0f;
                this.cameraShakeStartPos = camera.transform.position;
                this.cameraShakeEndPos = CalculateCameraShakeEndPosition();
            }
        }
    }

    /// <summary>
    /// Picks a point on a circle of cameraShakeRadius around the boss, within 15 degrees of
    /// horizontal, on the far side of the boss from the camera. It then nudges the point vertically
    /// by a drifting offset. With no boss it returns the origin.
    /// </summary>
    private Vector3 CalculateCameraShakeEndPosition() {
        Vector3 newEndPosition = new Vector3(0.0f, 0.0f, 0.0f);

        if (bossTarget == null) {
            return newEndPosition;
        }

        float arc = 15.0f; // (inclusive) Can't have too big a number or the cut won't seem like a hit

        // 0 is right and direction is clockwise
        float shakeAngle = Random.Range(0.0f - arc, 0.0f + arc); // Min and Max
        if (bossTarget.Transform_Ref.position.x < camera.transform.position.x) {
            shakeAngle += 180.0f;
        }
        shakeAngle *= Mathf.Deg2Rad;

        // Find and return shake end position
        newEndPosition.x = bossTarget.Transform_Ref.position.x + cameraShakeRadius * Mathf.Cos(shakeAngle);
        newEndPosition.y = bossTarget.Transform_Ref.position.y + cameraShakeRadius * Mathf.Sin(shakeAngle);

        newEndPosition.z = camera.transform.position.z;

        // The first shake of a sequence picks the drift direction at random, and Reset zeroes it
        // again.
        if (cameraShakeYOffsetCurMovement == 0.0f) {
            cameraShakeYOffsetCurMovement = Random.Range(0, 2) == 0 ? cameraShakeYOffsetMaxMovement : -cameraShakeYOffsetMaxMovement; 
        }

        // If the drifted point would sit more than cameraShakeRadius above or below the boss, the
        // step is undone and the drift reverses. For example, offset 0.03, step +0.01 and a sine
        // part of 0.008 give 0.048 > 0.045, so the offset returns to 0.03 and the next step is
        // -0.01.
        cameraShakeYOffset += cameraShakeYOffsetCurMovement;

        float distance = Mathf.Abs(bossTarget.Transform_Ref.position.y - (newEndPosition.y + cameraShakeYOffset));
        if (distance > cameraShakeRadius) {
            cameraShakeYOffset -= cameraShakeYOffsetCurMovement;
            cameraShakeYOffsetCurMovement = -cameraShakeYOffsetCurMovement;
        }

        distance = Mathf.Abs(bossTarget.Transform_Ref.position.y - (newEndPosition.y + cameraShakeYOffset));
        // If the point is still too far after undoing the step, the drift is dropped entirely.
        if (distance > cameraShakeRadius) {
            cameraShakeYOffset = 0.0f;
        }

        newEndPosition.y += cameraShakeYOffset;

        return newEndPosition;
    }

    /// <summary>
    /// Shifts the camera so its current view stays inside startCameraBounds. On each axis the left
    /// or bottom edge is checked first, so a view wider or taller than the start area is pushed
    /// back only on that side.
    /// </summary>
    public void FixCameraOutOfBounds() {
        // Calculate camera bounds but do it in the function to also work with dynamically changing it
        float maxWidth = (camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, 0)).x - camera.transform.position.x) * 2.0f;
        float maxHeight = (camera.ScreenToWorldPoint(new Vector3(camera.pixelWidth, camera.pixelHeight, 0)).y - camera.transform.position.y) * 2.0f;
        Bounds cameraBounds = new Bounds(camera.transform.position, new Vector3(maxWidth, maxHeight, 1.0f));

        Vector3 diff = Vector3.zero;
        // For example, start bounds spanning x -2..2 and a view 0.6 wide centred at 1.9 reach 2.2,
        // so diff.x is -0.2 and the view ends centred at 1.7.
        if (startCameraBounds.min.x > cameraBounds.min.x) {
            diff.x = startCameraBounds.min.x - cameraBounds.min.x;
        }
        else if (startCameraBounds.max.x < cameraBounds.max.x) {
            diff.x = startCameraBounds.max.x - cameraBounds.max.x;
        }

        if (startCameraBounds.min.y > cameraBounds.min.y) {
            diff.y = startCameraBounds.min.y - cameraBounds.min.y;
        }
        else if (startCameraBounds.max.y < cameraBounds.max.y) {
            diff.y = startCameraBounds.max.y - cameraBounds.max.y;
        }

        camera.transform.position += diff;
    }

    /// <summary>
    /// When the current boss leaves, the outro starts from its last position unless already
    /// running, and the target is dropped. The outro reads only the snapshot, and EndBossMode
    /// checks bossTarget for null.
    /// </summary>
    public void BossReachedOutOfBounds(Target target) {
        if (target != null && target == bossTarget) {
            if (bossState != BossState.eTransFromBoss) {
                transFromBossStartPos = bossTarget.Transform_Ref.position;
                transitionTime = 0.0f;
                bossState = BossState.eTransFromBoss;
            }
            
            bossTarget = null;
        }
    }

    #region StateMachineEvents
    private bool OnEvent(SMEvent ev) {
        switch (ev.EventName()) {
            case "boss_hit":
                // The event data is cast to Target; HandleBossCut ignores null and non-boss
                // targets.
                HandleBossCut((Target)ev.EventData());
                break;
        }

        // Returns false for every event.
        return false;
    }
    #endregion
}
