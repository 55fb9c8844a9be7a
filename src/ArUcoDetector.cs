/*
 * Finds square fiducial markers in an image and outlines them in green on that same image. Each
 * call converts to grayscale, thresholds at several adaptive window sizes, keeps convex
 * four-corner contours as candidates and drops near-duplicates. It then reads each remaining
 * candidate's bit grid and matches it against the dictionary to get an id and orientation, and
 * finally drops the inner one of any two same-id markers where one lies wholly inside the other.
 * Candidates pass between stages as one list: rejects are flagged through isValid and removed by
 * removeInvalid, and the public counters are reset at the start of each call.
 */
using System.Collections.Generic;
using OpenCVForUnity;
using UnityEngine;

public class ArUcoDetector
{
    /// <summary>
    /// Scratch buffers for approxPolyDP, reused for every contour; both are cleared before each
    /// call so no points carry over from the previous contour.
    /// </summary>
    private Buffer<RangeStruct> rangeStack = new Buffer<RangeStruct>();
    private Buffer<Vector2> pointBuffer = new Buffer<Vector2>();

    public bool doCornerRefinement;

    public ArUcoDictionary dictionary;

    /// <summary>
    /// Counts for the most recent detectMarkers call: contours within the perimeter range, accepted
    /// quadrilaterals, and candidates whose bits passed the contrast check.
    /// </summary>
    public int contourCount;
    public int candidates;
    public int extracted;
	// Adaptive threshold size range
	public int adaptiveThreshWinSizeMin = 3;
	public int adaptiveThreshWinSizeMax = 23;
	public int adaptiveThreshWinSizeStep = 10;

	// Adaptive threshold constant
	public float adaptiveThreshConstant = 7;

	// Identify a contour as a square when its number of points after 'Douglas-Peucker' processing equals 4
	// To avoid an excessive amount of calculations, contours whose perimeter (before processing) is smaller than 'minMarkerPerimeterRate' * max(image width, height) will be ignored.
	public float minMarkerPerimeterRate = 0.03f;
	public float maxMarkerPerimeterRate = 4f;

	// Accuracy parameter to determine the point count after 'Douglas-Peucker' processing.
	public float polygonalApproxAccuracyRate = 0.03f;

	// Determine if 2 corners are nearly too close as to be considered as the same
	// Multiplying this ratio by the contour sequence length will determine a threshold
	public float minCornerDistanceRate = 0.05f;


	// Border elimination, if corners are at least this distance away from the border
	public int minDistanceToBorder = 3;

	// A parameter calculated from 'minMarkerDistanceRate' and ignores marker candidates when the distance between some points in a marker candidate is smaller than this threshold.
	public float minMarkerDistanceRate = 0.05f;

	// How many iterations to do with refinement (OpenCV supported).
	public int cornerRefinementWinSize = 5;
	public int cornerRefinementMaxIterations = 30;
	public float cornerRefinementMinAccuracy = 0.1f;

	// Border around marker bits in bits per unit length.
	public int markerBorderBits = 1;

	// How many pixels to sample per pattern element
	public int perspectiveRemovePixelPerCell = 4;

	// How much of pattern elements to ignore at the border (13% means we use the middle 74% of a pattern element)
	public float perspectiveRemoveIgnoredMarginPerCell = 0.13f;

	// Rate of erroneous bits in the border (e.g., 0.1 for 10%)
	public float maxErroneousBitsInBorderRate = 0.35f;

	// minOtsuStdDev is minimum deviation of pattern pixel intensities for it to be considered a marker.
	public float minOtsuStdDev = 5.0f;

	// Another check for bits within the marker
	public float errorCorrectionRate = 0.6f;

    public ArUcoDetector()
    {
        dictionary = ArUcoDictionary.Create();
    }

