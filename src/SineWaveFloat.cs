using UnityEngine;

/// <summary>
/// Bobs the object up and down on a sine wave about the height it was placed at. It runs on real
/// time, so it keeps moving while the game is paused; only the height is touched, so other code
/// may still move the object aside.
/// </summary>
public class SineWaveFloat : MonoBehaviour
{
	private const float cHeight = 0.1f;	// distance either side of the rest height
	private const float cPeriod = 2.0f;	// seconds for one wave

	private float mRestY;

	void Start()
	{
		mRestY = transform.localPosition.y;
	}

	void Update()
	{
		Vector3 pos = transform.localPosition;
		pos.y = mRestY + cHeight * Mathf.Sin(Time.realtimeSinceStartup * 2.0f * Mathf.PI / cPeriod);
		transform.localPosition = pos;
	}
}
