using UnityEngine;

/// <summary>
/// The player's saber, one per scene, reached through Instance. While the finger (or mouse) is down
/// the hilt follows it at hiltDepth in front of the main camera, the blade reaching kBladeLength into
/// the scene, and the trigger box "collision" is stretched over the stretch of blade swept since the
/// last frame, so fast swipes still touch the targets they cross. The saber object itself stays at
/// the origin, because the WeaponTrail beside this script builds its mesh in world positions.
/// </summary>
public class LightSaber : MonoBehaviour
{
	public delegate void SaberCallback();

	// Each hilt is a no-load entry of this bundle, stored under its prop name.
	private const string kHiltBundle = "Hilts";
	private const float kBladeWidth = 0.5f;
	private const float kIgniteTime = 0.25f;		// real seconds to put the blade away or back
	private const float kCutDecalTime = 0.1f;
	private const float kTossTime = 2.0f;
	private const float kTossSpin = 720.0f;			// degrees per second

	public Transform hilt;			// moved to the pointer; the loaded hilt model is put under it
	public Transform blade;			// child of hilt along its z axis, scaled in z as it ignites
	public BoxCollider collision;	// a trigger on the LightSaber layer
	public Renderer cutDecal;
	public float hiltDepth = 5.0f;
	public int kBladeLength = 10;

	private static LightSaber sInstance = null;
	private static bool sLoadPending = false;

	private string mCurrentHilt = null;
	private string mRequestedHilt = null;
	private LightSaberHilt mHilt;
	private bool mHiltChanged;
	private AudioSource mHum;
	private WeaponTrail mTrail;
	private GameObject mGaugeButton;
	private Vector3 mBladeFullScale;

	private bool mPointerDown;
	private bool mIgnoreTouch;
	private bool mSlashing;
	private bool mTossing;
	private float mTossTime;
	private Vector3 mLastMid;
	private Vector2 mVelocity = Vector2.zero;
	private float mLastRealTime;
	private float mCutDecalEndTime;

	private float mBladeScale = 1.0f;
	private float mBladeTarget = 1.0f;
	private SaberCallback mBladeDone;

	public static LightSaber Instance
	{
		get { return sInstance; }
	}

	public static bool IsLoadPending
	{
		get { return sLoadPending; }
	}

	// The name of the hilt prop the player has chosen; it is loaded when the next round loads.
	public string CurrentHilt
	{
		get { return mCurrentHilt; }
		set { mCurrentHilt = value; }
	}

	// The pointer's velocity in world units per second, zero while it is up.
	public Vector2 SaberInputSlashVelocity
	{
		get { return mVelocity; }
	}

	void Awake()
	{
		sInstance = this;
		mTrail = GetComponent<WeaponTrail>();
		mBladeFullScale = blade.localScale;
		collision.isTrigger = true;
		collision.enabled = false;
		cutDecal.enabled = false;
		// Put away until a round shows it.
		gameObject.SetActiveRecursively(false);
	}

	void OnEnable()
	{
		mLastRealTime = Time.realtimeSinceStartup;
		mBladeScale = 0.0f;
		mBladeTarget = 1.0f;
		StartHum();
	}

	// A hidden saber is put away or back at once, so a waiting callback is not lost.
	void OnDisable()
	{
		EndSlash();
		if (mTossing)
		{
			EndToss();
		}
		mPointerDown = false;
		StopHum();
		mBladeScale = mBladeTarget;
		FinishBladeMove();
	}

	public static void Show(bool show)
	{
		sInstance.gameObject.SetActiveRecursively(show);
	}

	public void OnLoadGameState()
	{
		if (mCurrentHilt == mRequestedHilt)
		{
			return;
		}
		mRequestedHilt = mCurrentHilt;
		sLoadPending = true;
		Object asset = AssetManager.Instance.LoadAsset(kHiltBundle, mCurrentHilt, OnHiltLoaded);
		// Already loaded: the callback is not called.
		if (asset != null)
		{
			OnHiltLoaded(asset);
		}
	}

