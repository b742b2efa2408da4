/// <summary>
/// Reads the unlock table from the prop database and copies each row's prefab name, unlock text and
/// completable flag into the Achievements singleton, keyed by the row's achievement id. The static
/// entry point builds a private instance and runs one pass over the rows; no state is kept between
/// calls.
/// </summary>
public class AchievementUnlocks
{
    private AchievementUnlocks()
    {
    }

    public static void UnlockAchievements()
    {
        AchievementUnlocks me = new AchievementUnlocks();
        me.UnlockAllValidAchievements();
    }

    private void UnlockAllValidAchievements()
    {
        PropDatabase.PropDatabase database = PropDatabase.PropDatabase.Instance;
        if (database.Tables() == null)
        {
            UnityEngine.Debug.Log("PropDatabase.PropDatabase.Instance.Tables == null");
            return;
        }

        // An empty table set ends the pass silently, unlike the null case above, which logs.
        if (database.Tables().count() < 1)
            return;

        MTools.MArray unlockAchievementTable = database.Table(PropDatabase.PropDatabase.UNLOCK_PROPS_TABLE_ID);
        if (unlockAchievementTable == null)
            return;

        // Read once so every row is compared against the same instant.
        long now = MTools.MTime.ConstantTimeStamp();

        Achievements achievements = Achievements.instance;

        for (int i = 0; i< unlockAchievementTable.count(); i++)
        {
            MTools.MObject[] row = (MTools.MObject[])unlockAchievementTable.objectAtIndex(i);
            MTools.MObject achievementId = row[PropDatabase.PropDatabase.UCI_ACHIEVEMENT_ID];
            if (achievementId == null)
                continue;

            int aid = achievementId.valueAsInt();

            MTools.MObject name = row[PropDatabase.PropDatabase.UCI_NAME];
            if (name.valueAsString() != null)
                achievements.SetAchievementPrefabToUnlock(aid, name.valueAsString());

            MTools.MObject text = row[PropDatabase.PropDatabase.UCI_UNLOCK_TEXT];
            if (text.valueAsString() != null)
                achievements.SetUnlockedText(aid, text.valueAsString());

            MTools.MObject dateOnly = row[PropDatabase.PropDatabase.UCI_ACHIEVEMENT_ACTIVE_DATE];
            // A null date leaves this row's completable flag unchanged, while an empty string
            // falls through and sets it to true.
            if (dateOnly.valueAsString() == null)
                continue;

            // Starts as true, so an empty date, or one whose parse throws (the exception is
            // swallowed), makes the achievement completable.
            bool result = true;
            try
            {
                if (!string.IsNullOrEmpty(dateOnly.valueAsString()))
                {
                    long dt = MTools.MTime.ParseForServerTime(dateOnly.valueAsString());
                    // The comparison is strict, so a date equal to now counts as not yet active.
                    if (dt < now)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (System.Exception) { }
            // else if no defined date, it is activated without timelimit.
            achievements.SetAchievementCanBeCompleted(aid, result);
        }
    }
}
