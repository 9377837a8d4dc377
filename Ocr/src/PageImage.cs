/*
 * Finds the mathematics near the center of one grayscale page and turns it into recognized items.
 * The constructor coarsens the pixels while the image is noisy, applies a quarter-turn rotation by
 * remapping indices on read, and builds a summed-area table so Thresh can compare a pixel with its
 * local mean. FindMath spirals out from the center to a first dark component, grows the expression
 * by sweeping sideways and looking past bars, regroups it in ProcessExpression and lets the
 * RecognitionEngine decode it. CharScale, the learned letter height, starts at zero and steers
 * nearly every size test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Ocr.Graph;
using Ocr.RegEx;

namespace Ocr {
    public class PageImage {
        /// <summary>
        /// Position of one box relative to the next. GetPositionClassProbabilities fills entries
        /// for StartExp, EndExp and Normal; Unknown gets no entry there.
        /// </summary>
        public enum PositionClass {
            StartExp,
            EndExp,
            Normal,
            Unknown
        }

        /// <summary>
        /// These patterns are matched against sequences of recognized labels, as
        /// FindContainingSystem passes label sequences to IsAccepted. This one accepts an integer
        /// such as 12 or a decimal such as .5 or 3.25; a decimal needs at least one digit after the
        /// point.
        /// </summary>
        public static readonly string numberRegex = @"{digit digit*}|{digit* \. digit digit*}";
        /// <summary>
        /// A fraction as it appears in the label stream: the startFrac marker, an optionally
        /// negated number, delimFrac, a second optionally negated number, then endFrac.
        /// </summary>
        public static readonly string numberFractionRegex = "\"startFrac\" -? {" + numberRegex + "} \"delimFrac\" -? {" + numberRegex + "} \"endFrac\"";
        /// <summary>
        /// One term of a linear expression: a number or fraction with at most one letter after it,
        /// such as 3x, or a lone letter such as y.
        /// </summary>
        public static readonly string linearTermRegex = "{{" + numberRegex + "}|{" + numberFractionRegex + "} alpha?}|{alpha}";
        /// <summary>
        /// Terms joined by + or -, with an optional leading minus, for example -2x + 3 - y.
        /// </summary>
        public static readonly string linearExpressionRegex = "-? {" + linearTermRegex + "} {[+-] {" + linearTermRegex + "}}*";
        /// <summary>
        /// A complete linear equation between the startExpression and endExpression markers, for
        /// example startExpression 2 x + 3 = 7 endExpression; a label the grammar does not mention,
        /// such as times, fails the match.
        /// </summary>
        public static readonly string linearEquationRegex = "\"startExpression\" {" + linearExpressionRegex + "} = {" + linearExpressionRegex + "} \"endExpression\"";

        /// <summary>
        /// Built once and shared by all instances. FindContainingSystem uses it to decide whether a
        /// decoded line is a linear equation, and so whether to search above and below that line
        /// for further equations of a system.
        /// </summary>
        private static readonly Machine _linearEquationMachine = new RegularExpression (linearEquationRegex, true);
        /// <summary>
        /// One row per letter of log, each listing labels the recognizer may output for that
        /// letter's shape. ProcessLogs adds a box's probabilities over its row, so a box read 0.5
        /// as 1 and 0.3 as l counts 0.8 toward l.
        /// </summary>
        private static readonly string[][] LogCandidatesSequence = {
            new[] { "l", "latin_l", "1", "]", "|" },
            new[] { "o", "latin_o", "0" },
            new[] { "g", "latin_g", "9" }
        };

        /// <summary>
        /// Labels after which no exponent may begin; GetPositionClassProbabilities checks the left
        /// label of a pair against this list before adding StartExp weight.
        /// </summary>
        internal static List<string> NotExpParent = new List<string> () { ",", "+", "-", "(", "/", "<", "<=", ">", ">=", "times", "centerDot" };
        /// <summary>
        /// Labels that cannot be the last item inside an exponent; a pair whose left label is
        /// listed here gets no EndExp weight.
        /// </summary>
        internal static List<string> NotEndExp = new List<string> () { ",", "+", "-", "(", "/", "<", "<=", ">", ">=", "times", "centerDot" };
        /// <summary>
        /// Labels that cannot be the first item of an exponent; checked against the right label of
        /// a pair before StartExp weight is added.
        /// </summary>
        internal static List<string> NotStartExp = new List<string> () { ",", "+", ")", "/", "<", ">", "<=", ">=", "times", "centerDot", "(" };

        private static readonly List<decimal> HorzLineLegalSlopes = new List<decimal> () {
            -0.10m, -0.095m, -0.09m, -0.085m, -0.08m, -0.075m, -0.07m, -0.065m, -0.06m, -0.055m,
            -0.05m, -0.045m, -0.04m, -0.035m, -0.03m, -0.025m, -0.02m, -0.015m, -0.01m, -0.005m,
            0.00m,
            0.005m, 0.01m, 0.015m, 0.02m, 0.025m, 0.03m, 0.035m, 0.04m, 0.045m, 0.05m,
            0.055m, 0.06m, 0.065m, 0.07m, 0.075m, 0.08m, 0.085m, 0.09m, 0.095m, 0.10m
        };

        /// <summary>
        /// Thresh counts a pixel as ink when it is darker than level times the mean of its window.
        /// At 0.85 a pixel must be more than 15% darker than its surroundings; this stricter test
        /// picks the seed pixels in Spiral, Sweep and the look-around scans.
        /// </summary>
        public const double LowThresholdLevel = 0.85;
        /// <summary>
        /// The looser test, 7% darker than the window mean, used while tracing a contour so faint
        /// stroke edges stay attached to the component.
        /// </summary>
        public const double HighThresholdLevel = 0.93;
        /// <summary>
        /// Limit on background points TraceContour may collect while CharScale is still zero; past
        /// it the trace returns an empty set, which bounds the work spent on very large components
        /// before any letter size is known.
        /// </summary>
        private const int MaxEdgePoints = 5000;

        /// <summary>
        /// Pixel intensities in the stored, unrotated row-major layout; rotation is applied on each
        /// read through GetRotIndex. The reference is readonly, but HalfSize overwrites the
        /// contents in place.
        /// </summary>
        public readonly byte[] Data;
        /// <summary>
        /// Set by the constructor to the same array as Data; GetAvgOrig reads it with OrigWidth as
        /// the row stride.
        /// </summary>
        public byte[] OrigData;
        /// <summary>
        /// Height and Width describe the rotated view that GetPixel exposes;
        /// RotateAndMakeIntegralImage swaps them for an added 90 or 270 degree turn.
        /// </summary>
        public int Height;
        public int Width;
        /// <summary>
        /// Row stride of the stored buffer as given to the constructor, kept unswapped for indexing
        /// OrigData.
        /// </summary>
        public int OrigWidth;
        /// <summary>
        /// Typical letter height in pixels, the upper median of Heights. Zero means not yet
        /// measured; SpiralAndProcess, Spiral, TraceContour and IsNoise change behaviour while it
        /// is zero.
        /// </summary>
        public int CharScale;
        /// <summary>
        /// Factor by which TransformPointToOrig multiplies coordinates; initialized to 1.
        /// </summary>
        public int Scale = 1;
        /// <summary>
        /// Accepted cap-line-to-baseline heights, kept sorted by TryAddCharScale so the median can
        /// be read by index.
        /// </summary>
        public List<int> Heights = new List<int> ();
        /// <summary>
        /// One entry per accepted height sample, holding CharScale after that sample; its count
        /// drives GetCurrentCharScaleConfidence.
        /// </summary>
        public List<int> CharScaleHistory = new List<int> ();
        /// <summary>
        /// Summed-area table of the rotated view: the entry for (x, y) is the total of every pixel
        /// whose coordinates are at most x and at most y. Rebuilt by RotateAndMakeIntegralImage and
        /// read by SumAndCount and Avg.
        /// </summary>
        private uint[] _intImage;
        private uint[] _OrigIntImage;
        /// <summary>
        /// Half-width and half-height of the Thresh window, a sixteenth of the view side but at
        /// least 5; on an 800 by 640 view the window spans 101 by 81 pixels.
        /// </summary>
        private int _windowX;
        private int _windowY;
        public RecognitionEngine RecEngine;
        /// <summary>
        /// Accumulated rotation in degrees, a multiple of 90, that GetPixel applies when addressing
        /// Data.
        /// </summary>
        public int Rotate;
        public int ViterbiAttempts;
        /// <summary>
        /// Starts as NaN; GetViterbiConfidence returns it as stored.
        /// </summary>
        public double ViterbiConfidence = Double.NaN;
        /// <summary>
        /// Expression chosen by FindContainingSystem in the last FindMath run: the labeled
        /// expression, one equation of a stack, or a wrapper holding a SystemBox. Returned by
        /// GetExpression.
        /// </summary>
        private ExpressionBox _currentExpression;
        /// <summary>
        /// The default token, which cannot be cancelled, until FindMath receives one. Spiral,
        /// Sweep, TraceContour, ProccesBox and the look-around scans poll it and end early once
        /// cancellation is requested.
        /// </summary>
        private CancellationToken _cancelToken;

        //Convolutional Kernal, used for our Sobel Filter
        private readonly int[] avgKern = { 1, 2, 1 };
        private readonly int[] diffKern = { -1, 0, 1 };

        /// <summary>
        /// Value that represents the noisiness of an image, specifically blurriness.
        /// Calculated from the variance of small windows around the center of the image.
        /// </summary>
        public double NoiseLevel;

        /// <summary>
        /// Null unless the constructor received doLog; each logging call in this class is guarded
        /// by a null check, so with logging off the drawing and text building is skipped.
        /// </summary>
        internal OcrDebugLog Log;

        /// <summary>
        /// Expected answer in neighbor format, set through SetCorrectAnswer. When present,
        /// FindMathGivenBox tests whether the decoded graph contains it as a whole path
        /// (GraphContainsCorrectAnswer) or as part of a path (GraphContainsCorrectAnswerSomewhere).
        /// </summary>
        internal string CorrectLabeledAnswer;
        internal bool GraphContainsCorrectAnswer;
        internal bool GraphContainsCorrectAnswerSomewhere;

        /// <summary>
        /// Noise reduction runs before the rotation is applied: while Rotate is still 0 and Width
        /// and Height are unswapped, GetPixel inside HalfSize and ComputeNosie addresses the buffer
        /// in its stored layout. RotateAndMakeIntegralImage must finish before any Thresh,
        /// SumAndCount or Avg call, because they read the table it builds.
        /// </summary>
        public PageImage (byte[] data, int width, int height, RecognitionEngine re = null, int rotate = 0, bool doLog = false) {
            Data = data;
            OrigData = data;
            OrigWidth = width;
            Width = width;
            Height = height;
            Log = doLog ? new OcrDebugLog (this) : null;

            //Lower the resolution of the image while the image is noisy and the height and width aren't too small.
            int i = 0;
            // NoiseLevel keeps the level measured before any reduction; newNoiseLevel tracks the
            // value after each pass.
            NoiseLevel = ComputeNosie ();
            double newNoiseLevel = NoiseLevel;
            var logBefore = true;
            // Up to four passes, each averaging larger blocks: pass 1 uses 2 by 2, pass 2 4 by 4,
            // and pass 4 16 by 16. The loop stops once noise falls to 100 or below. Width and
            // Height are not changed here, so the size test gives the same answer on every pass
            // and only decides whether reduction starts. Example: noise 240 after pass 1 and 90
            // after pass 2 leaves 4 by 4 blocks.
            while (newNoiseLevel > 100 && i < 4 && Math.Min (Width, Height) > 150) {
                if (logBefore && Log != null) {
                    Log.Log ("BeforeResizing");
                    logBefore = false;
                }
                // HalfSize writes into Data and returns that same array; i + 1 makes the block
                // side 2 to the power i + 1.
                Data = HalfSize (i + 1);
                newNoiseLevel = ComputeNosie ();
                i++;
                if (Log != null) {
                    Log.Log ("Resizing");
                    // The log receives a freshly rotated copy after each pass, not Data itself.
                    Log.ChangeDataArr (CopyRotatedData (), Width, Height);
                }
            }
            // The requested angle is rounded to the nearest quarter turn and added to the rotation
            // already in Rotate.
            RotateAndMakeIntegralImage (rotate);

            if (Log != null) {
                Log.Log ("Leaving PageImage constructor");
                Log.ChangeDataArr (CopyRotatedData (), Width, Height);
            }

            RecEngine = re ?? new RecognitionEngine ((string)null);
        }

        public OcrDebugLog GetLog () {
            return Log;
        }

        /// <summary>
        /// Computes how confident we are of the current CharScale (essetially letter size), using a
        /// logistic function of the number of samples the CharScale was computed from.
        /// </summary>
        /// <returns>A confidence value between zero and one.</returns>
        public double GetCurrentCharScaleConfidence () {
            return GetCharScaleConfidenceStatic (CharScaleHistory.Count);
        }

        /// <summary>
        /// Logistic curve centered at three samples: 0 samples give about 0.047, 3 give 0.5, and 6
        /// give about 0.953.
        /// </summary>
        public static double GetCharScaleConfidenceStatic (int cnt) {
            return 1 / (1 + Math.Exp (-cnt + 3));
        }

        /// <summary>
        ///  Here, we lower the resolution of the 8-bit intensity data in place.
        ///  For each block of 2^mult by 2^mult pixels, we average their intensities and set
        ///  those same blocks to the same average intensity.  Then we would skip to the next block.
        ///  This is done to save on processing time
        /// </summary>
        /// <param name="mult">The reduction power to reduce the image by</param>
        /// <returns>Our new reduced image</returns>
        private byte[] HalfSize (int mult = 1) {
            // exp is the block side, 2 to the power mult. Blocks at the right and bottom edges are
            // clipped through bw and bh, so a width of 10 with exp 4 gives blocks 4, 4 and 2
            // pixels wide. The average truncates toward zero, and since the writes go into Data
            // itself, the returned array is the one the constructor assigns back.
            int exp = (int)Math.Pow (2, mult);
            int sum;
            int avg;

            for (int j = 0; j < Height; j += exp) {
                for (int i = 0; i < Width; i += exp) {
                    sum = 0;
                    int bw = Math.Min (exp, Width - i);
                    int bh = Math.Min (exp, Height - j);
                    for (int jk = 0; jk < bh; jk++) {
                        for (int ik = 0; ik < bw; ik++) {
                            // GetPixel goes through GetRotIndex; during construction Rotate is 0,
                            // so this read matches the plain row-major write below.
                            sum += GetPixel (i + ik, j + jk);
                        }
                    }
                    avg = sum / (bw * bh);

                    for (int jk = 0; jk < bh; jk++) {
                        for (int ik = 0; ik < bw; ik++) {
                            Data[i + ik + (j + jk) * Width] = (byte)avg;
                        }
                    }
                }
            }
            return Data;
        }

        /// <summary>
        /// Loop over small areas of the picture and take the lower-quartile variance from the local mean.
        /// </summary>
        /// <returns>A noise score, where high numbers indicate more noise</returns>
        private double ComputeNosie () {
            //https://en.wikipedia.org/wiki/Noise_(signal_processing)
            int imageDim = Math.Min (Width, Height);
            // Samples a square whose side is a quarter of the shorter dimension, centered on the
            // image, cut into windows of side max(3, quarter / 20). For an 800 by 600 image:
            // quarter 150, region starting at x 325 and y 225, windows of 7 pixels, and 22 by 22 =
            // 484 windows.
            int imageDim4 = imageDim / 4;
            int imageCenterW = Width / 2;
            int imageCenterH = Height / 2;
            int startX = imageCenterW - imageDim4 / 2; //give a 4th of pic width around center
            int startY = imageCenterH - imageDim4 / 2; //give a 4th of pic height around center
            int endX = imageCenterW + imageDim4 / 2;
            int endY = imageCenterH + imageDim4 / 2;
            var windowDim = Math.Max (3, imageDim4 / 20);
            List<int> subsetIntList = new List<int> ();
            List<double> measureOfSpreadList = new List<double> ();
            for (int i = startX; i < endX; i += windowDim) {
                for (int j = startY; j < endY; j += windowDim) {
                    subsetIntList.Clear ();
                    for (int ii = i; ii < i + windowDim; ii++) {
                        for (int jj = j; jj < j + windowDim; jj++) {
                            subsetIntList.Add (GetPixel (ii, jj));
                        }
                    }
                    double mean = subsetIntList.Average ();
                    // Population variance of the window's intensities around the window's own
                    // mean.
                    var v = subsetIntList.Sum (n => (n - mean) * (n - mean)) / subsetIntList.Count;
                    measureOfSpreadList.Add (v);
                }
            }
            measureOfSpreadList.Sort ();
            // Value at index Count / 4 of the sorted variances, the lower quartile; with 484
            // windows that is index 121. High-variance windows sort toward the end, so the result
            // comes from the lower-variance part of the sample.
            return (measureOfSpreadList[measureOfSpreadList.Count / 4]);
        }

        /// <summary>
        /// Use a Sobel Kernal to do some color edge deteciton, to notice changes in colors at edges.
        /// </summary>
        private int GetSobel (int x, int y) {
            int dist = 0;

            for (int ik = 0; ik < 3; ik++) {
                var temp = avgKern[ik];
                for (int jk = 0; jk < 3; jk++) {
                    if (jk == 1)
                        continue;
                    var r = GetPixel (x + jk - 1, y + ik - 1);
                    dist += temp * diffKern[jk] * r;
                }
            }
            return dist;
        }

        private void RotateAndMakeIntegralImage (int newRotate) {
            // Example: Rotate 270 plus a request of 100 degrees rounds to 90, and (90 + 270) % 360
            // gives 0.
            var totalRotate = (Math.Round (newRotate / 90.0) * 90 + Rotate) % 360;
            if (totalRotate == 360) {
                totalRotate = 0;
            }
            Rotate = (int)totalRotate;
            // Only the newly requested quarter turns decide the swap, because Width and Height
            // already reflect any rotation applied before; an added 90 or 270 swaps them, an added
            // 180 does not.
            if (Math.Round (newRotate / 90.0) * 90 % 180 == 90) {
                //swap the widths
                var temp = Width;
                Width = Height;
                Height = temp;
            }
            // Built over the rotated view so SumAndCount and Avg index it with the same x and y as
            // GetPixel.
            _intImage = MakeIntegralImage (Data, Width, Height, Rotate);
            // The window depends on the rotated dimensions, so it is recomputed together with the
            // table.
            _windowX = Math.Max (Width / 16, 5);
            _windowY = Math.Max (Height / 16, 5);
        }

        /// <summary>
        /// This method does the work of rotating an image.
        /// </summary>
        /// <param name="x">x-coordinate of the pixel we want to rotate</param>
        /// <param name="y">y-coordinate of the pixel we want to rotate</param>
        /// <param name="rotate">The degree measure of how much we want to rotate this image</param>
        /// <param name="width">Current width of the image</param>
        /// <param name="height">Current height of the image</param>
        /// <returns>The index in the Data array of the pixel we want to modify to get the rotated effect</returns>
        private static int GetRotIndex (int x, int y, int rotate, int width, int height) {
            // width and height are the rotated view's dimensions, so for 90 and 270 a stored row
            // is height pixels long. Example with a 3 wide, 2 high view at 90: the stored buffer
            // is 2 wide and 3 high, and view pixel (0, 0) maps to 0 + (3 - 1 - 0) * 2 = 4, the
            // first pixel of the stored bottom row. Any other angle falls through to plain
            // row-major indexing.
            switch (rotate) {
                case 90:
                    return (y + ((width - 1 - x) * height));
                case 180:
                    return ((width - 1 - x) + ((height - 1 - y) * width));
                case 270:
                    return ((height - 1 - y) + (x * height));
            }
            return x + y * width;
        }

        ///<summary>
        ///Gets the pixel, assumes our array is setup to handle our image pretty much turns 2D -> 1D into array.
        ///Refered to as P(x,y) for short
        ///</summary>
        public byte GetPixel (int x, int y) {
            // No bounds check here; callers keep 0 <= x < Width and 0 <= y < Height.
            return Data[GetRotIndex (x, y, Rotate, Width, Height)];
        }

        public byte[] CopyRotatedData () {
            // Materializes the rotated view as a new row-major Width by Height array, the layout
            // handed to the debug log.
            var data = new byte[Width * Height];
            for (int y = 0; y < Height; y++) {
                for (int x = 0; x < Width; x++) {
                    data[x + y * Width] = GetPixel (x, y);
                }
            }
            return data;
        }

        public NeighborTable GetNeighborTable () {
            return RecEngine.GetNeighborTable ();
        }

        public ExpressionBox GetExpression () {
            return _currentExpression;
        }

        /// <summary>
        /// The integral image is used to help us segment our image more easily into letters, it stores the total intensity values of the region
        /// specified.  In thresholding, we use this to compare a pixel to the avg intensity of its surrounding region.
        /// </summary>
        private static uint[] MakeIntegralImage (byte[] data, int width, int height, int rotate) {
            // Walks column by column: columnSum is the running total of column x from row 0 to y,
            // and adding the entry to its left extends it to the whole rectangle from the origin.
            // For a 2 by 2 view a b / c d the entries are a, a+b on the first row and a+c, a+b+c+d
            // on the second. uint entries hold totals up to about 16.8 million pixels of intensity
            // 255.
            var newIntImage = new uint[width * height];

            for (uint x = 0; x < width; x++) {
                uint columnSum = 0;
                for (uint y = 0; y < height; y++) {
                    columnSum += data[GetRotIndex ((int)x, (int)y, rotate, width, height)];
                    if (x == 0)
                        newIntImage[x + y * width] = columnSum;
                    else
                        newIntImage[x + y * width] = newIntImage[x - 1 + y * width] + columnSum;
                }
            }
            return newIntImage;
        }

        public void SetCorrectAnswer (string correctNeighborFormat) {
            CorrectLabeledAnswer = correctNeighborFormat;
        }

        public bool DoesGraphContainCorrectAnswer () {
            return GraphContainsCorrectAnswer;
        }

        public bool DoesGraphContainCorrectAnswerSomewhere () {
            return GraphContainsCorrectAnswerSomewhere;
        }

        /// <summary>
        /// Allows us to find math in a problem.
        /// </summary>
        /// <param name="cancelToken">Pass in a cancelToken if we want to have ourselves able to be canceled midway</param>
        public List<INeighborFormatItem> FindMath (CancellationToken cancelToken) {
            // The token is stored on the instance, so a later call of the parameterless FindMath
            // keeps polling it.
            _cancelToken = cancelToken;
            return FindMath ();
        }


        /// <summary>
        /// Orients the image, removes the first noisy labels until we get into the main part of the problem.
        /// Then runs Viterbi to see which letters are the most probable, returning the proper sequence of 
        /// NeighborFormatItems.
        /// </summary>
        /// <returns>A list of the most probable NeighborFormatItems (considering the context of the letters)</returns>
        public List<INeighborFormatItem> FindMath () {
            Orient ();
            // The box passed on is a tenth of the width by a twentieth of the height around the
            // center, but labeling starts from its center point only; for a 1000 by 800 view
            // labeling starts at (500, 400).
            var result = FindMathGivenCenter (Width / 2, Height / 2, Width / 10, Height / 20, RecEngine);

            if (Log != null) {
                OcrAction logAction = Log.Log ("Final OCR result");
                foreach (INeighborFormatItem item in result) {
                    Box b = item as Box;
                    Marker m = item as Marker;
                    if (b != null) {
                        logAction.Drawables.Add (new BoxDrawable (b, LineDrawable.ColorType.Green));
                    }
                    else if (m != null && m.Box != null && Marker.MathWordMarkers.Contains (m.GetLabel ())) {
                        // Markers are drawn only when they carry a box and their label is one of
                        // the math-word markers.
                        logAction.Drawables.Add (new BoxDrawable (m.Box, LineDrawable.ColorType.Green));
                    }
                }
                logAction.Info.Add (String.Join (" ", result.Select (x => x.GetLabel ())));
            }
            return result;
        }

        private List<INeighborFormatItem> FindMathGivenCenter (int centerX, int centerY, int width, int height, RecognitionEngine re) {
            // Integer halving: a width of 101 gives edges 50 pixels either side of the center.
            return FindMathGivenBox (centerX - width / 2, centerY - height / 2, centerX + width / 2, centerY + height / 2, re);
        }

        private List<INeighborFormatItem> FindMathGivenBox (int left, int top, int right, int bottom, RecognitionEngine re) {
            // Replaces the instance's engine, so IsNoise, GetBoxesAndScore and the other helpers
            // use re from here on.
            RecEngine = re;
            if (Log != null) {
                Log.Log ("FindMathGivenBox", new BoxDrawable (left, top, right, bottom, LineDrawable.ColorType.Green));
            }

            //make an ExpressionBox
            ExpressionBox expression = FindAndProcessExpression (left, top, right, bottom, re);

            //find the most compatible System (and probabilities of each character in order)
            Node graph = FindContainingSystem (expression, out _currentExpression);
            bool goodLabel;
            List<INeighborFormatItem> result = re.FindBestCharsConsideringContext (graph, this, true, true, out goodLabel);

            // The diagnostic flags are computed before the length check, so they are set even when
            // the result is discarded below.
            if (CorrectLabeledAnswer != null) {
                var regEx = RegularExpression.RegExFromNf (CorrectLabeledAnswer);
                GraphContainsCorrectAnswer = graph.HasPath (this, regEx);
                var substrRegEx = RegularExpression.RegExFromNfSubstring (CorrectLabeledAnswer);
                GraphContainsCorrectAnswerSomewhere = graph.HasPath (this, substrRegEx);
            }

            //Don't even try to solve nonexistant math problems 
            if (result.Count <= 3) {
                return new List<INeighborFormatItem> ();
            }
            return result;
        }

        public double GetViterbiConfidence () {
            return ViterbiConfidence;
        }

        /// <summary>
        /// Adds in problems if there are multiple and passes it off to be decoded as a Viterbi solution.
        /// </summary>
        private Node FindContainingSystem (ExpressionBox originalExpression, out ExpressionBox resultingExpression) {
            // Decodes the labeled expression once and, only if its labels parse as a linear
            // equation, searches upward and then downward for further equations at the same
            // horizontal range. Each candidate line is labeled through a GuardedLabeledComponents
            // that refuses radicals, oversized components and ink already used by an accepted
            // equation, and joins only if it too parses. The stack is then pruned by vertical
            // spacing, and two to four equations become one system graph.
            Node fullGraph = originalExpression.CreateFullGraph (RecEngine, this);
            bool findBestCharsGoodLabel;
            List<INeighborFormatItem> result = RecEngine.FindBestCharsConsideringContext (fullGraph, this, true, false, out findBestCharsGoodLabel);
            List<INeighborFormatItem> outerResult = null;
            // outerResult stays null unless the best labels of the whole expression form a linear
            // equation, in which case the system search below runs.
            if (_linearEquationMachine.IsAccepted (result.Select (nfi => nfi.GetLabel ()))) {
                outerResult = result;
            }

            //Start of section to check for systems
            if (outerResult != null && outerResult.Any ()) {
                // equations is kept in top-to-bottom order: lines found above are inserted at the
                // front, lines found below are appended.
                var localResult = outerResult.ToList ();
                List<Tuple<ExpressionBox, Node>> equations = new List<Tuple<ExpressionBox, Node>> ();
                equations.Add (Tuple.Create (originalExpression, fullGraph));
                // Counts lines inserted above, so equations[latestGoodIndex] keeps pointing at the
                // original equation.
                int latestGoodIndex = 0;
                // The upward search runs only while the most recent decoding reported goodLabel
                // false; each successful step updates that flag from the newly decoded line.
                while (!findBestCharsGoodLabel) {
                    // The = item of the latest accepted line gives the horizontal center of the
                    // search; a parsed equation contains =, and an = item that is not a Box ends
                    // the search.
                    var subBox = localResult.First (x => x.GetLabel () == "=") as Box;
                    if (subBox == null) break;
                    // Bounds come from equations[0], the topmost equation found so far.
                    var topBound = equations[0].Item1.Top;
                    var leftBound = equations[0].Item1.Left;
                    var rightBound = equations[0].Item1.Right;

                    // The guard reads the equations list each time it is called, so equations
                    // accepted in later steps take part in the overlap test.
                    var labeledComponents = new GuardedLabeledComponents (ccBox => IsPossibleBoxInNewLinearEquation (ccBox, equations.Select (tuple => tuple.Item1)));
                    // Starts one CharScale plus one pixel above the topmost equation's Top, with a
                    // vertical reach of CharScale, between that equation's left and right edges;
                    // Top 300 with CharScale 24 starts the spiral at row 275.
                    SpiralAndProcess (labeledComponents, subBox.Left + subBox.Width () / 2, topBound - CharScale - 1, CharScale, leftBound, rightBound);

                    //Basically if we encounter a region that we shouldn't process, we just preempt and discontinue searching for systems.
                    if (labeledComponents.AnyRejected ())
                        break;

                    ExpressionBox localExpression = labeledComponents.GetExpressionBox ();
                    // The new line goes through the same structural passes as the original before
                    // its graph is built and decoded.
                    ProcessExpression (localExpression, RecEngine);
                    Node subGraph = localExpression.CreateFullGraph (RecEngine, this);
            
                    var newResult = RecEngine.FindBestCharsConsideringContext (subGraph, this, true, false, out findBestCharsGoodLabel);
                    if (!_linearEquationMachine.IsAccepted (newResult.Select (nfi => nfi.GetLabel ()))) {
                        break;
                    }
                    // The accepted line goes to the front and becomes the reference for the next
                    // step up.
                    equations.Insert (0, Tuple.Create (localExpression, subGraph));
                    localResult = newResult;
                    latestGoodIndex++;
                }
                // The downward search restarts from the original equation's labels.
                localResult = outerResult.ToList ();
                while (true) {
                    var subBox = localResult.First (x => x.GetLabel () == "=") as Box;
                    if (subBox == null)
                        break;

                    // Searches below the bottommost equation, starting one CharScale plus one
                    // pixel under its Bottom.
                    int topBound = equations.Last ().Item1.Bottom;
                    var rightBound = equations.Last ().Item1.Right;
                    var leftBound = equations.Last ().Item1.Left;

                    var labeledComponents = new GuardedLabeledComponents (ccBox => IsPossibleBoxInNewLinearEquation (ccBox, equations.Select (tuple => tuple.Item1)));
                    SpiralAndProcess (labeledComponents, subBox.Left + subBox.Width () / 2, topBound + CharScale + 1, CharScale, leftBound, rightBound);

                    //Basically if we encounter a region that we shouldn't process, we just preempt and discontinue searching for systems.
                    if (labeledComponents.AnyRejected ()) {
                        break;
                    }

                    ExpressionBox localExpression = labeledComponents.GetExpressionBox ();
                    ProcessExpression(localExpression, RecEngine);
                    Node localSubGraph = localExpression.CreateFullGraph(RecEngine, this);

                    var newResult = RecEngine.FindBestCharsConsideringContext(localSubGraph, this, true, false, out findBestCharsGoodLabel);
                    // Unlike the upward search, a decoding that reports goodLabel true ends the
                    // downward search without adding the line.
                    if (findBestCharsGoodLabel) {
                        break;
                    }
                    if (!_linearEquationMachine.IsAccepted (newResult.Select(nfi => nfi.GetLabel()))) {
                        break;
                    }
                    equations.Add (Tuple.Create(localExpression, localSubGraph));
                    localResult = newResult;
                }
                if (equations.Count > 1) {
                    // spacing[i] is the vertical gap from the Bottom of equation i to the Top of
                    // equation i + 1.
                    List<int> spacing = new List<int> (equations.Count - 1);
                    for (int i = 0; i < equations.Count - 1; i++) {
                        spacing.Add (equations[i + 1].Item1.Top - equations[i].Item1.Bottom);
                    }
                    // A gap more than 1.5 times the smallest gap marks the edge of the stack.
                    // Example: gaps 40, 12, 10, 11 with the original at index 2 give a limit of
                    // 15.
                    int maxSpacing = (int)(spacing.Min () * 1.5);
                    // Walks upward from the gap just above the original; the first oversized gap
                    // drops every equation above it and shifts latestGoodIndex. In the example,
                    // gap 40 removes equation 0 and latestGoodIndex becomes 1.
                    for (int i = latestGoodIndex - 1; i >= 0; i--) {
                        if (spacing[i] > maxSpacing) {
                            equations.RemoveRange (0, i + 1);
                            spacing.RemoveRange (0, i + 1);
                            latestGoodIndex -= i + 1;
                            break;
                        }
                    }
                    // Walks downward from the original; the first oversized gap drops every
                    // equation below it. In the example the gaps below the original, 10 and 11,
                    // pass, leaving four equations.
                    for (int i = latestGoodIndex; i < spacing.Count (); i++) {
                        if (spacing[i] > maxSpacing) {
                            equations.RemoveRange (i + 1, equations.Count - (i + 1));
                            break;
                        }
                    }
                }
                // Two to four equations become a system; one equation, or more than four, falls
                // through and the original equation is returned alone.
                if (equations.Count > 1 && equations.Count <= 4) {
                    var system = new SystemBox (new HashSet<ExpressionBox> (equations.Select (tuple => tuple.Item1)));
                    resultingExpression = new ExpressionBox ();
                    resultingExpression.AddBox (system);
                    // The system graph is a chain: startExpression, startSystem, each equation's
                    // graph in top-to-bottom order, endSystem, endExpression, with each marker
                    // edge weighted 1.0.
                    Node graphStart = new Node (), graphPreEnd = new Node (), graphEnd = new Node ();
                    graphStart.AddOutEdge (new Edge (new Marker ("startExpression"), graphStart, graphPreEnd, 1.0));
                    graphPreEnd.AddOutEdge (new Edge (new Marker ("startSystem"), graphPreEnd, graphEnd, 1.0));
                    Node graphPreEndOrLinear = graphEnd;
                    foreach (var nextGraph in equations.Select (tuple => tuple.Item2)) {
                        graphPreEndOrLinear = graphPreEndOrLinear.CoalesceWith (nextGraph);
                        //since we just coalesced, there will be precisely one path and no branching
                        //So we really just need one element from this set but this is tidier.
                        graphPreEndOrLinear = graphPreEndOrLinear.GetTerminalNodes().ToList().First();
                    }
                    Node preEndGraph = graphPreEndOrLinear;
                    var trueEndGraph = new Node();
                    var trueTrueEndGraph = new Node();
                    preEndGraph.AddOutEdge(new Edge(new Marker("endSystem"), preEndGraph, trueEndGraph, 1.0));
                    trueEndGraph.AddOutEdge(new Edge(new Marker("endExpression"), trueEndGraph, trueTrueEndGraph, 1.0));
                    return graphStart;
                }
                // After pruning, latestGoodIndex still points at the original equation, so this
                // returns the original expression and its graph.
                resultingExpression = equations[latestGoodIndex].Item1;
                return equations[latestGoodIndex].Item2;
            }
            // Labels that do not parse as a linear equation leave the expression and its full
            // graph unchanged.
            resultingExpression = originalExpression;
            return fullGraph;
        }

        private bool IsPossibleBoxInLinearEquation (ConnectedComponentBox ccBox) {
            // DetectAndSetType stores the detected type on the box as a side effect. With
            // CharScale 20 a component must be under 30 pixels in both height and width and must
            // not be a radical.
            ccBox.DetectAndSetType (CharScale);
            return ccBox.Type != ConnectedComponentBox.CcType.Radical &&
                   ccBox.Height () < CharScale * 1.5 &&
                   ccBox.Width () < CharScale * 1.5;
        }

        private bool IsPossibleBoxInNewLinearEquation (ConnectedComponentBox ccBox, IEnumerable<ExpressionBox> prevExpr) {
            // Also refuses a component for which, against some box of an already accepted
            // equation, both Overlaps and OverlapsVertically are true, so the same ink cannot join
            // a second equation.
            return IsPossibleBoxInLinearEquation (ccBox) &&
                !prevExpr.SelectMany (x => x.GetBoxes ()).Any (x => x.Overlaps (ccBox) && x.OverlapsVertically (ccBox));
        }

        private void Orient () {
        }

        /// <summary>
        /// Really what we are doing is rotating each point according to the rotation formula.
        /// </summary>
        /// <param name="orig">ccBox, the area we want to rotate</param>
        /// <returns>A new ConnectedComponentBox that we have rotated 90 degrees.</returns>
        private ConnectedComponentBox RotateCcBoxClockwise (ConnectedComponentBox orig) {
            var newPoints = new HashSet<Point> ();
            foreach (Point p in orig.Points) {
                newPoints.Add (new Point (p.Y - orig.Bottom, p.X));
            }
            return new ConnectedComponentBox (newPoints);
        }

        /// <summary>
        /// Creates an ExpressionBox and then processes this idea further.
        /// </summary>
        /// <param name="left">Bound for our rectangle</param>
        /// <param name="top">Bound for our rectangle</param>
        /// <param name="right">Bound for our rectangle</param>
        /// <param name="bottom">Bound for our rectangle</param>
        private ExpressionBox FindAndProcessExpression (int left, int top, int right, int bottom, RecognitionEngine re) {
            // Only the rectangle's center is used; labeling spirals out from that point.
            ExpressionBox result = Label ((left + right) / 2, (top + bottom) / 2);
            ProcessExpression (result, re);
            return result;
        }

        /// <summary>
        /// Rows of systems and matrices are split before per-box recognition, the fraction, radical
        /// and OCR pass assigns labels, and the later passes for logs, commas, definite integrals
        /// and exponents read the probabilities and BestString values set earlier. Moving a pass
        /// changes which boxes it sees and what it can find.
        /// </summary>
        private void ProcessExpression (ExpressionBox expression, RecognitionEngine re) {
            ProcessSystemOfEquations (expression);
            ProcessMatrices (expression);
            ProccesFractionRadicalOCR (expression, re);
            TrimOtherProblems (expression);
            MergeBrokenIntegralSign (expression);
            SplitLowerLimitFromIntegralSign (expression);
            IntegralContext (expression);
            ProcessLogs (expression);
            ProcessCommas (expression);
            ProcessDefiniteIntegrals (expression);
            ProccesExponents (expression);
            CombineAdjacentFractions (expression);
        }

        /// <summary>
        /// Splits a left-to-right list of boxes into stacked rows by finding horizontal channels of
        /// empty pixel rows that pass through every box. Gaps are chained from box to box where
        /// they overlap, and for each candidate row count the chains nearest to evenly spaced pivot
        /// lines are picked, then each box is cut at its chosen gaps. Returns null on empty input,
        /// when no channel crosses all boxes, when more than 1000 channels exist, when a cut fails,
        /// or when the rows come out of vertical order.
        /// </summary>
        private List<ExpressionBox> BreakIntoRows (List<Box> boxList) {
            if (boxList == null || !boxList.Any ()) {
                return null;
            }

            int topBound = boxList.Min (x => x.Top);
            int bottomBound = boxList.Max (x => x.Bottom);
            // One matrix row per box and one column per pixel row from topBound to bottomBound; a
            // cell is true where the box has ink at that height. For a CharacterBox only the spans
            // of its components count, so vertical space between separate components stays free.
            var occupationMatrix = new bool[boxList.Count, bottomBound - topBound + 1];
            List<int> tops = new List<int> ();
            List<int> bots = new List<int> ();
            for (int index = 0; index < boxList.Count; index++) {
                var box = boxList[index];
                tops.Add (box.Top);
                bots.Add (box.Bottom);
                if (box is CharacterBox) {
                    foreach (var ccBox in (CharacterBox)box) {
                        for (int i = ccBox.Top; i <= ccBox.Bottom; i++) {
                            occupationMatrix[index, i - topBound] = true;
                        }
                    }
                }
                else {
                    for (int i = box.Top; i <= box.Bottom; i++) {
                        occupationMatrix[index, i - topBound] = true;
                    }
                }
            }
            tops.Sort ();
            bots.Sort ();
            // Lower median of the tops and upper median of the bottoms; the pivots for row splits
            // are spread between these two values.
            int preTopOfBottomLine = tops[(tops.Count - 1) / 2];
            int preBottomOfTopLine = bots[bots.Count / 2];

            int maxGaps = 0;
            // A gap spanning the full height stands in for the space before box 0, so each gap of
            // box 0 overlaps it and gets a predecessor.
            var intitialGap = new Gap () { index = 0, top = 0, bottom = bottomBound - topBound, prevNeighbors = new List<Gap> () };
            List<Gap> latestGaps = new List<Gap> () { intitialGap };
            for (int i = 0; i < occupationMatrix.GetLength (0); i++) {
                // numGaps starts at 1 when the box is inked at the first row and grows each time a
                // gap closes on ink, so it counts the separate inked runs in the box's column; the
                // largest count over all boxes caps the number of rows tried.
                int numGaps = occupationMatrix[i, 0] ? 1 : 0;
                var thisGaps = new List<Gap> ();
                bool inGap = false;
                int prevTop = 0;
                for (int j = 0; j < occupationMatrix.GetLength (1); j++) {
                    if (inGap) {
                        if (!occupationMatrix[i, j]) continue;
                        inGap = false;
                        int bottom = j - 1;
                        numGaps++;
                        var gap = new Gap () { index = i, top = prevTop, bottom = bottom, prevNeighbors = new List<Gap> () };
                        foreach (var prevGap in latestGaps) {
                            // A gap is linked to each gap of the previous box that overlaps it
                            // vertically; a gap without such a link cannot lie on a channel
                            // through all boxes and is dropped.
                            if (prevGap.bottom >= gap.top && prevGap.top <= gap.bottom) {
                                gap.prevNeighbors.Add (prevGap);
                            }
                        }
                        if (gap.prevNeighbors.Any ()) thisGaps.Add (gap);
                    }
                    else {
                        if (occupationMatrix[i, j]) continue;
                        inGap = true;
                        prevTop = j;
                    }
                }
                // A gap still open at the last row runs to the bottom of the matrix.
                if (inGap) {
                    int bottom = occupationMatrix.GetLength (1) - 1;
                    var gap = new Gap () { index = i, top = prevTop, bottom = bottom, prevNeighbors = new List<Gap> () };
                    foreach (var prevGap in latestGaps) {
                        if (prevGap.bottom >= gap.top && prevGap.top <= gap.bottom) {
                            gap.prevNeighbors.Add (prevGap);
                        }
                    }
                    if (gap.prevNeighbors.Any()) thisGaps.Add (gap);
                }
                latestGaps = thisGaps;
                maxGaps = Math.Max (maxGaps, numGaps);
            }
            if (!latestGaps.Any()) {
                return null;
            }
            // Walks predecessor links back from each gap of the last box; a completed chain holds
            // exactly one gap per box, reversed into box order, which the cutting step below
            // indexes by box position.
            var gapSequences = new HashSet<Gap[]> ();
            var seqStack = new Stack<List<Gap>> ();
            foreach (var latestGap in latestGaps) {
                seqStack.Push (new List<Gap> () { latestGap });
            }
            while (seqStack.Any()) {
                if (gapSequences.Count > 1000) {
                    //Too many gaps means that this attempt is not going to work
                    return null;
                }
                var subset = seqStack.Pop ();
                var last = subset.Last ();
                if (last.index == 0) {
                    subset.Reverse ();
                    gapSequences.Add (subset.ToArray ());
                    continue;
                }
                foreach (var prevNeighbor in last.prevNeighbors) {
                    var newSeq = new List<Gap> (subset);
                    newSeq.Add (prevNeighbor);
                    seqStack.Push (newSeq);
                }
            }
            if (!gapSequences.Any ())
                return null;
            int maxSubsets = maxGaps;
            var gradePerSequencesLog2 = new Dictionary<int, long> ();
            var seqBySubset = new Dictionary<int, List<Gap[]>> ();
            // For i rows, i - 1 pivots are spaced evenly between the two medians, in coordinates
            // relative to topBound. Example: i = 3, median bottom 120, median top 180 and topBound
            // 100 give pivots 40 and 60.
            for (int i = 2; i <= maxSubsets; i++) {
                int[] pivots = new int[i - 1];
                for (int j = 0; j < pivots.Length; j++) {
                    pivots[j] = preBottomOfTopLine + (int)(((j + 1) / (double)i) * (preTopOfBottomLine - preBottomOfTopLine)) - topBound;
                }
                long score = 0;
                var seqs = new List<Gap[]> ();
                foreach (var pivot in pivots) {
                    Gap[] cheapestGap = null;
                    long cheapestPivotScore = Int64.MaxValue;
                    foreach (var gapArray in gapSequences) {
                        long pivotScore = 0;
                        // A chain costs nothing for a gap that contains the pivot and the squared
                        // distance to the pivot for any other gap; the cheapest chain is kept for
                        // each pivot.
                        foreach (var gap in gapArray) {
                            if (gap.top <= pivot && pivot <= gap.bottom) {
                                //do nothing we like this gap alot!
                            }
                            else {
                                pivotScore += (int)Math.Pow ((gap.top > pivot ? gap.top - pivot : pivot - gap.bottom), 2);
                            }
                        }
                        if (pivotScore < cheapestPivotScore) {
                            cheapestPivotScore = pivotScore;
                            cheapestGap = gapArray;
                        }
                    }
                    score += cheapestPivotScore;
                    seqs.Add (cheapestGap);
                }
                // Average cost per pivot for this row count.
                score /= pivots.Count ();
                gradePerSequencesLog2.Add (i, score);
                seqBySubset.Add (i, seqs);
            }
            if (!seqBySubset.Any())
                return null;
            // Takes row counts in order of rising cost and moves to the next only while it is a
            // multiple of the current choice, starting from 1. Costs 2:5, 4:9, 3:12 choose 2, then
            // 4, and stop at 3, giving 4 rows.
            var bestKvp = gradePerSequencesLog2.OrderBy (x => x.Value);
            int numSubsets = 1;
            foreach (var kvp in bestKvp) {
                if (kvp.Key % numSubsets != 0)
                    break;
                numSubsets = kvp.Key;
            }
            var bestSequence = seqBySubset[numSubsets];

            if (bestSequence != null) {
                var expressions = new ExpressionBox[numSubsets];
                for (int i = 0; i < numSubsets; i++) {
                    expressions[i] = new ExpressionBox ();
                }
                // Each box is cut once per pivot from top to bottom: the Item1 part joins row
                // expIndex and the Item2 part is cut again at the next pivot, with the remainder
                // of the last cut going to the final row.
                for (int i = 0; i < boxList.Count; i++) {
                    var currBox = boxList[i] as CharacterBox;
                    if (currBox == null) {
                        currBox = new CharacterBox ();
                        foreach (var cc in boxList[i]) {
                            currBox.Add (cc);
                        }
                    }
                    for (int expIndex = 0; expIndex < bestSequence.Count; expIndex++) {
                        var gap = bestSequence[expIndex][i];
                        // The cut line is the middle of this box's gap in the chosen chain,
                        // converted back to image coordinates.
                        int pivot = topBound + (gap.top + gap.bottom) / 2;
                        Tuple<HashSet<ConnectedComponentBox>, HashSet<ConnectedComponentBox>> split = currBox.PartitionOnHorzLine (pivot);
                        if (split == null)
                            return null;
                        foreach (var ccBox in split.Item1) {
                            expressions[expIndex].Add (ccBox);
                        }
                        if (expIndex == bestSequence.Count - 1) {
                            foreach (var ccBox in split.Item2) {
                                expressions[expIndex + 1].Add (ccBox);
                            }
                        }
                        else {
                            currBox = new CharacterBox ();
                            foreach (var ccBox in split.Item2) {
                                currBox.Add (ccBox);
                            }
                        }
                    }
                }
                // Rows are accepted only if sorting them by Bottom leaves them in the order they
                // were filled; empty rows are dropped from the result.
                var resultSorted = new List<ExpressionBox> (expressions);
                resultSorted.Sort (delegate (ExpressionBox x, ExpressionBox y) { return x.Bottom - y.Bottom; });
                for (int i = 0; i < resultSorted.Count; i++) {
                    if (resultSorted[i] != expressions[i])
                        return null;
                }
                return expressions.Where (x => x.Any()).ToList ();
            }
            return null;
        }

        /// <summary>
        /// Projects the horizontal extent of every box of every row onto one axis and cuts columns
        /// at the midpoints of empty stretches wider than half CharScale. Since each cut lies in a
        /// stretch no box covers, each box falls wholly inside one column. Each row gives one list
        /// of CharacterBoxes per column, sorted by Left; null is returned when any row has an empty
        /// cell, an empty list when there are no rows.
        /// </summary>
        private List<List<List<CharacterBox>>> BreakRowsIntoColumns (List<ExpressionBox> rows) {
            if (rows == null || !rows.Any ()) {
                return new List<List<List<CharacterBox>>> ();
            }

            int leftBound = rows.Min (x => x.Left);
            int rightBound = rows.Max (x => x.Right);
            var occupationArray = new bool[rightBound - leftBound + 1];
            foreach (ExpressionBox row in rows) {
                foreach (var box in row.GetBoxList ()) {
                    int from = box.Left - leftBound;
                    int to = box.Right - leftBound;
                    for (int i = from; i <= to; i++) {
                        occupationArray[i] = true;
                    }
                }
            }

            List<int> pivots = new List<int> ();
            int gapStart = -1;
            for (int i = 0; i < occupationArray.Length; i++) {
                if (!occupationArray[i] && gapStart == -1) {
                    gapStart = i;
                }
                else if (occupationArray[i] && gapStart != -1) {
                    // With CharScale 20 a free stretch of 11 pixels or more becomes a cut, placed
                    // at its midpoint.
                    if (i - gapStart > 0.5 * CharScale) {
                        pivots.Add ((gapStart + i) / 2 + leftBound);
                    }
                    gapStart = -1;
                }
            }
            // The outer bounds close the first and last columns.
            pivots.Insert (0, leftBound);
            pivots.Add (rightBound);
            var result = new List<List<List<CharacterBox>>> ();
            foreach (ExpressionBox row in rows) {
                var cols = new List<List<CharacterBox>> ();
                for (int p = 1; p < pivots.Count; p++) {
                    var leftPartition = pivots[p - 1];
                    var rightPartition = pivots[p];
                    var freeBoxes = row.GetBoxList ().Where (x => x.Left >= leftPartition && x.Right <= rightPartition).OrderBy (x => x.Left).ToList ();
                    var paritionedCharBoxes = new List<CharacterBox> (freeBoxes.Count);
                    for (int i = 0; i < freeBoxes.Count (); i++) {
                        // Entries that are not CharacterBoxes are rewrapped from their components
                        // so every cell holds CharacterBoxes.
                        if (!(freeBoxes[i] is CharacterBox)) {
                            var newBox = new CharacterBox ();
                            foreach (ConnectedComponentBox ccBox in freeBoxes[i]) {
                                newBox.Add (ccBox);
                            }
                            freeBoxes[i] = newBox;
                        }
                        paritionedCharBoxes.Add ((CharacterBox)freeBoxes[i]);
                    }
                    cols.Add (paritionedCharBoxes);
                }
                result.Add (cols);
            }
            if (result.Any (r => r.Any (c => c.Count () == 0)))
                return null;
            else
                return result;
        }

        /// <summary>
        /// Compares the pixel with its window mean without dividing: pixel * count &lt; sum *
        /// level. With a window mean of 200 and level 0.85, a pixel of 169 counts as ink and 170
        /// does not.
        /// </summary>
        public bool Thresh (int xp, int yp, double level = LowThresholdLevel) {
            Tuple<uint, int> tuple = SumAndCount (xp, yp);
            uint sum = tuple.Item1;
            int count = tuple.Item2;

            double threshLevel = level;
            var thisPixel = GetPixel (xp, yp);

            return thisPixel * count < sum * threshLevel;
        }

        /// <summary>
        /// Parameters are top, left, bottom, right, not x and y. The rectangle is clamped to the
        /// view, so near the borders the window shrinks and count reports the clamped area; the sum
        /// combines four corner entries of the summed-area table.
        /// </summary>
        public Tuple<uint, int> SumAndCount (int top, int left, int bot, int right) {
            top = Math.Max (top, 0);
            left = Math.Max (left, 0);
            bot = Math.Min (bot, Height - 1);
            right = Math.Min (right, Width - 1);

            int count = (bot - top + 1) * (right - left + 1);
            int topRows = top * Width;
            int botRows = bot * Width;
            return Tuple.Create (_intImage[right + botRows] - _intImage[right + topRows] + _intImage[left + topRows] - _intImage[left + botRows], count);
        }

        /// <summary>
        /// The window is 2 * _windowX + 1 by 2 * _windowY + 1 pixels centered on the point, before
        /// clamping.
        /// </summary>
        public Tuple<uint, int> SumAndCount (int centerX, int centerY) {
            int top = centerY - _windowY;
            int left = centerX - _windowX;
            int bot = centerY + _windowY;
            int right = centerX + _windowX;
            return SumAndCount (top, left, bot, right);
        }

        /// <summary>
        /// Maps a point of the rotated and scaled image back to coordinates in the original image.
        /// </summary>
        /// <param name="x">X coordinate of the source pixel</param>
        /// <param name="y">Y coordinate of the source pixel</param>
        /// <param name="width">Our image width</param>
        /// <param name="height">Our image height</param>
        /// <returns>A tuple with the new coordinates</returns>
        public Tuple<double, double> TransformPointToOrig (double x, double y, double width, double height) {
            // Undoes the view rotation: for 90 and 270 the axes swap, then x is mirrored for 270
            // and 180 and y for 90 and 180, each against the stored dimensions. Example: Rotate
            // 180 on a 100 by 50 view maps (10, 5) to (90, 45). The result is multiplied by Scale
            // and clamped to the scaled dimensions.
            double transformedX = x;
            double transformedY = y;
            double transFormedWidth = width;
            double transFormedHeight = height;
            if (this.Rotate == 90 || this.Rotate == 270) {
                transformedX = y;
                transformedY = x;
                transFormedWidth = height;
                transFormedHeight = width;
            }
            if (this.Rotate == 270 || this.Rotate == 180) {
                transformedX = transFormedWidth - transformedX;
            }
            if (this.Rotate == 90 || this.Rotate == 180) {
                transformedY = transFormedHeight - transformedY;
            }
            transFormedWidth *= this.Scale;
            transFormedHeight *= this.Scale;
            transformedX = Math.Max (Math.Min (transFormedWidth, transformedX * this.Scale), 0);
            transformedY = Math.Max (Math.Min (transFormedHeight, transformedY * this.Scale), 0);
            return Tuple.Create (transformedX, transformedY);
        }

        /// <summary>
        /// Both corners are mapped to stored coordinates and then reordered, because a rotation can
        /// exchange which corner holds the smaller values.
        /// </summary>
        public double GetAvgOrig (double left, double top, double right, double bottom) {
            Tuple<double, double> transFormedPoint1 = TransformPointToOrig (left, top, this.Width, this.Height);
            Tuple<double, double> transFormedPoint2 = TransformPointToOrig (right, bottom, this.Width, this.Height);
            left = Math.Min (transFormedPoint1.Item1, transFormedPoint2.Item1);
            top = Math.Min (transFormedPoint1.Item2, transFormedPoint2.Item2);
            right = Math.Max (transFormedPoint1.Item1, transFormedPoint2.Item1);
            bottom = Math.Max (transFormedPoint1.Item2, transFormedPoint2.Item2);
            // Area of the reordered rectangle; a zero width or height gives 0 / 0 and the result
            // is NaN.
            double count = (right - left) * (bottom - top);
            double total = 0;
            var leftInt = (int)Math.Floor (left);
            var topInt = (int)Math.Floor (top);
            var rightInt = (int)Math.Ceiling (right);
            var bottomInt = (int)Math.Ceiling (bottom);
            // Pixels partly inside contribute in proportion to the covered fraction, w along x and
            // h along y; with left 1.5 and right 3, pixel 1 counts half and pixel 2 fully.
            for (int i = leftInt; i < rightInt; i++) {
                var w = Math.Min (i + 1, right) - Math.Max (i, left);
                for (int j = topInt; j < bottomInt; j++) {
                    var h = Math.Min (j + 1, bottom) - Math.Max (j, top);
                    var val = OrigData[i + j * this.OrigWidth];
                    total += val * w * h;
                }
            }
            return total / count;
        }

        /// <summary>
        /// Takes in an "average" of where we are and fiddles with it to make sure that we don't exceed
        /// the page bounds.
        /// </summary>
        /// <param name="left">X coord (correct value)</param>
        /// <param name="top">Y coord (correct value)</param>
        /// <param name="window">Our window value, if it starts becoming abnormal, we force it to be a good number</param>
        /// <returns>The average</returns>
        public byte Avg (int left, int top, int window) {
            // Only the starting corner is clamped; the window then extends right and down by
            // window pixels, clipped at the view edge. Example: left 10, top 20, window 4 sums x
            // 10 to 13 and y 20 to 23, count 16, and the average truncates.
            if (top < 0) top = 0;
            if (top > Height - 1) top = Height - 1;
            if (left < 0) left = 0;
            if (left > Width - 1) left = Width - 1;

            if (window == 1)
                return GetPixel (left, top);

            // Maximum row (Y) and column (X) indexes
            int maxJ = Math.Min (top + window - 1, Height - 1);
            int maxI = Math.Min (left + window - 1, Width - 1);

            // Calculate offsets
            int topMind = (top - 1) * Width;
            int botMind = maxJ * Width;

            // Compute sum.
            var sum = _intImage[maxI + botMind];
            if (top > 0 && left > 0)
                sum += _intImage[left - 1 + topMind];
            if (left > 0)
                sum -= _intImage[left - 1 + botMind];
            if (top > 0)
                sum -= _intImage[maxI + topMind];

            // Calculate average.
            var count = (maxJ - top + 1) * (maxI - left + 1);
            return (byte)(sum / count);
        }

        /// <summary>
        /// These three checks treat row 0 and column 0 as out of bounds, so no search starts there.
        /// </summary>
        public bool IsUnvisitedAndInBounds (LabeledComponents lc, int x, int y) {
            return y > 0 && x > 0 && y < Height && x < Width && !lc.IsVisited (new Point (x, y));
        }

        public bool IsInBounds (int x, int y) {
            return y > 0 && x > 0 && y < Height && x < Width;
        }

        public bool IsVisited (LabeledComponents lc, int x, int y) {
            return y > 0 && x > 0 && y < Height && x < Width && lc.IsVisited (new Point (x, y));
        }

        public ExpressionBox Label () {
            return Label (Width / 2, Height / 2);
        }

        /// <summary>
        /// A first spiral over the full width, reaching Height / 10 vertically, finds a seed and
        /// grows it through ProccesBox. If that yields something, bars above or below are added
        /// until a look finds none, fractions inside character groups are searched for further
        /// stacked bars, and bracketed matrices or braced systems are swept in. Noise removal runs
        /// in every case, including when the first spiral finds nothing.
        /// </summary>
        public ExpressionBox Label (int centerX, int centerY) {
            var lc = new LabeledComponents ();
            if (SpiralAndProcess (lc, centerX, centerY, Height / 10, 0, Width) &&
                 lc.GetExpressionBox ().Any ()) {
                //Look for fractions using the line as template, if we find a line, we proceed as if we had found it
                //in our spiral search search
                while (LookUpDownForFraction (lc, true, true, CharScale)) {
                    //pass
                }
                //If we have found CharacterBoxes, we want to process those again to determine if they really are CharacterBoxes
                //We delete the CharacterBox and add its child ConnectedComponentBoxes, this allows us to determine
                //if a CharacterBox is a fraction of ConnectedComponentBoxes are in divisionline or fractionline 
                //relationships.
                foreach (var box in lc.GetExpressionBox().GetBoxList()) {
                    if (box is CharacterBox characterBox) {
                        if (characterBox.TryMakeFractionOrDivision(CharScale) is FractionBox fraction) {
                            // The numerator search gets its own LabeledComponents, seeded with
                            // lc's visited sets and only the numerator's components, so the
                            // look-up is measured from the numerator's extent, with half the usual
                            // depth.
                            var numLc = new LabeledComponents();
                            numLc.CopyVisitedFrom(lc);
                            foreach (ConnectedComponentBox numBox in fraction.Numerator) {
                                numLc.AddToExpression(numBox);
                            }
                            if (LookUpDownForFraction(numLc, true, false, CharScale / 2)) {
                                foreach (var newCcBox in numLc.GetExpressionBox()) {
                                    // A component is added only if no existing component has the
                                    // same bounding box, so ink already in the expression is not
                                    // added twice.
                                    if (!lc.GetExpressionBox().Any(x => x.Left == newCcBox.Left && x.Top == newCcBox.Top &&
                                                                      x.Right == newCcBox.Right && x.Bottom == newCcBox.Bottom)) {
                                        lc.MarkAsVisited(newCcBox.Points);
                                        lc.AddToExpression(newCcBox);
                                    }
                                }
                            }
                            var denomLc = new LabeledComponents();
                            denomLc.CopyVisitedFrom(lc);
                            foreach (ConnectedComponentBox denomBox in fraction.Denominator) {
                                denomLc.AddToExpression(denomBox);
                            }
                            // Mirror of the numerator case: only the area below the denominator is
                            // searched.
                            if (LookUpDownForFraction(denomLc, false, true, CharScale / 2)) {
                                foreach (var newCcBox in denomLc.GetExpressionBox()) {
                                    if (!lc.GetExpressionBox().Any(x => x.Left == newCcBox.Left && x.Top == newCcBox.Top &&
                                                                      x.Right == newCcBox.Right && x.Bottom == newCcBox.Bottom)) {
                                        lc.MarkAsVisited(newCcBox.Points);
                                        lc.AddToExpression(newCcBox);
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs after the fraction searches, so its scan row and starting columns come from
                // the enlarged expression.
                LookLeftRightForMatrixOrSystem(lc);
                SystemSweep (lc);
            }
            RemoveNoisyComponents (lc);
            return lc.GetExpressionBox ();
        }

        /// <summary>
        /// Basically this method allows us to take a bigger intensity threshold as the interval of threshLevel 
        /// moves from LowThreshLevel (.85) to our HighThreshLevel (.93), what this allows us to do is to find
        /// areas that were cut off in the previous attempts at picking out connected components.
        /// Some problems in particular that this fixes is when numbers are zoomed away from the page and are 
        /// uglier compared to others which would be zoomed in at the front.
        /// </summary>
        public IEnumerable<ConnectedComponentBox> Rethresh (Box box, double threshLevel, bool onlySubset) {
            // Cuts a box into components again at threshLevel. Candidates that pass Thresh are
            // flood filled in 8-connected groups confined to the box, and each group is yielded as
            // a component. The body runs lazily, on the first MoveNext of the returned sequence.
            int width = box.Width ();
            int height = box.Height ();
            bool[,] threshArray = new bool[width, height];
            // onlySubset starts from the pixels already in the box's components; otherwise every
            // pixel of the bounding rectangle is a candidate.
            if (onlySubset) {
                foreach (Point p in new HashSet<Point> (box.SelectMany (cc => cc.Points))) {
                    threshArray[p.X - box.Left, p.Y - box.Top] = true;
                }
            }
            else {
                for (int tj = 0; tj < height; tj++) {
                    for (int ti = 0; ti < width; ti++) {
                        threshArray[ti, tj] = true;
                    }
                }
            }
            for (int j = 0; j < height; j++) {
                for (int i = 0; i < width; i++) {
                    threshArray[i, j] &= Thresh (i + box.Left, j + box.Top, threshLevel);
                }
            }
            for (int yt = 0; yt < height; yt++) {
                for (int xt = 0; xt < width; xt++) {
                    if (!threshArray[xt, yt]) continue;
                    var subPoints = new HashSet<Point> ();
                    var q = new Queue<Point> ();
                    Point p = new Point (xt + box.Left, yt + box.Top);
                    q.Enqueue (p);
                    while (q.Any ()) {
                        p = q.Dequeue ();
                        // FindNeighbors includes the point itself and the queue may hold
                        // duplicates; clearing the flag on the first visit turns repeats into
                        // no-ops.
                        if (!threshArray[p.X - box.Left, p.Y - box.Top]) continue;
                        threshArray[p.X - box.Left, p.Y - box.Top] = false;
                        subPoints.Add (p);
                        foreach (Point neighbor in FindNeighbors (p).Where (n => box.Left <= n.X && n.X <= box.Right && box.Top <= n.Y && n.Y <= box.Bottom)) {
                            q.Enqueue (neighbor);
                        }
                    }
                    if (subPoints.Any ()) {
                        yield return new ConnectedComponentBox (subPoints);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true once one spiral step adds something to the expression, so the spiral only
        /// supplies a seed and ProccesBox grows the rest. Returns false when the spiral ends, or,
        /// while CharScale is zero, after more than 10 noise or unmeasurable components.
        /// </summary>
        private bool SpiralAndProcess (LabeledComponents lc, int startX, int startY, int maxHeight, int leftBound, int rightBound) {
            if (Log != null) {
                Log.Log ("Spiral",
                   new PointDrawable (startX, startY, LineDrawable.ColorType.Red),
                   new BoxDrawable (leftBound, startY - maxHeight, rightBound, startY + maxHeight, LineDrawable.ColorType.Green)
               );
            }
            //Boxes found while the CharScale is not yet known are queued and processed once it is set.
            var noiseQueue = new Queue<ConnectedComponentBox> ();
            // Provisional size for typing components before any letter height is known; a 1500
            // pixel tall view gives 100.
            int threshHeight = Height / 15;
            int noiseCounter = 0;
            var spiral = Spiral (lc, startX, startY, maxHeight, leftBound, rightBound);
            while (spiral.MoveNext ()) {
                List<ConnectedComponentBox> ccBoxes = spiral.Current;
                bool success = false;
                foreach (ConnectedComponentBox ccBox in ccBoxes) {
                    if (!IsNoise (ccBox)) {
                        if (CharScale <= 0) {
                            // The component is queued before its own scale attempt, so a
                            // successful attempt replays it together with the earlier ones.
                            noiseQueue.Enqueue (ccBox);
                            ccBox.DetectAndSetType (threshHeight);
                            if (TryAddCharScale (ccBox)) {
                                // The replay covers components whose own attempt failed earlier;
                                // each is retyped against the new CharScale, may refine it
                                // further, and is grown into the expression.
                                foreach (ConnectedComponentBox newBox in noiseQueue) {
                                    newBox.DetectAndSetType (CharScale);
                                    TryAddCharScale (newBox);
                                    ProccesBox (lc, newBox);
                                }
                                success = true;
                            }
                            else {
                                noiseCounter++;
                            }
                        }
                        else {
                            // With CharScale known, each component is typed, may refine CharScale,
                            // and is grown by ProccesBox.
                            ccBox.DetectAndSetType (CharScale);
                            TryAddCharScale (ccBox);
                            ProccesBox (lc, ccBox);
                            success = true;
                        }
                    }
                    else if (CharScale <= 0) {
                        noiseCounter++;
                    }
                }
                // Noise hits are counted only while CharScale is zero.
                if (noiseCounter > 10)
                    return false;
                // One productive step ends the spiral; later points are not visited.
                if (success) {
                    return true;
                }
            }
            return false;
        }

        private IEnumerator<List<ConnectedComponentBox>> Spiral (LabeledComponents lc, int startX, int startY, int maxHeight, int leftBound, int rightBound) {
            // Sampling step in pixels: Width / 160 before CharScale is known, CharScale / 5 after,
            // and at least 4; a 1600 pixel wide view starts at 10, and CharScale 30 gives 6.
            var spiralGranularity = Math.Max (4, CharScale <= 0 ? Width / 160 : CharScale / 5);

            var topBound = startY - maxHeight;
            var bottomBound = startY + maxHeight;
            foreach (var point in GetSpiralPoints (startX, startY, 4, spiralGranularity)) {
                if (_cancelToken.IsCancellationRequested)
                    break;
                var x = point.X;
                var y = point.Y;
                // The first sample beyond a side bound ends the spiral, while samples above or
                // below the band are only skipped. With aspect ratio 4 the rings grow 4 pixels
                // sideways per ring, so a start 400 pixels from both sides stops after about 100
                // rings.
                if (x < leftBound || rightBound < x)
                    break;
                if (y < topBound || bottomBound < y)
                    continue;
                // Only unvisited pixels that pass the strict threshold start a component; each
                // yield is the possibly empty list LabelFindBox returns.
                if (!IsUnvisitedAndInBounds (lc, x, y) || !Thresh (x, y, LowThresholdLevel))
                    continue;

                yield return LabelFindBox (lc, x, y);
            }
        }

        /// <summary>
        /// Returns a sequence of Points in a spiral origination from (startX,startY).  
        /// Aspect ratio of this spiral determain the rectangularity of the spiral.  
        /// A ratio of 1 would make this a circle, and four will make this a rectangle
        /// that is four times long as it is wide.
        /// </summary>
        private IEnumerable<Point> GetSpiralPoints (int startX, int startY, int aspectRatio, int granularity) {
            // Infinite sequence; callers stop enumerating it. After the start point each ring
            // covers the rows just above and below the previous rectangle over its old width, then
            // aspectRatio new columns on each side over the new height. Ring one with ratio 4
            // visits y = -1 and y = 1 at x = 0, then x = -1 to -4 and 1 to 4 for y from -1 to 1.
            yield return new Point (startX, startY);
            int oldLeft = 0, oldTop = 0, oldRight = 0, oldBottom = 0;
            while (true) {
                int newLeft = oldLeft - aspectRatio;
                int newTop = oldTop - 1;
                int newRight = oldRight + aspectRatio;
                int newBottom = oldBottom + 1;
                for (int x = oldLeft; x <= oldRight; x++) {
                    int y = oldTop - 1;
                    // Keeps only points where x - y is a multiple of granularity, a diagonal
                    // lattice sampling about one pixel in granularity along each row and column;
                    // C#'s % keeps the sign, but a multiple leaves 0 either way.
                    if ((x - y) % granularity == 0)
                        yield return new Point (startX + x, startY + y);
                    y = oldBottom + 1;
                    if ((x - y) % granularity == 0)
                        yield return new Point (startX + x, startY + y);
                }
                for (int xDiff = 1; xDiff <= aspectRatio; xDiff++) {
                    for (int y = newTop; y <= newBottom; y++) {
                        int x = oldLeft - xDiff;
                        if ((x - y) % granularity == 0)
                            yield return new Point (startX + x, startY + y);
                        x = oldRight + xDiff;
                        if ((x - y) % granularity == 0)
                            yield return new Point (startX + x, startY + y);
                    }
                }

                oldLeft = newLeft;
                oldTop = newTop;
                oldRight = newRight;
                oldBottom = newBottom;
            }
        }

        /// <summary>
        /// Note that this function ignores if the point is within bounds for this image.
        /// The following representation is used for the points:
        /// ( X0, X1, X2)
        /// ( X7, p , X3)
        /// ( X6, X5, X4)
        /// </summary>
        private Point[] GetMooreNeighborhood (Point p) {
            // Clockwise from the pixel above, in the order X0 to X7; TraceContour relies on this
            // order to step around a pixel starting just after its background predecessor.
            return new[] {
          new Point (p.X, p.Y - 1),
          new Point (p.X + 1, p.Y - 1),
          new Point (p.X + 1, p.Y),
          new Point (p.X + 1, p.Y + 1),
          new Point (p.X, p.Y + 1),
          new Point (p.X - 1, p.Y + 1),
          new Point (p.X - 1, p.Y),
          new Point (p.X - 1, p.Y - 1)
            };
        }

        private Point[] GetDirectNeighborhood (Point p) {
            // The four edge-sharing neighbors, in the order below, left, above, right.
            return new[] {
            new Point (p.X, p.Y + 1),
            new Point (p.X - 1, p.Y),
            new Point (p.X, p.Y - 1),
            new Point (p.X + 1, p.Y)
            };
        }

        /// <summary>
        /// The 3x3 block of points centered at p, p included.
        /// </summary>
        private IEnumerable<Point> FindNeighbors (Point p) {
            // Callers keep a marked set or clear a flag on first visit, so yielding p itself costs
            // only a repeated check.
            yield return new Point (p.X - 1, p.Y - 1);
            yield return new Point (p.X - 1, p.Y);
            yield return new Point (p.X - 1, p.Y + 1);
            yield return new Point (p.X, p.Y - 1);
            yield return new Point (p.X, p.Y);
            yield return new Point (p.X, p.Y + 1);
            yield return new Point (p.X + 1, p.Y - 1);
            yield return new Point (p.X + 1, p.Y);
            yield return new Point (p.X + 1, p.Y + 1);
        }

        /// <summary>
        /// Flood fills from (x, y) over the 8-connected points that pass the high threshold and
        /// returns them as a single connected component.
        /// </summary>
        private List<ConnectedComponentBox> LabelFindBoxSimple (LabeledComponents lc, int x, int y) {
            var foundPoints = new HashSet<Point> ();
            var startingPoint = new Point (x, y);
            var marked = new HashSet<Point> ();
            var queue = new Queue<Point> ();
            marked.Add (startingPoint);
            queue.Enqueue (startingPoint);
            while (queue.Any ()) {
                Point p = queue.Dequeue ();
                if (!IsInBounds (p.X, p.Y) || !Thresh (p.X, p.Y, HighThresholdLevel))
                    continue;
                foundPoints.Add (p);
                foreach (Point neighbor in FindNeighbors (p)) {
                    if (!marked.Add (neighbor)) continue;
                    queue.Enqueue (neighbor);
                }
            }
            if (foundPoints.Any ()) {
                var newBox = new ConnectedComponentBox (foundPoints);

                if (Log != null) {
                    OcrAction logR = Log.Log ("LabelFindBox");
                    logR.Drawables.Add (new BoxDrawable (newBox, LineDrawable.ColorType.Green));
                    logR.Drawables.Add (new PointDrawable (x, y, LineDrawable.ColorType.Red));
                }

                lc.MarkAsVisited (foundPoints);
                return new List<ConnectedComponentBox> { newBox };
            }
            return new List<ConnectedComponentBox> ();
        }

        /// <summary>
        /// Turns one seed pixel into components. The outer contour is traced at the loose
        /// threshold, filled column by column and scored by GetBoxesAndScore. When that single
        /// component scores 0.98 or less, or reads as a period, thresholds chosen by Otsu's method
        /// on the surrounding patch are tried, and a split of the filled region replaces it if the
        /// split scores higher.
        /// </summary>
        private List<ConnectedComponentBox> LabelFindBox (LabeledComponents lc, int x, int y) {
            var currentBoxes = new List<ConnectedComponentBox> ();
            var startingPoints = TraceContour (x, y, HighThresholdLevel);
            var expandedPoints = new HashSet<Point> ();
            if (startingPoints.Any ()) {
                int xMin, xMax, yMin, yMax;
                var startingPoinsMinMaxes = startingPoints;
                xMin = startingPoinsMinMaxes.Min (p => p.X);
                xMax = startingPoinsMinMaxes.Max (p => p.X);
                yMax = startingPoinsMinMaxes.Max (p => p.Y);
                yMin = startingPoinsMinMaxes.Min (p => p.Y);

                int width = xMax - xMin;

                bool leftTouch = xMin <= 1;
                bool rightTouch = xMax >= Width - 2;
                bool topTouch = yMin <= 1 ;
                bool botTouch = yMax >= Height - 2;
                // A component wider than three CharScale that touches the two outermost rows or
                // columns on two adjacent sides is dropped: its contour is marked visited so no
                // later seed retraces it, and nothing is returned. While CharScale is zero, any
                // nonzero width passes the width test.
                if (width > 3 * CharScale) {
                    if ((leftTouch && topTouch) ||
                        (topTouch && rightTouch) ||
                        (rightTouch && botTouch) ||
                        (botTouch && leftTouch)) {
                        lc.MarkAsVisited (startingPoints);
                        return new List<ConnectedComponentBox> ();
                    }
                }
                
                // Fills each column between its topmost and bottommost contour pixel, so holes
                // inside the outline, like the middle of an o, belong to the region that is
                // re-thresholded and marked visited.
                for (var xVal = xMin; xVal <= xMax; xVal++) {
                    var subPoints = startingPoinsMinMaxes.Where (p => p.X == xVal).ToList ();
                    yMin = subPoints.Min (p => p.Y);
                    yMax = subPoints.Max (p => p.Y);
                    for (int yVal = yMin; yVal <= yMax; yVal++) {
                        expandedPoints.Add (new Point (xVal, yVal));
                    }
                }
                var cc = new ConnectedComponentBox (startingPoints);
                currentBoxes.Add (cc);
                double currentCC;
                GetBoxesAndScore (cc, out currentCC);

                // Re-thresholding is tried only for components that are not noise and are either
                // uncertain, scoring 0.98 or lower, or read as a period.
                if (!IsNoise (cc) && (currentCC <= 0.98 || cc.BestString == ".")) {
                    //Each intensity occurs the following number of times
                    int[] intensities = new int[256];

                    //specifies the region we want to thresh (same general region as vertical or horizontal line bounding boxes)
                    int topBound = cc.Top;
                    int botBound = cc.Bottom;
                    int leftBound = cc.Left;
                    int rightBound = cc.Right;
                    // The histogram covers the component's bounding box padded by max(5,
                    // min(Height, Width) / 100) pixels on each side, clipped to the view; a 1200
                    // by 900 view pads by 9.
                    int offset = Math.Max (5, Math.Min (Height, Width) / 100);
                    topBound = Math.Max (0, topBound - offset);
                    botBound = Math.Min (Height - 1, botBound + offset);
                    leftBound = Math.Max (0, leftBound - offset);
                    rightBound = Math.Min (Width - 1, rightBound + offset);

                    //compute the total number of each intensities
                    for (int row = topBound; row <= botBound; row++) {
                        for (int col = leftBound; col <= rightBound; col++) {
                            intensities[GetPixel (col, row)]++;
                        }
                    }
                    int initial = (botBound - topBound + 1) * (rightBound - leftBound + 1);
                    //Calculates the overall mean of the image
                    double overallMean = 0;
                    // overallMean accumulates intensity times count, so it holds the total
                    // intensity of the patch rather than its mean; the divisions below turn such
                    // totals into class means.
                    for (int i = 0; i < 256; i++) {
                        overallMean += i * intensities[i];
                    }
                    //Otsu's method for choosing threshold levels

                    double clsBtwnVar = 0; //Class between variance
                    int wtgClsOne = 0;  //Weighting for class one
                    int wtgClsTwo = 0;  //Weighting for class two

                    // Only thresholds whose between-class variance w1 * w2 * (m1 - m2)^2 exceeds
                    // 100 * N^2 become candidates. Since w1 * w2 is at most N^2 / 4, even an even
                    // split needs class means more than 20 intensity levels apart.
                    double initialSqr = 100 * Math.Pow (initial, 2);

                    Dictionary<byte, double> threshPossibility = new Dictionary<byte, double> ();

                    for (int t = 0; t < 256; t++) {
                        wtgClsOne += intensities[t];
                        if (wtgClsOne == 0)
                            continue;
                        wtgClsTwo = initial - wtgClsOne;
                        if (wtgClsTwo == 0)
                            break;
                        // clsBtwnVar accumulates the intensity total of the pixels at or below t,
                        // so dividing it by wtgClsOne gives class one's mean and the remainder
                        // over wtgClsTwo gives class two's.
                        clsBtwnVar += t * intensities[t];
                        //Calculate the means for the two classes.
                        double mOne = clsBtwnVar / wtgClsOne; //here wtgClsOne = qOne
                        double mTwo = (overallMean - clsBtwnVar) / wtgClsTwo;
                        //Calculate the possibilitiy we compare against
                        double currClsBtwnVar = (double)wtgClsOne * wtgClsTwo * (mOne - mTwo) * (mOne - mTwo);
                        if (currClsBtwnVar > initialSqr) {
                            threshPossibility[(byte)t] = currClsBtwnVar;
                        }
                    }
                    // With no qualifying threshold, a single candidate at 0 is used, so only
                    // pixels of intensity 0 survive the cut below.
                    if (!threshPossibility.Any ())
                        threshPossibility.Add (0, 0);
                    //Pick the thresholds with the twenty highest scores
                    var best =
                      threshPossibility.OrderByDescending (kvp => kvp.Value).Take (20).ToList ();
                    // Of the up to twenty strongest thresholds, the lowest, the strongest and the
                    // highest are tried in that order, without repeats.
                    byte lowest = best.OrderBy (kvp => kvp.Key).FirstOrDefault ().Key;
                    byte highest = best.OrderByDescending (kvp => kvp.Key).FirstOrDefault ().Key;
                    byte bestKey = best.OrderByDescending (kvp => kvp.Value).FirstOrDefault ().Key;
                    //Thus, we rethreshold using these thresholds and attempt to see how they score
                    var threshesToIter = new List<byte> ();
                    threshesToIter.Add (lowest);
                    if(!threshesToIter.Contains(bestKey))threshesToIter.Add (bestKey);
                    if(!threshesToIter.Contains(highest))threshesToIter.Add(highest);
                    foreach (var thresh in threshesToIter) {
                        // Points of the filled region at or below the threshold intensity are
                        // split into 8-connected groups.
                        var pointsToSearch =
                          new HashSet<Point> (expandedPoints.Where (p => GetPixel (p.X, p.Y) <= thresh));
                        var subComponents = new List<ConnectedComponentBox> ();
                        var queue = new Queue<Point>();
                        while (pointsToSearch.Any ()) {
                            Point p = pointsToSearch.First ();
                            pointsToSearch.Remove (p);
                            queue.Enqueue (p);
                            var subPoints = new HashSet<Point> ();
                            while (queue.Any()) {
                                var q = queue.Dequeue ();
                                subPoints.Add (q);
                                foreach (var neighbor in FindNeighbors (q).Where (pointsToSearch.Contains)) {
                                    pointsToSearch.Remove (neighbor);
                                    queue.Enqueue (neighbor);
                                }
                            }
                            if (subPoints.Any ()) {
                                subComponents.Add (new ConnectedComponentBox (subPoints));
                            }
                        }
                        // A cut that gives back one component with the original bounding box ends
                        // the remaining trials and keeps the current best.
                        if (subComponents.Count == 1 &&
                            subComponents[0].Left == cc.Left && subComponents[0].Top == cc.Top &&
                            subComponents[0].Right == cc.Right && subComponents[0].Bottom == cc.Bottom)
                            break;

                        double currCC;
                        var boxes = GetBoxesAndScore (subComponents, out currCC);
                        // A split replaces the current result only if it scores strictly higher,
                        // and a horizontal line is not replaced by a split that yields no boxes.
                        if (currCC > currentCC) {
                            if (cc.Type != ConnectedComponentBox.CcType.HorizontalLine || boxes.Any ()) {
                                currentBoxes = boxes;
                                currentCC = currCC;
                            }
                        }
                    }
                }
                if (Log != null) {
                    OcrAction logR = Log.Log ("LabelFindBox");
                    logR.Info.Add ("Bestscore:" + (currentCC));
                    foreach (ConnectedComponentBox subCC in currentBoxes) {
                        logR.Info.Add ("Box:" + (subCC));
                        logR.Info.Add ("Contrast:" + (subCC.Contrast));
                        logR.Info.Add ("CharScale:" + CharScale);
                        logR.Info.Add ("CharScaleHistory:" + String.Join (",", CharScaleHistory));
                        logR.Info.Add ("CharScaleConfidence:" + GetCurrentCharScaleConfidence ());
                        logR.Info.Add ("CharScaleValue:" + subCC.GetCharScaleValue (CharScale));
                        logR.Drawables.Add (new BoxDrawable (subCC, LineDrawable.ColorType.Green));
                    }
                }

                // The whole filled region is marked, not only the returned components, so pixels
                // dropped by a split are not used as seeds again.
                lc.MarkAsVisited (expandedPoints);
                return currentBoxes;
            }
            return new List<ConnectedComponentBox> ();
        }

        /// <summary>
        /// Returns a list of ConnectedComponentBoxes, where each ccBox is the best representation of the characters
        /// in the context of the ConnectedCompenentBoxes around it.  We want to merge certain ccBoxes with others,
        /// for example horizontal lines with the dots on either side to represent the divide symbol.  
        /// </summary>
        private List<ConnectedComponentBox> GetBoxesAndScore (IEnumerable<ConnectedComponentBox> boxes, out double score) {
            //Group the boxes with an ExpressionBox, keeping the radicals apart
            var exp = new ExpressionBox ();
            var roots = new List<ConnectedComponentBox> ();
            foreach (ConnectedComponentBox box in boxes) {
                box.DetectAndSetType (CharScale);
                // Radicals bypass the ExpressionBox and are appended to its box list afterwards,
                // each as its own entry.
                if (box.Type == ConnectedComponentBox.CcType.Radical) {
                    roots.Add (box);
                }
                else {
                    exp.Add (box);
                }
            }
            var expBoxList = exp.GetBoxList ();
            expBoxList.AddRange (roots);
            // The score is the product of each kept entry's best probability, with a fixed 0.98
            // for radicals and horizontal lines; an empty input scores 1. Example: an = pair
            // scoring 0.9 beside an x scoring 0.8 gives 0.72.
            score = 1;
            var newBoxList = new List<ConnectedComponentBox> ();
            foreach (Box outerBox in expBoxList) {
                if (outerBox is ConnectedComponentBox ccBox && !IsNoise (ccBox)) {
                    if (ccBox.Type == ConnectedComponentBox.CcType.Radical || ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine) {
                        score *= 0.98;
                    }
                    else {
                        RecEngine.MakeProbabilityDictionary (ccBox, this);
                        score *= ccBox.ProbabilityDictionary.Values.Max ();
                    }
                    newBoxList.Add (ccBox);
                }
                else if (!(outerBox is ConnectedComponentBox)) {
                    var ccBoxList = outerBox.Where(x=>!IsNoise(x)).ToArray();
                    if (ccBoxList.Any ()) {
                        foreach (var member in ccBoxList) {
                            if (member.Type == ConnectedComponentBox.CcType.Unknown) {
                                RecEngine.MakeProbabilityDictionary (member, this);
                            }
                        }
                        // Two horizontal lines, or one horizontal line with two dots, are scored
                        // together as one character but returned as separate components; any other
                        // multi-component entry is fused into one component from the union of its
                        // points.
                        if (ccBoxList.Count() == 2 && ccBoxList.All(x=>x.Type == ConnectedComponentBox.CcType.HorizontalLine) ||
                            ccBoxList.Count () == 3 && ccBoxList.Count (x => x.Type == ConnectedComponentBox.CcType.HorizontalLine) == 1 &&
                            ccBoxList.Count(x=>x.IsDot()) == 2 ) {
                            var newBox = new CharacterBox ();
                            foreach (var cc in ccBoxList) {
                                newBox.Add (cc);
                            }
                            RecEngine.MakeProbabilityDictionary (newBox, this);
                            score *= newBox.ProbabilityDictionary.Values.Max ();
                            newBoxList.AddRange (ccBoxList);
                        }
                        else {
                            var newPoints = new HashSet<Point> ();
                            foreach (var cc in ccBoxList) {
                                newPoints.UnionWith (cc.Points);
                            }
                            var newBox = new ConnectedComponentBox (newPoints);
                            RecEngine.MakeProbabilityDictionary (newBox, this);
                            score *= newBox.ProbabilityDictionary.Values.Max ();
                            newBoxList.Add (newBox);
                        }
                    }
                }
            }
            return newBoxList;
        }

        /// <summary>
        /// Returns the boundary pixels of the component containing (x, y) at threshLevel, or an
        /// empty set when the start fails the threshold, the trace is cancelled, or too many
        /// background points pile up before CharScale is known. A breadth-first fill over ink
        /// pixels finds a boundary start, and the Moore trace walks the outline from there; if the
        /// outline turns out to be the rim of a hole, the fill resumes to the next unused boundary
        /// pixel.
        /// </summary>
        private HashSet<Point> TraceContour (int x, int y, double threshLevel) {
            if (!IsInBounds (x, y) || !Thresh (x, y, threshLevel)) return new HashSet<Point> ();
            //sPoint is the starting pixel, b is the starting neighbor of p, c, b's predecessor and finally n
            //Uses Jacob's stopping criterion
            var sPoint = new Point (x, y);
            var p = sPoint;
            var b = sPoint;
            var c = sPoint;
            var n = sPoint;

            var outsidePoints = new HashSet<Point> ();
            var visited = new HashSet<Point> ();
            // linear data structure required for flood filling, but a stack will instead involve too much "needless" backtracking
            var queue = new Queue<Point> ();
            queue.Enqueue (new Point (x, y));

            HashSet<Point> contourSet;
            int minY, minY_PrevLoop;

            //Flood Fill loop which allows us to find the topmost starting pixel so that we can navigate by Moore neighborhoods
            //This loops returns a start and a previous pixel
            do {
                bool found = false;
                while (!found && queue.Any ()) {
                    if (_cancelToken.IsCancellationRequested)
                        return new HashSet<Point> ();
                    //choose element
                    Point q = queue.Dequeue ();
                    // The first ink pixel with an edge neighbor that is background or off the
                    // view, where that neighbor has not served as a predecessor before, becomes
                    // the trace start p with c as its background predecessor; recording c in
                    // outsidePoints makes a restart after a hole pick a different boundary.
                    foreach (var neighbor in GetDirectNeighborhood (q)) {
                        if (!IsInBounds (neighbor.X, neighbor.Y) || !Thresh (neighbor.X, neighbor.Y, threshLevel)) {
                            if (!outsidePoints.Contains (neighbor)) {
                                p = b = q;
                                c = neighbor;
                                n = c;
                                outsidePoints.Add (c);
                                found = true;
                                break;
                            }
                        }
                    }
                    //append adjacent unvisited pixels
                    foreach (var neighbor in GetMooreNeighborhood (q)) {
                        // The fill spreads over 8-connected ink and keeps its queue across
                        // restarts of the outer loop.
                        if (!IsInBounds (neighbor.X, neighbor.Y) || !Thresh (neighbor.X, neighbor.Y, threshLevel)) continue;
                        if (visited.Contains (neighbor)) continue;
                        queue.Enqueue (neighbor);
                        visited.Add (neighbor); //ensure O(1) look up
                    }
                }
                if (!found) return null;
                contourSet = new HashSet<Point> ();
                contourSet.Add (p);
                //the literature notes that this points sometimes have the same color, but we can
                //calculate the stuff if we just keep track of the x coordinate and the highest y coord and the
                //lowest y coordinate
                var innerLine = new Dictionary<int, int> () { { p.X, p.Y } };
                var outerLine = new Dictionary<int, int> () { { p.X, p.Y } };
                // minY is the topmost contour row and minY_PrevLoop the topmost background row
                // passed during the trace.
                minY = b.Y;
                minY_PrevLoop = c.Y;
                //The do while loop traces the contour using the Moore-Neighbor approach 
                //until we return to first stated position with the first stated predecessor
                bool reachedChecker;
                do {
                    // The background-point limit applies only while CharScale is zero.
                    if (outsidePoints.Count > MaxEdgePoints && CharScale <= 0) return new HashSet<Point> ();
                    if (_cancelToken.IsCancellationRequested)
                        return new HashSet<Point> ();
                    var nbrs = GetMooreNeighborhood (b);
                    // idx is where the background predecessor c sits among b's neighbors; the
                    // search for the next ink pixel starts one step clockwise from it.
                    int idx = 0;
                    //find index of our Predecessor pixel
                    for (var k = 0; k < nbrs.Length; k++) {
                        if (nbrs[k].X == c.X && nbrs[k].Y == c.Y) {
                            idx = k;
                            break;
                        }
                    }
                    var prevC = nbrs[idx];
                    reachedChecker = false;
                    var i = (idx +  1) % nbrs.Length;
                    // The first in-bounds ink pixel clockwise becomes the new b and the background
                    // pixel just before it the new c. If every neighbor except c is background,
                    // reachedChecker stays false and the trace ends, giving a one-pixel contour
                    // for an isolated pixel.
                    while(i != idx) {
                        if (IsInBounds (nbrs[i].X, nbrs[i].Y) && Thresh (nbrs[i].X, nbrs[i].Y, threshLevel)) {
                            reachedChecker = true;
                            b = nbrs[i];
                            c = prevC;
                            contourSet.Add (b);
                            outsidePoints.Add (c);
                            if (!innerLine.TryGetValue (nbrs[i].X, out var val) || nbrs[i].Y < val) {
                                innerLine[nbrs[i].X] = nbrs[i].Y;
                            }
                            if (!outerLine.TryGetValue (nbrs[i].X, out val) || val < nbrs[i].Y) {
                                outerLine[nbrs[i].X] = nbrs[i].Y;
                            }
                            // The topmost rows of the contour and of the background passed are
                            // tracked for the hole test after the trace.
                            minY = Math.Min (minY, b.Y);
                            minY_PrevLoop = Math.Min (minY_PrevLoop, c.Y);
                            break;
                        }
                        c = prevC = nbrs[i];
                        minY_PrevLoop = Math.Min (minY_PrevLoop, c.Y);
                        if (b.X == p.X && b.Y == p.Y && c.X == n.X && c.Y == n.Y) {
                            break;
                        }
                        i = (i + 1) % nbrs.Length;
                    }
                } while (reachedChecker && !(b.X == p.X && b.Y == p.Y && c.X == n.X && c.Y == n.Y));

                //once we have finished tracing the contour, we can ensure that the contour does not 
                //cover any inner holes (this would be an error) by checking to see if the smallest y-value 
                //of the contour lies above that of the background points around it
            } while (minY < minY_PrevLoop);
            if (Log != null) {
                Log.Log ("Trace contour",
                  new BoxDrawable (contourSet.Min (pt => pt.X), contourSet.Min (pt => pt.Y), contourSet.Max (pt => pt.X), contourSet.Max (pt => pt.Y), LineDrawable.ColorType.Green),
                  new PointDrawable (new Point (x, y), LineDrawable.ColorType.Red));
            }
            return contourSet;
        }

        /// <summary>
        /// Rules in order: a component touching the two outermost rows or columns is noise unless
        /// it is a horizontal line or the recognizer is at least 0.99 sure of some label; then
        /// anything taller than Height / 1.2 or smaller in area than max(5, min(Height, Width) /
        /// 100); then, once CharScale is known, size limits relative to it.
        /// </summary>
        private bool IsNoise (ConnectedComponentBox ccBox) {
            if (ccBox.Left <= 1 || ccBox.Right >= Width - 2 || ccBox.Top <= 1 || ccBox.Bottom >= Height - 2) {
                var typeGuess = ccBox.DetectType (CharScale);
                if (typeGuess != ConnectedComponentBox.CcType.HorizontalLine) {
                    var testBox = new ConnectedComponentBox (ccBox.Points);
                    RecEngine.MakeProbabilityDictionary (testBox, this);
                    double testScore = testBox.ProbabilityDictionary.OrderByDescending (x => x.Value).First ().Value;
                    if (testScore >= 0.99) {
                        return false;
                    }
                    if (Log != null) {
                        OcrAction logDelBox = Log.Log ("Removed edge box");
                        logDelBox.Drawables.Add (new BoxDrawable (ccBox, LineDrawable.ColorType.Red));
                        logDelBox.Info.Add (ccBox.ToString ());
                    }
                    return true;
                }
            }
            // For a 1000 by 800 view, a component taller than 833 pixels or with area below 8 is
            // noise.
            if (ccBox.Height () * 1.2 > Height || ccBox.Area () < Math.Max (5, Math.Min (Height, Width) / 100)) {
                return true;
            }
            if (CharScale > 0) { //Charscale is already set, so we probably can be stricter with our noise checking
                // With CharScale 40, a component taller than 400, narrower than 4, or with area
                // above 160000 is noise.
                if (ccBox.Height () > CharScale * 10 || ccBox.Width () < CharScale / 10 || ccBox.Area () > 100 * CharScale * CharScale) {
                    return true;
                }
            }
            if (CharScale > 0) { //Charscale is already set, so we probably can be stricter with our noise checking
                if (ccBox.Height () > CharScale * 10 || ccBox.Width () < CharScale / 10) {
                    return true;
                }
                if (ccBox.Area () > 100 * CharScale * CharScale) {
                    return true;
                }
                // Components under a quarter CharScale in both directions are noise unless, once
                // recognized, they read as a dot or comma; with CharScale 40 that covers anything
                // under 10 by 10.
                if (ccBox.Height () < CharScale / 4 && ccBox.Width () < CharScale / 4) {
                    RecEngine.MakeProbabilityDictionary (ccBox, this);
                    if (!ccBox.IsDotOrComma ()) {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Only components of unknown type with Ratio below 3 are measured. The best label must be
        /// over 0.9 likely and not one of the listed symbols; its cap-line-to-baseline height joins
        /// Heights and CharScale becomes the element at index Count / 2. Example: heights 18, 20,
        /// 31 give 20; adding 22 gives 18, 20, 22, 31 and CharScale 22.
        /// </summary>
        private bool TryAddCharScale (ConnectedComponentBox ccBox) {
            if (ccBox.Type == ConnectedComponentBox.CcType.Unknown && ccBox.Ratio () < 3) //Don't want to include multiplication signs
            {
                //Find the ccBoxes meaty characteristics as defined as the highest probability ascii character of that box
                RecEngine.MakeProbabilityDictionary (ccBox, this);
                var best = ccBox.ProbabilityDictionary.OrderByDescending (q => q.Value).First ();
                var baseline = ccBox.FindBaseline (best.Key);
                var capLine = ccBox.FindCapLine (best.Key);
                var diff = baseline - capLine;
                if (best.Value > 0.9 && !best.Key.Equals ("∫") && !best.Key.Equals (".") && !best.Key.Equals (",") && !best.Key.Equals ("-") && !best.Key.Equals ("(") &&
                   !best.Key.Equals (")") && !best.Key.Equals ("|") && !best.Key.Equals ("/") && !best.Key.Equals ("=")) {
                    Heights.Add (diff);
                    Heights.Sort ();
                    CharScale = Heights.Skip (Heights.Count / 2).First ();
                    CharScaleHistory.Add (CharScale);
                    if (Log != null) {
                        OcrAction logChange = Log.Log ("TryAddCharScale Added", new BoxDrawable (ccBox, LineDrawable.ColorType.Green),
                                                          new LineDrawable (new Point (ccBox.Left, capLine), new Point (ccBox.Right, capLine), LineDrawable.ColorType.Red),
                                                          new LineDrawable (new Point (ccBox.Left, baseline), new Point (ccBox.Right, baseline), LineDrawable.ColorType.Blue));
                        logChange.Info.Add ("Best:" + best.Key + " " + best.Value);
                    }
                    return true;
                }
                if (Log != null) {
                    OcrAction logChange = Log.Log ("TryAddCharScale Fail", new BoxDrawable (ccBox, LineDrawable.ColorType.Green));
                    logChange.Info.Add ("Best:" + best.Key + " " + best.Value);
                }
            }
            return false;
        }

        /// <summary>
        /// Breadth-first growth of the expression from one component, using a task queue in place
        /// of recursion. Each task adds its component, looks above and below bars and inside
        /// radicals or wide components, derives a vertical band from the component's label, and
        /// sweeps that band two CharScale sideways; each component found becomes a task that keeps
        /// sweeping in the same direction.
        /// </summary>
        private void ProccesBox (LabeledComponents lc, ConnectedComponentBox ccBox) {
            var recursiveQueue = new Queue<ProcessBoxTask> ();
            recursiveQueue.Enqueue (new ProcessBoxTask (null, ccBox, true, true));
            while (recursiveQueue.Any ()) {
                if (_cancelToken.IsCancellationRequested)
                    return;
                var newTask = recursiveQueue.Dequeue ();
                ccBox = newTask.currBox;
                // A refused component ends the whole queue, not just this task.
                if (!lc.AddToExpression (ccBox))
                    return;

                if (ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine) {
                    //look above and below the line for a numerator and a denominator
                    int lineWidth = Math.Min (CharScale, ccBox.Width ());
                    int centerX = (ccBox.Left + ccBox.Right) / 2;
                    // Numerator search centered half a line width above the bar, reaching one line
                    // width; the denominator search is centered three quarters of a line width
                    // below it. With CharScale 30 and a longer bar these are rows Top - 15 with
                    // reach 30 and Bottom + 22 with reach 22.
                    SpiralAndProcess (lc, centerX, ccBox.Top - lineWidth / 2, lineWidth, ccBox.Left, ccBox.Right);
                    SpiralAndProcess (lc, centerX, ccBox.Bottom + 3 * lineWidth / 4, 3 * lineWidth / 4, ccBox.Left, ccBox.Right);
                }
                else if (ccBox.Type == ConnectedComponentBox.CcType.Radical || ccBox.Ratio () > 2) {
                    // Radicals and components with Ratio above 2 are searched inside, from their
                    // center, with half their height as the vertical reach.
                    SpiralAndProcess (lc, (ccBox.Left + ccBox.Right) / 2, (ccBox.Top + ccBox.Bottom) / 2, ccBox.Height () / 2, ccBox.Left, ccBox.Right);
                }

                int capLine, baseLine;
                var sweepWidth = CharScale * 2;
                IEnumerator<ConnectedComponentBox> sweep;

                if (ccBox.Type == ConnectedComponentBox.CcType.HorizontalLine) {
                    // A bar's band extends a third of CharScale beyond it on each side, so
                    // characters level with the bar are swept up.
                    capLine = ccBox.Top - CharScale / 3;
                    baseLine = ccBox.Bottom + CharScale / 3;
                }
                else if (ccBox.IsDot ()) {
                    capLine = ccBox.Top;
                    baseLine = ccBox.Bottom;
                }
                else if (ccBox.Type == ConnectedComponentBox.CcType.Radical) {
                    capLine = ccBox.Top;
                    baseLine = ccBox.Bottom;
                }
                else {
                    if (ccBox.ProbabilityDictionary == null || !ccBox.ProbabilityDictionary.Any ()) {
                        RecEngine.MakeProbabilityDictionary (ccBox, this);
                    }
                    var best = ccBox.ProbabilityDictionary.OrderByDescending (q => q.Value).First ();
                    int baseline, capLine_;
                    bool goodLabel;
                    // A weak reading, a period or = gives no usable cap line or baseline, so the
                    // component's own extent is used unpadded.
                    if (best.Value < 0.9 || best.Key.Equals (".") || best.Key.Equals ("=")) {
                        baseline = ccBox.Bottom;
                        capLine_ = ccBox.Top;
                        goodLabel = false;
                    }
                    else {
                        baseline = ccBox.FindBaseline (best.Key);
                        capLine_ = ccBox.FindCapLine (best.Key);
                        goodLabel = true;
                    }
                    int height = Math.Min (CharScale, (Math.Max (baseline - capLine_, ccBox.Bottom - ccBox.Top) + 1));

                    capLine = Math.Min (capLine_ - (goodLabel ? height / 5 : 0), ccBox.Top);
                    baseLine = Math.Max (baseline + (goodLabel ? height / 5 : 0), ccBox.Bottom);
                    //Look around if the label isn't a period, and we have what appears to be more than a square, but less tall than a cap-height
                    if (goodLabel && !best.Key.Equals ("i") && !best.Key.Equals ("j") && ccBox.Ratio () < .5) {
                        // Searches a strip centered a sixth of CharScale above the cap line,
                        // reaching a third of CharScale either way, across the component's width.
                        SpiralAndProcess (lc, ccBox.CenterX (), capLine - CharScale / 6, CharScale / 3, ccBox.Left, ccBox.Right);
                    }

                    if (best.Key.Equals ("∫")) {
                        // For an integral sign, searches near its lower right: three quarters
                        // across and seven eighths down, reaching an eighth of its height, within
                        // its right half.
                        SpiralAndProcess (lc, ccBox.Left + ccBox.Width () * 3 / 4, ccBox.Top + ccBox.Height () * 7 / 8,
                           ccBox.Height () / 8, ccBox.Left + ccBox.Width () / 2, ccBox.Right);
                    }
                }

                if (newTask.sweepLeft) {
                    // A task that sweeps left was reached from prevBox on its right. Before the
                    // main sweep it scans, rightward from its own right edge, the rows of its band
                    // above prevBox's Top and below prevBox's Bottom.
                    if (!newTask.sweepRight && newTask.prevBox != null) {
                        //if we already can infer some above or in front..
                        if (capLine < newTask.prevBox.Top) {
                            sweep = Sweep (lc, capLine, newTask.prevBox.Top, sweepWidth, ccBox.Right, 1);
                            while (sweep.MoveNext ()) {
                                recursiveQueue.Enqueue (new ProcessBoxTask (newTask.currBox, sweep.Current, false, true));
                            }
                        }
                        if (baseLine > newTask.prevBox.Bottom) {
                            sweep = Sweep (lc, newTask.prevBox.Bottom, baseLine, sweepWidth, ccBox.Right, 1);
                            while (sweep.MoveNext ()) {
                                recursiveQueue.Enqueue (new ProcessBoxTask (newTask.currBox, sweep.Current, false, true));
                            }
                        }
                    }
                    // Main sweep to the left; components it finds keep sweeping left only.
                    sweep = Sweep (lc, capLine, baseLine, sweepWidth, ccBox.Left, -1);
                    while (sweep.MoveNext ()) {
                        recursiveQueue.Enqueue (new ProcessBoxTask (newTask.currBox, sweep.Current, true, false));
                    }
                }
                if (newTask.sweepRight) {
                    // Mirror case for a task reached from a component on its left: both extra
                    // scans run leftward, the part above prevBox from this component's Left and
                    // the part below from its Right.
                    if (!newTask.sweepLeft && newTask.prevBox != null) {
                        //if we already can infer some above or in front..
                        if (capLine < newTask.prevBox.Top) {
                            sweep = Sweep (lc, capLine, newTask.prevBox.Top, sweepWidth, ccBox.Left, -1);
                            while (sweep.MoveNext ()) {
                                recursiveQueue.Enqueue (new ProcessBoxTask (newTask.currBox, sweep.Current, true, false));
                            }
                        }
                        if (baseLine > newTask.prevBox.Bottom) {
                            sweep = Sweep (lc, newTask.prevBox.Bottom, baseLine, sweepWidth, ccBox.Right, -1);
                            while (sweep.MoveNext ()) {
                                recursiveQueue.Enqueue (new ProcessBoxTask (newTask.currBox, sweep.Current, true, false));
                            }
                        }

                    }
                    // Main sweep to the right; components it finds keep sweeping right only.
                    sweep = Sweep (lc, capLine, baseLine, sweepWidth, ccBox.Right, 1);
                    while (sweep.MoveNext ()) {
                        recursiveQueue.Enqueue (new ProcessBoxTask (newTask.currBox, sweep.Current, false, true));
                    }
                }
            }
        }
        /// <summary>
        /// Yields non-noise components found in the rows capLine to baseLine, within sweepWidth
        /// pixels of startX in direction dir, 1 for right and -1 for left. Each is typed and
        /// offered to TryAddCharScale before it is yielded. The body runs lazily, and LabelFindBox
        /// marks pixels as it goes, so later samples inside an already found component are skipped.
        /// </summary>
        private IEnumerator<ConnectedComponentBox> Sweep (LabeledComponents lc, int capLine, int baseLine, int sweepWidth, int startX, int dir) {
            if (Log != null) {
                if (dir > 0)
                    Log.Log ("Sweep Right", new BoxDrawable (startX, capLine, startX + sweepWidth, baseLine, LineDrawable.ColorType.Green));
                else
                    Log.Log ("Sweep Left", new BoxDrawable (startX - sweepWidth, capLine, startX, baseLine, LineDrawable.ColorType.Green));
            }
            // Samples one column in every scale pixels, shifted by y % scale on each row so
            // consecutive rows hit different columns. Example: scale 6 and row 13 give a shift of
            // 1, so x = startX + xoff + 1 rightward and x = startX - (xoff + 5) leftward.
            int scale = Math.Max (4, CharScale / 5);
            for (int xoff = 0; xoff <= sweepWidth; xoff += scale) {
                if (_cancelToken.IsCancellationRequested)
                    break;
                for (int y = capLine; y <= baseLine; y++) {
                    var scaleCorrection = (y % scale);
                    if (dir < 0) //and vice versa for the opposite direction
                        scaleCorrection = scale - scaleCorrection;
                    int x = dir * (xoff + scaleCorrection) + startX;
                    if (!IsUnvisitedAndInBounds (lc, x, y) || !Thresh (x, y, LowThresholdLevel))
                        continue;
                    var boxes = LabelFindBox (lc, x, y);
                    foreach (var box in boxes) {
                        if (IsNoise (box)) continue;
                        box.DetectAndSetType (CharScale);
                        TryAddCharScale (box);
                        yield return box;
                    }
                }
            }
        }

        /// <summary>
        /// First look down, then look up, for fractions.  Helps us break down fractions horizontal lines as fractionBoxes
        /// here, if we get lucky, we avoid look up/down code in spiralandprocess and directly add our fraction to the expressionbox
        /// </summary>
        public bool LookUpDownForFraction (LabeledComponents lc, bool lookUp, bool lookDown, int depth) {
            // Scans one column at the horizontal middle of lc's expression, up to depth pixels
            // below its Bottom, then up to depth pixels above its Top. A candidate must not be
            // noise, must be wider than the smaller of CharScale and the expression's width,
            // shorter than CharScale, clear of the left and right view edges, and a spiral one
            // CharScale beyond it must reach unvisited ink. A candidate typed as a horizontal line
            // is added, grown with ProccesBox, and true is returned at once.
            var midX = (lc.GetExpressionBox ().Left + lc.GetExpressionBox ().Right) / 2;
            // Visits during the scan go to a separate LabeledComponents, so lc's visited pixels do
            // not block it and rejected candidates are not marked in lc.
            var localLc = new LabeledComponents ();
            if (lookDown) {
                if (Log != null) {
                    Log.Log ("Look Down for fraction", new LineDrawable (midX, lc.GetExpressionBox ().Bottom + 1,
                         midX, lc.GetExpressionBox ().Bottom + depth, LineDrawable.ColorType.Green));
                }
                for (int i = lc.GetExpressionBox ().Bottom + 1; i <= lc.GetExpressionBox ().Bottom + depth; i++) {
                    if (_cancelToken.IsCancellationRequested)
                        return false;
                    if (!IsUnvisitedAndInBounds (localLc, midX, i) || !Thresh (midX, i, LowThresholdLevel))
                        continue;
                    var boxes = LabelFindBox (localLc, midX, i);
                    foreach (var box in boxes) {
                        box.DetectAndSetType (CharScale);
                        if (!IsNoise (box) &&
                           box.Width () > Math.Min (CharScale, lc.GetExpressionBox ().Width ()) &&
                           box.Height () < CharScale &&
                    box.Left > 0 && box.Right < Width - 1 &&
                           Spiral (localLc, (box.Left + box.Right) / 2, box.Bottom + CharScale, CharScale / 2, box.Left, box.Right).MoveNext ()) {
                            box.DetectAndSetType (CharScale);
                            if (box.Type == ConnectedComponentBox.CcType.HorizontalLine) {
                                TryAddCharScale (box);
                                lc.MarkAsVisited (box.Points);
                                ProccesBox (lc, box);
                                return true;
                            }
                        }
                        
                        // Skips past the component just examined.
                        i = Math.Max (i, box.Bottom);
                    }
                }
            }
            // Fresh visited tracking for the upward scan.
            localLc = new LabeledComponents ();
            if (lookUp) {
                if (Log != null) {
                    Log.Log ("Look Up for fraction", new LineDrawable (midX, lc.GetExpressionBox ().Top - 1,
                         midX, lc.GetExpressionBox ().Top - depth, LineDrawable.ColorType.Green));
                }
                for (int i = lc.GetExpressionBox ().Top - 1; i >= lc.GetExpressionBox ().Top - depth; i--) {
                    if (_cancelToken.IsCancellationRequested)
                        return false;
                    if (!IsUnvisitedAndInBounds (localLc, midX, i) || !Thresh (midX, i, LowThresholdLevel))
                        continue;
                    var boxes = LabelFindBox (localLc, midX, i);
                    foreach (var box in boxes) {
                        box.DetectAndSetType (CharScale);
                        if (!IsNoise (box) && 
                            box.Width () > Math.Min (CharScale, lc.GetExpressionBox ().Width ()) &&
                            box.Height () < CharScale &&
                            box.Left > 0 && box.Right < Width - 1 &&
                            Spiral (localLc, (box.Left + box.Right) / 2, box.Top - CharScale, CharScale / 2, box.Left, box.Right).MoveNext ()) {
                            box.DetectAndSetType (CharScale);
                            if (box.Type == ConnectedComponentBox.CcType.HorizontalLine) {
                                TryAddCharScale (box);
                                lc.MarkAsVisited (box.Points);
                                ProccesBox (lc, box);
                                return true;
                            }
                        }
                        
                        i = Math.Min (i, box.Top);
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Try to figure out if the current expression is sandwiched by two vertical bars
        /// or square brackets.  Implying that we start sweeping that region for matrices
        /// </summary>
        public bool LookLeftRightForMatrixOrSystem (LabeledComponents lc) {
            // Scans the row through the expression's vertical middle leftward, from its Left to a
            // tenth of the width, for a component taller than 1.5 CharScale read as [ or {; if the
            // expression's first component is already that tall, it is the opener and no scan
            // runs. A { marks a system, with the expression's last component as closer; otherwise
            // a tall ] is sought rightward up to nine tenths of the width. With both ends found,
            // the region between them is swept.
            var connectedComponents = new List<ConnectedComponentBox> ();
            int greaterThanThresh = 3 * CharScale / 2;
            int y = lc.GetExpressionBox ().Top + lc.GetExpressionBox ().Height () / 2; //center height of our given box
            bool isSystem = false;
            var localLC = new LabeledComponents ();
            // Starts from lc's visited pixels and components, so the scans only collect new ink;
            // nothing reaches lc until the spacing check passes.
            localLC.CopyVisitedFrom (lc);
            foreach (var box in lc.GetExpressionBox ()) {
                localLC.AddToExpression (box);
            }

            if (Log != null) {
                Log.Log ("Look Left for Matrix or System", new LineDrawable (lc.GetExpressionBox ().Left - 1, y,
                                                                               Width/10, y, LineDrawable.ColorType.Green));
            }

            ConnectedComponentBox firstBox = null;
            // Label calls this only with a non-empty expression, which the First and Last calls
            // here rely on.
            if (lc.GetExpressionBox ().First ().Height () > greaterThanThresh) firstBox = lc.GetExpressionBox ().First ();
            for (int x = lc.GetExpressionBox ().Left - 1; x >= Width/10 && firstBox == null; x--) {//look far to the left..
                if (_cancelToken.IsCancellationRequested)
                    return false;
                if (!IsUnvisitedAndInBounds (localLC, x, y) || !Thresh (x, y, LowThresholdLevel))
                    continue;
                foreach (var box in LabelFindBox(localLC,x,y)) {
                    if (IsNoise (box)) continue;
                    box.DetectAndSetType (CharScale);
                    RecEngine.MakeProbabilityDictionary (box, this);
                    if (box.Height () > greaterThanThresh) {
                        if (box.BestString == "[" || box.BestString == "{") {
                            firstBox = box;
                            isSystem = box.BestString == "{";
                        }
                    }
                    connectedComponents.Add (box);
                    localLC.GetExpressionBox ().Add (box);
                }
                
            }

            ConnectedComponentBox lastBox = null;
            if (lc.GetExpressionBox ().Last ().Height () > greaterThanThresh || isSystem) lastBox = lc.GetExpressionBox ().Last ();
            if (firstBox != null && !isSystem) {
                if (Log != null) {
                    Log.Log("Look Right for Matrix", new LineDrawable (lc.GetExpressionBox().Right + 1, y,
                                                                                  9 * Width / 10, y, LineDrawable.ColorType.Green));
                }
                for (int x = lc.GetExpressionBox().Right + 1; x <= 9 * Width / 10 && lastBox == null; x++) {//look far to the right
                    if (_cancelToken.IsCancellationRequested)
                        return false;
                    if (!IsUnvisitedAndInBounds(localLC, x, y) || !Thresh(x, y, LowThresholdLevel))
                        continue;
                    foreach (var box in LabelFindBox(localLC, x, y)) {
                        if (IsNoise (box)) continue;
                        box.DetectAndSetType(CharScale);
                        RecEngine.MakeProbabilityDictionary(box, this);
                        if (box.Height() > greaterThanThresh && box.BestString == "]") {
                            lastBox = box;
                        }

                        connectedComponents.Add(box);
                        localLC.AddToExpression(box);
                    }
                    
                }
            }
            if (firstBox != null && lastBox != null) {
                int minYVal = Math.Min (firstBox.Top, lastBox.Top);
                int maxYVal = Math.Max (firstBox.Bottom, lastBox.Bottom);
                int minXVal = firstBox.Left;
                int maxXVal = lastBox.Right;
                // Sweeps right from the opener's Left over the full distance to the closer's
                // Right, from the higher of the two tops to the lower of the two bottoms.
                var connectedBoxes = Sweep (localLC, minYVal, maxYVal, maxXVal - minXVal, minXVal, 1);
                while (connectedBoxes.MoveNext ()) {
                    connectedComponents.Add (connectedBoxes.Current);
                }
                // With CharScale 20, components sorted by Left may start at most 80 pixels apart
                // for the result to be kept.
                int MAXSWEEPING_BETWEEN_CONNECTED_ELEMENTS = CharScale*4;
                var orderedMatrixElements = connectedComponents.Concat (lc.GetExpressionBox ()).OrderBy (x => x.Left).ToList ();
                var prevElement = orderedMatrixElements[0];
                bool matrixCheck = true;
                foreach (var element in orderedMatrixElements) {
                    if (element.Left - prevElement.Left > MAXSWEEPING_BETWEEN_CONNECTED_ELEMENTS) {
                        matrixCheck = false;
                        break;
                    }
                    prevElement = element;
                }
                if (matrixCheck) {//Check to make sure there actually are components
                    foreach (var subBox in connectedComponents) {
                        lc.MarkAsVisited (subBox.Points);
                        lc.AddToExpression (subBox);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// looking for curled SystemBox connection
        /// </summary>
        public void SystemSweep (LabeledComponents lc) {
            // For each single-component CharacterBox taller than 2 CharScale that reads as {,
            // sweeps rightward from its Left to the expression's rightmost edge across the brace's
            // height and adds each component found; with CharScale 20 the brace must be over 40
            // pixels tall.
            var boxList = lc.GetExpressionBox ().GetBoxList ();
            for (int i = 0; i < boxList.Count; i++) {
                if (boxList[i] is CharacterBox singleCharBox && 
                   singleCharBox.Height () > CharScale * 2 && singleCharBox.Count () == 1) {
                    RecEngine.MakeProbabilityDictionary (singleCharBox, this);
                    if (singleCharBox.BestString == "{") {
                        int top = singleCharBox.Top;
                        int bot = singleCharBox.Bottom;
                        int left = singleCharBox.Left;
                        int iter = lc.GetExpressionBox ().Max (x => x.Right);
                        var sweepResult = Sweep (lc, top, bot, iter - left, left, 1);
                        while (sweepResult.MoveNext ()) {
                            lc.AddToExpression (sweepResult.Current);
                        }
                        if (Log != null) {
                            Log.Log ("System Sweep", new BoxDrawable (singleCharBox, LineDrawable.ColorType.Green));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks each component of each entry: noise, non-radicals larger than 2 CharScale in both
        /// height and width, and components with area under CharScale squared / 100 are dropped.
        /// With CharScale 30 that means area under 9, or larger than 60 by 60.
        /// </summary>
        public void RemoveNoisyComponents (LabeledComponents lc) {
            var unprocessedBoxes = lc.GetExpressionBox ().GetBoxList ();
            for (var i = 0; i < unprocessedBoxes.Count(); i++) {
                List<ConnectedComponentBox> connectedComponents = unprocessedBoxes[i].ToList ();
                bool alreadyReplaced = false;
                for (int j = 0; j < connectedComponents.Count (); j++) {
                    connectedComponents[j].DetectAndSetType (CharScale);
                    if (IsNoise (connectedComponents[j]) ||
                        (connectedComponents[j].Type != ConnectedComponentBox.CcType.Radical &&
                        connectedComponents[j].Height () > 2 * CharScale && connectedComponents[j].Width () > 2 * CharScale) ||
                        connectedComponents[j].Area () < CharScale*CharScale/100) {
                        if (Log != null) {
                            Log.Log ("RemoveNoisy", new BoxDrawable (connectedComponents[j], LineDrawable.ColorType.Red));
                        }
                        connectedComponents[j] = null;
                        alreadyReplaced = true;
                    }
                }
                if (alreadyReplaced) {
                    var newEx = new ExpressionBox ();
                    foreach (var cc in connectedComponents) {
                        if (cc != null)
                            newEx.Add (cc);
                    }
                    // Survivors are regrouped by a fresh ExpressionBox and spliced in place of the
                    // old entry, and i skips past them. If nothing survives, minus is -1 and the
                    // entry shifted into position i is examined next.
                    var subEx = newEx.GetBoxList ();
                    var minus = subEx.Count () - 1;
                    unprocessedBoxes.RemoveAt (i);
                    unprocessedBoxes.InsertRange (i, subEx);
                    i += minus;
                }
            }
            lc.GetExpressionBox ().SetBoxList (unprocessedBoxes);
        }

        /// <summary>
        /// The opener is the first entry taller than 2 CharScale, a component or a one-component
        /// CharacterBox, whose { probability exceeds 0.75. Everything after it is split into rows;
        /// with more than one non-empty row, the brace and all following entries are replaced by a
        /// SystemBox, while entries before the brace stay.
        /// </summary>
        private void ProcessSystemOfEquations (ExpressionBox expr) {
            List<Box> boxList = expr.GetBoxList ();
            int charBracketIndex;
            ConnectedComponentBox firstBox = null;
            for (charBracketIndex = 0; charBracketIndex < boxList.Count; charBracketIndex++) {
                ConnectedComponentBox ccBox = boxList[charBracketIndex] as ConnectedComponentBox;
                if (ccBox == null && boxList[charBracketIndex] is CharacterBox && ((CharacterBox) boxList[charBracketIndex]).Count () == 1) {
                    ccBox = ((CharacterBox) boxList[charBracketIndex]).First ();
                }
                if (ccBox != null && ccBox.Height () > 2 * CharScale &&  
                   ccBox.ProbabilityDictionary.TryGetValue ("{", out double val)) {
                    if (val > 0.75) {
                        firstBox = ccBox;
                        break;
                    }
                }
            }
            // Nothing is regrouped when the brace is the last entry.
            if (firstBox != null && charBracketIndex < boxList.Count - 1) {
                List<Box> rows = boxList.GetRange(charBracketIndex + 1, boxList.Count - charBracketIndex - 1);
                List<ExpressionBox> newRows = BreakIntoRows(rows);
                if (newRows != null) {
                    var expressions = new HashSet<ExpressionBox>(newRows.Where(x => x.Any ()));
                    if (expressions.Count () > 1) {
                        var system = new SystemBox(firstBox, expressions);
                        boxList.RemoveRange(charBracketIndex, boxList.Count - charBracketIndex);
                        boxList.Add(system);
                        expr.SetBoxList (boxList);
                        if (Log != null) {
                            OcrAction log = Log.Log("ProcessSystem", new BoxDrawable(firstBox, LineDrawable.ColorType.Red));
                            foreach (var expression in expressions) {
                                log.Drawables.Add(new BoxDrawable(expression, LineDrawable.ColorType.Green));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An opener is a single-component entry taller than 1.5 CharScale reading [ or | above
        /// 0.5; later entries of that kind reading ] or | are tried in turn as closers. The entries
        /// between must split into rows and then columns, otherwise the next closer is tried. On
        /// success the opener, contents and closer become one MatrixBox.
        /// </summary>
        private void ProcessMatrices (ExpressionBox expr) {
            List<Box> boxList = expr.GetBoxList ();
            for (var index = 0; index < boxList.Count; index++) {
                var currBox = boxList[index];
                RecEngine.MakeProbabilityDictionary (currBox, this);
                if (currBox.Height () > 1.5 * CharScale && currBox.Count () == 1) {
                    double val;
                    if (!(currBox.ProbabilityDictionary.TryGetValue ("[", out val) && val > 0.5 ||
                          currBox.ProbabilityDictionary.TryGetValue ("|", out val) && val > 0.5))
                        continue;
                    Box firstBox = currBox;
                    for (int j = index + 1; j < boxList.Count; j++) {
                        currBox = boxList[j];
                        RecEngine.MakeProbabilityDictionary (currBox, this);
                        if (currBox == null || currBox.Height () <= 1.5 * CharScale ||
                            currBox.Count () != 1) continue;
                        if (!(currBox.ProbabilityDictionary.TryGetValue ("]", out val) && val > .5 ||
                              currBox.ProbabilityDictionary.TryGetValue ("|", out val) && val > 0.5)) continue;
                        Box lastBox = currBox;
                        if (Log != null) {
                            Log.Log ("ProcessMatrices", new BoxDrawable (firstBox, LineDrawable.ColorType.Green),
                               new BoxDrawable (lastBox, LineDrawable.ColorType.Green));
                        }
                        var rows = boxList.GetRange (index + 1, j - index - 1);
                        var newRows = BreakIntoRows (rows);
                        if (newRows == null) {
                            continue;
                        }
                        var newColumns = BreakRowsIntoColumns (newRows);
                        if (newColumns == null) {
                            continue;
                        }
                        // A layout with a single column in its first row is not accepted; the next
                        // closer is tried.
                        if (newColumns.First ().Count () == 1) {
                            continue;
                        }

                        var lc = new CharacterBox ();
                        foreach (var box in firstBox) {
                            lc.Add (box);
                        }
                        var rc = new CharacterBox ();
                        foreach (var box in lastBox) {
                            rc.Add (box);
                        }
                        foreach (var row in newColumns) {
                            foreach (var column in row) {
                                foreach (var box in column) {
                                    // A single-component cell takes a copy of its component's
                                    // dictionary when that dictionary has entries; other cells are
                                    // recognized as a whole.
                                    if (box.Count () == 1) {
                                        box.First().DetectAndSetType (CharScale);
                                        if (box.First ().ProbabilityDictionary != null && box.First ().ProbabilityDictionary.Any ()) {
                                            box.ProbabilityDictionary = new Dictionary<string, double> (box.First ().ProbabilityDictionary);
                                        }
                                        else {
                                            RecEngine.MakeProbabilityDictionary (box, this);
                                        }
                                    }
                                    else {
                                        RecEngine.MakeProbabilityDictionary (box, this);
                                    }
                                }
                            }
                        }
                        var matrix = new MatrixBox (lc, rc, newColumns);
                        // Replaces opener through closer with the matrix; the break returns to the
                        // outer scan, which continues after it.
                        boxList.RemoveRange (index, j - index + 1);
                        boxList.Insert (index, matrix);
                        expr.SetBoxList (boxList);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// First pass: system equations are processed recursively, one-component CharacterBoxes are
        /// unwrapped, multi-component ones become a fraction or division when possible and
        /// otherwise a radical, with their parts processed recursively, and the remaining plain
        /// entries are recognized, an entry the recognizer splits being replaced by its pieces. A
        /// second pass merges neighbors the recognizer reads better as one character.
        /// </summary>
        private void ProccesFractionRadicalOCR (ExpressionBox expr, RecognitionEngine re) {
            List<Box> boxList = expr.GetBoxList ();
            for (var i = 0; i < boxList.Count; i++) {
                if (boxList[i] is SystemBox systemBox) {
                    foreach (var equation in systemBox.Equations) {
                        ProccesFractionRadicalOCR (equation, re);
                    }
                }
                // Unwrapping first lets the tests below treat a one-component group as a plain
                // component, so only multi-component groups are tried as fractions or radicals.
                if (boxList[i] is CharacterBox && ((CharacterBox)boxList[i]).Count () == 1) {
                    boxList[i] = ((CharacterBox)boxList[i]).First ();
                }

                if (boxList[i] is CharacterBox cBox) {
                    Box result = cBox.TryMakeFractionOrDivision (CharScale);
                    if (result != null) {
                        boxList[i] = result;
                        if (result is FractionBox fraction) {
                            if (Log != null) {
                                Log.Log ("Fraction", new BoxDrawable (fraction.GetLineBox (), LineDrawable.ColorType.Red),
                                   new BoxDrawable (fraction.Numerator, LineDrawable.ColorType.Green),
                                                       new BoxDrawable (fraction.Denominator, LineDrawable.ColorType.Green));
                            }
                            ProccesFractionRadicalOCR (fraction.Numerator, re);
                            ProccesFractionRadicalOCR (fraction.Denominator, re);
                        }
                    }
                    else {
                        RadicalBox radicalBox = cBox.TryMakeRadical (CharScale);
                        if (radicalBox != null) {
                            if (Log != null) {
                                OcrAction log = Log.Log ("Radical", new BoxDrawable (radicalBox.GetRadical (), LineDrawable.ColorType.Red), new BoxDrawable (radicalBox.Radicand, LineDrawable.ColorType.Green));
                                if (radicalBox.Index != null) {
                                    log.Drawables.Add (new BoxDrawable (radicalBox.Index, LineDrawable.ColorType.Green));
                                }
                            }
                            boxList[i] = radicalBox;
                            ProccesFractionRadicalOCR (radicalBox.Radicand, re);
                            ProccesFractionRadicalOCR (radicalBox.Index, re);
                        }
                    }
                }
                if (boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) {
                    var ocrResult = re.Ocr (boxList[i], this);
                    if (ocrResult.Count > 1) {
                        if (Log != null) {
                            //Partitioned a box into a few smaller boxes (since it contained adjacent chars that weren't just connected)
                            OcrAction log = Log.Log ("Split");
                            KeyValuePair<string, double> bestScore;
                            bestScore = boxList[i].ProbabilityDictionary.OrderByDescending (x => x.Value).First ();
                            log.Info.Add ("Start:" + bestScore.Key + ":" + bestScore.Value);
                            foreach (var box in ocrResult) {
                                log.Drawables.Add (new BoxDrawable (box, LineDrawable.ColorType.Green));
                                bestScore = box.ProbabilityDictionary.OrderByDescending (x => x.Value).First ();
                                log.Info.Add (bestScore.Key + ":" + bestScore.Value);
                            }
                            log.Drawables.Add (new BoxDrawable (boxList[i], LineDrawable.ColorType.Red));
                        }
                        boxList.RemoveAt (i);
                        boxList.InsertRange (i, ocrResult);
                        // Moves i to the last inserted piece, so the loop continues after them.
                        i = i + ocrResult.Count - 1;
                    }
                }
            }
            // i advances only when no merge happened, so a merged entry is tried again against its
            // new neighbor.
            for (var i = 0; i < boxList.Count - 1;) {
                //Special case, for the fourth iteration on the example page, that captures a ∫
                if (i < boxList.Count - 2 && boxList[i].IsDot () && 
                    boxList[i + 1] is ConnectedComponentBox && 
                    boxList[i + 2].IsDot ()) {
                    // On a three-way merge the three entries are replaced by one and the same
                    // index is examined again.
                    if (re.TryMerge (boxList[i], boxList[i+1], boxList[i+2], this) is Box bigger) {
                        //Merged some boxes together, this happens when we find characters that are really one character,
                        //but are mis-OCRd by the highest score in the probability dictionary
                        if (Log != null) {
                            OcrAction log = Log.Log("MergeIntegral");
                            KeyValuePair<string, double> bestScore;
                            bestScore = bigger.ProbabilityDictionary.OrderByDescending (x => x.Value).First ();
                            log.Info.Add("Result:" + bestScore.Key + ":" + bestScore.Value);
                            foreach (var box in boxList.Skip (i).Take (3)) {
                                log.Drawables.Add (new BoxDrawable (box, LineDrawable.ColorType.Green));
                                bestScore = box.ProbabilityDictionary.OrderByDescending (x => x.Value).First ();
                                log.Info.Add (bestScore.Key + ":" + bestScore.Value);
                            }
                            log.Drawables.Add (new BoxDrawable (bigger, LineDrawable.ColorType.Red));
                        }
                        boxList.RemoveAt (i);
                        boxList.RemoveAt (i);
                        boxList.RemoveAt (i);
                        boxList.Insert (i, bigger);
                        continue;
                    }
                }
                if ((boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) &&
                    (boxList[i + 1] is CharacterBox || boxList[i + 1] is ConnectedComponentBox) &&
                    !boxList[i].IsHorizontalLine () && !boxList[i + 1].IsHorizontalLine ()) {
                    // Within the first four positions, pairs involving a dot, comma or ) are left
                    // unmerged.
                    if (i < 4 && (boxList[i].IsDotOrComma () || boxList[i].BestString == ")" || boxList[i + 1].IsDotOrComma () || boxList[i + 1].BestString == ")")) {
                        i++;
                        continue;
                    }
                    if (re.TryMerge (boxList[i], boxList[i + 1], this) is Box bigger) {
                        //Merged some boxes together, this happens when we find characters that are really one character,
                        //but are mis-OCRd by the highest score in the probability dictionary
                        if (Log != null) {
                            OcrAction log = Log.Log ("Merge");
                            KeyValuePair<string, double> bestScore = bigger.ProbabilityDictionary.OrderByDescending (x => x.Value).First ();
                            log.Info.Add ("Result:" + bestScore.Key + ":" + bestScore.Value);
                            log.Drawables.Add (new BoxDrawable (bigger, LineDrawable.ColorType.Red));
                            foreach (var box in boxList.Skip (i).Take (2)) {
                                log.Drawables.Add (new BoxDrawable (box, LineDrawable.ColorType.Green));
                                bestScore = box.ProbabilityDictionary.OrderByDescending (x => x.Value).First ();
                                log.Info.Add (bestScore.Key + ":" + bestScore.Value);
                            }
                        }
                        boxList.RemoveAt (i);
                        boxList.RemoveAt (i);
                        boxList.Insert (i, bigger);
                        continue;
                    }
                    i++;
                    continue;
                }
                i++;
            }
            expr.SetBoxList (boxList);
            
        }

        /// <summary>
        /// For each entry read as ∫, following entries are split at the sign's vertical middle.
        /// Since y grows downward, Item1 parts and entries with Bottom above the middle go into
        /// lower, Item2 parts and entries with Top below it into upper. The first entry crossing
        /// the middle, or a CharacterBox that cannot be partitioned, ends the collection.
        /// </summary>
        private void ProcessDefiniteIntegrals (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();

            for (var i = 0; i < boxList.Count (); i++) {
                if (boxList[i].BestString == "∫") {
                    var pivot = (boxList[i].Top + boxList[i].Bottom) / 2;
                    var lower = new ExpressionBox ();
                    var upper = new ExpressionBox ();

                    var j = i + 1;
                    for (; j < boxList.Count; j++) {
                        if (boxList[j] is CharacterBox charBox) {
                            Tuple<HashSet<ConnectedComponentBox>, HashSet<ConnectedComponentBox>> partition = charBox.PartitionOnHorzLine (pivot);
                            if (partition == null)
                                break;
                            foreach (var cc in partition.Item1) {
                                lower.Add (cc);
                            }
                            foreach (var cc in partition.Item2) {
                                upper.Add (cc);
                            }
                        }
                        else if (boxList[j].Bottom < pivot) {
                            lower.AddBox (boxList[j]);
                        }
                        else if (boxList[j].Top > pivot) {
                            upper.AddBox (boxList[j]);
                        }
                        else { //Something crosses the horizontal line, so we don't have a DefiniteIntegral
                            break;
                        }
                    }
                    // j equal to i + 1 means nothing was collected, and the sign is left as it is.
                    if (j <= i + 1) continue;
                    ProccesFractionRadicalOCR (lower, RecEngine);
                    ProccesFractionRadicalOCR (upper, RecEngine);
                    if (Log != null) {
                        Log.Log ("DefiniteIntegral", new BoxDrawable (boxList[i], LineDrawable.ColorType.Green), new BoxDrawable (upper, LineDrawable.ColorType.Green),
                          new BoxDrawable (lower, LineDrawable.ColorType.Green));
                    }
                    var definteIntegral = new DefiniteIntegralBox (boxList[i], upper, lower);
                    // Removes the sign and its collected limits, i through j - 1, before inserting
                    // the combined box.
                    boxList.RemoveRange (i, j - i);
                    boxList.Insert (i, definteIntegral);
                }
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// First pass: a dot with entries on both sides becomes a center dot, with fixed
        /// probabilities 0.95 and 0.05 for a period, when either neighbor's Bottom lies more than
        /// CharScale / 5 below the dot's; with CharScale 30 that is more than 6 pixels.
        /// </summary>
        internal void ProccesExponents (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            for (var i = 1; i < boxList.Count - 1; i++) {
                if (boxList[i] is ConnectedComponentBox ccBox && ccBox.IsDot ()) {
                    if (boxList[i - 1].Bottom - boxList[i].Bottom > CharScale / 5 || boxList[i + 1].Bottom - boxList[i].Bottom > CharScale / 5) {
                        ccBox.Type = ConnectedComponentBox.CcType.CenterDot;
                        ccBox.BestString = "centerDot";
                        ccBox.ProbabilityDictionary = new Dictionary<string, double> { { "centerDot", 0.95 }, { ".", 0.05 } };
                    }
                }
            }
            // Second pass: containers are processed recursively, then each eligible entry is
            // scored against the next entry that is not a center dot, and the scores are stored
            // with boxList[i + 1] passed as the partner.
            for (var i = 0; i < boxList.Count; i++) {
                if (boxList[i] is SystemBox systemBox) {
                    foreach (var eq in systemBox.Equations) {
                        ProccesExponents (eq);
                    }
                }
                if (boxList[i] is FractionBox fraction) {
                    ProccesExponents (fraction.Numerator);
                    ProccesExponents (fraction.Denominator);
                }
                if (boxList[i] is RadicalBox radical) {
                    ProccesExponents (radical.Radicand);
                    ProccesExponents (radical.Index);
                }
                if (boxList[i] is DefiniteIntegralBox defIntegral) {
                    ProccesExponents (defIntegral.UpperLimitBox);
                    ProccesExponents (defIntegral.LowerLimitBox);
                }
                if (!boxList[i].IsHorizontalLine ()
                    && !(boxList[i] is SystemBox)
                    && !(boxList[i] is DefiniteIntegralBox)
                    && boxList[i].BestString != "="
                    && boxList[i].BestString != "∫"
                    && i + 1 < boxList.Count) {
                    var j = i + 1;
                    // Stops at the last entry even if it is a center dot.
                    while (boxList[j].IsCenterDot() && j+1 < boxList.Count) {
                        j++;
                    }
                    // score[1], score[2] and score[0] are passed to SetExponentProbabilities in
                    // that order.
                    var score = RecEngine.ExpoNet.GetExponentScores (boxList[i], boxList[i].BestString, boxList[j], boxList[j].BestString);
                    boxList[i].SetExponentProbabilities (boxList[i + 1], score[1], score[2], score[0]);
                    if (Log != null) {
                        OcrAction log = Log.Log ("Exponents", new BoxDrawable (boxList[i], LineDrawable.ColorType.Green), new BoxDrawable(boxList[j],LineDrawable.ColorType.Green));
                        log.Info.AddRange (new[]{ boxList[i].BestString, boxList[j].BestString,
                        "NoExp:" + boxList[i].GetNoExpProbability(boxList[i+1]),
                        "StartExp:" + boxList[i].GetStartExpProbability(boxList[i+1]),
                        "EndExp:" + boxList[i].GetEndExpProbability(boxList[i+1])
                        });
                        var cap = boxList[i].FindCapLine (boxList[i].BestString);
                        var bot = boxList[i].FindBaseline (boxList[i].BestString);
                        log.Drawables.Add (new LineDrawable (new Point (boxList[i].Left, cap), new Point (boxList[i].Right, cap), LineDrawable.ColorType.Red));
                        log.Drawables.Add (new LineDrawable (new Point (boxList[i].Left, bot), new Point (boxList[i].Right, bot), LineDrawable.ColorType.Blue));
                        cap = boxList[j].FindCapLine(boxList[j].BestString);
                        bot = boxList[j].FindBaseline(boxList[j].BestString);
                        log.Drawables.Add(new LineDrawable(new Point(boxList[j].Left, cap), new Point(boxList[j].Right, cap), LineDrawable.ColorType.Red));
                        log.Drawables.Add(new LineDrawable(new Point(boxList[j].Left, bot), new Point(boxList[j].Right, bot), LineDrawable.ColorType.Blue));
                    }
                }
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// Really just makes each expression box to the left of a character that looks like an l, 1, |, et cetera, where the
        /// expression box is the tallest within the string contained within character box, or is located significantly upper than the other characters
        /// contained.  Such a candidate for a log/ln might look like : log_4(8) = 3, ln(3) might not meet this criteria, whereas
        /// ln_2((3y \sqrt[2]x)/3) also would.
        /// </summary>
        private void ProcessLogs (ExpressionBox expr) {
            // A candidate needs at least one entry after the three examined. Each of the three
            // contributes the sum of its probabilities over its row of LogCandidatesSequence, and
            // the product must exceed 0.1; 0.6, 0.5 and 0.4 give 0.12. A container at any of the
            // three positions gives a score of 0.
            var boxList = expr.GetBoxList ();
            var updatedBoxList = new List<Box> ();
            for (var i = 0; i < boxList.Count; i++) {
                if (boxList[i] is SystemBox systemBox) {
                    foreach (var eq in systemBox.Equations) {
                        ProcessLogs (eq);
                    }
                    updatedBoxList.Clear ();
                }
                else if (boxList[i] is FractionBox fraction) {
                    ProcessLogs (fraction.Numerator);
                    ProcessLogs (fraction.Denominator);
                    updatedBoxList.Clear ();
                }
                else if (boxList[i] is RadicalBox radical) {
                    ProcessLogs (radical.Radicand);
                    updatedBoxList.Clear ();
                }
                else if (i + LogCandidatesSequence.Length < boxList.Count) {
                    var score = 1.0;
                    int j;
                    for (j = 0; j < LogCandidatesSequence.Length; j++) {
                        var box = boxList[i + j];
                        if (box is SystemBox || box is FractionBox || box is RadicalBox) {
                            score = 0;
                            break;
                        }
                        double val;
                        double subscore = 0;
                        foreach(var candidate in LogCandidatesSequence[j]) {
                            box.ProbabilityDictionary.TryGetValue (candidate, out val);
                            subscore += val;
                        }
                        score *= subscore;
                    }

                    if (score > 0.1) {
                        if (Log != null) {
                            Log.Log ("ProcessLogs", new BoxDrawable (boxList[i], LineDrawable.ColorType.Green),
                                                    new BoxDrawable (boxList[i + 1], LineDrawable.ColorType.Green),
                                                    new BoxDrawable (boxList[i + 2], LineDrawable.ColorType.Green));
                        }
                        var foundLogs = new[] { boxList[i], boxList[i + 1], boxList[i + 2] };
                        var subEx = new ExpressionBox ();
                        // j is 3 here. Following entries whose Top is more than CharScale / 10
                        // below the g's Top are taken as the subscript, stopping at a fraction, a
                        // radical or the first entry not that low.
                        for (; i + j < boxList.Count; j++) {
                            if (boxList[i + j].Top <= foundLogs[2].Top + CharScale / 10 ||
                              boxList[i + j] is FractionBox || boxList[i + j] is RadicalBox) {
                                break;
                            }
                            subEx.AddBox (boxList[i + j]);
                        }
                        // The three entries are forced to l, o and g and replaced together with
                        // the subscript by one LogBox when one of them already reads as its letter
                        // or a subscript was found.
                        if (foundLogs[0].BestString == "l" || foundLogs[1].BestString == "o" || foundLogs[2].BestString == "g" || subEx.Any()) {
                            //Forcing the OCR to make these characters
                            foundLogs[0].ForceCharacter ("l");
                            foundLogs[1].ForceCharacter ("o");
                            foundLogs[2].ForceCharacter ("g");
                            var newLog = new LogBox (foundLogs, subEx);
                            // Removes the three letters and the subscript entries.
                            boxList.RemoveRange (i, j);
                            boxList.Insert (i, newLog);
                        }
                    }
                }
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// Entries without probabilities are recognized first, or, for container boxes, given a
        /// single empty label at 1.0. Each dictionary is then cut to its most likely labels up to a
        /// total of 0.95, and every label pair is classified by where b's cap line and baseline lie
        /// relative to a's, measured in CharScale units, with the pair's probability product added
        /// to that class.
        /// </summary>
        public Dictionary<PositionClass, Double> GetPositionClassProbabilities (Box a, Box b) {
            if (a.ProbabilityDictionary == null || !a.ProbabilityDictionary.Any ()) {
                if (a is ConnectedComponentBox || a is CharacterBox)
                    RecEngine.MakeProbabilityDictionary (a, this);
                else
                    a.ProbabilityDictionary = new Dictionary<string, double> () { { "", 1.0 } };
            }
            if (b.ProbabilityDictionary == null || !b.ProbabilityDictionary.Any ()) {
                if (b is ConnectedComponentBox || b is CharacterBox)
                    RecEngine.MakeProbabilityDictionary (b, this);
                else
                    b.ProbabilityDictionary = new Dictionary<string, double> () { { "", 1.0 } };
            }

            var scoreDict = new Dictionary<PositionClass, double> () { { PositionClass.Normal, 0.0 }, { PositionClass.StartExp, 0 }, { PositionClass.EndExp, 0 } };
            var bestA = new Dictionary<string, double> ();
            foreach (var kvp in a.ProbabilityDictionary.OrderByDescending (x => x.Value)) {
                // Example: 0.6, 0.3, 0.1 keeps 0.6 and 0.3, then gives the third label 0.95 - 0.9
                // = 0.05 and stops.
                if (bestA.Values.Sum () + kvp.Value < .95) {
                    bestA[kvp.Key] = kvp.Value;
                }
                else {
                    bestA[kvp.Key] = .95 - bestA.Values.Sum ();
                    break;
                }
            }
            var bestB = new Dictionary<string, double> ();
            foreach (var kvp in b.ProbabilityDictionary.OrderByDescending (x => x.Value)) {
                if (bestB.Values.Sum () + kvp.Value < .95) {
                    bestB[kvp.Key] = kvp.Value;
                }
                else {
                    bestB[kvp.Key] = .95 - bestB.Values.Sum ();
                    break;
                }
            }

            foreach (var labelA in bestA.Keys) {
                foreach (var labelB in bestB.Keys) {
                    var score = bestA[labelA] * bestB[labelB];
                    // Positive capDiff means b's cap line is lower on the page than a's.
                    var capDiff = ((double) GetCaplineForBox (b, labelB) - GetCaplineForBox (a, labelA)) / CharScale;
                    // A letter followed by a letter or digit whose cap line is more than half
                    // CharScale lower counts as Normal.
                    if (labelA.Count () == 1 && char.IsLetter (labelA.First ()) && labelB.Count () == 1 && char.IsLetterOrDigit (labelB.First ()) && capDiff > .5) {
                        scoreDict[PositionClass.Normal] += score;
                    }
                    else {
                        var baseDiff = ((double) GetBaselineForBox (b, labelB) - GetBaselineForBox (a, labelA)) / CharScale;
                        // b lower at both lines, the baseline by at least 0.4 CharScale, counts as
                        // the end of an exponent unless a's label is in NotEndExp.
                        if (capDiff > 0 && baseDiff >= .4 && !NotEndExp.Contains (labelA)) {
                            scoreDict[PositionClass.EndExp] += score;
                        }
                        else {
                            var aHeight = GetBaselineForBox (a, labelA) - GetCaplineForBox (a, labelA);
                            // Horizontal gap from a to b in units of a's label height.
                            var lr = (double) (b.Left - a.Right) / aHeight; //horizontal distance between components
                            // b higher at both lines: close, allowed pairs start an exponent,
                            // while a letter or digit followed after 0.4 heights or more by
                            // something over 0.3 CharScale higher stays Normal. Example: CharScale
                            // 20, an x with cap 100 and baseline 120, then a 2 with cap 88 and
                            // baseline 102, 3 pixels away: capDiff -0.6, baseDiff -0.9, lr 0.15,
                            // so StartExp.
                            if (capDiff < 0 && baseDiff < -.1) {
                                if (labelA.Count () == 1 && char.IsLetterOrDigit (labelA.First ()) && lr >= .4 && capDiff < -.3) {
                                    scoreDict[PositionClass.Normal] += score;
                                }
                                else if (!NotExpParent.Contains (labelA) && !NotStartExp.Contains (labelB) && lr < .4) {
                                    scoreDict[PositionClass.StartExp] += score;
                                }
                                else {
                                    scoreDict[PositionClass.Normal] += score;
                                }
                            }
                            else {
                                scoreDict[PositionClass.Normal] += score;
                            }
                        }
                    }
                }
            }
            scoreDict[PositionClass.Normal] /= .95; //Divides every element by .95, turning this into a weighted average.
            scoreDict[PositionClass.StartExp] /= .95; //.95 is the ceiling that we give things to search until (did the brute force algorithm search up to 95%+ for efficiency purposes)
            scoreDict[PositionClass.EndExp] /= .95;
            return scoreDict;
        }

        /// <summary>
        /// Containers resolve recursively: an ExpressionBox or LogBox takes the upper median of its
        /// children's baselines, a fraction the mean of numerator and denominator, a system the
        /// mean over its equations, a radical its radicand and a definite integral its sign. label
        /// applies only at the top level; children use their own BestString.
        /// </summary>
        internal int GetBaselineForBox(Box b, string label = null) {
            if (b is ExpressionBox) {
                var l = new List<int>();
                foreach (var box in ((ExpressionBox)b).GetBoxes()) {
                    var val = GetBaselineForBox(box);
                    l.Add(val);
                }
                l.Sort();
                return l[l.Count / 2];
            }
            if (b is FractionBox) {
                return (GetBaselineForBox(((FractionBox) b).Numerator) +
                        GetBaselineForBox(((FractionBox) b).Denominator)) / 2;
            }
            if (b is RadicalBox) {
                return GetBaselineForBox(((RadicalBox) b).Radicand);
            }
            if (b is SystemBox) {
                var sum = 0;
                foreach (var eq in ((SystemBox) b).Equations) {
                    sum += GetBaselineForBox(eq);
                }
                return sum / ((SystemBox) b).Equations.Count;
            }
            if (b is LogBox) {
                var l = new List<int>();
                foreach (var box in ((LogBox) b).LogBoxes) {
                    var val = GetBaselineForBox(box);
                    l.Add(val);
                }
                l.Sort();
                return l[l.Count / 2];
            }
            if (b is DefiniteIntegralBox) {
                return GetBaselineForBox(((DefiniteIntegralBox) b).IntegralSign);
            }
            return b.FindBaseline(label ?? b.BestString);
        }

        /// <summary>
        /// Same recursion as GetBaselineForBox, applied to cap lines.
        /// </summary>
        internal int GetCaplineForBox(Box b, string label = null) {
            if (b is ExpressionBox) {
                var l = new List<int>();
                foreach (var box in ((ExpressionBox)b).GetBoxes()) {
                    var val = GetCaplineForBox(box);
                    l.Add(val);
                }
                l.Sort();
                return l[l.Count / 2];
            }
            if (b is FractionBox) {
                return (GetCaplineForBox(((FractionBox)b).Numerator) +
                        GetCaplineForBox(((FractionBox)b).Denominator)) / 2;
            }
            if (b is RadicalBox) {
                return GetCaplineForBox(((RadicalBox)b).Radicand);
            }
            if (b is SystemBox) {
                var sum = 0;
                foreach (var eq in ((SystemBox)b).Equations) {
                    sum += GetCaplineForBox(eq);
                }
                return sum / ((SystemBox)b).Equations.Count;
            }
            if (b is LogBox) {
                var l = new List<int>();
                foreach (var box in ((LogBox)b).LogBoxes) {
                    var val = GetCaplineForBox(box);
                    l.Add(val);
                }
                l.Sort();
                return l[l.Count / 2];
            }
            if (b is DefiniteIntegralBox) {
                return GetCaplineForBox(((DefiniteIntegralBox)b).IntegralSign);
            }
            return b.FindCapLine(label ?? b.BestString);
        }

        /// <summary>
        /// Plain entries keep a comma reading only if they are neither first nor last, shorter than
        /// CharScale, and their Top is not above either neighbor's Top. Example: CharScale 30, a 12
        /// pixel tall entry with Top 215 between neighbors with tops 195 and 200 keeps it.
        /// Containers are handled recursively and are not checked themselves.
        /// </summary>
        private void ProcessCommas (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            for (var i = 0; i < boxList.Count; i++) {
                if (boxList[i] is SystemBox systemBox) {
                    foreach (var eq in systemBox.Equations) {
                        ProcessCommas (eq);
                    }
                }
                else if (boxList[i] is FractionBox fraction) {
                    ProcessCommas (fraction.Numerator);
                    ProcessCommas (fraction.Denominator);
                }
                else if (boxList[i] is RadicalBox radical) {
                    ProcessCommas (radical.Index);
                    ProcessCommas (radical.Radicand);
                }
                else {
                    if (i == 0 || i == boxList.Count - 1) {
                        MakeNotComma (boxList[i]);
                        continue;
                    }
                    if (boxList[i].Height () >= CharScale) {
                        MakeNotComma (boxList[i]);
                    }
                    if (boxList[i].Top < boxList[i - 1].Top
                        || boxList[i].Top < boxList[i + 1].Top) {
                        MakeNotComma (boxList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the comma probability to 0 and rescales the rest to sum to 1: comma 0.5, 2 at 0.3
        /// and 7 at 0.2 become 0, 0.6 and 0.4. BestString is re-picked only when it was the comma.
        /// </summary>
        private void MakeNotComma (Box b) {
            if (Log != null)
                Log.Log ("MakeNotComma", new BoxDrawable (b, LineDrawable.ColorType.Green));
            if (b.ProbabilityDictionary.ContainsKey (",")) {
                b.ProbabilityDictionary[","] = 0;
                var keys = b.ProbabilityDictionary.Keys.ToList ();
                var sum = 0.0;
                foreach (var key in keys) {
                    sum += b.ProbabilityDictionary[key];
                }
                foreach (var key in keys) {
                    b.ProbabilityDictionary[key] /= sum;
                }
            }
            if (b.BestString == ",") b.BestString = b.ProbabilityDictionary.OrderByDescending (x => x.Value).First ().Key;
        }

        /// <summary>
        /// After recursing into containers, a fraction absorbs each FractionBox directly after it
        /// through MergeWith, and each absorbed box is removed, so three fractions in a row become
        /// one.
        /// </summary>
        private void CombineAdjacentFractions (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            for (var i = 0; i < boxList.Count; i++) {
                if (boxList[i] is SystemBox systemBox) {
                    foreach (var eq in systemBox.Equations) {
                        CombineAdjacentFractions (eq);
                    }
                }
                if (boxList[i] is FractionBox fraction) {
                    CombineAdjacentFractions (fraction.Numerator);
                    CombineAdjacentFractions (fraction.Denominator);
                }
                if (boxList[i] is RadicalBox radical) {
                    CombineAdjacentFractions (radical.Radicand);
                    CombineAdjacentFractions (radical.Index);
                }
                if (boxList[i] is FractionBox) {
                    var fBox = boxList[i] as FractionBox;
                    while (i < boxList.Count - 1) {
                        if (!(boxList[i + 1] is FractionBox)) break;
                        if (Log != null)
                            Log.Log ("CombineAdjacentFractions", new BoxDrawable (fBox, LineDrawable.ColorType.Green),
                              new BoxDrawable (boxList[i + 1], LineDrawable.ColorType.Green));
                        fBox.MergeWith (boxList[i + 1] as FractionBox);
                        boxList.RemoveAt (i + 1);
                    }
                }
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// Two adjacent plain entries, each with digit probability over 0.95 and more than
        /// CharScale apart, are taken as a boundary between problems. Example: CharScale 25 on a
        /// 1000 wide view, a 3 ending at 520 and a 7 starting at 560: the gap is 40, its midpoint
        /// 540 is right of 500, so entries from the 7 on are removed; a midpoint left of center
        /// removes everything up to the 3 and the scan resumes near the new start.
        /// </summary>
        private void TrimOtherProblems (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            var half = Width / 2;
            for (var i = 0; i < boxList.Count () - 1; i++) {
                var bigger = boxList[i];
                var smaller = boxList[i + 1];
                if (!(bigger is ConnectedComponentBox) && !(bigger is CharacterBox) ||
                   !(smaller is ConnectedComponentBox) && !(smaller is CharacterBox))
                    continue;
                if (bigger.ProbDigit () > 0.95 && smaller.ProbDigit () > 0.95 && smaller.Left - bigger.Right > CharScale) {
                    if ((bigger.Right + smaller.Left) / 2 > half) {
                        if (Log != null)
                            Log.Log ("TrimOtherProblems", new BoxDrawable (bigger, LineDrawable.ColorType.Green), new BoxDrawable (smaller, LineDrawable.ColorType.Red));
                        boxList.RemoveRange (i + 1, boxList.Count () - (i + 1));
                    }
                    else {
                        if (Log != null)
                            Log.Log ("TrimOtherProblems", new BoxDrawable (bigger, LineDrawable.ColorType.Red), new BoxDrawable (smaller, LineDrawable.ColorType.Green));
                        boxList.RemoveRange (0, i + 1);
                        i = 0;
                    }
                }
            }
            expr.SetBoxList (boxList);
        }

        private void RemoveProblemLabel (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            var i = 0;
            var toRemove = false;
            var badLeftParenAlready = false;
            var testedDot = false;
            var dotIndex = -1;
            var testedLeftParen = false;
            var leftParenIndex = -1;
            for (; i <= 4 && i < boxList.Count - 1 && !toRemove; i++) { // Just to limit the damage
                if (boxList[i].IsDot () || boxList[i].OrderByDescending (x => x.Area ()).First ().IsDot ()) {// Whoa! We have a dot! Be careful.
                    if (boxList[i + 1] is FractionBox || boxList[i + 1] is RadicalBox || boxList[i+1].IsHorizontalLine() || boxList[i+1].Left - boxList[i].Right > CharScale / 4) {
                        toRemove = true;
                    }
                }
                // Its a comma but not present in period, must be a problem label
                if (boxList[i].BestString == ",") {
                    if (boxList[i + 1].Left - boxList[i].Right > CharScale / 4) {
                        testedDot = true;
                        dotIndex = i;
                    }
                }
                if (!(boxList[i] is ConnectedComponentBox) && !(boxList[i] is CharacterBox) || boxList[i].ProbabilityDictionary == null) break;
                double val;
                if (boxList[i].ProbabilityDictionary.TryGetValue (")", out val) && val > 0.75) {
                    if (!badLeftParenAlready) {
                        toRemove = true;
                    }
                    else if (leftParenIndex == 0) {
                        NeighborTable neighborTable = GetNeighborTable ();
                        if (neighborTable != null) {
                            var forwardBestStr = boxList[i + 1].BestString;
                            if (boxList[i + 1].IsHorizontalLine ()) {
                                if (i + 2 < boxList.Count) {
                                    var distTwo = boxList[i + 1].Left - boxList[i].Right;
                                    var distThree = boxList[i + 2].Left - boxList[i + 1].Right;
                                    if (distTwo > 2 * distThree) {
                                        toRemove = true;
                                    }
                                }
                            }
                            else if (boxList[i + 1] is FractionBox || boxList[i + 1] is RadicalBox) {
                                if (boxList[i + 1].Left - boxList[i].Right > CharScale / 4) {
                                    toRemove = true;
                                }
                            }
                            else if(!(forwardBestStr == "")){
                                var directProb = neighborTable.GetProbFor (")", NeighborTable.Context.Layout.Unknown, NeighborTable.Context.Spacing.Unknown, forwardBestStr);
                                var viaExponentProb = neighborTable.GetProbFor (")", NeighborTable.Context.Layout.Unknown, NeighborTable.Context.Spacing.Unknown, "startExp")*
                                         neighborTable.GetProbFor ("startExp", NeighborTable.Context.Layout.Unknown, NeighborTable.Context.Spacing.Unknown, forwardBestStr);
                                if (Math.Max(viaExponentProb,directProb) < .01) {
                                    toRemove = true;
                                }
                                if (forwardBestStr == "(" || forwardBestStr == "[") {
                                    if (boxList[i + 1].Left - boxList[i].Right > CharScale / 2) {
                                        toRemove = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (!badLeftParenAlready && boxList[i].ProbabilityDictionary.TryGetValue ("(", out val) && val > 0.75) {
                    badLeftParenAlready = true;
                    leftParenIndex = i;
                }
            }
            if (testedDot && !toRemove) {
                i = dotIndex + 1;
                toRemove = true;
            }
            if (toRemove) {
                if (Log != null) {
                    OcrAction log = Log.Log ("RemoveProblemLabel");
                    for (var j = 0; j < i; j++) {
                        log.Drawables.Add (new BoxDrawable (boxList[j], LineDrawable.ColorType.Red));
                    }
                }
                for (var j = 0; j < i; j++) {
                    boxList.RemoveAt (0);
                }
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// Looks only at the front of a list of at least three entries. A dot followed by a thin
        /// stroke (Ratio below 0.25) makes a top dot, and a thin stroke followed by a dot makes a
        /// bottom dot, when the Euclidean distance computed from their edges is under CharScale /
        /// 4, which is 10 pixels for CharScale 40. The two or three leading entries found this way
        /// merge into one recognized CharacterBox at the front.
        /// </summary>
        private void MergeBrokenIntegralSign (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            if (boxList.Count () >= 3) {
                var topDotPresent = false;
                if (boxList[0].IsDot () && boxList[1].Ratio () < 0.25) {
                    Box topDot = boxList[0];
                    Box stroke = boxList[1];
                    var dist = Math.Sqrt (Math.Pow (stroke.Left - topDot.Right, 2) + Math.Pow (topDot.Top - stroke.Bottom, 2));
                    if (dist < CharScale / 4.0) {
                        topDotPresent = true;
                    }
                }
                var modifier = topDotPresent ? 1 : 0;
                var botDotPresent = false;
                if (boxList[modifier + 0].Ratio () < 0.25 && boxList[modifier + 1].IsDot ()) {
                    Box stroke = boxList[modifier + 0];
                    Box bottomDot = boxList[modifier + 1];
                    var dist = Math.Sqrt (Math.Pow (bottomDot.Left - stroke.Right, 2) + Math.Pow (stroke.Top - bottomDot.Bottom, 2));
                    if (dist < CharScale / 4.0) {
                        botDotPresent = true;
                    }
                }

                var iterate = 0;
                if (topDotPresent && botDotPresent) iterate = 3;
                else if (topDotPresent ^ botDotPresent) iterate = 2;

                var newBox = new CharacterBox ();
                for (var i = 0; i < iterate; i++) {
                    foreach (var cc in boxList[0]) {
                        newBox.Add (cc);
                    }
                    boxList.RemoveAt (0);
                }

                if (newBox.Any()) {
                    RecEngine.MakeProbabilityDictionary (newBox, this);
                    boxList.Insert (0, newBox);
                }
                expr.SetBoxList (boxList);
            }
        }

        /// <summary>
        /// For a multi-component CharacterBox, growing prefixes of its components, in enumeration
        /// order, are scored as ∫, and the prefix with the highest score above 0.9 is kept; the
        /// full set of components is not among the prefixes. Example: with three components, a
        /// one-component prefix at 0.5 and a two-component prefix at 0.95 give j = 2. The prefix
        /// goes into lower and the rest into fullOne, each recognized separately and spliced in
        /// place.
        /// </summary>
        private void SplitLowerLimitFromIntegralSign (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            for (var index = 0; index < boxList.Count; index++) {
                if (boxList[index] is CharacterBox currBox) {
                    var cList = currBox.ToList ();
                    if (cList.Count > 1) {
                        int j = 0;
                        var val = 0.9;
                        var testInt = new CharacterBox ();
                        for (var i = 1; i < cList.Count; i++) {
                            testInt.Add (cList[i - 1]);
                            double newVal = 0;
                            RecEngine.MakeProbabilityDictionary (testInt, this);
                            testInt.ProbabilityDictionary.TryGetValue ("∫", out newVal);
                            if (newVal > val) {
                                val = newVal;
                                j = i;
                            }
                        }
                        if (j > 0) {
                            var lower = new ExpressionBox ();
                            var fullOne = new ExpressionBox ();

                            OcrAction logDo = null;
                            if (Log != null) {
                                logDo = Log.Log ("SplitLowerLimitFromIntegral");
                            }

                            for (var i = 0; i < cList.Count; i++) {
                                if (i < j) {
                                    if (logDo != null)
                                        logDo.Drawables.Add (new BoxDrawable (cList[i], LineDrawable.ColorType.Green));
                                    lower.Add (cList[i]);
                                }
                                else {
                                    if (logDo != null)
                                        logDo.Drawables.Add (new BoxDrawable (cList[i], LineDrawable.ColorType.Red));
                                    fullOne.Add (cList[i]);
                                }
                            }
                            ProccesFractionRadicalOCR (lower, RecEngine);
                            ProccesFractionRadicalOCR (fullOne, RecEngine);

                            var half = fullOne.GetBoxList ();
                            var lowerArr = lower.GetBoxList ();

                            boxList.RemoveAt (index);
                            boxList.InsertRange (index, half);
                            // Inserted at the same index after half, so the lowerArr entries end
                            // up ahead of it.
                            boxList.InsertRange (index, lowerArr);
                            index += (half.Count + lowerArr.Count) - 1;
                        }
                    }
                }
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// With at least three entries, when the first is a plain box taller than CharScale, the
        /// second-to-last reads d, and the last is a plain box starting within CharScale / 8 of the
        /// d, the first entry's ∫ probability is doubled and the dictionary renormalized: 0.3 with
        /// 0.7 elsewhere becomes 0.6 / 1.3, about 0.46.
        /// </summary>
        private void IntegralContext (ExpressionBox expr) {
            var boxList = expr.GetBoxList ();
            if (boxList.Count () >= 3) {
                if (boxList[0] is CharacterBox || boxList[0] is ConnectedComponentBox) {
                    if (boxList[0].Height () > CharScale) {
                        if ((boxList[boxList.Count () - 2] is CharacterBox || boxList[boxList.Count () - 2] is ConnectedComponentBox) &&
                           boxList[boxList.Count () - 2].BestString == "d") {
                            if ((boxList[boxList.Count () - 1] is CharacterBox || boxList[boxList.Count () - 1] is ConnectedComponentBox) &&
                              boxList[boxList.Count () - 1].Left - boxList[boxList.Count () - 2].Right <= CharScale / 8) {
                                if (boxList[0].ProbabilityDictionary != null && boxList[0].ProbabilityDictionary.ContainsKey ("∫")) {
                                    if (Log != null)
                                        Log.Log ("IntegralContext", new BoxDrawable (boxList[0], LineDrawable.ColorType.Green));
                                    boxList[0].ProbabilityDictionary["∫"] *= 2;
                                    var sum = boxList[0].ProbabilityDictionary.Sum (kvp => kvp.Value);
                                    foreach (var key in boxList[0].ProbabilityDictionary.Keys.ToList ()) {
                                        boxList[0].ProbabilityDictionary[key] /= sum;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void FindWords (ExpressionBox expr) {
            var pixelThreshold = CharScale / 4;
            var boxList = expr.GetBoxList ();
            var accumulator = new List<Box> ();
            for (var i = 0; i < boxList.Count; i++) {
                var norEdge = i == boxList.Count - 1;
                var norScore = norEdge ? 1 : boxList[i].GetNoExpProbability (boxList[i + 1]);
                var expScore = i == 0 ? 0 : boxList[i - 1].GetStartExpProbability (boxList[i]);
                if (accumulator.Any ()) {
                    if (boxList[i].Left - boxList[i - 1].Right > pixelThreshold) {
                        var newWord = new WordBox (accumulator.ToArray ());

                        if (Log != null)
                            Log.Log ("FindWords", new BoxDrawable (newWord, LineDrawable.ColorType.Red));

                        i -= accumulator.Count;
                        boxList.RemoveRange (i, accumulator.Count);
                        boxList.Insert (i, newWord);
                        accumulator = new List<Box> ();
                    }
                    else if ((boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) && boxList[i].ProbNonLetter () < 0.9 && norScore > 0.5) {
                        accumulator.Add (boxList[i]);
                    }
                    else {
                        accumulator = new List<Box> ();
                    }
                }
                else {
                    if ((boxList[i] is CharacterBox || boxList[i] is ConnectedComponentBox) && boxList[i].ProbNonLetter () < 0.9 && norScore > 0.5) {
                        if (i == 0 || boxList[i].Left - boxList[i - 1].Right > pixelThreshold && expScore < 0.5) {
                            accumulator.Add (boxList[i]);
                        }
                    }
                }
            }
            if (accumulator.Any ()) {
                var newWord = new WordBox (accumulator.ToArray ());

                if (Log != null)
                    Log.Log ("FindWordsEnd", new BoxDrawable (newWord, LineDrawable.ColorType.Red));

                boxList.RemoveRange (boxList.Count - accumulator.Count, accumulator.Count);
                boxList.Add (newWord);
            }
            expr.SetBoxList (boxList);
        }

        /// <summary>
        /// Immutable pixel coordinate used as a hash-set key; equality is the default
        /// field-by-field comparison of value types.
        /// </summary>
        public struct Point {
            public readonly int X;
            public readonly int Y;

            public Point (int x, int y) {
                X = x;
                Y = y;
            }

            /// <summary>
            /// Mixes X shifted left by two with Y: (3, 5) hashes to 12 ^ 5 = 9.
            /// </summary>
            public override int GetHashCode () {
                return X << 2 ^ Y;
            }
        }

        /// <summary>
        /// A run of empty pixel rows in one box's row of BreakIntoRows's occupancy matrix. index is
        /// the box position, top and bottom are inclusive offsets from the topmost box's Top, and
        /// prevNeighbors are the previous box's gaps that overlap it.
        /// </summary>
        private class Gap {
            public int index;
            public int top;
            public int bottom;
            public List<Gap> prevNeighbors;
        }

        /// <summary>
        /// Visited pixels for one search plus the expression it builds. Visited points are kept as
        /// a list of sets added whole, so CopyVisitedFrom shares the other instance's sets without
        /// copying their points, and IsVisited checks the sets one by one.
        /// </summary>
        public class LabeledComponents {
            private readonly List<HashSet<Point>> _visited;
            private readonly ExpressionBox _expression;

            public LabeledComponents () {
                _visited = new List<HashSet<Point>> ();
                _expression = new ExpressionBox ();
            }

            public void MarkAsVisited (HashSet<Point> points) {
                _visited.Add (points);
            }

            public void CopyVisitedFrom (LabeledComponents other) {
                foreach (var points in other._visited) {
                    _visited.Add (points);
                }
            }

            /// <summary>
            /// The base class accepts every component; the return value lets a subclass refuse one.
            /// </summary>
            public virtual bool AddToExpression (ConnectedComponentBox ccBox) {
                _expression.Add (ccBox);
                return true;
            }

            public bool IsVisited (Point p) {
                return _visited.Any (set => set.Contains (p));
            }

            public ExpressionBox GetExpressionBox () {
                return _expression;
            }
        }

        /// <summary>
        /// Refuses components its predicate rejects and remembers that a refusal happened.
        /// ProccesBox stops its queue at the first refusal, and FindContainingSystem discards the
        /// candidate line when AnyRejected is true.
        /// </summary>
        public class GuardedLabeledComponents : LabeledComponents {
            private readonly Func<ConnectedComponentBox, bool> _guardFunc;
            private bool _anyRejected;

            public GuardedLabeledComponents (Func<ConnectedComponentBox, bool> guardFunc) {
                _guardFunc = guardFunc;
                _anyRejected = false;
            }

            public override bool AddToExpression (ConnectedComponentBox ccBox) {
                if (!_guardFunc (ccBox)) {
                    _anyRejected = true;
                    return false;
                }
                return base.AddToExpression (ccBox);
            }

            public bool AnyRejected () {
                return _anyRejected;
            }
        }

        /// <summary>
        /// One queued step of ProccesBox: the component to add, the component it was reached from
        /// (null for the seed), and the directions it may still sweep; the seed sweeps both ways,
        /// later tasks one way.
        /// </summary>
        private class ProcessBoxTask {
            public ConnectedComponentBox prevBox;
            public ConnectedComponentBox currBox;
            public bool sweepLeft;
            public bool sweepRight;

            public ProcessBoxTask (ConnectedComponentBox prevBox, ConnectedComponentBox currBox, bool sweepLeft, bool sweepRight) {
                this.prevBox = prevBox;
                this.currBox = currBox;
                this.sweepLeft = sweepLeft;
                this.sweepRight = sweepRight;
            }
        }
    }
}
