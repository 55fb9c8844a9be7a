/*
 * Moves from a start frame to a target in a fixed time under one constant acceleration, which is
 * solved when Initialize receives the start frame; GetFrame then evaluates the closed-form motion,
 * so Initialize must run first.
 */
using UnityEngine;

public class SimulatedPath : PathMovement
{
	private const float TOLERANCE = 0.01f;

	private PathMovement.Frame startFrame;

	private Vector3 targetLocation;

	private Vector3 acceleration;

	public SimulatedPath(Vector3 targetLocation, float travelTime)
	{
		this.targetLocation = targetLocation;
		base.TotalTime = travelTime;
	}

	private static Vector3 SolveAcceleration(PathMovement.Frame startFrame, Vector3 targetLocation, float time)
	{
		Vector3 velocity = startFrame.velocity;
		Vector3 position = startFrame.position;
		Vector3 vector = targetLocation;
		float num = time;
		// From p = p0 + v0*T + a*T²/2: with p0 = 0, v0 = (1,0,0), target (4,0,0) and T = 2, a =
		// 2*(4-2)/4 = 1 on x; T = 0 gives non-finite values.
		return 2f * (vector - velocity * num - position) / (num * num);
	}

	private static float SolveEndVelocity(PathMovement.Frame startFrame, Vector3 targetLocation, float time)
	{
		Vector3 vector = startFrame.velocity + SolveAcceleration(startFrame, targetLocation, time) * time;
		// Only horizontal speed is reported; the vertical part is dropped.
		vector.y = 0f;
		return vector.magnitude;
	}

	public static PathMovement.Frame GetLastFrame(SelroTor blade, Vector3 targetLocation, float time)
	{
		PathMovement.Frame startFrame = new PathMovement.Frame(blade);
		// End velocity is v0 + a*T; in the example above, 1 + 1*2 = 3 on x.
		Vector3 velocity = startFrame.velocity + SolveAcceleration(startFrame, targetLocation, time) * time;
		return new PathMovement.Frame(targetLocation, velocity);
	}

	public override void Initialize(PathMovement.Frame startFrame)
	{
		this.startFrame = startFrame;
		base.ControlPoints = new Vector3[2]
		{
			startFrame.position,
			targetLocation
		};
		acceleration = SolveAcceleration(startFrame, targetLocation, base.TotalTime);
	}

	public override PathMovement.Frame GetFrame(float time)
	{
		Vector3 position = 0.5f * acceleration * time * time + startFrame.velocity * time + startFrame.position;
		Vector3 velocity = startFrame.velocity + acceleration * time;
		return new PathMovement.Frame(position, velocity);
	}
}
