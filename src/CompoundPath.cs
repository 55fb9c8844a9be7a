/*
 * Chains several paths into one continuous path, each starting from the frame where the previous
 * one ended. Initialize runs the sub-paths in the order they were added, merging their control
 * points and summing their durations. GetFrame maps a time on the whole path to the matching
 * sub-path and its local time.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompoundPath : PathMovement {
    private List<PathMovement> paths = new List<PathMovement>();

    public CompoundPath() {
    }

    public void AddPath(PathMovement path) {
        paths.Add(path);
    }

    public override void Initialize(Frame startFrame) {
        List<Vector3> controlPoints = new List<Vector3>();
        float totalTime = 0.0f;
        Vector3? prevPoint = null;
        for(int p = 0; p < paths.Count; ++p ) {
            PathMovement path = paths[p];
            path.Initialize(startFrame);
            // The next sub-path starts from this one's end frame, so the order of AddPath calls
            // sets both the shape and the continuity of the result.
            startFrame = path.GetFrame(path.TotalTime);

            for(int i = 0; i < path.ControlPoints.Length; ++i) {
                Vector3 cp = path.ControlPoints[i];
                // Skips a point equal to the last one kept, so an endpoint shared by consecutive
                // sub-paths is stored once. prevPoint starts null, so the first point is always
                // kept.
                if(prevPoint != cp) {
                    prevPoint = cp;
                    controlPoints.Add(cp);
                }
            }
            totalTime += path.TotalTime;
        }
        TotalTime = totalTime;
        ControlPoints = controlPoints.ToArray();
    }
    public override Frame GetFrame(float time) {
        float totalTime = 0.0f;
        for(int i = 0; i < paths.Count; ++i ) {
            PathMovement path = paths[i];
            // With durations 2 and 3, time 2.5 gives the second path at local time 0.5. Times past
            // the total go to the last path, beyond its end. An empty list falls through to a
            // default Frame.
            if(time < (totalTime + path.TotalTime) || i == paths.Count - 1) {
                return path.GetFrame(time - totalTime);
            }
            totalTime += path.TotalTime;
        }
        return new Frame();
    }
}
