/// <summary>
/// Lists four view synchronization modes; Off is zero, so it is the default.
/// </summary>
public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}
