using UnityEngine;

public class FirstPersonCamera : BaseCamera {
    private Vector2 min;
    private Vector2 max;
    private Vector3? currentPos = null;
    private float lag = .05f;
    private Vector3 velocity;

    /// <summary>
    /// Set the parameters with vectors. 1st Vector3 is the minimum distance between firstperson look and target1's body (The player and the ball respectively). 2nd Vector3 is the max vector between the player and the ball.
    /// </summary>
    public override void SetParams(Vector3 vParam1, Vector3 vParam2) {
        // Only the x and y of each Vector3 are kept: x is the distance behind the player, y is the
        // height.
        min = vParam1;
        max = vParam2;
        velocity = Vector3.zero;
        currentPos = null;
    }

    public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) {
        Vector3 position = mTarget0.transform.position;
        Vector3 position2 = mTarget1.transform.position;

        float currDist = (position2 - position).magnitude;

        // Maps a distance of 2..12 to 0..1, clamped, then squared. At distance 7 the mix is 0.5,
        // squared to 0.25.
        float mix = (currDist - 2) / 10;
        mix = Mathf.Min(1, mix);
        mix = Mathf.Max(0, mix);
        mix = Mathf.Pow(mix, 2);
        Vector2 newDist = Vector2.Lerp(min, max, mix);

        // Steps away from the ball, so the camera sits behind the player.
        position = position + (position - position2).normalized * newDist.x;
        position += ArenaManager.Instance.GetGroundNormalAtLocation(position) * newDist.y;

        // The first frame after SetParams snaps to the goal, with no smoothing from a stale point.
        if (currentPos != null) {
            // A max speed of 10000 leaves the easing effectively unclamped. The 0.05 lag sets how
            // quickly it settles.
            currentPos = Vector3.SmoothDamp(currentPos.Value, position, ref velocity, lag, 10000, dTime);
        } else {
            currentPos = position;
        }

        pos = currentPos.Value;

        rotation = ConvertAtToQuaternion(pos, position2);
        roll = mRoll;
    }
}
