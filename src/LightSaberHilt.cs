/*
 * Plain data holder for a saber hilt: textures, blade color, shader names and an ambient sound
 * name set in the inspector, with no behavior.
 */
using UnityEngine;

public class LightSaberHilt : MonoBehaviour {

public Texture bladeTexture;
public Texture tipTexture;
public Texture trailTexture;
public Texture flareTexture;
public Color bladeColor = new Color (0.0f, 0.5f, 1.0f, 1.0f);
public string saberBladeShader = "Particles/Additive (Soft)";
public string saberTrailShader = "Shaders/AdditiveFade";
public string saberAmbientSoundName = "Hum";

}