    public List<ArUcoMarker> detectMarkers(Mat image)
    {
        contourCount = 0;
        candidates = 0;
        extracted = 0;

        Mat gray;
        // A single-channel 8-bit input is used directly, so gray and image are then the same Mat;
        // any other type is converted as BGR color.
        if (image.type() == CvType.CV_8UC1)
            gray = image;
        else
        {
            gray = new Mat();
            Imgproc.cvtColor(image, gray, Imgproc.COLOR_BGR2GRAY);
        }

        List<ArUcoMarker> candidatesList = detectCandidates(gray);

        candidatesList = identifyCandidates(gray, candidatesList);

        List<ArUcoMarker> detectedMarkers = filterDetectedMarkers(candidatesList);

        // Outlines are drawn only after detection finishes, which matters when gray is the same
        // Mat as image, since earlier drawing would add lines to the pixels being analysed. Each
        // side joins corner p to corner p+1, wrapping from 3 back to 0.
        foreach (ArUcoMarker marker in detectedMarkers)
        {
            for (int p = 0; p < 4; p++)
            {
                Vector2 pt1 = marker.cornerPoints[p];
                Vector2 pt2 = marker.cornerPoints[(p + 1) % 4];
                Imgproc.line(image, new Point(pt1.x, pt1.y), new Point(pt2.x, pt2.y), new Scalar(0, 255, 0), 1, Imgproc.LINE_AA, 0);
            }
        }

        return detectedMarkers;
    }

    List<ArUcoMarker> detectCandidates(Mat image)
    {
        List<ArUcoMarker> candidatesArrays = detectInitialCandidates(image);

        return filterTooCloseCandidates(candidatesArrays);
    }

    List<ArUcoMarker> detectInitialCandidates(Mat image)
    {
        List<ArUcoMarker> candidates = new List<ArUcoMarker>();

        // Number of window sizes to try; with the defaults (23 - 3) / 10 + 1 = 3, giving sizes 3,
        // 13 and 23.
        int adaptiveThreshWinSizeRange = (adaptiveThreshWinSizeMax - adaptiveThreshWinSizeMin) / adaptiveThreshWinSizeStep + 1;

        for (int i = 0; i < adaptiveThreshWinSizeRange; i++)
        {
            int currentAdaptiveWinSize = adaptiveThreshWinSizeMin + i * adaptiveThreshWinSizeStep;
            // OpenCV's adaptiveThreshold needs an odd block size, so an even size is raised by
            // one, for example 8 becomes 9.
            if (currentAdaptiveWinSize % 2 == 0)
            {
                currentAdaptiveWinSize++;
            }

            Mat thresholdImage = new Mat();
            // Inverted binary output turns dark regions such as marker borders white, which is
            // what findContours traces. Every window size appends to the same list, so one square
            // can yield several candidates.
            Imgproc.adaptiveThreshold(image, thresholdImage, 255, Imgproc.ADAPTIVE_THRESH_GAUSSIAN_C, Imgproc.THRESH_BINARY_INV, currentAdaptiveWinSize, adaptiveThreshConstant);

            findMarkerContours(thresholdImage, candidates);
        }

        return candidates;
    }

    void findMarkerContours(Mat image, List<ArUcoMarker> candidates)
    {
        Mat thresh = image;
        int height = thresh.rows();
        int width = thresh.cols();

        // Contour length here is a point count, since CHAIN_APPROX_NONE keeps every boundary
        // pixel. For a 640x480 image the limits are (int)(0.03*640) = 19 and 4*640 = 2560 points.
        int minPerimeter = (int)(minMarkerPerimeterRate * Mathf.Max(width, height));
        int maxPerimeter = (int)(maxMarkerPerimeterRate * Mathf.Max(width, height));

        List<MatOfPoint> contours = new List<MatOfPoint>();
        Imgproc.findContours(thresh, contours, new Mat(), Imgproc.RETR_LIST, Imgproc.CHAIN_APPROX_NONE);
        for (int i = 0; i < contours.Count; i++)
        {
            var length = (int)contours[i].total();
            if (length < minPerimeter || length > maxPerimeter)
            {
                continue;
            }

            Vector2[] points = contours[i].toVectorArray();

            rangeStack.Clear();
            pointBuffer.Clear();
            // The approximation tolerance scales with contour length: a 200-point contour is
            // simplified with a tolerance of 6 pixels.
            UnityImplementations.approxPolyDP(points, pointBuffer, points.Length * polygonalApproxAccuracyRate, rangeStack);

            contourCount++;
            if (pointBuffer.Count != 4 || !UnityImplementations.isContourConvex(pointBuffer))
            {
                continue;
            }

            Vector2[] arr = pointBuffer.ToArray();

            // Finds the smallest squared side of the quadrilateral and compares it in squared
            // form, with no square roots. A 200-point contour needs every side to be at least
            // 200*0.05 = 10 pixels, which is a squared length of 100.
            float minDist = Mathf.Max(width, height) * Mathf.Max(width, height);
            for (int j = 0; j < 4; j++)
            {
                float dsqr = arr[j].x - arr[(j + 1) % 4].x;
                float dsqr2 = arr[j].y - arr[(j + 1) % 4].y;
                minDist = Mathf.Min(minDist, dsqr * dsqr + dsqr2 * dsqr2);
            }
            float minCornerDistance = points.Length * minCornerDistanceRate;
            if (minDist < minCornerDistance * minCornerDistance)
            {
                continue;
            }

            bool tooNearBorder = false;
            for (int j = 0; j < 4; j++)
            {
                // Rejects the candidate if any corner is within minDistanceToBorder pixels of an
                // edge: with the default 3, x must lie in 3..width-4 and y in 3..height-4.
                if (arr[j].x < minDistanceToBorder || arr[j].y < minDistanceToBorder || arr[j].x > width - 1 - minDistanceToBorder || arr[j].y > height - 1 - minDistanceToBorder)
                {
                    tooNearBorder = true;
                }
            }

            if (tooNearBorder)
            {
                continue;
            }

            // this.candidates is the counter field; the plain name candidates is the list
            // parameter that collects results across all threshold passes.
            this.candidates++;
            // The full contour length, not the four-corner count, is passed so the marker's
            // closeness threshold grows with its perimeter.
            candidates.Add(new ArUcoMarker(points.Length, minMarkerDistanceRate, arr));
        }
    }

