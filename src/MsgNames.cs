/// <summary>
/// Values of the props table's unlock columns, as TargetUnlockManager stores them.
/// </summary>
public class MsgNames
{
	// contentType (TargetUnlockManager.kCharacterType, kHiltType, kBGType)
	public enum TargetType
	{
		CHARACTER = 0,
		PROP = 1,
		BACKGROUND = 2,
	}

	// unlockCurrentState (TargetUnlockManager.UnlockType_Permanent, UnlockType_Temporary)
	public enum UnlockCurrentType
	{
		UNLOCK_VALID = 1,
		UNLOCK_TEMP_VALID = 3,
	}

	// unlockInitialType (TargetUnlockManager.UnlockType_EasterEgg)
	public enum UnlockInitalType
	{
		UNLOCK_EE = 2,
	}
}
