/*
 * Ties this achievement to the PERFECTLAUNCH event type via the inherited mEventType.
 */
using UnityEngine;

public class PerfectLaunchAchivement : BaseAchievement {
	// Use this for initialization
	public PerfectLaunchAchivement() {
        mEventType = AchievementEvent.AcievementEventType.PERFECTLAUNCH;
	}
}
