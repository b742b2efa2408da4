/*
 * Tracks a charge meter that AddCharge fills and GaugeButtonPressed spends; its owner ticks it
 * with Update(dt). Rewards are tiers keyed by chargeRequired, and the highest tier met sets the
 * multiplier and slow-motion length. At the top threshold a press starts a lightsaber toss. Below
 * it, a press launches eligible targets upward and bends Time.timeScale through launch-up,
 * ease-in, hold and ease-out, timed in real seconds. The gauge is emptied by spending it, by a
 * timeout with no new charge, or by configured miss and kill events.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------
public class ForceGauge
{
	//--------------
	public class GaugeReward
	{
		/// <summary>
		/// One tier: the charge needed to reach it, the total slow-motion length in real seconds
		/// counted from activation, and the multiplier reported while it runs.
		/// </summary>
		public float chargeRequired;
		public float rewardTimer;
		public float bonusMultiplier;
		
		public GaugeReward( int inChargeRequired, float inRewardTimer, float inBonusMultiplier )
		{
			chargeRequired = inChargeRequired;
			rewardTimer = inRewardTimer;
			bonusMultiplier = inBonusMultiplier;
		}
		
		public GaugeReward()
		{
			chargeRequired = rewardTimer = bonusMultiplier = 0;
		}
	}
	
	private float chargeInCurrentGauge;
	private float minChargeForReward;
	private float maxChargeForReward;
	
	private GaugeReward[] gaugeRewards;
	private int curRewardIndex;
	
	private bool emptyOnMiss;
	private bool emptyOnFriendlyKill;
	private bool emptyOnNonComboKill;
	
	private float emptyGaugeLifeTime;
	private float currentGaugeLifeTime;
	private bool updateHUD;
	
	private float slowSpeed;
	private float slowMoLaunchUpSpeed;
	private float slowMoLaunchUpTimeLength;
	private float easeInTime;
	private float easeOutTime;
	
	private bool isInSlowMo;
	public bool IsInSlowMo { get { return isInSlowMo; } }
	/// <summary>
	/// Real seconds since activation, and the real-time stamp of the last UpdateSlowMo tick;
	/// GetGaugeProgress combines them between ticks.
	/// </summary>
	private float curSlowMoTime;
	private float slowMoTimeStamp;
	private AudioSource forceActiveLoopSource;
	
	private GameObject gaugePFX;
	
	//--------------
	public ForceGauge()
	{
		InitializeBlank();
	}
	
	//--------------
	public ForceGauge( CutEditorData.ForceGaugeEditorData data )
	{
		if ( data == null )
		{
			InitializeBlank();
			return;
		}
		
		emptyOnMiss = data.emptyOnMiss;
		emptyOnFriendlyKill = data.emptyOnFriendlyKill;
		emptyOnNonComboKill = data.emptyOnNonComboKill;
		emptyGaugeLifeTime = data.emptyGaugeLifeTime;
		slowSpeed = data.slowTime;
		slowMoLaunchUpSpeed = 1.75f;
		easeInTime = data.easeInTime;
		easeOutTime = data.easeOutTime;
		
		isInSlowMo = false;
		curSlowMoTime = slowMoTimeStamp = 0.0f;
		
		updateHUD = true;
		
		// Clone copies the array only; its GaugeReward objects are shared with the editor data.
		gaugeRewards = (GaugeReward[])data.gaugeRewards.Clone();
		curRewardIndex = -1;
		
		// min and max are based off of force gauge reward change thresholds (think segments on the bar)
		if ( gaugeRewards.Length > 0 )
		{
			// Starting at the extremes lets the first reward set both. Thresholds 10, 20, 30 give
			// min 10, where the bar reads full, and max 30, the toss threshold; with no rewards
			// both are 0.
			minChargeForReward = float.MaxValue;
			maxChargeForReward = float.MinValue;
		}
		else
		{
			minChargeForReward = maxChargeForReward = 0.0f;
		}
		
		for ( int i = 0, l = gaugeRewards.Length; i < l; ++i )
		{
			GaugeReward reward = gaugeRewards[i];
			if ( minChargeForReward > reward.chargeRequired )
			{
				minChargeForReward = reward.chargeRequired;
			}
			
			if ( maxChargeForReward < reward.chargeRequired )
			{
				maxChargeForReward = reward.chargeRequired;
			}
		}
	}
	
	///----------------------------------------------
	private void InitializeBlank()
	{
		emptyGaugeLifeTime = currentGaugeLifeTime = slowSpeed = slowMoLaunchUpSpeed = slowMoLaunchUpTimeLength = easeInTime = easeOutTime = 0.0f;
		chargeInCurrentGauge = minChargeForReward = maxChargeForReward = 0.0f;
		
		gaugeRewards = new GaugeReward[0];
		emptyOnMiss = emptyOnFriendlyKill = emptyOnNonComboKill = false;
		updateHUD = true;
		isInSlowMo = false;
		curSlowMoTime = slowMoTimeStamp = 0.0f;
		
		curRewardIndex = -1;
		
		gaugePFX = null;
	}
	
	///----------------------------------------------
	public void ShutDown()
	{
		EndSlowMotion();
		
		if ( gaugePFX != null )
		{
			GameObject.Destroy( gaugePFX.gameObject );
			gaugePFX = null;
		}
	}
	
	///----------------------------------------------
	public void GameDidPause()
	{
		if ( forceActiveLoopSource != null )
		{
			forceActiveLoopSource.Pause();
		}
	}
	
	///----------------------------------------------
	public void GameDidUnpause()
	{
		if ( forceActiveLoopSource != null )
		{
			forceActiveLoopSource.Play();
		}
	}
	
	///----------------------------------------------
	public void Update( float dt )
	{
		if ( GameSystem.Instance == null )
		{
			return;
		}
		
		if ( UpdateGaugeLifeTime( dt ) )
		{
			EmptyGauge();
		}
		
		CheckInput();
		
		UpdateSlowMo();
		
		if ( updateHUD )
		{
			GameSystem.Instance.hudPanel.UpdateGauge();
			updateHUD = false;
		}
	}
	
	///----------------------------------------------
	private void CheckInput()
	{
	}
	
	///----------------------------------------------
	public void GaugeButtonPressed()
	{
		StartSlowMotion();
	}
	
	///----------------------------------------------
	private void UpdateSlowMo()
	{
		// In boss mode the clock is frozen but the stamp is not refreshed, so when boss mode ends
		// the next tick adds all the real time that passed.
		if ( !isInSlowMo || GameMode.CurrentGame.bossManager.IsInBossMode )
		{
			return;
		}
		
		float curTime = Time.realtimeSinceStartup;
		curSlowMoTime += ( curTime - slowMoTimeStamp );
		slowMoTimeStamp = curTime;
		
		// StartSlowMotion sets curRewardIndex along with isInSlowMo, and EndSlowMotion clears
		// both.
		GaugeReward currentGaugeReward = gaugeRewards[ curRewardIndex ];
		
		float timeScale = BriskGame.Instance.InitialTimeScale;
		bool sendPFXNotification = false;
		// During launch-up time runs faster at 1.75 while targets rise. rewardTimer counts from
		// activation, so a timer shorter than the launch ends slow motion here.
		if ( curSlowMoTime <= slowMoLaunchUpTimeLength )
		{
			timeScale = slowMoLaunchUpSpeed;
			
			if ( curSlowMoTime >= currentGaugeReward.rewardTimer )
			{
				EndSlowMotion();
				return;
			}
		}
		else if ( curSlowMoTime <= ( slowMoLaunchUpTimeLength + easeInTime ) )
		{
			// Ease-in lowers the scale linearly from InitialTimeScale to slowSpeed; 1 to 0.25 over
			// 0.5 s gives 0.625 halfway.
			timeScale = easeInTime != 0.0f ? timeScale - ( ( curSlowMoTime - slowMoLaunchUpTimeLength ) / easeInTime ) * ( timeScale - slowSpeed ) : slowSpeed;
		}
		else if ( curSlowMoTime >= ( currentGaugeReward.rewardTimer - easeOutTime ) )
		{
			if ( curSlowMoTime >= currentGaugeReward.rewardTimer )
			{
				EndSlowMotion();
				return;
			}
			
			// Ease-out raises it linearly back to InitialTimeScale over the last easeOutTime
			// seconds before rewardTimer.
			timeScale = easeOutTime != 0.0f ? slowSpeed + ( ( BriskGame.Instance.InitialTimeScale - slowSpeed ) * ( ( curSlowMoTime - ( currentGaugeReward.rewardTimer - easeOutTime ) ) / easeOutTime ) ) : BriskGame.Instance.InitialTimeScale;
		}
		else
		{
			// Hold phase; the particle notification goes out on every tick spent here.
			timeScale = slowSpeed;
			sendPFXNotification = true;
		}
		
		Time.timeScale = timeScale;
		// Scaling the physics step with time scale keeps the number of physics steps per real
		// second the same as at normal speed.
		Time.fixedDeltaTime = timeScale * BriskGame.Instance.InitialFixedDeltaTime;
		updateHUD = true;
		
		if ( sendPFXNotification )
		{
			ParticleEffectFactoryInterface.Instance.OnBeginSlowMotion();
		}
	}
	
	///----------------------------------------------
	private void StartActiveTargetsToSlowMoPos( float yEndPos )
	{
		slowMoLaunchUpTimeLength = 0.0f;
		
		List< Target > targets = GameFactory.Instance.activeTargets;
		Target currTarget = null;
		
		for ( int i = 0; i < targets.Count; ++i )
		{
			currTarget = targets[i];
			// Skips missing, dead or boss-hit targets, targets without a non-kinematic rigidbody,
			// and targets whose isDark equals the current game's.
			if ( currTarget == null || currTarget.IsDead() || currTarget.targetState == Target.TargetStates.eBossHit || currTarget.Rigidbody_Ref == null || currTarget.Rigidbody_Ref.isKinematic || currTarget.isDark == GameMode.CurrentGame.isDark )
			{
				continue;
			}
			
			Rigidbody rigidbody = currTarget.Rigidbody_Ref;
			// From v² = 2·|g|·Δy, the upward speed that brings the target to rest at yEnd. With
			// g.y −9.81, y −1 and yEnd 0.45, v² ≈ 28.45 and v ≈ 5.33.
			float velocity = -2 * Physics.gravity.y * ( yEndPos - currTarget.Transform_Ref.position.y );
			if ( velocity > 0 )
			{
				velocity = Mathf.Sqrt( velocity );
				rigidbody.velocity = new Vector3( 0, 0, rigidbody.velocity.z );
				// After x and y velocity are zeroed, the impulse m·(v − vy) sets vertical velocity
				// to exactly v; z velocity is kept.
				rigidbody.AddForce( new Vector3( 0, rigidbody.mass * ( velocity - rigidbody.velocity.y ), 0 ), ForceMode.Impulse );
				// Half the time to apex, v/|g|: 0.544 s in the example, halved to 0.272 s. The
				// largest value over launched targets becomes the launch-up length.
				float slowTime = Mathf.Abs( velocity / Physics.gravity.y ) * 0.5f;
			
				if ( slowTime > slowMoLaunchUpTimeLength)
				{
					slowMoLaunchUpTimeLength = slowTime;
				}
			}
			else
			{
				// Targets at or above yEnd only lose their x velocity.
				rigidbody.velocity = new Vector3( 0, rigidbody.velocity.y, rigidbody.velocity.z );
			}
		}
	}
	
	///----------------------------------------------
	private void StartSlowMotion()
	{
		if ( isInSlowMo )
		{
			return;
		}
		
		// The tier is read before EmptyGauge zeroes the charge it depends on. −1 means no tier was
		// reached, which includes an empty reward list.
		int gaugeRewardIndex = GetCurrentRewardIndex();
		if ( gaugeRewardIndex == -1 )
		{
			return;
		}
		
		if ( gaugeRewardIndex >= 0 && gaugeRewards[ gaugeRewardIndex ] != null )
		{
			Analytics.LogPlayerEvent( AnalyticKeys.EventID.FORCE_GAUGE_USAGE, "force_gauge", gaugeRewards[ gaugeRewardIndex ].bonusMultiplier.ToString() );
			BriskGame.Instance.AddForceCount( );
		}
		
		GameSystem.Instance.hudPanel.ForceGaugeUsed();
		
		bool maxed = IsCurrentRewardMaxed();
		
		if ( maxed ) // time to toss!
		{
			// If BeginToss returns false, the charge is kept.
			if ( LightSaber.Instance.BeginToss() )
				EmptyGauge();			// just empties the gauge, doesn't impact hud. Above HUDPanel.ForceGaugeUsed sets the bar and the multiplier
		}
		else // like a true force-slow
		{		
			AudioSource audioSource = AudioManager.Play( "force_slow_activate" );
			// The loop sound starts only when the activation sound played. It is kept so pause,
			// unpause and EndSlowMotion can control it.
			if ( audioSource != null )
			{
				forceActiveLoopSource = AudioManager.Play( "force_slow_loop", 0.0f, false );
				if ( forceActiveLoopSource != null )
				{
					forceActiveLoopSource.loop = true;
				}
			}
			
			Debug.Log ( "START SLOW MOTION" );
			isInSlowMo = true;
			curSlowMoTime = 0.0f;
			slowMoTimeStamp = Time.realtimeSinceStartup;
			// UpdateSlowMo, GetCurrentMultiplier and GetGaugeProgress read the active tier from
			// this index until EndSlowMotion sets it back to −1.
			curRewardIndex = gaugeRewardIndex;
			EmptyGauge();
			
			// Recomputes slowMoLaunchUpTimeLength for this activation before the first
			// UpdateSlowMo tick.
			StartActiveTargetsToSlowMoPos( 0.45f );
			
			if ( gaugePFX != null )
			{
				GameObject.Destroy( gaugePFX.gameObject );
				gaugePFX = null;
			}
		}
	}
	
	///----------------------------------------------
	public void EndSlowMotion()
	{
		// Returns at once when not in slow motion, so ShutDown can call it without checking.
		if ( !isInSlowMo )
		{
			return;
		}
		
		AudioManager.Play( "force_deactivate" );
		if ( forceActiveLoopSource != null )
		{
			AudioManager.OnClipCompleted( forceActiveLoopSource );
			forceActiveLoopSource = null;
		}
		
		Debug.Log ( "END SLOW MOTION" );
		isInSlowMo = false;
		curSlowMoTime = slowMoTimeStamp = 0.0f;
		curRewardIndex = -1;
		Time.timeScale = BriskGame.Instance.InitialTimeScale;
		Time.fixedDeltaTime = BriskGame.Instance.InitialFixedDeltaTime;
		
		updateHUD = true;
		
		ParticleEffectFactoryInterface.Instance.OnEndSlowMotion();
	}
	
	///----------------------------------------------
	private bool IsCurrentRewardMaxed()
	{
		return chargeInCurrentGauge >= maxChargeForReward;
	}
	
	///----------------------------------------------
	private int GetCurrentRewardIndex()
	{
		// Scans from the last tier down and returns the first one met; with ascending thresholds
		// this is the highest reached. Thresholds 10, 20, 30 with charge 25 give index 1.
		for ( int i = gaugeRewards.Length - 1; i >= 0; --i )
		{
			if ( gaugeRewards[i].chargeRequired <= chargeInCurrentGauge )
			{
				return i;
			}
		}
		
		return -1;
	}
	
	///----------------------------------------------
	private bool UpdateGaugeLifeTime( float dt )
	{
		// The timer runs only while there is charge and a timeout is set. AddCharge resets it, so
		// the gauge empties after emptyGaugeLifeTime of dt with no new charge.
		if ( chargeInCurrentGauge > 0.0f && emptyGaugeLifeTime > 0.0f )
		{
			currentGaugeLifeTime += dt;
			if ( currentGaugeLifeTime >= emptyGaugeLifeTime )
			{
				currentGaugeLifeTime = 0.0f;
				return true;
			}
		}
		
		return false;
	}
	
	///----------------------------------------------
	public void AddCharge( float chargeAmount )
	{
		// Charge earned during slow motion is discarded.
		if ( isInSlowMo )
		{
			return;
		}
		
		bool firstCharge = chargeInCurrentGauge == 0.0f;
		bool firstReward = chargeInCurrentGauge < minChargeForReward;
		chargeInCurrentGauge += chargeAmount;
		currentGaugeLifeTime = 0.0f;
		updateHUD = true;
		
		// The light gauge's position anchors the effects in both light and dark games.
		Transform gaugeTransform = GameSystem.Instance.hudPanel.LightForceGaugeEmpty.transform;
		
		string gaugeName;
		string fullGaugeName;
		string fullGaugePulseName;
		if ( GameMode.CurrentGame.isDark )
		{
			gaugeName = "gauge_sith";
			fullGaugeName = "gauge_full_sith";
			fullGaugePulseName = "gauge_full_pulse_sith";
		}
		else
		{
			gaugeName = "gauge";
			fullGaugeName = "gauge_full";
			fullGaugePulseName = "gauge_full_pulse";
		}
		
		// With thresholds 10, 20, 30, going from 5 to 12 fires the tutorial event once. Each
		// charge that lands between 10 and 30 plays the full sound and effect; landing above 30
		// plays neither.
		if ( chargeInCurrentGauge >= minChargeForReward )
		{
			if ( firstReward )
			{
				StateMachine sm = StateMachine.MainInstance();
				SMEvent evt = sm.CreateEvent( "tutorial_trigger", TutorialManager.TutorialTriggerIDs.eGaugeFull );
				sm.PostEvent( evt, "Tutorial" );
				GameSystem.Instance.hudPanel.GaugeReachedFirstReward();
			}
			
			// An existing gauge effect is swapped for the pulse unless its name already matches;
			// when there is none, no pulse is created here.
			if ( gaugePFX != null && gaugePFX.name.Equals( fullGaugePulseName ) == false )
			{
				GameObject.Destroy( gaugePFX.gameObject );
				gaugePFX = ParticleEffectFactoryInterface.Instance.InstantiatePfx( fullGaugePulseName, gaugeTransform.position + new Vector3( 0.0f, 0.0f, 1.0f ) );
			}
			
			if ( chargeInCurrentGauge <= maxChargeForReward )
			{
				AudioManager.Play( "force_meter_full" );
				ParticleEffectFactoryInterface.Instance.InstantiatePfx( fullGaugeName, gaugeTransform.position + new Vector3( 0.0f, 0.0f, 1.0f ) );
			}
		}
		else if ( firstCharge )
		{
			// Only a first charge that stays below the first threshold creates the base gauge
			// effect.
			if ( gaugePFX != null )
			{
				GameObject.Destroy( gaugePFX.gameObject );
				gaugePFX = null;
			}
			
			gaugePFX = ParticleEffectFactoryInterface.Instance.InstantiatePfx( gaugeName, (string)null );
			
			if ( gaugePFX != null )
			{
				gaugePFX.transform.position = gaugeTransform.position + new Vector3( 0.0f, 0.0f, 1.0f );
			}
		}
	}
	
	///----------------------------------------------
	public void HandleMiss()
	{
		if ( emptyOnMiss )
		{
			EmptyGauge();
		}
	}
	
	///----------------------------------------------
	public void HandleFriendlyKill()
	{
		if ( emptyOnFriendlyKill )
		{
			EmptyGauge();
		}
	}
	
	///----------------------------------------------
	public void HandleNonComboKill()
	{
		if ( emptyOnNonComboKill )
		{
			EmptyGauge();
		}
	}
	
	///----------------------------------------------
	private void EmptyGauge()
	{
		chargeInCurrentGauge = 0.0f;
		updateHUD = true;
		GameSystem.Instance.hudPanel.ForceGaugeEmpty();
	
		if ( gaugePFX != null )
		{
			GameObject.Destroy( gaugePFX.gameObject );
			gaugePFX = null;
		}
	}
	
	///----------------------------------------------
	public float GetCurrentMultiplier()
	{
		// Outside slow motion curRewardIndex is −1, so this returns 1; the toss path never sets
		// it.
		if ( curRewardIndex < 0 || gaugeRewards[ curRewardIndex ] == null )
		{
			return 1.0f;
		}
		
		return gaugeRewards[ curRewardIndex ].bonusMultiplier;
	}
	
	///----------------------------------------------
	public float GetMaxMultiplier()
	{
		float multiplier = 1.0f;
		
		// Temporarily sets the charge to the top threshold to reuse GetCurrentRewardIndex, then
		// restores it.
		float tempCharge = chargeInCurrentGauge;
		chargeInCurrentGauge = maxChargeForReward;
		
		int rewardIndex = GetCurrentRewardIndex();
		if ( rewardIndex >= 0 )
		{
			multiplier = gaugeRewards[ rewardIndex ].bonusMultiplier;
		}
		
		chargeInCurrentGauge = tempCharge;
		return multiplier;
	}
	
	///----------------------------------------------
	public float GetChargeAtFull()
	{
		return maxChargeForReward;
	}
	
	///----------------------------------------------
	public void GetGaugeProgress( ref float gaugePercent, ref float multiplier )
	{
		if ( isInSlowMo )
		{
			// The time since the stamp is counted here only; UpdateSlowMo adds it to the clock.
			float slowMoTime = curSlowMoTime + ( Time.realtimeSinceStartup - slowMoTimeStamp );
			
			GaugeReward currentGaugeReward = gaugeRewards[ curRewardIndex ];
			// The bar shows the share of the tier's time left: rewardTimer 4 with 1 s elapsed
			// gives 0.75.
			gaugePercent = Mathf.Clamp( currentGaugeReward.rewardTimer != 0.0f ? ( currentGaugeReward.rewardTimer - slowMoTime ) / currentGaugeReward.rewardTimer : 0.0f, 0.0f, 1.0f );
			multiplier = GetCurrentMultiplier();
		}
		else
		{
			// Outside slow motion the bar is full from the first threshold on, and the multiplier
			// is 0, not 1, while no tier is met.
			gaugePercent = Mathf.Clamp( minChargeForReward != 0.0f ? chargeInCurrentGauge / minChargeForReward : 0.0f, 0.0f, 1.0f );
			int gaugeRewardIndex = GetCurrentRewardIndex();
			multiplier = ( gaugeRewardIndex >= 0 && gaugeRewards[ gaugeRewardIndex ] != null ) ? gaugeRewards[ gaugeRewardIndex ].bonusMultiplier : 0.0f;
		}
	}
}
