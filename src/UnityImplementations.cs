/*
 * Pure C# geometry routines on Unity Vector2 data: a convexity check, polygon simplification and a
 * point-in-polygon test. approxPolyDP works in a stack buffer and writes into an output buffer,
 * both passed in by the caller, so both can be reused between calls.
 */
using System;
using UnityEngine;

/// <summary>
/// Pair of contour indices bounding a slice; end may be smaller than start because slices wrap past
/// the last point.
/// </summary>
public struct RangeStruct {
    public int start,end;

    public RangeStruct(int start,int end){
        this.start = start;
        this.end = end;
    }
}

public static class UnityImplementations
{
    /// <summary>
    /// Walks the closed contour, comparing each edge with the one before it through the sign of
    /// their cross product. Bit 1 or bit 2 records each turn direction seen, and a zero cross
    /// product sets both bits, so collinear or repeated points and any turn reversal return false.
    /// For the square (0,0),(1,0),(1,1),(0,1), every turn sets bit 1 only, giving true.
    /// </summary>
    public static bool isContourConvex(Buffer<Vector2> p)
    {
        int i, n = p.Count;
        Vector2 last = p[(n-2 + n) % n];
        Vector2 cur = p[n-1];
        float r_dx = cur.x - last.x;
        float r_dy = cur.y - last.y;
        int orientation = 0;

        for (i = 0; i < n; i++)
        {
            last = cur;
            cur = p[i];

            float curX = cur.x - last.x;
            float curY = cur.y - last.y;

            float dxdy0 = curX * r_dy;
            float dydx0 = curY * r_dx;
            orientation |= dydx0 > dxdy0 ? 1 : (dydx0 < dxdy0 ? 2 : 3);
            if (orientation == 3)
                return false;

            r_dx = curX;
            r_dy = curY;
        }

        return true;
    }

    /// <summary>
    /// Same test as the buffer overload, run over an array.
    /// </summary>
    public static bool isContourConvex(Vector2[] p)
    {
        int i, n = p.Length;
        Vector2 last = p[(n-2 + n) % n];
        Vector2 cur = p[n-1];
        float r_dx = cur.x - last.x;
        float r_dy = cur.y - last.y;
        int orientation = 0;

        for (i = 0; i < n; i++)
        {
            last = cur;
            cur = p[i];

            float curX = cur.x - last.x;
            float curY = cur.y - last.y;

            float dxdy0 = curX * r_dy;
            float dydx0 = curY * r_dx;
            orientation |= dydx0 > dxdy0 ? 1 : (dydx0 < dxdy0 ? 2 : 3);
            if (orientation == 3)
                return false;

            r_dx = curX;
            r_dy = curY;
        }

        return true;
    }

