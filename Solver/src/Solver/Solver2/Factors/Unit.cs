/*
 * Converts a quantity such as "5 km" into another unit as a chain of explained solver steps, and
 * renders units as text and MathML. Unit is the expression-tree leaf that wraps a UnitType.
 * UnitType is a fixed set of symbols, each tagged with a dimension. UnitConversion holds a table
 * of pairwise conversions, indexed by source unit when the class is first used. GetConversionSteps
 * checks the two units, asks Path for the shortest chain of table entries, then multiplies by one
 * conversion fraction per hop and simplifies after each multiplication so the units cancel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Operators;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver.Solver2.Factors
{
    /// <summary>
    /// Leaf node for a unit symbol; two Units are equal exactly when their UnitTypes are equal, so
    /// equal units hash alike and can cancel or be matched in the tree.
    /// </summary>
    class Unit : Factor
    {
        internal readonly UnitType Type;

        internal Unit(UnitType type, Node stepParent = null, Explanation expl = null):base(stepParent, expl)
        {
            Type = type;
        }

        public override string ToString()
        {
            return Type.ToString();
        }

        public override string ToSolverFormatUndecorated()
        {
            return Type.ToSolverFormatUndecorated();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Type.ToSeoText(options);
        }

        /// <summary>
        /// The copy keeps the step parent and explanation so that a cloned unit still belongs to
        /// the same step chain.
        /// </summary>
        internal override Node Clone()
        {
            return new Unit(Type, StepParent, Explanation);
        }

        /// <summary>
        /// Rendering is delegated to UnitType, which marks the symbol as normal MathML text so it
        /// displays upright rather than as an italic variable.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            return Type.ToMathMLUndecorated(ci, depth);
        }

        /// <summary>
        /// Accepts either a two-item list literal (quantity, unit) or a Multiplication whose right
        /// child is the starting unit. Each early exit returns a holder with a single explanatory
        /// step and no conversion.
        /// </summary>
        internal static StepHolder GetConversionSteps(Node numUnit, Unit target)
        {
            // A list literal is turned into a Multiplication of its first two children so that
            // both input forms are handled the same way below.
            var numUnitMultiply = numUnit as ExpressionListLiteral != null
                ? new Multiplication(((ExpressionListLiteral)numUnit).GetChildren()[0], ((ExpressionListLiteral)numUnit).GetChildren()[1]) : numUnit as Multiplication;
            var start = numUnitMultiply.RightChild as Unit;
            var toReturn = new StepHolder();
            // Dimensions come from UnitType, where tons and pounds are Weight but grams are Mass,
            // so grams to pounds stops here.
            if(start.Type.Dimension != target.Type.Dimension){toReturn.Add(new ProbStep { new Explanation("The units are of different dimensions.") }); return toReturn;}
            if(start.Type.Equals(target.Type)){toReturn.Add(new ProbStep { new Explanation("Must convert between different units.") }); return toReturn;}
            Node replacement = numUnitMultiply;
            // Path returns an empty list only for equal units, which were already rejected above.
            // It returns null when the target cannot be reached through the table.
            var path = UnitConversion.Path(start.Type, target.Type);
            if(path == null){toReturn.Add(new ProbStep { new Explanation("Conversion between these units is not supported.") }); return toReturn;}
            // Worked example: for 2 mi to in, the path is mi->ft then ft->in. The first pass
            // multiplies by 5280ft/1mi and simplifies to 10560ft. The second pass multiplies by
            // 12in/1ft and gives 126720in.
            foreach (var conversion in path)
            {
                // The previous replacement is passed as step parent, so each multiplication
                // becomes a step that follows the prior result.
                replacement = new Multiplication(replacement, conversion.toFraction(), true, true, false, false, replacement, new Explanation("Convert {0} to {1} by multiplying by {2}.",
                    new Unit(conversion.From), new Unit(conversion.To), conversion.toFraction()));
                // After simplifying, the result is linked back to the product that was simplified,
                // under a "Cancel." explanation, so the cancellation shows as a detail step.
                replacement = replacement.Simplify(null).MakeMoreDetail(replacement, new Explanation("Cancel."));
            }
            // The simplify writes a result of one unit as the bare unit (1mi as mi); the answer keeps its 1.
            if (replacement is Unit)
            {
                // The clone keeps step parent, explanation and MoreDetail so the rebuilt 1·unit
                // stays in the same step chain.
                replacement = new Multiplication(RationalNumber.One, replacement.Clone(), true, true, false, false, replacement.StepParent, replacement.Explanation) { MoreDetail = replacement.MoreDetail };
            }

            return replacement.ToStepHolder(false);
        }

        public override bool Equals(object obj)
        {
            var otherUnit = obj as Unit;
            return otherUnit != null && Type.Equals(otherUnit.Type);
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }
    }

    /// <summary>
    /// Only the static instances below can exist, because the constructor is private. Equality and
    /// hashing still go by the symbol string rather than by reference.
    /// </summary>
    class UnitType
    {
        /// <summary>
        /// The displayed symbol, used for every text form and as the identity of the unit.
        /// </summary>
        private readonly string _type;

        /// <summary>
        /// Conversion is attempted only between units with the same dimension.
        /// </summary>
        internal readonly UnitDimension Dimension;

        private UnitType(string type, UnitDimension dim)
        {
            _type = type;
            Dimension = dim;
        }

        internal string ToSeoText(SeoTextOptions options)
        {
            return _type;
        }

        public override string ToString()
        {
            return _type;
        }

        internal string ToSolverFormatUndecorated()
        {
            return _type;
        }

        internal string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            return String.Format("<mi mathvariant=\"normal\">{0}</mi>", _type);
        }

        public override int GetHashCode()
        {
            return _type.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            var otherUnit = obj as UnitType;
            return otherUnit != null && _type == otherUnit._type;
        }


        internal enum UnitDimension {
            Length,
            Time,
            Weight,
            Mass,
            Volume,
            Speed,
            Acceleration,
        }
        /// <summary>
        /// Declaration order has no effect on conversion; only the Conversions table decides which
        /// units can be reached from one another.
        /// </summary>
        internal static readonly UnitType Kilometers = new UnitType("km", UnitDimension.Length);
        internal static readonly UnitType Hectometers = new UnitType("hm", UnitDimension.Length);
        internal static readonly UnitType Decameters = new UnitType("dam", UnitDimension.Length);
        internal static readonly UnitType Meters = new UnitType("m", UnitDimension.Length);
        internal static readonly UnitType Decimeters = new UnitType("dm", UnitDimension.Length);
        internal static readonly UnitType Centimeters = new UnitType("cm", UnitDimension.Length);
        internal static readonly UnitType Millimeters = new UnitType("mm", UnitDimension.Length);
        internal static readonly UnitType Miles = new UnitType("mi", UnitDimension.Length);
        internal static readonly UnitType Yards = new UnitType("yds", UnitDimension.Length);
        internal static readonly UnitType Feet = new UnitType("ft", UnitDimension.Length);
        internal static readonly UnitType Inches = new UnitType("in", UnitDimension.Length);

        internal static readonly UnitType Kiloliters = new UnitType("kL", UnitDimension.Volume);
        internal static readonly UnitType Hectoliters = new UnitType("hL", UnitDimension.Volume);
        internal static readonly UnitType Decaliters = new UnitType("daL", UnitDimension.Volume);
        internal static readonly UnitType Liters = new UnitType("L", UnitDimension.Volume);
        internal static readonly UnitType Deciliters = new UnitType("dL", UnitDimension.Volume);
        internal static readonly UnitType Centiliters = new UnitType("cL", UnitDimension.Volume);
        internal static readonly UnitType Milliliters = new UnitType("mL", UnitDimension.Volume);
        internal static readonly UnitType Gallons = new UnitType("gal", UnitDimension.Volume);
        internal static readonly UnitType Quarts = new UnitType("qts", UnitDimension.Volume);
        internal static readonly UnitType Pints = new UnitType("pts", UnitDimension.Volume);
        internal static readonly UnitType Cups = new UnitType("cups", UnitDimension.Volume);
        internal static readonly UnitType Ounces = new UnitType("oz", UnitDimension.Volume);

        internal static readonly UnitType Kilogram = new UnitType("kg", UnitDimension.Mass);
        internal static readonly UnitType Hectograms = new UnitType("hg", UnitDimension.Mass);
        internal static readonly UnitType Decagrams = new UnitType("dag", UnitDimension.Mass);
        internal static readonly UnitType Grams = new UnitType("g", UnitDimension.Mass);
        internal static readonly UnitType Decigrams = new UnitType("dg", UnitDimension.Mass);
        internal static readonly UnitType Centigrams = new UnitType("cg", UnitDimension.Mass);
        internal static readonly UnitType Milligrams = new UnitType("mg", UnitDimension.Mass);
        internal static readonly UnitType Tons = new UnitType("tons", UnitDimension.Weight);
        internal static readonly UnitType Pounds = new UnitType("lbs", UnitDimension.Weight);

        internal static readonly UnitType Years = new UnitType("year", UnitDimension.Time);
        internal static readonly UnitType Days = new UnitType("day", UnitDimension.Time);
        internal static readonly UnitType Hours = new UnitType("h", UnitDimension.Time);
        internal static readonly UnitType Minutes = new UnitType("min", UnitDimension.Time);
        internal static readonly UnitType Seconds = new UnitType("s", UnitDimension.Time);

    }

    /// <summary>
    /// One directed edge of the conversion graph: FromRatio of From equals ToRatio of To, e.g. 1 km
    /// = 1000 m.
    /// </summary>
    class UnitConversion
    {
        /// <summary>
        /// Every edge is directed, so each pair is listed in both directions. A unit with no
        /// entries here cannot be converted even within its own dimension. Order matters: Path
        /// breaks ties between equally short routes by the order edges appear in this list.
        /// </summary>
        internal static readonly List<UnitConversion> Conversions = new List<UnitConversion>
        {
            new UnitConversion(1, UnitType.Kilometers, 1000, UnitType.Meters), 
            new UnitConversion(1000, UnitType.Meters, 1, UnitType.Kilometers), 
            new UnitConversion(100, UnitType.Centimeters, 1, UnitType.Meters), 
            new UnitConversion(1, UnitType.Meters, 100, UnitType.Centimeters), 
            new UnitConversion(1, UnitType.Miles, 1760, UnitType.Yards),
            new UnitConversion(1760, UnitType.Yards, 1, UnitType.Miles),
            new UnitConversion(1, UnitType.Miles, 5280, UnitType.Feet),
            new UnitConversion(5280, UnitType.Feet, 1, UnitType.Miles),
            new UnitConversion(3, UnitType.Feet, 1, UnitType.Yards),
            new UnitConversion(1, UnitType.Yards, 3, UnitType.Feet),
            new UnitConversion(1, UnitType.Feet, 12, UnitType.Inches),
            new UnitConversion(12, UnitType.Inches, 1, UnitType.Feet),
            new UnitConversion(1, UnitType.Yards, .9144, UnitType.Meters),
            new UnitConversion(1, UnitType.Meters, 1.09361, UnitType.Yards),
            new UnitConversion(1, UnitType.Miles, 1.60934, UnitType.Kilometers),
            new UnitConversion(1, UnitType.Kilometers, 0.621371, UnitType.Miles),
            
            new UnitConversion(1, UnitType.Liters, 0.264172, UnitType.Gallons),

            new UnitConversion(1, UnitType.Gallons, 3.78541, UnitType.Liters),
            new UnitConversion(1, UnitType.Years, 365, UnitType.Days),
            new UnitConversion(365, UnitType.Days, 1, UnitType.Years),
            new UnitConversion(1, UnitType.Days, 24, UnitType.Hours),
            new UnitConversion(24, UnitType.Hours, 1, UnitType.Days),
            new UnitConversion(1, UnitType.Hours, 60, UnitType.Minutes),
            new UnitConversion(60, UnitType.Minutes, 1, UnitType.Hours),
            new UnitConversion(1, UnitType.Minutes, 60, UnitType.Seconds),
            new UnitConversion(60, UnitType.Seconds, 1, UnitType.Minutes),
        };

        /// <summary>
        /// Adjacency list keyed by source unit and filled by the static constructor. Units with no
        /// outgoing conversions have no key.
        /// </summary>
        private static readonly Dictionary<UnitType, List<UnitConversion>> _transition;

        internal readonly UnitType From;
        internal readonly UnitType To;

        internal readonly RationalNumber FromRatio;
        internal readonly RationalNumber ToRatio;

        private UnitConversion(RationalNumber fromRatio, UnitType from, RationalNumber toRatio, UnitType to)
        {
            From = from;
            FromRatio = fromRatio;
            To = to;
            ToRatio = toRatio;
        }

        /// <summary>
        /// Field initializers run before this body, so Conversions is already filled when it is
        /// grouped here. Each list keeps the table's order.
        /// </summary>
        static UnitConversion()
        {
            _transition = new Dictionary<UnitType, List<UnitConversion>>();
            foreach (var conversion in Conversions)
            {
                List<UnitConversion> list;
                if (!_transition.TryGetValue(conversion.From, out list))
                {
                    list = new List<UnitConversion>();
                    _transition.Add(conversion.From, list);
                }
                list.Add(conversion);
            }
        }

        /// <summary>
        /// Dijkstra's search with every edge costing 1, so the result has the fewest hops. Example
        /// for km to yds: km-&gt;m and km-&gt;mi both reach distance 1. m is dequeued first because
        /// it was added first, so m-&gt;yds sets yds to 2. The later mi-&gt;yds also gives 2, which
        /// is not smaller, so the path is km-&gt;m-&gt;yds.
        /// </summary>
        internal static List<UnitConversion> Path(UnitType start, UnitType end)
        {
            if (start.Equals(end))
            {
                return new List<UnitConversion>();
            }

            var prev = new Dictionary<UnitType, UnitConversion>();
            var dist = new Dictionary<UnitType, double> {{start, 0.0}};
            // A unit is added to remaining only the first time it gets a distance, so the list
            // never holds duplicates.
            var remaining = new List<UnitType> {start};

            while (remaining.Any())
            {
                // A linear scan per iteration; the graph is small. OrderBy is stable, so equal
                // distances are taken in insertion order.
                var u = remaining.OrderBy(x => dist[x]).First();
                remaining.Remove(u);
                var d = dist[u];
                List<UnitConversion> outgoing;
                // Units with no outgoing conversions are dead ends and are skipped.
                if (!_transition.TryGetValue(u, out outgoing)) continue;
                foreach (var conversion in outgoing)
                {
                    var newDist = d + 1;
                    double v;
                    if(!dist.TryGetValue(conversion.To, out v))
                    {
                        // An unseen unit starts at MaxValue, so the first route found to it always
                        // wins the comparison below.
                        v = Double.MaxValue;
                        remaining.Add(conversion.To);
                    }
                    if(newDist < v)
                    {
                        dist[conversion.To] = newDist;
                        prev[conversion.To] = conversion;
                    }
                }
            }

            var toReturn = new List<UnitConversion>();
            var current = end;
            // Walks prev backwards from the target and prepends each edge, so the returned list
            // runs from start to end.
            while (!current.Equals(start))
            {
                UnitConversion pathStep;
                // A missing link means the target was never reached, which the caller reports as
                // unsupported.
                if (!prev.TryGetValue(current, out pathStep)) return null;
                toReturn.Insert(0, pathStep);
                current = pathStep.From;
            }
            return toReturn;
        }

        /// <summary>
        /// Builds (ToRatio·To)/(FromRatio·From), e.g. (1000·m)/(1·km) for km-&gt;m. The ratio
        /// equals one, so multiplying by it keeps the value while the From unit cancels. The ratios
        /// are cloned so that tree nodes are not shared between fractions.
        /// </summary>
        internal Fraction toFraction()
        {
            var numerator = new Multiplication(ToRatio.Clone(), new Unit(To));
            var denominator = new Multiplication(FromRatio.Clone(), new Unit(From));
            return new Fraction(numerator, denominator);
        }

        public override string ToString()
        {
            return From + "->" + To;
        }
    }
}