    static List<ArUcoMarker> removeInvalid(List<ArUcoMarker> candidates)
    {
        // Builds a new list of entries still flagged valid, in their original order; the input
        // list is not changed.
        List<ArUcoMarker> newArr = new List<ArUcoMarker>();
        for (int i = 0; i < candidates.Count; i++)
        {
            if (candidates[i].isValid)
            {
                newArr.Add(candidates[i]);
            }
        }

        return newArr;
    }

	/// <summary>
	/// Indices of two candidates in the list; filterTooCloseCandidates always creates them with
	/// first less than second.
	/// </summary>
	struct Pair
	{
		public int first;
		public int second;

		public Pair(int first, int second)
		{
			this.first = first;
			this.second = second;
		}
	};


    List<ArUcoMarker> filterTooCloseCandidates(List<ArUcoMarker> candidates)
    {
		List<Pair> tooNearCandidates = new List<Pair>();

        //convert data
        for (int i = 0; i < candidates.Count; i++)
        {
            Vector2[] c1 = candidates[i].cornerPoints;

            for (int j = i + 1; j < candidates.Count; j++)
            {
                Vector2[] c2 = candidates[j].cornerPoints;

                // The threshold is the smaller of the two squared distance factors. For contours
                // of 100 and 120 points at rate 0.05 these are 100 and 144, so 100 is used.
                float distSquared = Mathf.Min(candidates[i].distanceFactor, candidates[j].distanceFactor);

                //fc[i] and fc[j] start as minDistanceRate * perimeter, we multiply by 4 as it's compared with square of distance
                for (int c = 0; c < 4; c++)
                {
                    float minSum = 0;

                    // Each c pairs corner k of the second candidate with corner (k+c)%4 of the
                    // first, so all four cyclic alignments are tried and a rotated duplicate still
                    // matches. The pair is recorded at the first alignment whose summed squared
                    // corner distances falls below the threshold.
                    for (int k = 0; k < 4; k++)
                    {
                        int k1 = (k + c) % 4;
                        float dx = c1[k1].x - c2[k].x;
                        float dy = c1[k1].y - c2[k].y;

                        minSum += dx * dx + dy * dy;
                    }

                    if (minSum < distSquared)
                    {
						tooNearCandidates.Add(new Pair(i, j));
                        break;
                    }
                }

            }
        }

        // Pairs are resolved in the order they were recorded, and a pair is skipped once either
        // member has been dropped. Otherwise the candidate with the smaller factor, meaning the
        // shorter contour, is dropped, and on a tie the first of the pair goes.
        for (int p = 0; p < tooNearCandidates.Count; p++)
        {
            if (!candidates[tooNearCandidates[p].first].isValid || !candidates[tooNearCandidates[p].second].isValid)
                continue;

            if (candidates[tooNearCandidates[p].first].distanceFactor > candidates[tooNearCandidates[p].second].distanceFactor)
                candidates[tooNearCandidates[p].second].isValid = false;
            else
                candidates[tooNearCandidates[p].first].isValid = false;
        }

        return removeInvalid(candidates);
    }

