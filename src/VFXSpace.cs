/// <summary>
/// Names local or world space, plus a finish callback taking one object.
/// </summary>
public enum VFXSpace
{
    Local,
    World
}

public delegate void VFXFinishedDelegate(object arg);
