// Stand-in for the EZ GUI pointer record; only its kinds of input event are used.
public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		RELEASE,
		TAP
	}
}
