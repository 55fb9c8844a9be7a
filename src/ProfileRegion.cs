/// <summary>
/// Lists seven continental regions, numbered zero to six in declaration order.
/// </summary>
public enum ProfileRegion
{
    Antarctica, 
    NorthAmerica, 
    SouthAmerica, 
    Australia,
    Asia,
    Europe,
    Africa
}
