/*
 * Ties this achievement to the COMPLETETOURNAMENT event type by setting the inherited mEventType
 * field.
 */
using UnityEngine;

public class CompleteTournamentsAchievement : BaseAchievement {
	// Use this for initialization
	public CompleteTournamentsAchievement() {
        mEventType = AchievementEvent.AcievementEventType.COMPLETETOURNAMENT;
	}
	
}
