using UnityEngine;

/// <summary>
/// The bottom part of a blade (the driver) it spins on. A rip fire driver throws sparks of its
/// RipfireColor; a sling shock driver can use the sling shock rail of a sling shock arena.
/// </summary>
public class BladeDriver : BladePart
{
    public bool IsSlingShock;
    public Color RipfireColor = Color.white;
}
