/// <summary>
/// A countdown split for display (see TimerUtility.GetTimeRemaining): days, hours, minutes and
/// seconds as two digit strings, and the whole time left in seconds (negative once passed).
/// </summary>
public class TimeStamp
{
    public string days = "00";
    public string hours = "00";
    public string minutes = "00";
    public string seconds = "00";
    public int timeRemaining;
}
