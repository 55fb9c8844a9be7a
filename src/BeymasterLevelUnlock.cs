/*
 * Describes what reaching a level unlocks: a category plus the ids granted in it. HasUnlockId
 * checks whether a given id is among them.
 */
using System.Collections.Generic;

public class BeymasterLevelUnlock
{
    public enum BeymasterUnlockType
    {
        Arena,
        IconSet,
        Skin
    }

    public int UnlockLevel;
    public BeymasterUnlockType UnlockType;
    public List<int> UnlockIdList;

    public BeymasterLevelUnlock(int unlockLevel, BeymasterUnlockType unlockType, List<int> unlockIdList)
    {
        UnlockLevel = unlockLevel;
        UnlockType = unlockType;
        // The list is stored by reference, so later changes made by the caller are seen here.
        UnlockIdList = unlockIdList;
    }

    public bool HasUnlockId(int id)
    {
        // This is a linear search that returns on the first match. A null list throws when
        // enumerated.
        foreach (int unlockId in UnlockIdList)
        {
            if (unlockId == id)
                return true;
        }

        return false;
    }
}
