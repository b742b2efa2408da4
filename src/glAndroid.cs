/// <summary>
/// Texture compression formats an Android GPU may support; each one has its own content repo.
/// </summary>
public static class glAndroid
{
	public const int GL_FORMAT_PVRTC = 0;
	public const int GL_FORMAT_S3TC = 1;
	public const int GL_FORMAT_ATC = 2;
	public const int GL_FORMAT_GENERIC = 3;

	// The format this device's textures are fetched in: the uncompressed one, which every GPU
	// can use.
	public static int GL_GRAPHICS_FORMAT_ID = GL_FORMAT_GENERIC;
}
