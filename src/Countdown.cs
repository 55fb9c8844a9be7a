using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays the time until a period of time has expired
/// </summary>
public class Countdown : MonoBehaviour
{
    // The target DateTime
    private System.DateTime targetTime;

    // The display texts for each unit
    public Text days;
    public Text hours;
    public Text minutes;
    public Text seconds;

    /// <summary>
    /// Sets the target
    /// </summary>
    /// <param name="targetTime">The target to count down towards</param>
    public void SetTarget(System.DateTime targetTime)
    {
        this.targetTime = targetTime;
    }

	// Set up the display every frame
	void Update()
    {
        // If the target is in the past...
        if (this.targetTime < System.DateTime.Now)
        {
            // Once the target has passed, every unit shows "00" and never a negative value.
            days.text = hours.text = minutes.text = seconds.text = "00";
            return;
        }

        // Get the time remaining
        System.TimeSpan remaining = this.targetTime - System.DateTime.Now;

        // Display the units
        this.days.text = remaining.Days.ToString("00");
        this.hours.text = remaining.Hours.ToString("00");
        this.minutes.text = remaining.Minutes.ToString("00");
        this.seconds.text = remaining.Seconds.ToString("00");
	}
}
