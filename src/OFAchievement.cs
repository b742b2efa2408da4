/*
 * Holds an achievement's numeric id and whether it has been achieved.
 */
using UnityEngine;

public class OFAchievement
{
    public OFAchievement(int inID)
    {
        id = inID;
        hasBeenAchieved = false;
    }

    public bool hasBeenAchieved;
    public int id = -1;
}
