/// <summary>
/// Build switches for this build of the game.
/// </summary>
public static class UIPreferences
{
	// false starts straight into the game, with no menu.
	public static bool IsMenuEnabled = true;

	// The client build of a two-player match: no menu, and the player cannot quit a match.
	public static bool IsMenuForClient = false;

	// true hides code entry on iOS.
	public static bool IsUnlockIOS = false;

	// Test switches that unlock or show every store item; always off.
	public static readonly bool IsForceUnlockAll = false;
	public static readonly bool IsShowAllItems = false;
}