	private void OnHiltLoaded(Object asset)
	{
		sLoadPending = false;
		GameObject prefab = asset as GameObject;
		if (prefab == null)
		{
			Debug.LogWarning("LightSaber failed to load hilt " + mRequestedHilt);
			return;
		}
		if (mHilt != null)
		{
			Destroy(mHilt.gameObject);
		}
		GameObject hiltObject = (GameObject)Instantiate(prefab);
		hiltObject.transform.parent = hilt;
		hiltObject.transform.localPosition = Vector3.zero;
		hiltObject.transform.localRotation = Quaternion.identity;
		hiltObject.SetActiveRecursively(hilt.gameObject.active);
		mHilt = hiltObject.GetComponent<LightSaberHilt>();
		// Applied in Update: the trail has no renderer before its Start.
		mHiltChanged = true;
	}

	private void ApplyHilt()
	{
		mHiltChanged = false;
		Material bladeMaterial = new Material(Shader.Find(mHilt.saberBladeShader));
		bladeMaterial.mainTexture = mHilt.bladeTexture;
		bladeMaterial.SetColor("_TintColor", mHilt.bladeColor);
		blade.renderer.material = bladeMaterial;

		Material flareMaterial = new Material(bladeMaterial);
		flareMaterial.mainTexture = mHilt.flareTexture;
		cutDecal.material = flareMaterial;

		Material trailMaterial = new Material(Shader.Find(mHilt.saberTrailShader));
		trailMaterial.SetColor("_TintColor", mHilt.bladeColor);
		mTrail.SetMaterial(trailMaterial);
		mTrail.SetTexture(mHilt.trailTexture);

		StopHum();
		StartHum();
	}

	public void OnPause(SaberCallback done)
	{
		EndSlash();
		StopHum();
		MoveBlade(0.0f, done);
	}

	public void OnResume(SaberCallback done)
	{
		StartHum();
		MoveBlade(1.0f, done);
	}

	// A touch that lands on the gauge button presses the button, not the saber.
	public void SetGaugeButton(GameObject button)
	{
		mGaugeButton = button;
	}

	// Throws the spinning saber once round the screen. Refused while put away or already thrown.
	public bool BeginToss()
	{
		if (mTossing || !gameObject.active || mBladeTarget == 0.0f)
		{
			return false;
		}
		EndSlash();
		mTossing = true;
		mTossTime = 0.0f;
		mTrail.IsToss = true;
		mTrail.Emit(true);
		collision.enabled = true;
		return true;
	}

	public bool IsInToss()
	{
		return mTossing;
	}

	public Bounds GetColliderBounds()
	{
		return collision.bounds;
	}

	public void StartCutDecal(Vector3 position)
	{
		cutDecal.transform.position = position;
		cutDecal.enabled = true;
		mCutDecalEndTime = Time.realtimeSinceStartup + kCutDecalTime;
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float realDelta = now - mLastRealTime;
		mLastRealTime = now;

		if (mHiltChanged)
		{
			ApplyHilt();
		}
		if (mBladeScale != mBladeTarget)
		{
			mBladeScale = Mathf.Clamp01(mBladeScale + ((mBladeTarget > mBladeScale) ? realDelta : -realDelta) / kIgniteTime);
			blade.localScale = new Vector3(mBladeFullScale.x, mBladeFullScale.y, mBladeFullScale.z * mBladeScale);
			if (mBladeScale == mBladeTarget)
			{
				FinishBladeMove();
			}
		}
		if (cutDecal.enabled && now >= mCutDecalEndTime)
		{
			cutDecal.enabled = false;
		}

		if (mTossing)
		{
			UpdateToss(realDelta);
		}
		else
		{
			UpdateSlash(realDelta);
		}
		// Fed every frame, so the trail's points also expire while nothing is emitted.
		mTrail.DoUpdate(hilt.position, hilt.position + hilt.forward * kBladeLength);
	}

