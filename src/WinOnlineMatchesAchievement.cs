/*
 * Ties this achievement to the ONLINEWIN event type via the inherited mEventType.
 */
using UnityEngine;

public class WinOnlineMatchesAchievement : BaseAchievement {
	// Use this for initialization
	public WinOnlineMatchesAchievement() {
        mEventType = AchievementEvent.AcievementEventType.ONLINEWIN;
    }
}
