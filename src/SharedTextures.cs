/*
 * Static slots for textures and materials shared across scenes; each starts null and stays null
 * until other code assigns it.
 */
using UnityEngine;
using MTools;

public
static class SharedTextures {

	#region Bio Bike
	public static Texture LightSideAvatarTexture = null;
	public static Texture DarkSideAvatarTexture = null;
	public static Texture MenuBackgroundTexture = null;
	public static Texture MenuLoadingTitleTexture = null;
	public static Texture GameLogoTexture = null;
	
	public static Material LightSideAvatarMaterial = null;
	public static Material DarkSideAvatarMaterial = null;
	#endregion
}