	private void UpdateSlash(float realDelta)
	{
		Vector3 screenPoint;
		if (!GetPointer(out screenPoint) || mBladeTarget == 0.0f)
		{
			mPointerDown = false;
			EndSlash();
			return;
		}
		if (!mPointerDown)
		{
			mPointerDown = true;
			mIgnoreTouch = IsOnGaugeButton(screenPoint);
		}
		if (mIgnoreTouch)
		{
			return;
		}

		Camera cam = Camera.main;
		Vector3 shank = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, hiltDepth));
		bool starting = !mSlashing;
		if (starting)
		{
			mSlashing = true;
			collision.enabled = true;
			mTrail.Emit(true);
		}
		SetBlade(shank, cam.transform.forward, cam.transform.up, starting, realDelta);
	}

	private void EndSlash()
	{
		if (!mSlashing)
		{
			return;
		}
		mSlashing = false;
		collision.enabled = false;
		mTrail.Emit(false);
		mVelocity = Vector2.zero;
	}

	// The saber circles the middle of the screen at the blade's mid depth, spinning in the screen
	// plane, so the blade sweeps most of the view. Game time drives it, so a pause holds it.
	private void UpdateToss(float realDelta)
	{
		bool starting = (mTossTime == 0.0f);
		mTossTime += Time.deltaTime;
		if (mTossTime >= kTossTime)
		{
			EndToss();
			return;
		}
		Camera cam = Camera.main;
		float angle = (mTossTime / kTossTime * 360.0f - 90.0f) * Mathf.Deg2Rad;
		Vector3 centre = cam.ScreenToWorldPoint(new Vector3((0.5f + 0.3f * Mathf.Cos(angle)) * cam.pixelWidth, (0.5f + 0.25f * Mathf.Sin(angle)) * cam.pixelHeight, hiltDepth + kBladeLength * 0.5f));
		Vector3 dir = Quaternion.AngleAxis(mTossTime * kTossSpin, cam.transform.forward) * cam.transform.up;
		SetBlade(centre - dir * (kBladeLength * 0.5f), dir, cam.transform.forward, starting, realDelta);
	}

	private void EndToss()
	{
		mTossing = false;
		mTrail.IsToss = false;
		mTrail.Emit(false);
		collision.enabled = false;
		mVelocity = Vector2.zero;
		// A finger still down starts a fresh touch.
		mPointerDown = false;
	}

	// Puts the hilt at shank with the blade along dir, and stretches the collision box across the
	// blade's path since the last frame.
	private void SetBlade(Vector3 shank, Vector3 dir, Vector3 up, bool starting, float realDelta)
	{
		hilt.position = shank;
		hilt.rotation = Quaternion.LookRotation(dir, up);

		Vector3 mid = shank + dir * (kBladeLength * 0.5f);
		if (starting)
		{
			mLastMid = mid;
		}
		Vector3 sweep = mid - mLastMid;
		mVelocity = starting ? Vector2.zero : (Vector2)(sweep / realDelta);
		Vector3 across = sweep - dir * Vector3.Dot(sweep, dir);
		if (across.magnitude > 0.001f)
		{
			up = Vector3.Cross(dir, across);
		}
		collision.transform.position = mLastMid + sweep * 0.5f;
		collision.transform.rotation = Quaternion.LookRotation(dir, up);
		collision.size = new Vector3(across.magnitude + kBladeWidth, kBladeWidth, kBladeLength);
		mLastMid = mid;
	}

	// The first finger, or the mouse where there is no touch screen.
	private static bool GetPointer(out Vector3 screenPoint)
	{
		if (Input.touchCount > 0)
		{
			screenPoint = Input.GetTouch(0).position;
			return true;
		}
		screenPoint = Input.mousePosition;
		return Input.GetMouseButton(0);
	}

	private bool IsOnGaugeButton(Vector3 screenPoint)
	{
		if (mGaugeButton == null || !mGaugeButton.active)
		{
			return false;
		}
		Vector3 p = GameObject.FindWithTag("GUICamera").camera.ScreenToWorldPoint(screenPoint);
		Bounds b = mGaugeButton.GetComponent<Collider>().bounds;
		return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
	}

	private void MoveBlade(float target, SaberCallback done)
	{
		mBladeTarget = target;
		mBladeDone = done;
		if (!gameObject.active)
		{
			mBladeScale = target;
		}
		if (mBladeScale == mBladeTarget)
		{
			FinishBladeMove();
		}
	}

	private void FinishBladeMove()
	{
		SaberCallback done = mBladeDone;
		mBladeDone = null;
		if (done != null)
		{
			done();
		}
	}

	private void StartHum()
	{
		if (mHum == null && mHilt != null && gameObject.active)
		{
			mHum = AudioManager.Play(mHilt.saberAmbientSoundName, 0.0f, false);
			if (mHum != null)
			{
				mHum.loop = true;
			}
		}
	}

	private void StopHum()
	{
		if (mHum != null)
		{
			AudioManager.OnClipCompleted(mHum);
			mHum = null;
		}
	}
}
