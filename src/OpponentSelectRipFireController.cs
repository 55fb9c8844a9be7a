/// <summary>
/// The rip fire display of the opponent builder: the same display as the blade room's, over the
/// opponent's disk and driver.
/// </summary>
public class OpponentSelectRipFireController : BladeRoomRipFireController
{
}
