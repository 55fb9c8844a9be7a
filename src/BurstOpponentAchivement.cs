/*
 * Ties this achievement to the BURSTOPPONENT event type through the inherited mEventType field.
 */
using UnityEngine;

public class BurstOpponentAchivement : BaseAchievement {
	// Use this for initialization
	public BurstOpponentAchivement() {
        mEventType = AchievementEvent.AcievementEventType.BURSTOPPONENT;
	}
}
