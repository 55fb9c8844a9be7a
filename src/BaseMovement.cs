using UnityEngine;

/// <summary>
/// Base of the steering styles a MoveComponent can switch between. Update returns the direction
/// the blade wants to be pushed in this step; MoveComponent scales it by the blade's driving force
/// and GetForceModifier.
/// </summary>
public class BaseMovement
{
    /// <summary>
    /// Index into MoveComponent's movement table. MAINTAINPOSITION and SUPERCHARGE are the older
    /// names of MAINTAIN_POSITION and FULL_SPEED_CHARGE.
    /// </summary>
    public enum MovementType
    {
        RANDOM,
        CHARGE,
        CIRCLE,
        MAINTAIN_POSITION,
        JUKE,
        ELIPSE,
        RANDOM_SEEKER,
        VULNERABLE,
        FULL_SPEED_CHARGE,
        NUMTYPES,

        MAINTAINPOSITION = MAINTAIN_POSITION,
        SUPERCHARGE = FULL_SPEED_CHARGE,
    }

    /// <summary>
    /// Arena edge kept free so a blade is not pushed into the wall.
    /// </summary>
    private const float k_arenaEdgeMargin = 0.3f;

    protected SelroTor mOwner;
    protected Vector3 mTargetPos = Vector3.zero;

    public BaseMovement()
    {
    }

    public virtual void Initialize(SelroTor blade)
    {
        mOwner = blade;
    }

    /// <summary>
    /// Runs each time MoveComponent.SetMovmement selects this movement.
    /// </summary>
    public virtual void Start()
    {
    }

    public virtual Vector3 Update(float dTime)
    {
        return Vector3.zero;
    }

    public virtual float GetForceModifier()
    {
        return 1.0f;
    }

    public virtual void SetTargetPos(Vector3 pos)
    {
        pos.y = 0.0f;
        mTargetPos = pos;
    }

    /// <summary>
    /// Keeps the horizontal position inside the arena's bounds radius (less a small margin); the
    /// height is left alone. A point outside is pulled back along the line to the arena centre.
    /// </summary>
    public static void ClampPositionToArena(ref Vector3 pos)
    {
        float radius = Mathf.Max(0.0f, ArenaManager.Instance.GetBoundsRadius() - k_arenaEdgeMargin);
        float distSq = pos.x * pos.x + pos.z * pos.z;
        if (distSq > radius * radius)
        {
            float scale = radius / Mathf.Sqrt(distSq);
            pos.x *= scale;
            pos.z *= scale;
        }
    }

    /// <summary>
    /// Flat direction from the owner to a point, or zero when it is already there.
    /// </summary>
    protected Vector3 FlatDirectionTo(Vector3 target)
    {
        Vector3 dir = target - mOwner.MoveComponent.Position();
        dir.y = 0.0f;
        if (dir.sqrMagnitude < 0.0001f)
        {
            return Vector3.zero;
        }
        return dir.normalized;
    }

    /// <summary>
    /// A random point inside the arena, from the networked random so both peers agree.
    /// </summary>
    protected static Vector3 RandomArenaPoint(float fraction)
    {
        float radius = ArenaManager.Instance.GetBoundsRadius() * fraction;
        float angle = NetworkedRandom.Instance.Value() * Mathf.PI * 2.0f;
        float dist = Mathf.Sqrt(NetworkedRandom.Instance.Value()) * radius;
        return new Vector3(Mathf.Cos(angle) * dist, 0.0f, Mathf.Sin(angle) * dist);
    }
}
