using UnityEngine;

public class BladeLevelAchievement : BaseAchievement {
	// Use this for initialization
	public BladeLevelAchievement() {
        // Binds this achievement to BLADELEVEL events through the inherited event type.
        mEventType = AchievementEvent.AcievementEventType.BLADELEVEL;
	}
	
}
