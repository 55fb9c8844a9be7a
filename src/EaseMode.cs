/// <summary>
/// Which end of a tween the curve eases: the start (In), the end (Out) or both (InOut).
/// </summary>
public enum EaseMode
{
    In,
    Out,
    InOut,
}
