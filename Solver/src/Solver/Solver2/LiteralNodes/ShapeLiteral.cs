/*
 * Describes a geometric figure by a type name and a set of labelled measurements, such as r= for a
 * circle's radius, and renders it in several formats. The measurements come either from a sorted
 * dictionary or from a table that TableToDictionary flattens, keyed by label text. AsciiOrder and
 * SolverOrder fix, for each type, which labels are written and in what order. Labels missing from
 * a type's list are left out of those outputs, and listed labels with no value render as empty.
 */
using System.Collections.Generic;
using System.Globalization;
using Solver.Solver2.Explanations;
using System.Linq;
using Solver2;
using Solver2.Factors;

namespace Solver.Solver2.LiteralNodes
{
    class ShapeLiteral : LiteralNode
    {
        /// <summary>
        /// Keys are the type names; a type missing here makes the dictionary lookups in ToAsciiMath
        /// and ToSeoText throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, List<string>> AsciiOrder = new Dictionary<string, List<string>>
        {
            {"rectangle", new List<string>{"l=", "w="}},
            {"circle", new List<string>{"r="}},
            {"triangle", new List<string>{"h=", "b="}},
            {"parallelogram", new List<string>{"h=", "b="}},
            {"trapezoid", new List<string>{"b_1=", "b_2=", "h="}},
            {"box", new List<string>{"h=", "l=", "w="}},
            {"sphere", new List<string>{"r="}},
            {"cone", new List<string>{"h=", "r="}},
            {"cylinder", new List<string>{"h=", "r="}},
            {"pyramid", new List<string>{"h=", "w=", "l="}},
            {"tri", new List<string>(){"AC=", "A=", "AB=", "B=", "BC=", "C="}}
        };

        /// <summary>
        /// Same labels as AsciiOrder but in the order the solver format expects, for example box
        /// writes l, w, h instead of h, l, w.
        /// </summary>
        private static readonly Dictionary<string, List<string>> SolverOrder = new Dictionary<string, List<string>>
        {
            {"rectangle", new List<string>{"l=", "w="}},
            {"circle", new List<string>{"r="}},
            {"triangle", new List<string>{"h=", "b="}},
            {"parallelogram", new List<string>{"h=", "b="}},
            {"trapezoid", new List<string>{"b_1=", "h=", "b_2="}},
            {"box", new List<string>{"l=", "w=", "h="}},
            {"sphere", new List<string>{"r="}},
            {"cone", new List<string>{"h=", "r="}},
            {"cylinder", new List<string>{"h=", "r="}},
            {"pyramid", new List<string>{"w=", "l=", "h="}},
            {"tri", new List<string>()
                {"A=", "C=", "B=", "AC=", "BC=", "AB="}}
        };

        private readonly string _type;
        private readonly SortedDictionary<string, Node> _values;

        public ShapeLiteral(string type, TableLiteral table, Node stepParent = null, Explanation Explanation = null) :
            this(type, TableToDictionary(table), stepParent, Explanation)
        {
        }

        public ShapeLiteral(string type, SortedDictionary<string, Node> values, Node stepParent = null,
            Explanation explanation = null) : base(stepParent, explanation)
        {
            _type = type;
            _values = values;
        }

        /// <summary>
        /// Labels are the ASCII math of each row's first cell, so a row whose first cell renders as
        /// r= fills the r= slot.
        /// </summary>
        private static SortedDictionary<string, Node> TableToDictionary(TableLiteral table)
        {
            var dict = new SortedDictionary<string, Node>();
            // When nested tables exist, each one is flattened recursively, and for a label seen
            // more than once the first value kept wins; otherwise the table's own rows are read.
            if (table.Any<TableLiteral>(t => t != table))
            {
                foreach (var tab in table.Enumerate<TableLiteral>(true, false).Where(t => t != table))
                {
                    foreach (var kvp in TableToDictionary(tab))
                    {
                        if (!dict.ContainsKey(kvp.Key))
                            dict.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            else
            {
                foreach (var row in table.GetChildrenInRows())
                {
                    // Add throws ArgumentException if two rows render to the same label.
                    dict.Add(row[0].ToAsciiMath(), row[1]);
                }
            }

            return dict;
        }

        public override string ToAsciiMath()
        {
            var referencePointType = _type == "tri" ? "tri" : "shape";
            // For a circle with r=5 this yields \circle\shapeTable[[r=,5]]; the tri type uses
            // triTable instead, and a missing value leaves [r=,].
            return @"\" + _type + @"\" + referencePointType + @"Table[" +
                   string.Join(",", AsciiOrder[_type].Select(type => @"[" + type + "," +
                                                           (_values.ContainsKey(type)
                                                               ? _values[type].ToAsciiMath()
                                                               : "") + @"]")) + "]";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return _type + string.Join("", AsciiOrder[_type].Select(type => "{" +
                                                                          (_values.ContainsKey(type)
                                                                              ? _values[type].ToSeoText(options)
                                                                              : "") + @"}"));
        }

        public override string ToSolverFormatUndecorated()
        {
            var list = new List<string> {_type};
            // Values are written as ASCII math even in solver format; a rectangle with only l=3
            // gives <G>rectangle,3,<g>.
            list.AddRange(SolverOrder[_type].Select(type => _values.ContainsKey(type)
                ? _values[type].ToAsciiMath()
                : ""));
            if (_type.Equals("tri"))
            {
                // Triangles also append the vertex names A, C, B after the measurements.
                list.AddRange(new List<string>{"A", "C", "B"});
            }
            return "<G>" + string.Join(",", list) + "<g>";
        }

        public override string ToString()
        {
            // Lists every stored entry in sorted key order, including labels that are not in the
            // type's order lists.
            return @"\" + _type + "{" + string.Join(",", _values.Select(kvp => kvp.Key + ":" + kvp.Value)) + "}";
        }

        internal override Node Clone()
        {
            // The clone shares the same value dictionary.
            return new ShapeLiteral(_type, _values, StepParent, Explanation);
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // No MathML rendering exists for shapes, so calling this always throws.
            throw new System.NotSupportedException();
        }
    }
}
