/*
 * Ties this achievement to the PERFECTSPIRITATTACK event type by setting the inherited mEventType.
 */
using UnityEngine;

public class PerfectSpiritAttackAchievement : BaseAchievement {
	// Use this for initialization
	public PerfectSpiritAttackAchievement() {
        mEventType = AchievementEvent.AcievementEventType.PERFECTSPIRITATTACK;
	}
}