    /// <summary>
    /// Simplifies a closed contour by recursive splitting: a slice is kept as one edge when every
    /// point lies within eps of its chord, and otherwise it is split at the farthest point. Returns
    /// the number of points written. dst_contour and _stack are expected to be empty on entry,
    /// since the output is later read back from index 0.
    /// </summary>
    public static int approxPolyDP(Vector2[] src_contour, Buffer<Vector2> dst_contour, float eps, Buffer<RangeStruct> _stack) {
        const int SLICE_SIZE = 3;

        RangeStruct slice = new RangeStruct(0, 0), right_slice = new RangeStruct(0, 0);
        Vector2   start_pt  = new Vector2 (-1000000, -1000000);
        Vector2  end_pt  = new Vector2 (0, 0), pt  = new Vector2 (0, 0);
        int i      = 0, j, k;
        int count  = src_contour.Length;
        int dst_cur_pos = 0;
        bool le_eps = false;

        if (count == 0)
            return 0;

        // Squared once so all later distance tests compare squares and avoid square roots.
        eps *= eps;

        // find the right_slice and create the first left slice to evaluate
        right_slice.start = 0;

        // Three passes each jump to the point farthest from the current start, settling on two
        // far-apart points that split the contour in two.
        for (k = 0; k < SLICE_SIZE; ++k)
        {
            float dist_max = 0;

            // After a full pass, i has wrapped back to that pass's start, so adding the stored
            // offset lands on the farthest point found.
            i = (i + right_slice.start) % count;
            start_pt = src_contour[i];
            if (++i >= count) {
                i = 0;
            }
            for (j = 1; j < count; ++j)
            {
                pt = src_contour[i];
                if (++i >= count) {
                    i = 0;
                }

                float dx = pt.x - start_pt.x, dy = pt.y - start_pt.y;
                float dist;

                dist = dx * dx + dy * dy;
                if (dist > dist_max)
                {
                    dist_max = dist;
                    right_slice.start = j;
                }
            }
            // If even the farthest point is within eps, the whole contour collapses to the single
            // start point.
            le_eps = dist_max <= eps;
        }

        // initialize the stack
        if (!le_eps)
        {
            right_slice.end = slice.start = i % count;
            slice.end = right_slice.start = (right_slice.start + slice.start) % count;
            _stack.Add(right_slice);
            _stack.Add(slice);
        }
        else
        {
            dst_contour.Add(start_pt);
            dst_cur_pos++;
        }

        // Process stack
        while (_stack.Count > 0)
        {
            slice = _stack.Pop ();
            end_pt = src_contour[slice.end];
            i = slice.start;
            start_pt = src_contour[i];
            if (++i >= count) {
                i = 0;
            }

            // find the point with the maximum distance
            if (i != slice.end)
            {
                float dx, dy, dist;
                float dist_max = 0;

                dx = end_pt.x - start_pt.x;
                dy = end_pt.y - start_pt.y;

                while (i != slice.end) {
                    pt = src_contour[i];
                    if (++i >= count) {
                        i = 0;
                    }
                    dist = Mathf.Abs((pt.y - start_pt.y) * dx - (pt.x - start_pt.x) * dy);
                    if (dist > dist_max)
                    {
                        dist_max = dist;
                        // i was already advanced past pt, so the farthest point's index is one
                        // behind it.
                        right_slice.start = (i + count - 1) % count;
                    }
                }
                // dist_max is the cross product, which equals the perpendicular distance times the
                // chord length, so both sides are scaled by the squared length. For chord
                // (0,0)-(4,0) and point (2,1), dist_max is 4, and 16 <= eps*16 holds when the
                // squared eps is at least 1.
                le_eps = dist_max * dist_max <= eps * (dx * dx + dy * dy);
            }
            else
            {
                le_eps = true;
                // read the next point
                start_pt = src_contour[slice.start];
            }

            if (le_eps)
            {
                // Only each accepted slice's start is written; its end is the start of a
                // neighbouring slice, so no vertex is written twice.
                dst_contour.Add(start_pt);
            	dst_cur_pos++;
            }
            else
            {
                // split the contour
                right_slice.end = slice.end;
                slice.end = right_slice.start;

                _stack.Add(right_slice);
                _stack.Add(slice);
            }
        }

        // last stage: do final clean-up of the approximated contour -
        // remove extra points on the [almost] stright lines.
        count = dst_cur_pos;
        i = count - 1;
        Vector2 last = dst_contour[i];
        if ((++i) >= count) {
            i = 0;
        }
        int end_pos = i;
        Vector2 prev = dst_contour[i];
        if ((++i) >= count) {
            i = 0;
        }

        // Drops a middle vertex prev when it lies almost on the line from last to pt and between
        // them in direction, compacting the surviving points in place at end_pos; the loop stops
        // once only two points remain.
        for (k = 0; k < count && dst_cur_pos > 2; ++k)
        {
            float dx, dy, dist, successive_inner_product;
            pt = dst_contour[i];
            if ((++i) >= count) {
                i = 0;
            }

            // check whether the current vertex lies exactly on the line (last, pt):
            dx = (float) ((pt.x - last.x));
            dy = (float) ((pt.y - last.y));
            dist = (float) Mathf.Abs ((prev.x - last.x) * dy - (prev.y - last.y) * dx);
            successive_inner_product = (prev.x - last.x) * (pt.x - prev.x) + (prev.y - last.y) * (pt.y - prev.y);
            // The threshold uses half of the squared eps, and the nonzero dx and dy checks leave
            // vertices between axis-aligned neighbours in place.
            if (dist * dist <= 0.5*eps * (dx * dx + dy * dy) && dx != 0 && dy != 0
                && successive_inner_product >= 0)
            {
                dst_cur_pos--;
                dst_contour[end_pos] = last = pt;
                if ((++end_pos) >= count) {
                    end_pos = 0;
                }
                prev = dst_contour[i];
                if ((++i) >= count) {
                    i = 0;
                }
                // The removed vertex's successor is consumed too, so the counter advances an extra
                // step.
                k++;
            }
            else {
                dst_contour[end_pos] = last = prev;
                if ((++end_pos) >= count) {
                    end_pos = 0;
                }
                prev = pt;
            }
        }
        
        // Remove all extra tail elements, since we are reusing list we have to resize it to our count
        while (dst_contour.Count > dst_cur_pos)
        {
            // Trims leftover entries past the compacted points.
            dst_contour.Pop();
        }
        
        return dst_cur_pos;
    }

    /// <summary>
    /// Crossing-number test that casts a ray toward +x. Returns 1 when pt is inside, -1 when it is
    /// outside (including for an empty contour), and 0 when pt lies on a vertex or edge.
    /// </summary>
    public static float pointPolygonTest (Vector2[] contour, Vector2 pt)
    {
        int k, count = contour.Length;
        int crossings = 0;
        
        if (count == 0)
            return -1;

        Vector2 v0;
        Vector2 v = contour[count - 1];

        for (k = 0; k < count; k++)
        {
            v0 = v;
            v = contour[k];

            // Skips edges that cannot cross the ray: both ends on or below pt, both above, or both
            // to its left. A vertex match, or a horizontal edge through pt, still reports the
            // boundary.
            if (v0.y <= pt.y && v.y <= pt.y || (v0.y > pt.y && v.y > pt.y || v0.x < pt.x && v.x < pt.x))
            {
                if (pt.y == v.y && (pt.x == v.x || (pt.y == v0.y && ((v0.x <= pt.x && pt.x <= v.x) || (v.x <= pt.x && pt.x <= v0.x)))))
                {
                    return 0;
                }
                continue;
            }

            // Cross product of the edge with the vector to pt; since the edge straddles pt's
            // height, zero means pt lies on the edge.
            float dist = (pt.y - v0.y) * (v.x - v0.x) - (pt.x - v0.x) * (v.y - v0.y);
            if (dist == 0)
            {
                return 0;
            }
            // Flips the sign for downward edges so that positive always means the crossing is
            // right of pt. For the square (0,0),(2,0),(2,2),(0,2) and pt (1,1), only the edge at
            // x=2 gives a positive dist of 2, so there is one crossing and the result is 1.
            if (v.y < v0.y) dist = -dist;
            if (dist > 0)
                crossings++;
        }

        return crossings % 2 == 0 ? -1 : 1;
    }
}
