/// <summary>
/// The curve of a tween (see AnimateProperty.GetFunction for the Ease function each one maps to).
/// </summary>
public enum EaseType
{
    Quadratic,
    Cubic,
    Quartic,
    Quintic,
    Exponential,
    Circular,
    Sine,
    OverAndBack,
    Elastic,
    Bouncy,
}
