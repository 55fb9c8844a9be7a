/*
 * Converts point lists between OpenCV point matrices and Unity Vector2 arrays in both directions,
 * with one pair of methods for float points and one for integer points. Each conversion goes
 * through a flat managed buffer holding x and y interleaved, copied with a single get or put call
 * at row 0, column 0.
 */
using OpenCVForUnity;
using System;
using UnityEngine;
using Object=UnityEngine.Object;

public static class MatExtensions
{
    /// <summary>
    /// Two values per point, x then y, so point i sits at buffer indices 2i and 2i+1.
    /// </summary>
    const int _channels = 2;

    public static Vector2[] toVectorArray (this MatOfPoint2f mat)
    {
        var numVectors   = (int)mat.total ();
        var managedArray = new Vector2[numVectors];

        // An empty matrix returns a zero-length array without touching native data.
        if (numVectors == 0)
            return managedArray;

        var nativeArray  = new float[numVectors*_channels];
        mat.get (0,0, nativeArray);

        for (int i = 0; i < numVectors; i++)
            managedArray[i] = new Vector2(nativeArray[i*2], nativeArray[i*2+1]);

        return managedArray;
    }

    public static Vector2[] toVectorArray (this MatOfPoint mat)
    {
        var numVectors   = (int)mat.total ();
        var managedArray = new Vector2[numVectors];

        if (numVectors == 0)
            return managedArray;

        // Integer coordinates are widened to float when building each Vector2.
        var nativeArray  = new int[numVectors*_channels];
        mat.get (0,0, nativeArray);

        for (int i = 0; i < numVectors; i++)
            managedArray[i] = new Vector2(nativeArray[i*2], nativeArray[i*2+1]);

        return managedArray;
    }

    public static void fromVectorArray (this MatOfPoint2f mat, Vector2[] vectors)
    {
        // Null or empty input returns early and leaves the matrix as it was, including any earlier
        // contents.
        if (vectors == null || vectors.Length == 0)
            return;

        var numVectors = vectors.Length;
        mat.alloc(numVectors);

        var nativeArray  = new float[numVectors * _channels];

        for (int i = 0; i < numVectors; i++) {
            var v = vectors [i];
            nativeArray [2 * i] = v.x;
            nativeArray [2 * i + 1] = v.y;
        }

        mat.put(0, 0, nativeArray);
    }

    public static void fromVectorArray (this MatOfPoint mat, Vector2[] vectors)
    {
        if (vectors == null || vectors.Length == 0)
            return;

        var numVectors = vectors.Length;
        mat.alloc(numVectors);

        var nativeArray  = new int[numVectors * _channels];

        for (int i = 0; i < numVectors; i++) {
            var v = vectors [i];
            // Casting truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            nativeArray [2 * i] = (int)v.x;
            nativeArray [2 * i + 1] = (int)v.y;
        }

        mat.put(0, 0, nativeArray);
    }

    public static MatOfPoint2f toMatOfPoint2f(this Vector2[] array)
    {
        // A null or empty array yields a new, empty matrix.
        var mat = new MatOfPoint2f ();
        mat.fromVectorArray (array);

        return mat;
    }
}
