/*
 * The three progress stages of an achievement, with INACTIVE as the zero default.
 */
using UnityEngine;

public enum AchievementState {
    INACTIVE = 0,
    INPROGRESS,
    ACHIEVED,
}
