/*
 * Plain data record that pairs an achievement event type with an integer argument; a new instance
 * starts as INVALID with argument 0.
 */
using UnityEngine;

public class AchievementEvent {
    public enum AcievementEventType {
        INVALID = 0, // default
        ONLINEWIN,
        BLADELEVEL,
        BURSTOPPONENT,
        UNLOCKVARIANT,
        SCANBLADE,
        COMPLETETOURNAMENT,
        PERFECTLAUNCH,
        PERFECTSPIRITATTACK,
    };

    public AcievementEventType mType = AcievementEventType.INVALID;
    public int mArg = 0;
}
