/*
 * Glow shown on a friendly target. SetIsDark picks the light or dark sprite, and each frame, when
 * rotSpeed is non-zero, the glow faces the camera and spins about its view axis.
 */
using UnityEngine;

public class TargetGlowImg : MonoBehaviour {
    public float rotSpeed;
    public PackedSprite lightSprite;
    public PackedSprite darkSprite;
    private float rotation = 0;

    /// <summary>
    /// Both sprites start hidden until SetIsDark picks one.
    /// </summary>
    private void Awake() {
        lightSprite.gameObject.SetActiveRecursively(false);
        darkSprite.gameObject.SetActiveRecursively(false);

    }

    public void SetIsDark(bool isDark) {
        lightSprite.gameObject.SetActiveRecursively(!isDark);
        darkSprite.gameObject.SetActiveRecursively(isDark);
    }

    private void Update() {
        ApplyRotation(Time.deltaTime);
    }

    public void ApplyRotation(float dt) {
        if(rotSpeed != 0) {
            rotation += 360*dt;
            rotation = rotation % 360;
        
            transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward,Vector3.up);
            transform.Rotate(Vector3.forward*-rotation);
        }
    }
}
