/// <summary>
/// How a store item or hilt stands for the player.
/// </summary>
public enum ItemStatus
{
	locked,
	unlocked,
	tempunlocked,
	easter_egg,
	easter_egg_unlocked,
}
