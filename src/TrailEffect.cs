using UnityEngine;

public class TrailEffect : Effect
{
    // No-op, affects may be detached from the trail and we
    // don't want the trail to "die" simply because the affect
    // has reached its "end" duration
    public override bool IsAlive()
    {
        // Lifetime is controlled externally, never by the effect's own duration.
        return true;
    }
}