    List<ArUcoMarker> identifyCandidates(Mat image, List<ArUcoMarker> candidates)
    {
        for (int i = 0; i < candidates.Count; i++)
        {
            identifyOneCandidate(image, candidates[i]);
        }

        return removeInvalid(candidates);
    }

    void identifyOneCandidate(Mat image, ArUcoMarker candidate)
    {
        // extractBits returns null when the warped patch has too little contrast, which rejects
        // the candidate before any bit is checked.
        Mat bits = extractBits(image, candidate);
        if (bits == null)
        {
            candidate.isValid = false;
            return;
        }

        // Allowed number of border cells that read as 1; with markerSize 4 it is (int)(16*0.35) =
        // 5.
        int maximumErrorsInBorder = (int)(dictionary.markerSize * dictionary.markerSize * maxErroneousBitsInBorderRate);

        int borderErrors = getBorderErrors(bits);

        if (borderErrors > maximumErrorsInBorder)
        {
            candidate.isValid = false;
            return;
        }

        // Trims markerBorderBits cells from every side to leave only the data bits; bits.rows()
        // also serves as the column end because the grid is square.
        Mat onlyBits = bits.rowRange(markerBorderBits, bits.rows() - markerBorderBits).colRange(markerBorderBits, bits.rows() - markerBorderBits);

        int id, rotation;
        if (!dictionary.identify(onlyBits, out id, out rotation, errorCorrectionRate))
        {
            candidate.isValid = false;
            return;
        }

        candidate.id = id;

        // Shifts the corners so that index 0 matches the dictionary's orientation. With rotation
        // 1, new corner 0 is old corner 3 and new corner 1 is old corner 0. mod is the same array
        // as cornerPoints, so it changes in place and is then written back into corners so both
        // forms agree.
        if (rotation != 0)
        {
            Vector2[] mod = candidate.cornerPoints;
            Vector2[] cnr = candidate.corners.toVectorArray();
            for (int i = 0; i < 4; i++)
            {
                mod[i] = cnr[(i + 4 - rotation) % 4];
            }
            candidate.corners.fromVectorArray(mod);
        }
    }

    Mat extractBits(Mat image, ArUcoMarker candidate)
    {
        int perspectiveRemovePixelPerCell = this.perspectiveRemovePixelPerCell;
        // Cells per side including the border; with markerSize 4 and one border bit that is 6, so
        // at 4 pixels per cell the warped image is 24 by 24.
        int onlyBitsMarkerSize = dictionary.markerSize + 2 * markerBorderBits;

        // Pixels skipped on each side of a cell; with the defaults (int)(0.13*4) = 0, so whole
        // cells are sampled.
        int ignoredMargin = (int)(perspectiveRemoveIgnoredMarginPerCell * perspectiveRemovePixelPerCell);

        Mat result = new Mat();
        int resultImageSize = onlyBitsMarkerSize * perspectiveRemovePixelPerCell;

        Mat resultImageCorners = new MatOfPoint2f(new Point(0, 0), new Point(resultImageSize - 1, 0), new Point(resultImageSize - 1, resultImageSize - 1), new Point(0, resultImageSize - 1));

        // Maps the candidate's corners, in order, onto the corners of the square result image, so
        // corner 0 lands at the top left.
        Mat transformation = Imgproc.getPerspectiveTransform(candidate.corners, resultImageCorners);

        Imgproc.warpPerspective(image, result, transformation, new Size(resultImageSize, resultImageSize), Imgproc.INTER_NEAREST);

        Mat resultBorderedImage = new Mat(onlyBitsMarkerSize, onlyBitsMarkerSize, CvType.CV_8UC1, Scalar.all(0));
        byte[] imageMarkerBits = new byte[] { 1 };

        MatOfDouble mean = new MatOfDouble();
        MatOfDouble stddev = new MatOfDouble();

        // Contrast check on the warp, cropped by half a cell on each side. A standard deviation
        // below minOtsuStdDev means the patch is too uniform, and null is returned.
        Mat tempResult = result.colRange(perspectiveRemovePixelPerCell / 2, result.cols() - perspectiveRemovePixelPerCell / 2).rowRange(perspectiveRemovePixelPerCell / 2, result.rows() - perspectiveRemovePixelPerCell / 2);

        Core.meanStdDev(tempResult, mean, stddev);

        double[] stddevVal = new double[1];
        stddev.get(0, 0, stddevVal);

        if (stddevVal[0] < minOtsuStdDev)
        {
            return null;
        }

        // With THRESH_OTSU set, OpenCV picks the threshold from the histogram, and the 125 given
        // here is not used.
        Imgproc.threshold(result, result, 125, 255, Imgproc.THRESH_BINARY | Imgproc.THRESH_OTSU);


        // A cell becomes 1 when more than half of its sampled pixels are white after thresholding;
        // otherwise it stays at the 0 it was created with.
        for (int cellY = 0; cellY < onlyBitsMarkerSize; cellY++)
        {
            for (int cellX = 0; cellX < onlyBitsMarkerSize; cellX++)
            {
                int startX = cellX * perspectiveRemovePixelPerCell + ignoredMargin;
                int startY = cellY * perspectiveRemovePixelPerCell + ignoredMargin;

                Mat square = result.submat(new Rect(startX, startY, perspectiveRemovePixelPerCell - 2 * ignoredMargin, perspectiveRemovePixelPerCell - 2 * ignoredMargin));

                int count = Core.countNonZero(square);
                if (count > square.total() / 2)
                {
                    resultBorderedImage.put(cellY, cellX, imageMarkerBits);
                }
            }
        }

        extracted++;
        return resultBorderedImage;
    }

