using UnityEngine;

/// <summary>
/// The player's saber, one per scene, reached through Instance. What the menu needs is in place:
/// the chosen hilt and showing or hiding the saber. Swipe input, cutting, the toss and hilt
/// loading come with the gameplay; the members they need are declared below with placeholder
/// bodies until then.
/// </summary>
public class LightSaber : MonoBehaviour
{
	public delegate void SaberCallback();

	private static LightSaber sInstance = null;

	public static LightSaber Instance
	{
		get { return sInstance; }
	}

	private string mCurrentHilt = null;

	// The name of the hilt prop the player has chosen.
	public string CurrentHilt
	{
		get { return mCurrentHilt; }
		set { mCurrentHilt = value; }
	}

	void Awake()
	{
		sInstance = this;
	}

	public static void Show(bool show)
	{
		sInstance.gameObject.SetActiveRecursively(show);
	}

	// Placeholders until the gameplay saber is written.

	public float kBladeLength;

	public static bool IsLoadPending
	{
		get { return false; }
	}

	public Vector2 SaberInputSlashVelocity
	{
		get { return Vector2.zero; }
	}

	public void OnLoadGameState()
	{
	}

	public void OnPause(SaberCallback done)
	{
		if (done != null)
		{
			done();
		}
	}

	public void OnResume(SaberCallback done)
	{
		if (done != null)
		{
			done();
		}
	}

	public void SetGaugeButton(GameObject button)
	{
	}

	public bool BeginToss()
	{
		return false;
	}

	public bool IsInToss()
	{
		return false;
	}

	public Bounds GetColliderBounds()
	{
		return new Bounds(transform.position, Vector3.zero);
	}

	public void StartCutDecal(Vector3 position)
	{
	}
}
