/*
 * Ties this achievement to the UNLOCKVARIANT event type via the inherited mEventType.
 */
using UnityEngine;

public class UnlockVariantsAchievement : BaseAchievement {
	// Use this for initialization
	public UnlockVariantsAchievement() {
        mEventType = AchievementEvent.AcievementEventType.UNLOCKVARIANT;
	}
}