    int getBorderErrors(Mat bits)
    {
        int onlyBitsMarkerSizeSize = dictionary.markerSize + 2 * markerBorderBits;
        int totalErrors = 0;

        byte[] values = new byte[1];

        // Border cells should be black, so each nonzero one counts as an error. This loop checks
        // the left and right border columns over all rows, and the next checks the top and bottom
        // rows over interior columns only, so each corner cell is counted once: 12 + 8 = 20 cells
        // for a 6-cell grid.
        for (int y = 0; y < onlyBitsMarkerSizeSize; y++)
        {
            for (int k = 0; k < markerBorderBits; k++)
            {
                bits.get(y, k, values);
                if (values[0] != 0)
                {
                    totalErrors++;
                }
                bits.get(y, onlyBitsMarkerSizeSize - 1 - k, values);
                if (values[0] != 0)
                {
                    totalErrors++;
                }
            }
        }

        for (int x = markerBorderBits; x < onlyBitsMarkerSizeSize - markerBorderBits; x++)
        {
            for (int k = 0; k < markerBorderBits; k++)
            {
                bits.get(k, x, values);
                if (values[0] != 0)
                {
                    totalErrors++;
                }
                bits.get(onlyBitsMarkerSizeSize - 1 - k, x, values);
                if (values[0] != 0)
                {
                    totalErrors++;
                }
            }
        }

        return totalErrors;
    }

    List<ArUcoMarker> filterDetectedMarkers(List<ArUcoMarker> candidates)
    {
        if (candidates.Count == 0)
        {
            return candidates;
        }

        bool hasInvalid = false;
        for (int i = 0; i < candidates.Count - 1; i++)
        {
            for (int j = i + 1; j < candidates.Count; j++)
            {
                // Only candidates that share an id are compared.
                if (candidates[i].id != candidates[j].id)
                {
                    continue;
                }

                //If pattern ids are same, maybe one is mistake value.
                //Therefore, the value of the smaller contour is wrong.

                bool inside = true;

                // If all four corners of j lie inside or on i (a negative test result counts as
                // outside), j is the inner duplicate and is dropped; otherwise the reverse test
                // checks whether i lies inside j.
                for (int c = 0; c < 4; c++)
                {
                    if (UnityImplementations.pointPolygonTest(candidates[i].cornerPoints, candidates[j].cornerPoints[c]) < 0)
                    {
                        inside = false;
                        break;
                    }
                }

                if (inside)
                {
                    candidates[j].isValid = false;
                    hasInvalid = true;
                    continue;
                }

                inside = true;

                for (int c = 0; c < 4; c++)
                {
                    if (UnityImplementations.pointPolygonTest(candidates[j].cornerPoints, candidates[i].cornerPoints[c]) < 0)
                    {
                        inside = false;
                        break;
                    }
                }

                if (inside)
                {
                    candidates[i].isValid = false;
                    hasInvalid = true;
                    continue;
                }

            }
        }

        // When nothing was dropped, the same list is returned without copying.
        return hasInvalid ? removeInvalid(candidates) : candidates;
    }
}
