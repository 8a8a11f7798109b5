/*
 * Animates twelve horizontal ribbons on a WPF canvas as plucked strings, driven by Kinect zone
 * counters. Each ribbon has an A and a B guide of 11 knots. UpdateSprite eases the shape from A to
 * B over guideDuration ticks, fits a smooth Bezier curve through the eased knots with
 * GetCurveControlPoints, and sets the ribbon's opacity from how far its knots sit from the
 * baseline startY. When a zone's counter is 3 or more on an even tick and its string is idle,
 * makeBTS writes an impulse into that string's B guide. At each cycle end the old B becomes A and
 * makeNextBTS derives a damped, mirrored B, releasing the string once its motion sum drops below
 * 200; ClearCanvas flattens everything and detaches the paths.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace PelvaTix
{
    /// <summary>
    /// A SpriteBehavior that owns twelve Path elements and their guide lists. Per-string state
    /// lives in parallel fields suffixed 2, 2b, 3, 4, 4b, 4c, 5 to 8 and 8b, and the unsuffixed set
    /// serves string 1.
    /// </summary>
    class BezTweenStringBehavior : SpriteBehavior
    {
        /// <summary>
        /// Ratio of upForce to downForce, 950 / 140 ≈ 6.786, set in the constructor. makeBTS
        /// divides the downward neighbour offsets by it. makeNextBTS uses it to shrink a raised
        /// knot's rebound (divided by ratioF × 30.6 ≈ 207.6) and to amplify a lowered knot's rise
        /// (multiplied by ratioF × 0.9 ≈ 6.107).
        /// </summary>
        private Double ratioF;
        /// <summary>
        /// Busy flag for string 1. It is set when UpdateSprite injects an impulse into ppGuide2 and
        /// cleared by makeNextBTS once that string's motion sum falls below 200, so a zone held
        /// active cannot re-strike the string on every even tick.
        /// </summary>
        private Boolean isWave;
        /// <summary>
        /// Swaps with nextGuide each time a guide cycle ends in UpdateSprite, so the pair
        /// alternates between 0 and 1.
        /// </summary>
        private Int32 currentGuide;
        /// <summary>
        /// Start shape (A guide) of string 1's tween: 11 knots that receive a copy of the previous
        /// B guide at the end of each cycle.
        /// </summary>
        private List<Point> ppGuide1;
        /// <summary>
        /// Target shape (B guide) of string 1's tween. makeBTS writes impulses into it, and
        /// makeNextBTS rewrites it in place at each cycle end.
        /// </summary>
        private List<Point> ppGuide2;
        /// <summary>
        /// Scratch list that holds a copy of ppGuide2 taken before makeNextBTS overwrites it, so
        /// ppGuide1 can receive the pre-update target. The suffixed tempGuideA fields play the same
        /// role for the other strings.
        /// </summary>
        private List<Point> tempGuideA;
        /// <summary>
        /// Baseline y of every string. The constructor replaces the initial 108 with the parsed Top
        /// argument. Knots are measured against this value but are clamped separately to 300–1060.
        /// </summary>
        private Double startY = 108;
        /// <summary>
        /// Length of one tween cycle in sprite ticks. UpdateSprite starts a new cycle only when
        /// TimeTick equals this value exactly.
        /// </summary>
        private Double guideDuration = 86;
        /// <summary>
        /// Used only through ratioF, so changing either force changes every damping factor at once.
        /// </summary>
        private Double upForce = 950;
        private Double downForce = 140;
        private Int32 mykz = 4;
        /// <summary>
        /// Ribbon for string 1. UpdateSprite adds a Path to the sprite's parent canvas only when
        /// this field is null, which ClearCanvas arranges.
        /// </summary>
        public Path path = new Path();
        private Int32 nextGuide = 1;
        /// <summary>
        /// Knot index of the rightward-travelling bump on string 1. makeBTS sets both this index
        /// and ppWaveTravelL to the struck knot. Each makeNextBTS call for string 1 moves it one
        /// knot right, capped at 9, where it no longer reaches the interior knots 1 to 8 that
        /// receive offsets.
        /// </summary>
        private Int32 ppWaveTravelR = 0;
        /// <summary>
        /// Leftward counterpart of ppWaveTravelR. It moves one knot left per string-1 cycle and is
        /// held at 0, which also lies outside the knots that take offsets.
        /// </summary>
        private Int32 ppWaveTravelL = 0;
        public Path path2 = new Path();
        /// <summary>
        /// String 2's busy flag. It is cleared together with isWave2b when either string-2 guide
        /// settles.
        /// </summary>
        private Boolean isWave2;
        private Int32 nextGuide2 = 1;
        private Int32 currentGuide2;
        /// <summary>
        /// A guide of string 2; ppGuideBz2 is its B guide. The Az/Bz pairs of the other suffixes
        /// follow the same A/B roles.
        /// </summary>
        private List<Point> ppGuideAz2;
        private List<Point> ppGuideBz2;
        private List<Point> tempGuideA2;
        private Int32 ppWaveTravelR2 = 0;
        private Int32 ppWaveTravelL2 = 0;

        /// <summary>
        /// Thin white-core ribbon that shares zone pair 2 and the string-2 travel indices with
        /// path2. It has its own guides and a larger impulse factor (5.5 against 4.5).
        /// </summary>
        public Path path2b = new Path();
        private Boolean isWave2b;
        private Int32 nextGuide2b = 1;
        private Int32 currentGuide2b;
        private List<Point> ppGuideAz2b;
        private List<Point> ppGuideBz2b;
        private List<Point> tempGuideA2b;
        private Boolean isWave3;
        public Path path3 = new Path();
        private Int32 nextGuide3 = 1;
        private Int32 currentGuide3;
        private List<Point> ppGuideAz3;
        private List<Point> ppGuideBz3;
        private List<Point> tempGuideA3;
        private Int32 ppWaveTravelR3 = 0;
        private Int32 ppWaveTravelL3 = 0;
        public Path path4 = new Path();
        private Int32 nextGuide4 = 1;
        private Boolean isWave4;
        private Int32 currentGuide4;
        private List<Point> ppGuideAz4;
        private List<Point> ppGuideBz4;
        private List<Point> tempGuideA4;
        private Int32 ppWaveTravelR4 = 0;
        private Int32 ppWaveTravelL4 = 0;

        /// <summary>
        /// First of two extra ribbons on zone pair 4. Together with path4 and path4c, all three use
        /// the string-4 travel indices and are released together.
        /// </summary>
        public Path path4b = new Path();
        private Int32 nextGuide4b = 1;
        private Boolean isWave4b;
        private Int32 currentGuide4b;
        private List<Point> ppGuideAz4b;
        private List<Point> ppGuideBz4b;
        private List<Point> tempGuideA4b;

        /// <summary>
        /// Third string-4 ribbon, struck with factor 6, where path4 uses 4.5 and path4b uses 3.5.
        /// </summary>
        public Path path4c = new Path();
        private Int32 nextGuide4c = 1;
        private Boolean isWave4c;
        private Int32 currentGuide4c;
        private List<Point> ppGuideAz4c;
        private List<Point> ppGuideBz4c;
        private List<Point> tempGuideA4c;
        private Boolean isWave5;
        public Path path5 = new Path();
        private Int32 nextGuide5 = 1;
        private Int32 currentGuide5;
        private List<Point> ppGuideAz5;
        private List<Point> ppGuideBz5;
        private List<Point> tempGuideA5;
        private Int32 ppWaveTravelR5 = 0;
        private Int32 ppWaveTravelL5 = 0;
        public Path path6 = new Path();
        private Int32 nextGuide6 = 1;
        private Boolean isWave6;
        private Int32 currentGuide6;
        private List<Point> ppGuideAz6;
        private List<Point> ppGuideBz6;
        private List<Point> tempGuideA6;
        private Int32 ppWaveTravelR6 = 0;
        private Int32 ppWaveTravelL6 = 0;
        public Path path7 = new Path();
        private Int32 nextGuide7 = 1;
        private Boolean isWave7;
        private Int32 currentGuide7;
        private List<Point> ppGuideAz7;
        private List<Point> ppGuideBz7;
        private List<Point> tempGuideA7;
        private Int32 ppWaveTravelR7 = 0;
        private Int32 ppWaveTravelL7 = 0;

        public Path path8 = new Path();
        private Int32 nextGuide8 = 1;
        private Boolean isWave8;
        private Int32 currentGuide8;
        private List<Point> ppGuideAz8;
        private List<Point> ppGuideBz8;
        private List<Point> tempGuideA8;
        private Int32 ppWaveTravelR8 = 0;
        private Int32 ppWaveTravelL8 = 0;

        /// <summary>
        /// Extra ribbon on zone pair 8, struck with factor 3.5 where path8 uses 6. Its B guide is
        /// advanced with stringNumber 9, and its busy flag is cleared only when string 8's own
        /// guide settles.
        /// </summary>
        public Path path8b = new Path();
        private Int32 nextGuide8b = 1;
        private Boolean isWave8b;
        private Int32 currentGuide8b;
        private List<Point> ppGuideAz8b;
        private List<Point> ppGuideBz8b;
        private List<Point> tempGuideA8b;
        
        /// <summary>
        /// The settled-motion total per string, indexed by stringNumber - 1. It has 18 slots, which
        /// covers stringNumber values 1 to 9 as passed from UpdateSprite.
        /// </summary>
        private List<Double> netYArray;

        /// <summary>
        /// Requires args to contain a numeric Top entry. Dictionary's indexer throws
        /// KeyNotFoundException when the entry is missing, and Double.Parse throws FormatException
        /// on text it cannot read. When the constructor finishes, every guide holds a flat line at
        /// the clamped baseline.
        /// </summary>
        public BezTweenStringBehavior(String id, Sprite sprite, Dictionary<String, String> args)
        {
            this.BehaviorType = SpriteBehavior.Type.BezTweenStringBehavior;
            this.ID = id;
            this.Sprite = sprite;
            this.Arguments = args;

            // 950 / 140 ≈ 6.786. This must be set before the makeBTS calls below, which divide by
            // it.
            ratioF = upForce / downForce;

            // Double.Parse without a format provider reads the text with the current culture's
            // number format, including its decimal separator.
            startY = Double.Parse(args["Top"]);

            // The lists start empty and are sized below, because makeBTS and makeNextBTS assign by
            // index and need 11 slots.
            ppGuide1 = new List<Point>();
            ppGuide2 = new List<Point>();
            tempGuideA = new List<Point>();
            ppWaveTravelR = 0;
            ppWaveTravelL = 0;

            ppGuideAz2 = new List<Point>();
            ppGuideBz2 = new List<Point>();
            tempGuideA2 = new List<Point>();
            ppWaveTravelR2 = 0;
            ppWaveTravelL2 = 0;

            ppGuideAz3 = new List<Point>();
            ppGuideBz3 = new List<Point>();
            tempGuideA3 = new List<Point>();
            ppWaveTravelR3 = 0;
            ppWaveTravelL3 = 0;

            ppGuideAz4 = new List<Point>();
            ppGuideBz4 = new List<Point>();
            tempGuideA4 = new List<Point>();
            ppWaveTravelR4 = 0;
            ppWaveTravelL4 = 0;

            ppGuideAz4b = new List<Point>();
            ppGuideBz4b = new List<Point>();
            tempGuideA4b = new List<Point>();

            ppGuideAz2b = new List<Point>();
            ppGuideBz2b = new List<Point>();
            tempGuideA2b = new List<Point>();

            ppGuideAz4c = new List<Point>();
            ppGuideBz4c = new List<Point>();
            tempGuideA4c = new List<Point>();

            ppGuideAz5 = new List<Point>();
            ppGuideBz5 = new List<Point>();
            tempGuideA5 = new List<Point>();
            ppWaveTravelR5 = 0;
            ppWaveTravelL5 = 0;

            ppGuideAz6 = new List<Point>();
            ppGuideBz6 = new List<Point>();
            tempGuideA6 = new List<Point>();
            ppWaveTravelR6 = 0;
            ppWaveTravelL6 = 0;

            ppGuideAz7 = new List<Point>();
            ppGuideBz7 = new List<Point>();
            tempGuideA7 = new List<Point>();
            ppWaveTravelR7 = 0;
            ppWaveTravelL7 = 0;

            ppGuideAz8 = new List<Point>();
            ppGuideBz8 = new List<Point>();
            tempGuideA8 = new List<Point>();
            ppWaveTravelR8 = 0;
            ppWaveTravelL8 = 0;

            ppGuideAz8b = new List<Point>();
            ppGuideBz8b = new List<Point>();
            tempGuideA8b = new List<Point>();

            // Room for 18 settle totals, all starting at 0.
            netYArray = new List<double>();
            for (Int32 i = 1; i < 19; i++)
            {
                netYArray.Add(0.0);
            }

            // Eleven knots per guide. Filling them with placeholder points is required because
            // makeBTS writes myGuide[i] by index and would throw ArgumentOutOfRangeException on a
            // shorter list.
            for (int i = 0; i < 11; i++)
            {
                tempGuideA.Add(new Point(0,0));
                ppGuide1.Add(new Point(0, 0));
                ppGuide2.Add(new Point(0, 0));

                tempGuideA2.Add(new Point(0, 0));
                ppGuideAz2.Add(new Point(0, 0));
                ppGuideBz2.Add(new Point(0, 0));

                tempGuideA3.Add(new Point(0, 0));
                ppGuideAz3.Add(new Point(0, 0));
                ppGuideBz3.Add(new Point(0, 0));

                tempGuideA4.Add(new Point(0, 0));
                ppGuideAz4.Add(new Point(0, 0));
                ppGuideBz4.Add(new Point(0, 0));

                tempGuideA4b.Add(new Point(0, 0));
                ppGuideAz4b.Add(new Point(0, 0));
                ppGuideBz4b.Add(new Point(0, 0));

                tempGuideA2b.Add(new Point(0, 0));
                ppGuideAz2b.Add(new Point(0, 0));
                ppGuideBz2b.Add(new Point(0, 0));

                tempGuideA4c.Add(new Point(0, 0));
                ppGuideAz4c.Add(new Point(0, 0));
                ppGuideBz4c.Add(new Point(0, 0));

                tempGuideA5.Add(new Point(0, 0));
                ppGuideAz5.Add(new Point(0, 0));
                ppGuideBz5.Add(new Point(0, 0));

                tempGuideA6.Add(new Point(0, 0));
                ppGuideAz6.Add(new Point(0, 0));
                ppGuideBz6.Add(new Point(0, 0));

                tempGuideA7.Add(new Point(0, 0));
                ppGuideAz7.Add(new Point(0, 0));
                ppGuideBz7.Add(new Point(0, 0));

                tempGuideA8.Add(new Point(0, 0));
                ppGuideAz8.Add(new Point(0, 0));
                ppGuideBz8.Add(new Point(0, 0));

                tempGuideA8b.Add(new Point(0, 0));
                ppGuideAz8b.Add(new Point(0, 0));
                ppGuideBz8b.Add(new Point(0, 0));
            }
            // A force of 0 makes every distance offset 0, so these calls produce flat guides at
            // startY (clamped to 300–1060) whatever kz is. They leave the travel indices alone,
            // because those move only for a force above 0.
            ppGuide1 = makeBTS(1, 0, startY, ppGuide1);
            ppGuide2 = makeBTS(1, 0, startY, ppGuide2);

            ppGuideAz2 = makeBTS(2, 0, startY, ppGuideAz2);
            ppGuideBz2 = makeBTS(2, 0, startY, ppGuideBz2);

            ppGuideAz2b = makeBTS(2, 0, startY, ppGuideAz2b);
            ppGuideBz2b = makeBTS(2, 0, startY, ppGuideBz2b);

            ppGuideAz3 = makeBTS(3, 0, startY, ppGuideAz3);
            ppGuideBz3 = makeBTS(3, 0, startY, ppGuideBz3);

            ppGuideAz4 = makeBTS(4, 0, startY, ppGuideAz4);
            ppGuideBz4 = makeBTS(4, 0, startY, ppGuideBz4);

            ppGuideAz4b = makeBTS(4, 0, startY, ppGuideAz4b);
            ppGuideBz4b = makeBTS(4, 0, startY, ppGuideBz4b);

            ppGuideAz4c = makeBTS(4, 0, startY, ppGuideAz4c);
            ppGuideBz4c = makeBTS(4, 0, startY, ppGuideBz4c);

            ppGuideAz5 = makeBTS(5, 0, startY, ppGuideAz5);
            ppGuideBz5 = makeBTS(5, 0, startY, ppGuideBz5);

            ppGuideAz6 = makeBTS(6, 0, startY, ppGuideAz6);
            ppGuideBz6 = makeBTS(6, 0, startY, ppGuideBz6);

            ppGuideAz7 = makeBTS(7, 0, startY, ppGuideAz7);
            ppGuideBz7 = makeBTS(7, 0, startY, ppGuideBz7);

            ppGuideAz8 = makeBTS(8, 0, startY, ppGuideAz8);
            ppGuideBz8 = makeBTS(8, 0, startY, ppGuideBz8);

            ppGuideAz8b = makeBTS(8, 0, startY, ppGuideAz8b);
            ppGuideBz8b = makeBTS(8, 0, startY, ppGuideBz8b);
        }

        /// <summary>
        /// Writes an impulse shape into myGuide in place and returns the same list. The struck knot
        /// kz rises by 4 × force, and its neighbours alternate in sign with shrinking size out to
        /// distance 6. Knots 0, 9 and 10 stay on the baseline. With a force above 0 it also places
        /// that string's two travel indices on knot kz. The startY parameter hides the field of the
        /// same name; the calls in this class pass the field.
        /// </summary>
        public List<Point> makeBTS(int kz, Double myForce, Double startY, List<Point> myGuide)
        {
            // Only a real impulse moves the travel indices; the zero-force flattening calls leave
            // them untouched. With kz from 1 to 8, neither clamp alters the value, so both indices
            // start on the struck knot.
            if (myForce > 0 && kz == 1)
            {
                ppWaveTravelR = kz;
                if (ppWaveTravelR > 9) { ppWaveTravelR = 0; }
                ppWaveTravelL = kz;
                if (ppWaveTravelL < 0) { ppWaveTravelL = 0; }
            }
            if (myForce > 0 && kz == 2)
            {
                ppWaveTravelR2 = kz;
                if (ppWaveTravelR2 > 9) { ppWaveTravelR2 = 0; }
                ppWaveTravelL2 = kz;
                if (ppWaveTravelL2 < 0) { ppWaveTravelL2 = 0; }
            }
            if (myForce > 0 && kz == 3)
            {
                ppWaveTravelR3 = kz;
                if (ppWaveTravelR3 > 9) { ppWaveTravelR3 = 0; }
                ppWaveTravelL3 = kz;
                if (ppWaveTravelL3 < 0) { ppWaveTravelL3 = 0; }
            }
            if (myForce > 0 && kz == 4)
            {
                ppWaveTravelR4 = kz;
                if (ppWaveTravelR4 > 9) { ppWaveTravelR4 = 0; }
                ppWaveTravelL4 = kz;
                if (ppWaveTravelL4 < 0) { ppWaveTravelL4 = 0; }
            }
            if (myForce > 0 && kz == 5)
            {
                ppWaveTravelR5 = kz;
                if (ppWaveTravelR5 > 9) { ppWaveTravelR5 = 0; }
                ppWaveTravelL5 = kz;
                if (ppWaveTravelL5 < 0) { ppWaveTravelL5 = 0; }
            }
            if (myForce > 0 && kz == 6)
            {
                ppWaveTravelR6 = kz;
                if (ppWaveTravelR6 > 9) { ppWaveTravelR6 = 0; }
                ppWaveTravelL6 = kz;
                if (ppWaveTravelL6 < 0) { ppWaveTravelL6 = 0; }
            }
            if (myForce > 0 && kz == 7)
            {
                ppWaveTravelR7 = kz;
                if (ppWaveTravelR7 > 9) { ppWaveTravelR7 = 0; }
                ppWaveTravelL7 = kz;
                if (ppWaveTravelL7 < 0) { ppWaveTravelL7 = 0; }
            }
            if (myForce > 0 && kz == 8)
            {
                ppWaveTravelR8 = kz;
                if (ppWaveTravelR8 > 9) { ppWaveTravelR8 = 0; }
                ppWaveTravelL8 = kz;
                if (ppWaveTravelL8 < 0) { ppWaveTravelL8 = 0; }
            }
            // Example with startY 600 and force 10.5 (zone counter 3 × 3.5 for string 1): knot 1
            // goes to 558, knot 2 to about 601.29, knot 3 to 595.8, knot 4 to about 600.31, knot 5
            // to 597.9, knot 6 to about 600.03, knot 7 to 599.79, and knot 8 stays at 600.
            for (int i = 0; i < 11; i++)
            {
                // Distance in knots from the struck knot. Distances above 6 fall through the
                // switch with no offset.
                Int32 distance = Math.Abs(kz - i);
                Double ny = startY;
                // Knot spacing is STAGE_WIDTH / 9. Knots 9 and 10 are set to STAGE_WIDTH
                // explicitly in the switch further down.
                Double nx = i * Stage.STAGE_WIDTH / 9;

                switch (distance)
                {
                    // Screen y grows downward, so subtracting lifts the knot: the struck knot
                    // rises by four times the force.
                    case 0:
                        ny = ny - (myForce * 4);
                        break;
                    case 1:
                        // Odd distances dip below the baseline and are divided by ratioF, so they
                        // are much smaller than the lifts at even distances. At distance 1 the dip
                        // is force / 6.786 / 1.2 ≈ 0.123 × force.
                        ny = ny + (myForce / ratioF / 1.2);
                        break;
                    case 2:
                        ny = ny - (myForce * 2 / 5);
                        break;
                    case 3:
                        ny = ny + (myForce / ratioF / 5);
                        break;
                    case 4:
                        ny = ny - (myForce / 5);
                        break;
                    case 5:
                        ny = ny + (myForce / ratioF / 50);
                        break;
                    case 6:
                        ny = ny - (myForce / 50);
                        break;
                }
                // With kz 9 the shape also follows the live zone counters. Zone j maps to knot j /
                // 2 + 1, using integer halves, so zones 0 and 1 both feed knot 1 and zones 2 and 3
                // feed knot 2. That knot is lifted by 3 per counter tick, or set back to startY
                // when the counter is 0.
                if (kz == 9)
                {
                    for (Int32 j = 0; j < this.Sprite.Stage.kinectManager.kinectZones.Count; j++)
                    {
                        KinectManager.KinectZone myZone = this.Sprite.Stage.kinectManager.kinectZones[j];
                        // j / 2 divides integers before the result becomes a Double, so zone 5
                        // gives 2, and the Floor and Round steps keep it at 2.
                        Double half = j / 2;
                        half = Math.Floor(half);
                        Int32 myZone1 = Convert.ToInt32(Math.Round(half, 0, MidpointRounding.ToEven));
                        if (i - 1 == myZone1)
                        {
                            ny = ny - (myZone.TimeTick * 3);
                            // A zero counter resets the knot to startY. This discards the impulse
                            // offset and any lift already added by an earlier zone of the same
                            // pair.
                            if (myZone.TimeTick == 0)
                            {
                                ny = startY;
                            }
                        }
                    }
                }
                // Knot 0 and knots 9 and 10 are pinned to the baseline after all offsets, so the
                // string's ends do not move. Knot 10 repeats knot 9, so the curve ends with two
                // coincident knots.
                switch (i)
                {
                    case 0:
                        ny = startY + 0;
                        break;
                    case 9:
                        ny = startY + 0;
                        nx = Stage.STAGE_WIDTH;
                        break;
                    case 10:
                        ny = startY + 0;
                        nx = Stage.STAGE_WIDTH;
                        break;
                }

                //disallow bad values
                if (ny < 300)
                    ny = 300;
                // The clamp to 300–1060 runs last, so it also overrides the pinned ends. With Top
                // below 300, every knot, ends included, sits at 300 rather than at startY.
                if (ny > 1060)
                    ny = 1060;

                // Point is a value type, so storing a new one replaces the knot without affecting
                // lists that copied the old value, such as the temp guides.
                myGuide[i] = new Point(nx,ny);
            }
            return myGuide;
        }

        /// <summary>
        /// Advances a guide one step of the string's decay. Knots 1 to 8 are reflected across
        /// startY: raised knots come back as small dips, and dipped knots rise by about 6.1 times
        /// their dip. It then adds the string's travel offsets, sums each knot's distance from the
        /// baseline into netY, records that sum, moves the travel indices outward, and clears busy
        /// flags when netY is under 200. It rewrites myGuide in place and returns it, so callers
        /// must copy anything they still need first.
        /// </summary>
        public List<Point> makeNextBTS(List<Point> myGuide, Int32 stringNumber)
        {
            Double ny = 0;
            Double netY = 0;

            // Each knot's new y depends only on its own previous y and on the travel indices, not
            // on its neighbours.
            for (int i = 0; i < 11; i++)
            {
                Int32 distance = 0;
                // distance is not used after this point in the method.
                distance = Math.Abs(mykz - i);
                // Same x layout as makeBTS, so the tween between the A and B guides moves knots
                // only vertically.
                Double nx = i * Stage.STAGE_WIDTH / 9;
                ny = startY;

                switch (i)
                {
                    case 0:
                        ny = startY + 0;
                        break;
                    case 9:
                        ny = startY + 0;
                        nx = Stage.STAGE_WIDTH;
                        break;
                    case 10:
                        ny = startY + 0;
                        nx = Stage.STAGE_WIDTH;
                        break;
                    default:
                        // A knot strictly above the baseline takes this branch. A knot exactly on
                        // startY goes to the else branch, where its reflection is 0 but travel
                        // offsets still apply.
                        if (myGuide[i].Y < startY)
                        {
                            // A rise of 42 (the struck knot in the makeBTS example) comes back as
                            // 42 / (6.786 × 30.6) ≈ 0.20 below the baseline. Most of a struck
                            // knot's rebound is therefore the travel offset added next.
                            ny = startY + ((startY - myGuide[i].Y) / (ratioF * 30.6));
                            // The travel offsets push knots below the baseline. Each string pairs
                            // a right amount and a left amount that sum to 32, from 25 + 7 for
                            // string 1 down to 7 + 25 for string 8. On the first cycle both
                            // indices sit on the struck knot, so a struck knot still above the
                            // baseline gets the full 32.
                            if (i == ppWaveTravelR && stringNumber == 1)
                            {
                                ny = ny + 25;
                            }
                            if (i == ppWaveTravelL && stringNumber == 1)
                            {
                                ny = ny + 7;
                            }
                            if (i == ppWaveTravelR2 && stringNumber == 2)
                            {
                                ny = ny + 22;
                            }
                            if (i == ppWaveTravelL2 && stringNumber == 2)
                            {
                                ny = ny + 10;
                            }
                            if (i == ppWaveTravelR3 && stringNumber == 3)
                            {
                                ny = ny + 20;
                            }
                            if (i == ppWaveTravelL3 && stringNumber == 3)
                            {
                                ny = ny + 12;
                            }
                            if (i == ppWaveTravelR4 && stringNumber == 4)
                            {
                                ny = ny + 17;
                            }
                            if (i == ppWaveTravelL4 && stringNumber == 4)
                            {
                                ny = ny + 15;
                            }
                            if (i == ppWaveTravelR5 && stringNumber == 5)
                            {
                                ny = ny + 15;
                            }
                            if (i == ppWaveTravelL5 && stringNumber == 5)
                            {
                                ny = ny + 17;
                            }
                            if (i == ppWaveTravelR6 && stringNumber == 6)
                            {
                                ny = ny + 12;
                            }
                            if (i == ppWaveTravelL6 && stringNumber == 6)
                            {
                                ny = ny + 20;
                            }
                            if (i == ppWaveTravelR7 && stringNumber == 7)
                            {
                                ny = ny + 10;
                            }
                            if (i == ppWaveTravelL7 && stringNumber == 7)
                            {
                                ny = ny + 22;
                            }
                            if (i == ppWaveTravelR8 && stringNumber == 8)
                            {
                                ny = ny + 7;
                            }
                            if (i == ppWaveTravelL8 && stringNumber == 8)
                            {
                                ny = ny + 25;
                            }
                            // netY is summed before the 300–1060 clamp that follows, so it
                            // measures the unclamped offsets of knots 1 to 8; the pinned knots add
                            // nothing.
                            netY = netY + Math.Abs(startY - ny);
                        }
                        else
                        {
                            // A dip of about 1.29 (knot 2 in the makeBTS example) becomes a rise
                            // of 1.29 × 6.107 ≈ 7.9. Over two cycles, a rise r returns as r /
                            // 207.6 × 6.107 ≈ 0.029 r, so the shape decays apart from the travel
                            // offsets.
                            ny = startY - ((myGuide[i].Y - startY) * (ratioF * 0.9));
                            // Travel knots at or below the baseline are lifted a further 10. The
                            // amount is the same for every string and both directions.
                            if (i == ppWaveTravelR && stringNumber == 1)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL && stringNumber == 1)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR2 && stringNumber == 2)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL2 && stringNumber == 2)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR3 && stringNumber == 3)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL3 && stringNumber == 3)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR4 && stringNumber == 4)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL4 && stringNumber == 4)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR5 && stringNumber == 5)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL5 && stringNumber == 5)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR6 && stringNumber == 6)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL6 && stringNumber == 6)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR7 && stringNumber == 7)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL7 && stringNumber == 7)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelR8 && stringNumber == 8)
                            {
                                ny = ny - 10;
                            }
                            if (i == ppWaveTravelL8 && stringNumber == 8)
                            {
                                ny = ny - 10;
                            }
                            netY = netY + Math.Abs(startY - ny);
                        }
                        break;
                }

                //disallow bad values
                if (ny < 300)
                    ny = 300;
                if (ny > 1060)
                    ny = 1060;

                myGuide[i] = new Point(nx, ny);
            }
            // When stringNumber is 9, this writes slot 8. The list has 18 slots, so any stringNumber
            // from 1 to 18 stays in range.
            netYArray[stringNumber - 1] = netY;

            // UpdateSprite passes 4 for strings 4, 4b and 4c, and 2 for strings 2 and 2b. That
            // advances the string-4 travel knots three steps per guide cycle and the string-2
            // knots two.
            if (stringNumber == 1)
            {
                ppWaveTravelR++;
                ppWaveTravelL--;
            }
            // These clamps run whatever stringNumber is, but only the indices just moved can cross
            // a bound. Once R reaches 9 and L reaches 0, neither matches a knot from 1 to 8, so
            // the offsets stop.
            if (ppWaveTravelR > 9) { ppWaveTravelR = 9; }
            if (ppWaveTravelL < 0) { ppWaveTravelL = 0; }

            if (stringNumber == 2)
            {
                ppWaveTravelR2++;
                ppWaveTravelL2--;
            }
            if (ppWaveTravelR2 > 9) { ppWaveTravelR2 = 9; }
            if (ppWaveTravelL2 < 0) { ppWaveTravelL2 = 0; }

            if (stringNumber == 3)
            {
                ppWaveTravelR3++;
                ppWaveTravelL3--;
            }
            if (ppWaveTravelR3 > 9) { ppWaveTravelR3 = 9; }
            if (ppWaveTravelL3 < 0) { ppWaveTravelL3 = 0; }

            if (stringNumber == 4)
            {
                ppWaveTravelR4++;
                ppWaveTravelL4--;
            }
            if (ppWaveTravelR4 > 9) { ppWaveTravelR4 = 9; }
            if (ppWaveTravelL4 < 0) { ppWaveTravelL4 = 0; }

            if (stringNumber == 5)
            {
                ppWaveTravelR5++;
                ppWaveTravelL5--;
            }
            if (ppWaveTravelR5 > 9) { ppWaveTravelR5 = 9; }
            if (ppWaveTravelL5 < 0) { ppWaveTravelL5 = 0; }

            if (stringNumber == 6)
            {
                ppWaveTravelR6++;
                ppWaveTravelL6--;
            }
            if (ppWaveTravelR6 > 9) { ppWaveTravelR6 = 9; }
            if (ppWaveTravelL6 < 0) { ppWaveTravelL6 = 0; }

            if (stringNumber == 7)
            {
                ppWaveTravelR7++;
                ppWaveTravelL7--;
            }
            if (ppWaveTravelR7 > 9) { ppWaveTravelR7 = 9; }
            if (ppWaveTravelL7 < 0) { ppWaveTravelL7 = 0; }

            if (stringNumber == 8)
            {
                ppWaveTravelR8++;
                ppWaveTravelL8--;
            }
            if (ppWaveTravelR8 > 9) { ppWaveTravelR8 = 9; }
            if (ppWaveTravelL8 < 0) { ppWaveTravelL8 = 0; }

            // Settling is judged on one guide at a time. For stringNumber 2, 4 and 8, the first guide
            // that settles releases every string sharing that zone pair.
            if (netY < 200)
            {
                // Worked through with the makeBTS example (startY 600, force 10.5): the first call
                // for string 1 gives about 32.2 at knot 1, 7.9 at knot 2, 1.9 at knot 4 and
                // smaller amounts elsewhere. That makes netY ≈ 42, so isWave is cleared at the
                // first cycle end and the string can be struck again.
                if (stringNumber == 1)
                {
                    isWave = false;
                }
                else if (stringNumber == 2)
                {
                    isWave2 = false;
                    isWave2b = false;
                }
                else if (stringNumber == 3)
                {
                    isWave3 = false;
                }
                else if (stringNumber == 4)
                {
                    isWave4 = false;
                    isWave4b = false;
                    isWave4c = false;
                }
                else if (stringNumber == 5)
                {
                    isWave5 = false;
                }
                else if (stringNumber == 6)
                {
                    isWave6 = false;
                }
                else if (stringNumber == 7)
                {
                    isWave7 = false;
                }
                else if (stringNumber == 8)
                {
                    isWave8 = false;
                    isWave8b = false;
                }
            }

            return myGuide;
        }

        /// <summary>
        /// Called once per frame. It plays zone audio, redraws all twelve ribbons from their eased
        /// guides, sets their opacities, ends the tween cycle when TimeTick reaches guideDuration,
        /// and on even ticks injects impulses from the Kinect zones. The cycle end runs before the
        /// impulse step, so an impulse written on the reset tick lands in the new B guide instead
        /// of being turned into the A guide straight away.
        /// </summary>
        public override void UpdateSprite()
        {
            // Each ribbon block casts the same Sprite to PathSprite. The cast throws
            // InvalidCastException if the sprite is of another type.
            PathSprite mySprite = (PathSprite)this.Sprite;
            if (path == null)
            {
                path = new Path();
                mySprite.Parent.CanvasElement.Children.Add(path);
            }
            Path path1 = path;

            //trip audioBarge elements
            for (int i = 1; i < 18; i++)
            {
                Double half = i / 2;
                half = Math.Floor(half);
                Int32 kzb = Convert.ToInt32(Math.Round(half, 0, MidpointRounding.ToEven));
                // Audio sprites are looked up by name, StringsKinectAudio1 to
                // StringsKinectAudio17, and a null result is skipped.
                AudioSprite audioFileSprite = (AudioSprite)mySprite.Stage.FindSprite("StringsKinectAudio" + i);
                // Sprites with a negative kinectZone, or ones already marked hasPlayed, are passed
                // over.
                if (audioFileSprite != null && audioFileSprite.kinectZone >= 0 && !audioFileSprite.hasPlayed)
                {
                    KinectManager.KinectZone kinectZone = this.Sprite.Stage.kinectManager.kinectZones[audioFileSprite.kinectZone];
                    // Plays only on the tick when the linked zone holds a player and its counter
                    // is exactly 5.
                    if (kinectZone.containsPlayer && kinectZone.TimeTick == 5)
                    {
                        audioFileSprite.Play();
                    }
                }
            } 

            // The stroke brush is rebuilt each frame, but only when the sprite has a current
            // style. A Path re-created after ClearCanvas has no stroke until a style is present.
            if (mySprite.CurrentStyle != null)
            {
                // The gradient runs diagonally from the bounding box's bottom-left (0,1) to its
                // top-right (1,0). Color.FromArgb takes alpha first, so string 1 starts at alpha
                // 150, is opaque at 0.1 and fades to fully transparent grey by 0.5. Past the last
                // stop the grey is held, which leaves the far end of this ribbon transparent.
                LinearGradientBrush myBrush1 = new LinearGradientBrush();
                myBrush1.StartPoint = new Point(0, 1);
                myBrush1.EndPoint = new Point(1, 0);
                myBrush1.GradientStops.Add(new GradientStop(Color.FromArgb(150, 255, 80, 30), 0.0));
                myBrush1.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 80, 30), 0.1));
                myBrush1.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 150, 150), 0.5));
                path1.Stroke = myBrush1;
                path1.StrokeThickness = 4;
            }

            List<Point> ppOut1; 
            List<Point> ppOut2;
            if (currentGuide == 0)
            {
                ppOut1 = this.ppGuide1;
                ppOut2 = this.ppGuide2;
            }
            else
            {
                ppOut1 = this.ppGuide1;
                ppOut2 = this.ppGuide2;
            }

            // Eases each knot from the A guide toward the B guide with a quadratic ease-in-out
            // over guideDuration (86) ticks, so TimeTick 43 is the midpoint of the move. Because
            // the impulse step can replace B mid-cycle, the curve can change course partway
            // through a tween.
            List<Point> pp1 = AnimationUtilities.TweenPoints(ppOut1, ppOut2, mySprite.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom1 = new PathGeometry();
            PathFigure fig1 = new PathFigure();
            // Fixed at 11 entries to match the 11 knots every guide holds. GetCurveControlPoints
            // takes its segment count from this array's length, so 10 Bezier segments are built.
            var points = new Point[11];

            // The copy loop is bounded by pp1.Count, so the array expects TweenPoints to return no
            // more than 11 points.
            for (var i = 0; i < pp1.Count; i++)
            {
                points[i] = pp1[i];
            }

            Point[] firstControlPoints, secondControlPoints;
            // Returns one first and one second control point per segment, chosen so adjacent
            // segments meet with matching slope and curvature, which gives a smooth line through
            // every knot.
            GetCurveControlPoints(points, out firstControlPoints, out secondControlPoints, 1);

            PathSegmentCollection secondaryCollection = new PathSegmentCollection();

            for (var i = 0; i < pp1.Count - 1; i++)
            {
                // Segment i runs from knot i to knot i + 1, using that segment's two control
                // points; the final true marks the segment as stroked.
                secondaryCollection.Add(new BezierSegment(firstControlPoints[i], secondControlPoints[i], points[i + 1], true));
            }

            // The figure starts at knot 0, and false leaves it open, so the line is not joined
            // back to its start.
            var secondaryFigure = new PathFigure(points[0], secondaryCollection, false);

            var secondaryGeometry = new PathGeometry(new[] { secondaryFigure });
            var secondaryGeometryPath1 = new Path { Data = secondaryGeometry };
            string pathData = secondaryGeometryPath1.Data.ToString();
                geom1.Figures.Add(fig1);
                path1.Data = geom1;
                path1.Data = secondaryGeometry;

            //***
            //begin alt ribbon
            //***
            PathSprite mySprite2 = (PathSprite)this.Sprite;
            if (path2 == null)
            {
                path2 = new Path();
                mySprite2.Parent.CanvasElement.Children.Add(path2);
            }
            Path path2a = path2;

            if (mySprite2.CurrentStyle != null)
            {
                LinearGradientBrush myBrush2 = new LinearGradientBrush();
                myBrush2.StartPoint = new Point(0, 1);
                myBrush2.EndPoint = new Point(1, 0);
                // String 2's orange stroke: alpha 100 at 0, opaque at 0.2, and transparent grey
                // from 0.6 on.
                myBrush2.GradientStops.Add(new GradientStop(Color.FromArgb(100, 255, 150, 50), 0.0));
                myBrush2.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 150, 50), 0.2));
                myBrush2.GradientStops.Add(new GradientStop(Color.FromArgb(0, 150, 150, 150), 0.6));
                path2a.Stroke = myBrush2;
                path2a.StrokeThickness = 4;
            }

            List<Point> ppOut1a;
            List<Point> ppOut2a;
            if (currentGuide2 == 0)
            {
                ppOut1a = this.ppGuideAz2;
                ppOut2a = this.ppGuideBz2;
            }
            else
            {
                ppOut1a = this.ppGuideAz2;
                ppOut2a = this.ppGuideBz2;
            }

            // String 2 eases between ppGuideAz2 and ppGuideBz2 on the same sprite TimeTick as
            // every other ribbon, so all twelve cycles stay in step and end together.
            List<Point> pp1a = AnimationUtilities.TweenPoints(ppOut1a, ppOut2a, mySprite2.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom2 = new PathGeometry();
            PathFigure fig2 = new PathFigure();
            var points2 = new Point[11];
            for (var i = 0; i < pp1a.Count; i++)
            {
                points2[i] = pp1a[i];
            }

            Point[] firstControlPoints2, secondControlPoints2;
            GetCurveControlPoints(points2, out firstControlPoints2, out secondControlPoints2, 1);

            PathSegmentCollection secondaryCollection2 = new PathSegmentCollection();

            for (var i = 0; i < pp1a.Count - 1; i++)
            {
                secondaryCollection2.Add(new BezierSegment(firstControlPoints2[i], secondControlPoints2[i], points2[i + 1], true));
            }

            var secondaryFigure2 = new PathFigure(points2[0], secondaryCollection2, false);

            var secondaryGeometry2 = new PathGeometry(new[] { secondaryFigure2 });

            var secondaryGeometryPath2 = new Path { Data = secondaryGeometry2 };
            string pathData2 = secondaryGeometryPath2.Data.ToString();
            geom2.Figures.Add(fig2);
            path2a.Data = geom2;
            path2a.Data = secondaryGeometry2;

            //second
            PathSprite mySprite2b = (PathSprite)this.Sprite;
            // The 2b block reuses the PathSprite and TimeTick of string 1, as every block does;
            // only its Path, guides and brush differ.
            if (path2b == null)
            {
                path2b = new Path();
                mySprite2b.Parent.CanvasElement.Children.Add(path2b);
            }
            Path path2bb = path2b;

            if (mySprite2b.CurrentStyle != null)
            {
                LinearGradientBrush myBrush2b = new LinearGradientBrush();
                myBrush2b.StartPoint = new Point(0, 1);
                myBrush2b.EndPoint = new Point(1, 0);
                // A 2-pixel line that is near-transparent black (alpha 40) at 0 and 0.7 and opaque
                // white at 0.3.
                myBrush2b.GradientStops.Add(new GradientStop(Color.FromArgb(40, 0, 0, 0), 0.0));
                myBrush2b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.3));
                myBrush2b.GradientStops.Add(new GradientStop(Color.FromArgb(40, 0, 0, 0), 0.7));
                path2bb.Stroke = myBrush2b;
                path2bb.StrokeThickness = 2;
            }

            List<Point> ppOut1b;
            List<Point> ppOut2b;
            if (currentGuide2b == 0)
            {
                ppOut1b = this.ppGuideAz2b;
                ppOut2b = this.ppGuideBz2b;
            }
            else
            {
                ppOut1b = this.ppGuideAz2b;
                ppOut2b = this.ppGuideBz2b;
            }

            // Its guides are struck by the same zone pair as string 2, but with 5.5 × the counter,
            // so unless clamped its peak rises higher than the orange string-2 line.
            List<Point> pp1b = AnimationUtilities.TweenPoints(ppOut1b, ppOut2b, mySprite2b.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom2b = new PathGeometry();
            PathFigure fig2b = new PathFigure();
            var points2b = new Point[11];
            for (var i = 0; i < pp1b.Count; i++)
            {
                points2b[i] = pp1b[i];
            }

            Point[] firstControlPoints2b, secondControlPoints2b;
            GetCurveControlPoints(points2b, out firstControlPoints2b, out secondControlPoints2b, 1);

            PathSegmentCollection secondaryCollection2b = new PathSegmentCollection();

            for (var i = 0; i < pp1b.Count - 1; i++)
            {
                secondaryCollection2b.Add(new BezierSegment(firstControlPoints2b[i], secondControlPoints2b[i], points2b[i + 1], true));
            }

            var secondaryFigure2b = new PathFigure(points2b[0], secondaryCollection2b, false);

            var secondaryGeometry2b = new PathGeometry(new[] { secondaryFigure2b });

            var secondaryGeometryPath2b = new Path { Data = secondaryGeometry2b };
            string pathData2b = secondaryGeometryPath2b.Data.ToString();
            geom2b.Figures.Add(fig2b);
            path2bb.Data = geom2b;
            path2bb.Data = secondaryGeometry2b;

            // Opacity is the total distance of the 11 eased knots from startY, divided by 600.
            // With startY between 300 and 1060, a flat string has opacity 0. A fully reached
            // string-1 impulse of force 10.5 sums to about 50, giving opacity ≈ 0.08.
            Double a = 0;
            Point[] pointsTot;
            pointsTot = points;
            // Uses points, the eased knots drawn this frame, rather than the guides, so opacity
            // follows the motion within a cycle.
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            // With Top below 300, the clamp alone gives each knot an offset of 300 − Top, so a Top
            // of 250 yields 11 × 50 / 600 ≈ 0.92 even on a flat string.
            path1.Opacity = a;

            Double b = 0;
            pointsTot = points2;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                b = b + Math.Abs(startY - pointsTot[i].Y);
            }
            b = b / 600;
            path2a.Opacity = b;

            Double c = 0;
            pointsTot = points2b;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                c = c + Math.Abs(startY - pointsTot[i].Y);
            }
            c = c / 600;
            path2bb.Opacity = c;
            //***
            //end alt ribbon
            //***

            //***
            //begin alt3 ribbon
            //***
            PathSprite mySprite3 = (PathSprite)this.Sprite;
            if (path3 == null)
            {
                path3 = new Path();
                mySprite3.Parent.CanvasElement.Children.Add(path3);
            }
            Path path3a = path3;

            if (mySprite3.CurrentStyle != null)
            {
                LinearGradientBrush myBrush3 = new LinearGradientBrush();
                myBrush3.StartPoint = new Point(0, 1);
                myBrush3.EndPoint = new Point(1, 0);
                // String 3's red stroke: alpha 50 at 0, opaque at 0.3, and transparent pink from
                // 0.7.
                myBrush3.GradientStops.Add(new GradientStop(Color.FromArgb(50, 255, 0, 0), 0.0));
                myBrush3.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 0.3));
                myBrush3.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 150, 150), 0.7));
                path3a.Stroke = myBrush3;
                path3a.StrokeThickness = 4;
            }

            List<Point> ppOut1c;
            List<Point> ppOut2c;
            if (currentGuide3 == 0)
            {
                ppOut1c = this.ppGuideAz3;
                ppOut2c = this.ppGuideBz3;
            }
            else
            {
                ppOut1c = this.ppGuideAz3;
                ppOut2c = this.ppGuideBz3;
            }

            // String 3 is struck with factor 6, the largest used. A counter of 3 lifts its knot 3
            // by 72 from the baseline before clamping.
            List<Point> pp1c = AnimationUtilities.TweenPoints(ppOut1c, ppOut2c, mySprite3.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom3 = new PathGeometry();
            PathFigure fig3 = new PathFigure();
            var points3 = new Point[11];

            for (var i = 0; i < pp1c.Count; i++)
            {
                points3[i] = pp1c[i];
            }

            Point[] firstControlPoints3, secondControlPoints3;
            GetCurveControlPoints(points3, out firstControlPoints3, out secondControlPoints3, 1);

            PathSegmentCollection secondaryCollection3 = new PathSegmentCollection();

            for (var i = 0; i < pp1c.Count - 1; i++)
            {
                secondaryCollection3.Add(new BezierSegment(firstControlPoints3[i], secondControlPoints3[i], points3[i + 1], true));
            }

            var secondaryFigure3 = new PathFigure(points3[0], secondaryCollection3, false);

            var secondaryGeometry3 = new PathGeometry(new[] { secondaryFigure3 });
            var secondaryGeometryPath1a = new Path { Data = secondaryGeometry3 };
            string pathData3 = secondaryGeometryPath1a.Data.ToString();
                geom3.Figures.Add(fig3);
                path3a.Data = geom3;
                path3a.Data = secondaryGeometry3;
            //***
            //end alt3 ribbon
            //***

            //***
            //begin alt4 ribbon
            //***
            PathSprite mySprite4 = (PathSprite)this.Sprite;
            if (path4 == null)
            {
                path4 = new Path();
                mySprite4.Parent.CanvasElement.Children.Add(path4);
            }
            Path path4a = path4;

            if (mySprite4.CurrentStyle != null)
            {
                LinearGradientBrush myBrush4 = new LinearGradientBrush();
                myBrush4.StartPoint = new Point(0, 1);
                myBrush4.EndPoint = new Point(1, 0);
                // String 4 uses a single orange hue with alpha 0 at 0 and 0.8 and full alpha at
                // 0.4, so both ends of the line fade out.
                myBrush4.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 115, 60), 0));
                myBrush4.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 115, 60), 0.4));
                myBrush4.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 115, 60), 0.8));
                path4a.Stroke = myBrush4;
                path4a.StrokeThickness = 4;
            }

            List<Point> ppOut1d;
            List<Point> ppOut2d;
            if (currentGuide4 == 0)
            {
                ppOut1d = this.ppGuideAz4;
                ppOut2d = this.ppGuideBz4;
            }
            else
            {
                ppOut1d = this.ppGuideAz4;
                ppOut2d = this.ppGuideBz4;
            }

            // Factor 4.5 on a counter of 3 lifts knot 4 by 54.
            List<Point> pp1d = AnimationUtilities.TweenPoints(ppOut1d, ppOut2d, mySprite4.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom4 = new PathGeometry();
            PathFigure fig4 = new PathFigure();
            var points4 = new Point[11];

            for (var i = 0; i < pp1d.Count; i++)
            {
                points4[i] = pp1d[i];
            }

            Point[] firstControlPoints4, secondControlPoints4;
            GetCurveControlPoints(points4, out firstControlPoints4, out secondControlPoints4, 1);

            PathSegmentCollection secondaryCollection4 = new PathSegmentCollection();

            for (var i = 0; i < pp1d.Count - 1; i++)
            {
                secondaryCollection4.Add(new BezierSegment(firstControlPoints4[i], secondControlPoints4[i], points4[i + 1], true));
            }

            var secondaryFigure4 = new PathFigure(points4[0], secondaryCollection4, false);

            var secondaryGeometry4 = new PathGeometry(new[] { secondaryFigure4 });
            var secondaryGeometryPath1b = new Path { Data = secondaryGeometry4 };
            string pathData4 = secondaryGeometryPath1b.Data.ToString();
                geom4.Figures.Add(fig4);
                path4a.Data = geom4;
                path4a.Data = secondaryGeometry4;
            //***
            //end alt4 ribbon
            //***

            //***                        
            //begin alt4b ribbon
            //***
            PathSprite mySprite4b = (PathSprite)this.Sprite;
            if (path4b == null)
            {
                path4b = new Path();
                mySprite4b.Parent.CanvasElement.Children.Add(path4b);
            }
            Path path4ba = path4b;

            if (mySprite4b.CurrentStyle != null)
            {
                LinearGradientBrush myBrush4b = new LinearGradientBrush();
                myBrush4b.StartPoint = new Point(0, 1);
                myBrush4b.EndPoint = new Point(1, 0);
                // The 4b ribbon is a 2-pixel white core that fades to black at alpha 40 at both
                // ends.
                myBrush4b.GradientStops.Add(new GradientStop(Color.FromArgb(40, 0, 0, 0), 0.0));
                myBrush4b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.5));
                myBrush4b.GradientStops.Add(new GradientStop(Color.FromArgb(40, 0, 0, 0), 1.0));
                path4ba.Stroke = myBrush4b;
                path4ba.StrokeThickness = 2;
            }

            List<Point> ppOut1e;
            List<Point> ppOut2e;
            if (currentGuide4b == 0)
            {
                ppOut1e = this.ppGuideAz4b;
                ppOut2e = this.ppGuideBz4b;
            }
            else
            {
                ppOut1e = this.ppGuideAz4b;
                ppOut2e = this.ppGuideBz4b;
            }

            // Factor 3.5 on a counter of 3 lifts knot 4 by 42.
            List<Point> pp1e = AnimationUtilities.TweenPoints(ppOut1e, ppOut2e, mySprite4b.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom4b = new PathGeometry();
            PathFigure fig4b = new PathFigure();
            var points4b = new Point[11];
            for (var i = 0; i < pp1e.Count; i++)
            {
                points4b[i] = pp1e[i];
            }

            Point[] firstControlPoints4b, secondControlPoints4b;
            GetCurveControlPoints(points4b, out firstControlPoints4b, out secondControlPoints4b, 1);

            PathSegmentCollection secondaryCollection4b = new PathSegmentCollection();

            for (var i = 0; i < pp1e.Count - 1; i++)
            {
                secondaryCollection4b.Add(new BezierSegment(firstControlPoints4b[i], secondControlPoints4b[i], points4b[i + 1], true));
            }

            var secondaryFigure4b = new PathFigure(points4b[0], secondaryCollection4b, false);

            var secondaryGeometry4b = new PathGeometry(new[] { secondaryFigure4b });

            var secondaryGeometryPath4b = new Path { Data = secondaryGeometry4b };
            string pathData4b = secondaryGeometryPath4b.Data.ToString();
            geom4b.Figures.Add(fig4b);
            path4ba.Data = geom4b;
            path4ba.Data = secondaryGeometry4b;
            //***
            //end alt4b ribbon
            //***

            //***
            //begin alt4c ribbon
            //***
            PathSprite mySprite4c = (PathSprite)this.Sprite;
            if (path4c == null)
            {
                path4c = new Path();
                mySprite4c.Parent.CanvasElement.Children.Add(path4c);
            }
            Path path4ca = path4c;

            // Same brush as 4b, so 4b and 4c differ only in impulse strength (3.5 against 6) and
            // in the travel positions they see.
            if (mySprite4c.CurrentStyle != null)
            {
                LinearGradientBrush myBrush4c = new LinearGradientBrush();
                myBrush4c.StartPoint = new Point(0, 1);
                myBrush4c.EndPoint = new Point(1, 0);
                myBrush4c.GradientStops.Add(new GradientStop(Color.FromArgb(40, 0, 0, 0), 0.0));
                myBrush4c.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.5));
                myBrush4c.GradientStops.Add(new GradientStop(Color.FromArgb(40, 0, 0, 0), 1.0));
                path4ca.Stroke = myBrush4c;
                path4ca.StrokeThickness = 2;
            }

            List<Point> ppOut1f;
            List<Point> ppOut2f;
            if (currentGuide4c == 0)
            {
                ppOut1f = this.ppGuideAz4c;
                ppOut2f = this.ppGuideBz4c;
            }
            else
            {
                ppOut1f = this.ppGuideAz4c;
                ppOut2f = this.ppGuideBz4c;
            }

            List<Point> pp1f = AnimationUtilities.TweenPoints(ppOut1f, ppOut2f, mySprite4c.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom4c = new PathGeometry();
            PathFigure fig4c = new PathFigure();
            var points4c = new Point[11];
            for (var i = 0; i < pp1f.Count; i++)
            {
                points4c[i] = pp1f[i];
            }

            Point[] firstControlPoints4c, secondControlPoints4c;
            GetCurveControlPoints(points4c, out firstControlPoints4c, out secondControlPoints4c, 1);

            PathSegmentCollection secondaryCollection4c = new PathSegmentCollection();

            for (var i = 0; i < pp1f.Count - 1; i++)
            {
                secondaryCollection4c.Add(new BezierSegment(firstControlPoints4c[i], secondControlPoints4c[i], points4c[i + 1], true));
            }

            var secondaryFigure4c = new PathFigure(points4c[0], secondaryCollection4c, false);

            var secondaryGeometry4c = new PathGeometry(new[] { secondaryFigure4c });

            var secondaryGeometryPath4c = new Path { Data = secondaryGeometry4c };
            string pathData4c = secondaryGeometryPath4c.Data.ToString();
            geom4c.Figures.Add(fig4c);
            path4ca.Data = geom4c;
            path4ca.Data = secondaryGeometry4c;

            // Strings 3, 4, 4b and 4c use the same sum-over-600 rule as strings 1, 2 and 2b. The
            // accumulator a is reused and must be reset to 0 before each sum.
            a = 0;
            pointsTot = points3;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path3a.Opacity = a;

            a = 0;
            pointsTot = points4;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path4a.Opacity = a;

            a = 0;
            pointsTot = points4b;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path4ba.Opacity = a;

            a = 0;
            pointsTot = points4c;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path4ca.Opacity = a;
            //***
            //end alt4c ribbon
            //***

            //***
            //begin alt5 ribbon
            //***
            PathSprite mySprite5 = (PathSprite)this.Sprite;
            if (path5 == null)
            {
                path5 = new Path();
                mySprite5.Parent.CanvasElement.Children.Add(path5);
            }
            Path path5a = path5;

            if (mySprite5.CurrentStyle != null)
            {
                LinearGradientBrush myBrush5 = new LinearGradientBrush();
                myBrush5.StartPoint = new Point(0, 1);
                myBrush5.EndPoint = new Point(1, 0);
                // String 5: red that is transparent up to 0.1, opaque at 0.5, and transparent
                // again from 0.9.
                myBrush5.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 0, 0), 0.1));
                myBrush5.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 0.5));
                myBrush5.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 0, 0), 0.9));
                path5a.Stroke = myBrush5;
                path5a.StrokeThickness = 4;
            }

            List<Point> ppOut1g;
            List<Point> ppOut2g;
            if (currentGuide5 == 0)
            {
                ppOut1g = this.ppGuideAz5;
                ppOut2g = this.ppGuideBz5;
            }
            else
            {
                ppOut1g = this.ppGuideAz5;
                ppOut2g = this.ppGuideBz5;
            }

            // Factor 4 on string 5; its travel offsets are 15 right and 17 left.
            List<Point> pp1g = AnimationUtilities.TweenPoints(ppOut1g, ppOut2g, mySprite5.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom5 = new PathGeometry();
            PathFigure fig5 = new PathFigure();
            var points5 = new Point[11];

            for (var i = 0; i < pp1g.Count; i++)
            {
                points5[i] = pp1g[i];
            }

            Point[] firstControlPoints5, secondControlPoints5;
            GetCurveControlPoints(points5, out firstControlPoints5, out secondControlPoints5, 1);

            PathSegmentCollection secondaryCollection5 = new PathSegmentCollection();

            for (var i = 0; i < pp1g.Count - 1; i++)
            {
                secondaryCollection5.Add(new BezierSegment(firstControlPoints5[i], secondControlPoints5[i], points5[i + 1], true));
            }

            var secondaryFigure5 = new PathFigure(points5[0], secondaryCollection5, false);

            var secondaryGeometry5 = new PathGeometry(new[] { secondaryFigure5 });
            var secondaryGeometryPath1c = new Path { Data = secondaryGeometry5 };
            string pathData5 = secondaryGeometryPath1c.Data.ToString();
                geom5.Figures.Add(fig5);
                path5a.Data = geom5;
                path5a.Data = secondaryGeometry5;
            //***
            //end alt5 ribbon
            //***

            //***
            //begin alt6 ribbon
            //***
            PathSprite mySprite6 = (PathSprite)this.Sprite;
            if (path6 == null)
            {
                path6 = new Path();
                mySprite6.Parent.CanvasElement.Children.Add(path6);
            }
            Path path6a = path6;

            if (mySprite6.CurrentStyle != null)
            {
                LinearGradientBrush myBrush6 = new LinearGradientBrush();
                myBrush6.StartPoint = new Point(0, 1);
                myBrush6.EndPoint = new Point(1, 0);
                // String 6: pale peach, transparent at 0.2 and 1.0, with an opaque peak at 0.6.
                myBrush6.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 200, 150), 0.2));
                myBrush6.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 200, 150), 0.6));
                myBrush6.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 200, 150), 1.0));
                path6a.Stroke = myBrush6;
                path6a.StrokeThickness = 4;
            }

            List<Point> ppOut1h;
            List<Point> ppOut2h;
            if (currentGuide6 == 0)
            {
                ppOut1h = this.ppGuideAz6;
                ppOut2h = this.ppGuideBz6;
            }
            else
            {
                ppOut1h = this.ppGuideAz6;
                ppOut2h = this.ppGuideBz6;
            }

            // Factor 5.5 on string 6; its travel offsets are 12 right and 20 left.
            List<Point> pp1h = AnimationUtilities.TweenPoints(ppOut1h, ppOut2h, mySprite6.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom6 = new PathGeometry();
            PathFigure fig6 = new PathFigure();
            var points6 = new Point[11];
            for (var i = 0; i < pp1h.Count; i++)
            {
                points6[i] = pp1h[i];
            }

            Point[] firstControlPoints6, secondControlPoints6;
            GetCurveControlPoints(points6, out firstControlPoints6, out secondControlPoints6, 1);

            PathSegmentCollection secondaryCollection6 = new PathSegmentCollection();

            for (var i = 0; i < pp1h.Count - 1; i++)
            {
                secondaryCollection6.Add(new BezierSegment(firstControlPoints6[i], secondControlPoints6[i], points6[i + 1], true));
            }

            var secondaryFigure6 = new PathFigure(points6[0], secondaryCollection6, false);

            var secondaryGeometry6 = new PathGeometry(new[] { secondaryFigure6 });

            var secondaryGeometryPath6 = new Path { Data = secondaryGeometry6 };
            string pathData6 = secondaryGeometryPath6.Data.ToString();
            geom6.Figures.Add(fig6);
            path6a.Data = geom6;
            path6a.Data = secondaryGeometry6;
            //***
            //end alt6 ribbon
            //***

            //***
            //begin alt7 ribbon
            //***
            PathSprite mySprite7 = (PathSprite)this.Sprite;
            if (path7 == null)
            {
                path7 = new Path();
                mySprite7.Parent.CanvasElement.Children.Add(path7);
            }
            Path path7a = path7;

            if (mySprite7.CurrentStyle != null)
            {
                LinearGradientBrush myBrush7 = new LinearGradientBrush();
                myBrush7.StartPoint = new Point(0, 1);
                myBrush7.EndPoint = new Point(1, 0);
                // String 7: red that is transparent until 0.3, opaque at 0.7, and alpha 50 at the
                // end.
                myBrush7.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 0, 0), 0.3));
                myBrush7.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 0, 0), 0.7));
                myBrush7.GradientStops.Add(new GradientStop(Color.FromArgb(50, 255, 0, 0), 1.0));
                path7a.Stroke = myBrush7;
                path7a.StrokeThickness = 4;
            }

            List<Point> ppOut1i;
            List<Point> ppOut2i;
            if (currentGuide7 == 0)
            {
                ppOut1i = this.ppGuideAz7;
                ppOut2i = this.ppGuideBz7;
            }
            else
            {
                ppOut1i = this.ppGuideAz7;
                ppOut2i = this.ppGuideBz7;
            }

            // Factor 4 on string 7; its travel offsets are 10 right and 22 left.
            List<Point> pp1i = AnimationUtilities.TweenPoints(ppOut1i, ppOut2i, mySprite7.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom7 = new PathGeometry();
            PathFigure fig7 = new PathFigure();
            var points7 = new Point[11];

            for (var i = 0; i < pp1i.Count; i++)
            {
                points7[i] = pp1i[i];
            }

            Point[] firstControlPoints7, secondControlPoints7;
            GetCurveControlPoints(points7, out firstControlPoints7, out secondControlPoints7, 1);

            PathSegmentCollection secondaryCollection7 = new PathSegmentCollection();

            for (var i = 0; i < pp1i.Count - 1; i++)
            {
                secondaryCollection7.Add(new BezierSegment(firstControlPoints7[i], secondControlPoints7[i], points7[i + 1], true));
            }

            var secondaryFigure7 = new PathFigure(points7[0], secondaryCollection7, false);

            var secondaryGeometry7 = new PathGeometry(new[] { secondaryFigure7 });
            var secondaryGeometryPath1d = new Path { Data = secondaryGeometry7 };
            string pathData7 = secondaryGeometryPath1d.Data.ToString();
                geom7.Figures.Add(fig7);
                path7a.Data = geom7;
                path7a.Data = secondaryGeometry7;
            //***
            //end alt7 ribbon
            //***

            //***
            //begin alt8 ribbon
            //***
            PathSprite mySprite8 = (PathSprite)this.Sprite;
            if (path8 == null)
            {
                path8 = new Path();
                mySprite8.Parent.CanvasElement.Children.Add(path8);
            }
            Path path8a = path8;

            if (mySprite8.CurrentStyle != null)
            {
                LinearGradientBrush myBrush8 = new LinearGradientBrush();
                myBrush8.StartPoint = new Point(0, 1);
                myBrush8.EndPoint = new Point(1, 0);
                // String 8: pale yellow, transparent to 0.4, opaque at 0.9, and alpha 150 at 1.
                myBrush8.GradientStops.Add(new GradientStop(Color.FromArgb(0, 255, 250, 150), 0.4));
                myBrush8.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 250, 150), 0.9));
                myBrush8.GradientStops.Add(new GradientStop(Color.FromArgb(150, 255, 250, 150), 1.0));
                path8a.Stroke = myBrush8;
                path8a.StrokeThickness = 4;
            }

            List<Point> ppOut1j;
            List<Point> ppOut2j;
            if (currentGuide8 == 0)
            {
                ppOut1j = this.ppGuideAz8;
                ppOut2j = this.ppGuideBz8;
            }
            else
            {
                ppOut1j = this.ppGuideAz8;
                ppOut2j = this.ppGuideBz8;
            }

            // Factor 6 on string 8; its travel offsets are 7 right and 25 left, the mirror of
            // string 1.
            List<Point> pp1j = AnimationUtilities.TweenPoints(ppOut1j, ppOut2j, mySprite8.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom8 = new PathGeometry();
            PathFigure fig8 = new PathFigure();
            var points8 = new Point[11];
            for (var i = 0; i < pp1j.Count; i++)
            {
                points8[i] = pp1j[i];
            }

            Point[] firstControlPoints8, secondControlPoints8;
            GetCurveControlPoints(points8, out firstControlPoints8, out secondControlPoints8, 1);

            PathSegmentCollection secondaryCollection8 = new PathSegmentCollection();

            for (var i = 0; i < pp1j.Count - 1; i++)
            {
                secondaryCollection8.Add(new BezierSegment(firstControlPoints8[i], secondControlPoints8[i], points8[i + 1], true));
            }

            var secondaryFigure8 = new PathFigure(points8[0], secondaryCollection8, false);

            var secondaryGeometry8 = new PathGeometry(new[] { secondaryFigure8 });

            var secondaryGeometryPath8 = new Path { Data = secondaryGeometry8 };
            string pathData8 = secondaryGeometryPath8.Data.ToString();
            geom8.Figures.Add(fig8);
            path8a.Data = geom8;
            path8a.Data = secondaryGeometry8;
            //***
            //end alt8 ribbon
            //***

            //***
            //begin alt8b ribbon
            //***
            PathSprite mySprite8b = (PathSprite)this.Sprite;
            if (path8b == null)
            {
                path8b = new Path();
                mySprite8b.Parent.CanvasElement.Children.Add(path8b);
            }
            Path path8ba = path8b;

            if (mySprite8b.CurrentStyle != null)
            {
                LinearGradientBrush myBrush8b = new LinearGradientBrush();
                myBrush8b.StartPoint = new Point(0, 1);
                myBrush8b.EndPoint = new Point(1, 0);
                // The 8b ribbon is white, with alpha climbing from 40 to full at 0.8 and ending at
                // 160.
                myBrush8b.GradientStops.Add(new GradientStop(Color.FromArgb(40, 255, 255, 255), 0.0));
                myBrush8b.GradientStops.Add(new GradientStop(Color.FromArgb(255, 255, 255, 255), 0.8));
                myBrush8b.GradientStops.Add(new GradientStop(Color.FromArgb(160, 255, 255, 255), 1.0));
                path8ba.Stroke = myBrush8b;
                path8ba.StrokeThickness = 2;
            }

            List<Point> ppOut1k;
            List<Point> ppOut2k;
            if (currentGuide8b == 0)
            {
                ppOut1k = this.ppGuideAz8b;
                ppOut2k = this.ppGuideBz8b;
            }
            else
            {
                ppOut1k = this.ppGuideAz8b;
                ppOut2k = this.ppGuideBz8b;
            }

            // Factor 3.5 on zone pair 8, eased on the shared tick like the other ribbons.
            List<Point> pp1k = AnimationUtilities.TweenPoints(ppOut1k, ppOut2k, mySprite8b.TimeTick, guideDuration, PennerDoubleAnimation.Equations.QuadEaseInOut);

            PathGeometry geom8b = new PathGeometry();
            PathFigure fig8b = new PathFigure();
            var points8b = new Point[11];
            for (var i = 0; i < pp1k.Count; i++)
            {
                points8b[i] = pp1k[i];
            }

            Point[] firstControlPoints8b, secondControlPoints8b;
            GetCurveControlPoints(points8b, out firstControlPoints8b, out secondControlPoints8b, 1);

            PathSegmentCollection secondaryCollection8b = new PathSegmentCollection();

            for (var i = 0; i < pp1k.Count - 1; i++)
            {
                secondaryCollection8b.Add(new BezierSegment(firstControlPoints8b[i], secondControlPoints8b[i], points8b[i + 1], true));
            }

            var secondaryFigure8b = new PathFigure(points8b[0], secondaryCollection8b, false);

            var secondaryGeometry8b = new PathGeometry(new[] { secondaryFigure8b });

            var secondaryGeometryPath8b = new Path { Data = secondaryGeometry8b };
            string pathData8b = secondaryGeometryPath8b.Data.ToString();
            geom8b.Figures.Add(fig8b);
            path8ba.Data = geom8b;
            path8ba.Data = secondaryGeometry8b;
            //***
            //end alt8b ribbon
            //***

            //***
            //set opacities
            //***
            a = 0;
            // Opacities for strings 5 to 8b, with a reset to 0 before each sum.
            pointsTot = points5;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path5a.Opacity = a;

            a = 0;
            pointsTot = points6;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path6a.Opacity = a;

            a = 0;
            pointsTot = points7;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path7a.Opacity = a;

            a = 0;
            pointsTot = points8;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path8a.Opacity = a;

            a = 0;
            pointsTot = points8b;
            for (int i = 0; i < pointsTot.Length; i++)
            {
                a = a + Math.Abs(startY - pointsTot[i].Y);
            }
            a = a / 600;
            path8ba.Opacity = a;

            // Cycle end, reached only on the tick where TimeTick equals guideDuration. The steps
            // must stay in this order: copy B aside, advance B in place, then copy the saved B
            // into A, so the next tween starts from the shape just reached.
            if (mySprite.TimeTick == guideDuration)
            {
                // Point is a struct, so these assignments save values rather than references. The
                // bound comes from ppGuide2, which works because every guide list has 11 entries.
                for (int i = 0; i < this.ppGuide2.Count; i++)
                {
                    tempGuideA[i] = ppGuide2[i];
                    tempGuideA2[i] = ppGuideBz2[i];
                    tempGuideA3[i] = ppGuideBz3[i];
                    tempGuideA4[i] = ppGuideBz4[i];
                    tempGuideA4b[i] = ppGuideBz4b[i];
                    tempGuideA2b[i] = ppGuideBz2b[i];
                    tempGuideA4c[i] = ppGuideBz4c[i];
                    tempGuideA5[i] = ppGuideBz5[i];
                    tempGuideA6[i] = ppGuideBz6[i];
                    tempGuideA7[i] = ppGuideBz7[i];
                    tempGuideA8[i] = ppGuideBz8[i];
                    tempGuideA8b[i] = ppGuideBz8b[i];
                }

                // makeNextBTS rewrites the list it is given and returns it, so this assignment
                // keeps the same list object.
                ppGuide2 = makeNextBTS(ppGuide2, 1);
                ppGuideBz2 = makeNextBTS(ppGuideBz2, 2);
                ppGuideBz3 = makeNextBTS(ppGuideBz3, 3);
                // The three string-4 guides are advanced in the order 4, 4b, 4c, and each call
                // moves the shared string-4 travel indices. So 4b sees them one knot further out
                // than 4, and 4c two knots further out.
                ppGuideBz4 = makeNextBTS(ppGuideBz4, 4);
                ppGuideBz4b = makeNextBTS(ppGuideBz4b, 4);
                // String 2b shares zone pair 2 with string 2, so its settling clears the zone-2
                // flags, and it rides the string-2 travel knots.
                ppGuideBz2b = makeNextBTS(ppGuideBz2b, 2);
                ppGuideBz4c = makeNextBTS(ppGuideBz4c, 4);
                ppGuideBz5 = makeNextBTS(ppGuideBz5, 5);
                ppGuideBz6 = makeNextBTS(ppGuideBz6, 6);
                ppGuideBz7 = makeNextBTS(ppGuideBz7, 7);
                ppGuideBz8 = makeNextBTS(ppGuideBz8, 8);
                // With 9, none of the per-string offset or flag branches match, so this guide
                // decays by reflection alone.
                ppGuideBz8b = makeNextBTS(ppGuideBz8b, 9);

                // The A guides take the saved pre-update B values. Copying from the temp lists
                // rather than from B keeps A one step behind B.
                for (int i = 0; i < this.ppGuide1.Count; i++)
                {
                    ppGuide1[i] = tempGuideA[i];
                    ppGuideAz2[i] = tempGuideA2[i];
                    ppGuideAz3[i] = tempGuideA3[i];
                    ppGuideAz4[i] = tempGuideA4[i];
                    ppGuideAz4b[i] = tempGuideA4b[i];
                    ppGuideAz2b[i] = tempGuideA2b[i];
                    ppGuideAz4c[i] = tempGuideA4c[i];
                    ppGuideAz5[i] = tempGuideA5[i];
                    ppGuideAz6[i] = tempGuideA6[i];
                    ppGuideAz7[i] = tempGuideA7[i];
                    ppGuideAz8[i] = tempGuideA8[i];
                    ppGuideAz8b[i] = tempGuideA8b[i];
                }

                // Swaps the 0/1 guide markers for every string, so each flips once per cycle.
                Int32 previousGuide;
                previousGuide = currentGuide;
                currentGuide = nextGuide;
                nextGuide = previousGuide;

                Int32 previousGuide2;
                previousGuide2 = currentGuide2;
                currentGuide2 = nextGuide2;
                nextGuide2 = previousGuide2;

                Int32 previousGuide3;
                previousGuide3 = currentGuide3;
                currentGuide3 = nextGuide3;
                nextGuide3 = previousGuide3;

                Int32 previousGuide4;
                previousGuide4 = currentGuide4;
                currentGuide4 = nextGuide4;
                nextGuide4 = previousGuide4;

                Int32 previousGuide4b;
                previousGuide4b = currentGuide4b;
                currentGuide4b = nextGuide4b;
                nextGuide4b = previousGuide4b;

                Int32 previousGuide2b;
                previousGuide2b = currentGuide2b;
                currentGuide2b = nextGuide2b;
                nextGuide2b = previousGuide2b;

                Int32 previousGuide4c;
                previousGuide4c = currentGuide4c;
                currentGuide4c = nextGuide4c;
                nextGuide4c = previousGuide4c;

                Int32 previousGuide5;
                previousGuide5 = currentGuide5;
                currentGuide5 = nextGuide5;
                nextGuide5 = previousGuide5;

                Int32 previousGuide6;
                previousGuide6 = currentGuide6;
                currentGuide6 = nextGuide6;
                nextGuide6 = previousGuide6;

                Int32 previousGuide7;
                previousGuide7 = currentGuide7;
                currentGuide7 = nextGuide7;
                nextGuide7 = previousGuide7;

                Int32 previousGuide8;
                previousGuide8 = currentGuide8;
                currentGuide8 = nextGuide8;
                nextGuide8 = previousGuide8;

                Int32 previousGuide8b;
                previousGuide8b = currentGuide8b;
                currentGuide8b = nextGuide8b;
                nextGuide8b = previousGuide8b;

                // Restarts the tween for all twelve ribbons at once, since they share this
                // TimeTick. The reset tick is also even, so the impulse check that follows runs on
                // it.
                mySprite.TimeTick = 0;
            }

            // Impulses are checked only on even ticks, which halves how often zone counters are
            // read and reset here.
            if (mySprite.TimeTick % 2 == 0)
            {
                // Zone counters belong to KinectManager, and this loop both reads and writes them.
                for (Int32 i = 0; i < this.Sprite.Stage.kinectManager.kinectZones.Count; i++)
                {
                    KinectManager.KinectZone myZone = this.Sprite.Stage.kinectManager.kinectZones[i];
                    // Counters at 200 or more are reset to 0 here, and only on even sprite ticks.
                    if (myZone.TimeTick >= 200)
                    { myZone.TimeTick = 0; }
                    // A zone needs a count of 3 before it can strike. The impulse force then
                    // scales with the count, for example 3 × 3.5 = 10.5 for string 1.
                    if (myZone.TimeTick >= 3)
                    {
                        // (i + 1) / 2 divides integers, so zones 1 and 2 map to string 1, zones 3
                        // and 4 to string 2, and so on up to zones 15 and 16 for string 8. Zone 0
                        // gives 0, and zones from 17 give 9 or more, which none of the branches
                        // handle.
                        Double half = (i + 1) / 2;
                        half = Math.Ceiling(half);
                        Int32 stringNumber = Convert.ToInt32(Math.Round(half, 0, MidpointRounding.ToEven));

                        // Each flag lets one impulse in per settle. The first zone of the pair
                        // found at 3 or more strikes the B guide mid-tween, and the flag blocks
                        // further strikes until makeNextBTS sees netY below 200.
                        if (!isWave && stringNumber == 1)
                        {
                            // With a force above 0, makeBTS also moves this string's travel
                            // indices onto the struck knot.
                            ppGuide2 = makeBTS(stringNumber, myZone.TimeTick * 3.5, startY, ppGuide2);
                            isWave = true;
                        }
                        if (!isWave2 && stringNumber == 2)
                        {
                            ppGuideBz2 = makeBTS(stringNumber, myZone.TimeTick * 4.5, startY, ppGuideBz2);
                            isWave2 = true;
                        }
                        // Strings 2 and 2b are struck from the same zone in the same pass, with
                        // factors 4.5 and 5.5. Both calls reset the shared string-2 travel
                        // indices.
                        if (!isWave2b && stringNumber == 2)
                        {
                            ppGuideBz2b = makeBTS(stringNumber, myZone.TimeTick * 5.5, startY, ppGuideBz2b);
                            isWave2b = true;
                        }
                        if (!isWave3 && stringNumber == 3)
                        {
                            ppGuideBz3 = makeBTS(stringNumber, myZone.TimeTick * 6, startY, ppGuideBz3);
                            isWave3 = true;
                        }
                        if (!isWave4 && stringNumber == 4)
                        {
                            ppGuideBz4 = makeBTS(stringNumber, myZone.TimeTick * 4.5, startY, ppGuideBz4);
                            isWave4 = true;
                        }
                        // The three string-4 ribbons take factors 4.5, 3.5 and 6 from the same
                        // count, so their shapes differ in height around the same knot.
                        if (!isWave4b && stringNumber == 4)
                        {
                            ppGuideBz4b = makeBTS(stringNumber, myZone.TimeTick * 3.5, startY, ppGuideBz4b);
                            isWave4b = true;
                        }
                        if (!isWave4c && stringNumber == 4)
                        {
                            ppGuideBz4c = makeBTS(stringNumber, myZone.TimeTick * 6, startY, ppGuideBz4c);
                            isWave4c = true;
                        }
                        if (!isWave5 && stringNumber == 5)
                        {
                            ppGuideBz5 = makeBTS(stringNumber, myZone.TimeTick * 4, startY, ppGuideBz5);
                            isWave5 = true;
                        }
                        if (!isWave6 && stringNumber == 6)
                        {
                            ppGuideBz6 = makeBTS(stringNumber, myZone.TimeTick * 5.5, startY, ppGuideBz6);
                            isWave6 = true;
                        }
                        if (!isWave7 && stringNumber == 7)
                        {
                            ppGuideBz7 = makeBTS(stringNumber, myZone.TimeTick * 4, startY, ppGuideBz7);
                            isWave7 = true;
                        }
                        if (!isWave8 && stringNumber == 8)
                        {
                            ppGuideBz8 = makeBTS(stringNumber, myZone.TimeTick * 6, startY, ppGuideBz8);
                            isWave8 = true;
                        }
                        // The 8b ribbon shares zone pair 8 with string 8 and is released when
                        // string 8's guide settles.
                        if (!isWave8b && stringNumber == 8)
                        {
                            ppGuideBz8b = makeBTS(stringNumber, myZone.TimeTick * 3.5, startY, ppGuideBz8b);
                            isWave8b = true;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Flattens every guide and removes the twelve paths from the given canvas, setting each
        /// field to null so the next UpdateSprite creates and attaches fresh paths. It leaves the
        /// busy flags, travel indices and TimeTick untouched, so a string that was moving stays
        /// blocked from new impulses until a later makeNextBTS call finds netY under 200.
        /// </summary>
        public override void ClearCanvas(Canvas canvas)
        {
            // A force of 0 leaves the travel indices as they are and gives flat lines, as in the
            // constructor.
            ppGuide1 = makeBTS(1, 0, startY, ppGuide1);
            ppGuide2 = makeBTS(1, 0, startY, ppGuide2);

            ppGuideAz2 = makeBTS(2, 0, startY, ppGuideAz2);
            ppGuideBz2 = makeBTS(2, 0, startY, ppGuideBz2);

            ppGuideAz2b = makeBTS(2, 0, startY, ppGuideAz2b);
            ppGuideBz2b = makeBTS(2, 0, startY, ppGuideBz2b);

            ppGuideAz3 = makeBTS(3, 0, startY, ppGuideAz3);
            ppGuideBz3 = makeBTS(3, 0, startY, ppGuideBz3);

            ppGuideAz4 = makeBTS(4, 0, startY, ppGuideAz4);
            ppGuideBz4 = makeBTS(4, 0, startY, ppGuideBz4);

            ppGuideAz4b = makeBTS(4, 0, startY, ppGuideAz4b);
            ppGuideBz4b = makeBTS(4, 0, startY, ppGuideBz4b);

            ppGuideAz4c = makeBTS(4, 0, startY, ppGuideAz4c);
            ppGuideBz4c = makeBTS(4, 0, startY, ppGuideBz4c);

            ppGuideAz5 = makeBTS(5, 0, startY, ppGuideAz5);
            ppGuideBz5 = makeBTS(5, 0, startY, ppGuideBz5);

            ppGuideAz6 = makeBTS(6, 0, startY, ppGuideAz6);
            ppGuideBz6 = makeBTS(6, 0, startY, ppGuideBz6);

            ppGuideAz7 = makeBTS(7, 0, startY, ppGuideAz7);
            ppGuideBz7 = makeBTS(7, 0, startY, ppGuideBz7);

            ppGuideAz8 = makeBTS(8, 0, startY, ppGuideAz8);
            ppGuideBz8 = makeBTS(8, 0, startY, ppGuideBz8);

            ppGuideAz8b = makeBTS(8, 0, startY, ppGuideAz8b);
            ppGuideBz8b = makeBTS(8, 0, startY, ppGuideBz8b);

            // Nulling the field is what makes UpdateSprite build and attach a new Path on its next
            // call.
            if (path != null)
            {
                canvas.Children.Remove(path);
                path = null;
            }
            if (path2 != null)
            {
                canvas.Children.Remove(path2);
                path2 = null;
            }
            if (path3 != null)
            {
                canvas.Children.Remove(path3);
                path3 = null;
            }
            if (path4 != null)
            {
                canvas.Children.Remove(path4);
                path4 = null;
            }
            if (path4b != null)
            {
                canvas.Children.Remove(path4b);
                path4b = null;
            }
            if (path2b != null)
            {
                canvas.Children.Remove(path2b);
                path2b = null;
            }
            if (path4c != null)
            {
                canvas.Children.Remove(path4c);
                path4c = null;
            }
            if (path5 != null)
            {
                canvas.Children.Remove(path5);
                path5 = null;
            }
            if (path6 != null)
            {
                canvas.Children.Remove(path6);
                path6 = null;
            }
            if (path7 != null)
            {
                canvas.Children.Remove(path7);
                path7 = null;
            }
            if (path8 != null)
            {
                canvas.Children.Remove(path8);
                path8 = null;
            }
            if (path8b != null)
            {
                canvas.Children.Remove(path8b);
                path8b = null;
            }
        }

        /// <summary>
        /// Computes cubic Bezier control points for a smooth curve through the knots, solving
        /// separately for x and y with GetFirstControlPoints. For n segments it returns n first and
        /// n second control points.
        /// </summary>
        public static void GetCurveControlPoints(Point[] knots, out Point[] firstControlPoints, out Point[] secondControlPoints, double diff)
        {
            // n is the segment count, so 11 knots give 10 segments.
            var n = knots.Length - 1;

            // Fewer than two knots give empty arrays and therefore no segments.
            if (n < 1)
            {
                firstControlPoints = new Point[0];
                secondControlPoints = new Point[0];
                return;
            }

            // With n equal to 1, the interior loop is skipped and the last-row formula overwrites
            // rhs[0], so the single first control point is (8·K0 + K1) / 4.
            var rhs = new double[n];

            // Set right hand side X values
            for (var i = 1; i < n - 1; ++i)
                rhs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;

            // These are the end rows of the system. Both use the natural-end condition (second
            // derivative 0 at the start and at the end knot). The last row is solved with
            // diagonal 3.5 in GetFirstControlPoints.
            rhs[0] = knots[0].X + 2 * knots[1].X;
            rhs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;

            // Interior rows are 4·K[i] + 2·K[i+1], which come from requiring equal first and
            // second derivatives where segments meet.
            var xControl = GetFirstControlPoints(rhs);

            // The same rhs array is reused for y, which is possible because the solver returned
            // the x solution in a new array.
            for (var i = 1; i < n - 1; ++i)
                rhs[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;

            rhs[0] = knots[0].Y + 2 * knots[1].Y;
            rhs[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;

            var yControl = GetFirstControlPoints(rhs);

            firstControlPoints = new Point[n];
            secondControlPoints = new Point[n];

            for (var i = 0; i < n; ++i)
            {
                firstControlPoints[i] = new Point(xControl[i], yControl[i]);
                // Second control points mirror the next segment's first control point through the
                // shared knot, 2·K[i+1] − P1[i+1], which keeps the slope continuous. The last one
                // is the midpoint of the end knot and the final first control point.
                if (i < n - 1)
                    secondControlPoints[i] = new Point(2 * knots[i + 1].X - xControl[i + 1], 2 * knots[i + 1].Y - yControl[i + 1]);
                else
                    secondControlPoints[i] = new Point((knots[n].X + xControl[n - 1]) / 2, (knots[n].Y + yControl[n - 1]) / 2);
            }
        }

        /// <summary>
        /// Solves the tridiagonal system with a diagonal of 2, 4, …, 4, 3.5 and off-diagonals of 1,
        /// using the Thomas algorithm in O(n). It requires rhs.Length ≥ 1. With length 1 it returns
        /// rhs[0] / 2.
        /// </summary>
        private static double[] GetFirstControlPoints(double[] rhs)
        {
            int n = rhs.Length;

            var x = new double[n]; // Solution vector 
            var tmp = new double[n]; // Temp workspace

            // The first row has diagonal 2, so x[0] starts as rhs[0] / 2.
            var b = 2.0;
            x[0] = rhs[0] / b;
            for (var i = 1; i < n; i++) // Decomposition and forward substitution. 
            {
                // tmp[i] stores 1 / (previous pivot), the eliminated super-diagonal term that back
                // substitution reuses.
                tmp[i] = 1 / b;
                // Only the last row uses the diagonal 3.5 instead of 4, matching the end-row form
                // built by the caller.
                b = ((i < n - 1) ? 4.0 : 3.5) - tmp[i];
                // Worked for two rows, 2x0 + x1 = r0 and x0 + 3.5x1 = r1: b becomes 3.5 − 0.5 = 3,
                // x1 = (r1 − r0 / 2) / 3, and back substitution then gives x0 = r0 / 2 − 0.5·x1.
                x[i] = (rhs[i] - x[i - 1]) / b;
            }

            // Walks from the second-to-last entry back to the first, subtracting each solved
            // neighbour.
            for (var i = 1; i < n; i++)
                x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.

            // Returns a new array and leaves rhs unchanged, so the caller can refill rhs for the
            // other coordinate.
            return x;
        }
    }
}
