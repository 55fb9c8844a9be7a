/// <summary>
/// An easing curve: the value at time t of a tween from b changing by c over duration d.
/// </summary>
public delegate float EaseFuntion(float t, float b, float c, float d);
