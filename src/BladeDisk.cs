/// <summary>
/// The middle part of a blade (the disk) between the layer and the driver.
/// </summary>
public class BladeDisk : BladePart
{
}
