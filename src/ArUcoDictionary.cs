using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// The marker dictionary the scanner reads: markerSize x markerSize bit patterns (without the
/// black border), one per marker id. The patterns are chosen so that every pair of markers, in
/// every rotation, differs in at least minDistance bits, and no marker looks like itself turned,
/// so both the id and the rotation of a seen marker are unambiguous.
///
/// Bits are kept row by row in a ulong, bit (row * markerSize + col), 1 for a white cell.
/// </summary>
public class ArUcoDictionary
{
    public const int kDefaultMarkerCount = 100;
    public const int kDefaultMarkerSize = 4;
    public const int kDefaultMinDistance = 3;

    public int markerSize;
    public int minDistance;

    // mCodes[id][r] is marker id turned r quarter turns counterclockwise
    private List<ulong[]> mCodes = new List<ulong[]>();

    public int MarkerCount
    {
        get { return mCodes.Count; }
    }

    /// <summary>
    /// The scanner's dictionary: 100 markers of 4x4 bits, at least 3 bits apart.
    /// </summary>
    public static ArUcoDictionary Create()
    {
        return Create(kDefaultMarkerCount, kDefaultMarkerSize, kDefaultMinDistance);
    }

    /// <summary>
    /// Builds the dictionary the same way every time: candidates come from a fixed-seed sequence
    /// and are kept when they are far enough from themselves turned and from every marker kept
    /// before.
    /// </summary>
    public static ArUcoDictionary Create(int markerCount, int size, int minDistance)
    {
        ArUcoDictionary dictionary = new ArUcoDictionary();
        dictionary.markerSize = size;
        dictionary.minDistance = minDistance;

        int numBits = size * size;
        ulong mask = numBits >= 64 ? ulong.MaxValue : ((1UL << numBits) - 1);
        ulong state = 0x2545F4914F6CDD1DUL;
        int maxTries = 1000000;

        for (int tries = 0; tries < maxTries && dictionary.mCodes.Count < markerCount; tries++)
        {
            // xorshift64
            state ^= state << 13;
            state ^= state >> 7;
            state ^= state << 17;
            ulong candidate = state & mask;

            // keep a balance of black and white cells
            int ones = CountBits(candidate);
            if (ones < numBits / 4 || ones > numBits - numBits / 4)
            {
                continue;
            }

            ulong[] rotations = dictionary.GetRotations(candidate);

            bool accepted = true;
            for (int r = 1; r < 4 && accepted; r++)
            {
                if (CountBits(rotations[0] ^ rotations[r]) < minDistance)
                {
                    accepted = false;
                }
            }

            for (int m = 0; m < dictionary.mCodes.Count && accepted; m++)
            {
                for (int r = 0; r < 4; r++)
                {
                    if (CountBits(dictionary.mCodes[m][r] ^ candidate) < minDistance)
                    {
                        accepted = false;
                        break;
                    }
                }
            }

            if (accepted)
            {
                dictionary.mCodes.Add(rotations);
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Finds the marker in the bits read from an image (markerSize x markerSize cells, non-zero
    /// for white). rotation is how many quarter turns counterclockwise the marker is seen turned,
    /// so its top left corner is the candidate's corner (4 - rotation) % 4. Up to
    /// (minDistance - 1) / 2 * errorCorrectionRate wrong bits are corrected.
    /// </summary>
    public bool identify(Mat onlyBits, out int id, out int rotation, double errorCorrectionRate)
    {
        id = -1;
        rotation = 0;

        if (onlyBits == null || onlyBits.rows() != markerSize || onlyBits.cols() != markerSize)
        {
            return false;
        }

        ulong seen = 0;
        byte[] value = new byte[1];
        for (int row = 0; row < markerSize; row++)
        {
            for (int col = 0; col < markerSize; col++)
            {
                onlyBits.get(row, col, value);
                if (value[0] != 0)
                {
                    seen |= 1UL << (row * markerSize + col);
                }
            }
        }

        int maxCorrection = (int)(((minDistance - 1) / 2) * errorCorrectionRate);
        int best = int.MaxValue;

        for (int m = 0; m < mCodes.Count; m++)
        {
            for (int r = 0; r < 4; r++)
            {
                int distance = CountBits(mCodes[m][r] ^ seen);
                if (distance < best)
                {
                    best = distance;
                    id = m;
                    rotation = r;
                }
            }
        }

        if (best > maxCorrection)
        {
            id = -1;
            rotation = 0;
            return false;
        }
        return true;
    }

    /// <summary>
    /// The cells of a marker as printed, [row, col], 1 for white. Null for an unknown id.
    /// </summary>
    public byte[,] GetMarkerBits(int id)
    {
        if (id < 0 || id >= mCodes.Count)
        {
            return null;
        }
        byte[,] bits = new byte[markerSize, markerSize];
        ulong code = mCodes[id][0];
        for (int row = 0; row < markerSize; row++)
        {
            for (int col = 0; col < markerSize; col++)
            {
                bits[row, col] = (byte)((code >> (row * markerSize + col)) & 1UL);
            }
        }
        return bits;
    }

    ulong[] GetRotations(ulong code)
    {
        ulong[] rotations = new ulong[4];
        rotations[0] = code;
        for (int r = 1; r < 4; r++)
        {
            rotations[r] = RotateCounterClockwise(rotations[r - 1]);
        }
        return rotations;
    }

    /// <summary>
    /// A quarter turn counterclockwise: new[row, col] = old[col, size - 1 - row], so the top
    /// left cell goes to the bottom left.
    /// </summary>
    ulong RotateCounterClockwise(ulong code)
    {
        int n = markerSize;
        ulong result = 0;
        for (int row = 0; row < n; row++)
        {
            for (int col = 0; col < n; col++)
            {
                ulong bit = (code >> (col * n + (n - 1 - row))) & 1UL;
                result |= bit << (row * n + col);
            }
        }
        return result;
    }

    static int CountBits(ulong value)
    {
        int count = 0;
        while (value != 0)
        {
            value &= value - 1;
            count++;
        }
        return count;
    }
}
