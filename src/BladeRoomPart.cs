/// <summary>
/// The three parts of a blade as the blade room's input panels name them; the values are handed to
/// the panels' listeners as the event id.
/// </summary>
public class BladeRoomPart
{
    public enum BladeRoomPartID
    {
        TOP = BladeManager.BladePartType.TOP,
        MIDDLE = BladeManager.BladePartType.MIDDLE,
        BOTTOM = BladeManager.BladePartType.BOTTOM,
    }
}
