/*
 * Base for time-driven paths: Initialize fills ControlPoints and TotalTime from a starting frame,
 * and GetFrame returns a position and velocity at a time from the start.
 */
using UnityEngine;

public abstract class PathMovement {
    public struct Frame {
        public Vector3 position;
        public Vector3 velocity;

        public Frame(Vector3 position, Vector3 velocity) {
            this.position = position;
            this.velocity = velocity;
        }

        public Frame(SelroTor blade) {
            position = blade.transform.position;
            velocity = blade.MoveComponent.GetVelocity();
        }
    }

    public PathMovement() {
        // An empty array keeps ControlPoints usable before Initialize runs.
        ControlPoints = new Vector3[0];
    }

    public Vector3[] ControlPoints { get; protected set; }
    public float TotalTime { get; protected set; }

    public abstract void Initialize(Frame startFrame);
    public abstract Frame GetFrame(float time);
}
