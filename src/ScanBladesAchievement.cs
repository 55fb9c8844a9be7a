using UnityEngine;

public class ScanBladesAchievement : BaseAchievement {
	// Use this for initialization
	public ScanBladesAchievement() {
        // Binds this achievement to SCANBLADE events through the inherited event type.
        mEventType = AchievementEvent.AcievementEventType.SCANBLADE;
	}
}
