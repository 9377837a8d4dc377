/*
 * Represents the solution of a one-variable inequality as a union of intervals plus
 * pattern-defined sets, and converts between inequality text, interval notation and set notation
 * while recording explanation steps. The constructors parse input strings into private Interval
 * and AbstractSet objects. cleanSet then drops empty intervals, merges overlapping ones and sorts
 * by left bound, and the formatting and membership members call it before they read the lists.
 * Union adds to and returns the receiving set, while intersection builds a new set from pairwise
 * intersections, and the complement intersects each part's opposite. The StepHolder methods work
 * on raw strings and chain one another; set notation, for example, first goes through
 * ConvertIntervalToInequality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Equations;
using Solver.General;
using Solver.Input;
using Solver.Solver2.Explanations;

// *************************SET NOTATION REFERENCE SHEET*************************//
/* Key:		Function:				Meaning:
 * //
 * <Z>U<z>  =   Set Union Operator      e.g.    [3,5]<Z>U<z>[7,9]   =  3 <= x <= 5 or 7 <= x <= 9
 * <Z>X<z>  =   Set Intersect Operator
 * //
 * INFINITY  =   Positive Infinity
 * -INFINITY =   Negative Infinity
 * //
 * ]        =   Upper Bound Closed   e.g.   (5,7]       =  5 < x <= 7
 * [        =   Lower Bound Closed   e.g.   [5,7)       =  5 <= x < 7
 * )        =   Upper Bound Open     e.g.   [5,7)       =  5 <= x < 7
 * (        =   Lower Bound Open     e.g.   (5,7)       =  5 < x < 7
 * //
 * <N> 	 	=   New Line
 * <       =        Less Than            e.g.   x<2 is x less than two
 * >       =        Greater Than         e.g.   x>2 is x greater than two
 * <=      =        Less Than Equal To         e.g.   x<=2 is x is less than or equal to 2
 * >=      =        Greater Than Equal To           e.g.   x>=2 means x greater than or equal to 2
 */

using Solver.Solver2;

namespace Solver
{
    /// <summary>
    /// Holds the parsed pieces of one solution set. The intervals and the abstract sets are unioned
    /// together, and _var names the variable used when the pieces are written back out as text.
    /// </summary>
    internal class SolutionSet
    {
        /// <summary>
        /// Set by cleanSet when no interval or abstract set remains, and combined by union.
        /// getIntersection checks it first and then returns an empty, flagged result.
        /// </summary>
        private bool _noSolution;
        public readonly ProblemInfo probInfo = new ProblemInfo();

        /// <summary>
        /// Variable name written into inequality and set output. Union and intersection keep the
        /// receiver's name and fall back to the other set's name only when the receiver's is empty.
        /// </summary>
        private string _var = "";
        /// <summary>
        /// Ordinary intervals whose union forms the set. cleanSet removes empty ones, merges
        /// overlapping pairs and sorts the list by left bound.
        /// </summary>
        private readonly List<Interval> intervals = new List<Interval>();
        /// <summary>
        /// Pattern-defined sets, each possibly narrowed by the intervals and abstract sets it was
        /// intersected with.
        /// </summary>
        private readonly List<AbstractSet> abstractSets = new List<AbstractSet>();


        public SolutionSet()
        {
        }

        /// <summary>
        /// Builds a single interval from bracketed text such as "[1,3)", split at the comma into
        /// "[1" and "3)". Text without a comma leaves the set with no intervals and only the
        /// variable name.
        /// </summary>
        public SolutionSet(string interval, string var)
        {
            if (interval.Contains(","))
            {
                intervals.Add(new Interval(interval.Split(',')[0], interval.Split(',')[1], var));
            }

            _var = var;
        }

        /// <summary>
        /// Takes the two bracketed halves already separated; for example, "(2" and "5]" give 2 &lt;
        /// x &lt;= 5.
        /// </summary>
        public SolutionSet(string left, string right, string var)
        {
            intervals.Add(new Interval(left, right, var));
            _var = var;
        }

        /// <summary>
        /// Parses inequality text into the set. The branches are tried in order: an "or"
        /// disjunction, a "$" relation, a "where" pattern set, a "&lt;Z&gt;U&lt;z&gt;" list of
        /// pieces, and finally a single or compound inequality.
        /// </summary>
        public SolutionSet(string inEquality)
        {

            // IndexOf greater than zero means "or" appears after the first character. Each side is
            // parsed recursively and merged in through getUnion, which adds to and cleans this
            // instance. Example: "x<1 or x>4" yields the intervals (-Infinity,1) and (4,Infinity).
            if (inEquality.IndexOf("or") > 0)
            {
                // Every "or" becomes a separator, so the variable is taken from the first piece
                // only.
                string[] ls = inEquality.Replace("or", "?").Split("?".ToCharArray());
                _var = new EquationStr(ls[0]).getVar(0);
                foreach (string l in ls)
                {
                    getUnion(new SolutionSet(l.Trim(' ')));
                }
                return;
            }
            else if (inEquality.IndexOf("$") > 0)
            {
                // A "$" relation is expanded into its two strict sides, so "x$2" becomes x<2
                // unioned with x>2. This is also the form that Interval.opposite produces for a
                // single point.
                EquationStr eq = new EquationStr(inEquality);
                string less = eq.getVar(0) + "<" + eq.RightSide.str;
                string greater = eq.getVar(0) + ">" + eq.RightSide.str;

                double ddd;
                // The split is made only when the right side reduces to a decimal. Otherwise the
                // set keeps no intervals and records only the variable.
                if (double.TryParse(new ExprStr(eq.RightSide.str).toDecimalStr(), out ddd))
                {
                    SolutionSet temp = new SolutionSet(less).getUnion(new SolutionSet(greater));
                    intervals = temp.intervals;
                }
                _var = eq.getVar(0);
                return;
            }
            else if (inEquality.Contains("where"))
            {
                // The text before the first "=" is the variable and the text after it is the
                // pattern. A "<Z>R<z>\" anywhere in the input marks the pattern as a complement.
                string[] sets = inEquality.Split('=');
                _var = sets[0];
                abstractSets.Add(new AbstractSet(sets[1], inEquality.Contains("<Z>R<z>\\")));
                return;
            }
            else if (inEquality.Contains("<Z>U<z>"))
            {
                // Each union piece is parsed on its own and added without merging; merging waits
                // for a later cleanSet.
                string[] stuff = inEquality.Replace("<Z>U<z>", "?").Split('?');
                foreach (string thing in stuff)
                {
                    intervals.Add(new Interval(thing));
                }
            }
            else
            {
                Interval temp = new Interval(inEquality);
                intervals.Add(temp);
            }

            // Reached only by the last two branches, both of which add at least one interval, so
            // the variable comes from the first parsed interval.
            _var = intervals[0]._var;
        }

        /// <summary>
        /// Normalises the lists in place: it drops empty intervals, merges every overlapping pair,
        /// prunes abstract sets, flags an empty result and sorts by left bound. Every formatting
        /// member calls it first, so reading output also changes the stored intervals.
        /// </summary>
        private void cleanSet()
        {
            Interval inter1 = null;

            // The indices are stepped back after each removal so the loops re-examine the shifted
            // items. A merged interval is appended at the end and is visited again later.
            for (int i = 0; i < intervals.Count; i++)
            {
                Interval tempInt = intervals[i];
                if (tempInt._noSolution)
                {
                    intervals.Remove(tempInt);
                    --i;
                    continue;
                }

                inter1 = tempInt;
                for (int j = 0; j < intervals.Count; j++)
                {
                    Interval inter2 = intervals[j];
                    // Overlap is tested through intersect, so intervals that only touch at a point
                    // not in both stay apart. Example: [1,2) and [2,3] intersect to an empty point
                    // and are not merged here; GetIntervalNotation joins such neighbours later.
                    if (!Equals(inter1, inter2) && !inter1.intersect(inter2)._noSolution)
                    //  if it's not the same interval but they intersect, then merge
                    {
                        intervals.Remove(tempInt);
                        intervals.Remove(inter2);

                        // overlapUnion spans from the smaller left bound to the larger right
                        // bound; for example, (1,3) with [2,5] gives (1,5].
                        inter1 = tempInt.overlapUnion(inter2);
                        intervals.Add(inter1);

                        j = j > 0 ? j - 1 : 0; //  go back one for the arraylist since item removed
                        i = i > 0 ? i - 1 : 0; // go back one for outer loop too since item removed

                    }
                    else if (Equals(inter1, inter2) && intervals.IndexOf(inter1) != j)
                    // if it's the same one, but not the same address, then remove
                    {
                        // The duplicate check relies on Equals. Interval does not override it, so
                        // this finds the same instance listed twice rather than equal bounds. The
                        // slot kept is inter1's first one, which after a merge is the end of the list.
                        intervals.RemoveAt(j);

                        j = j > 0 ? j - 1 : 0; //  go back one for the arraylist since item removed
                        i = i > 0 ? i - 1 : 0; // go back one for outer loop too since item removed
                    }
                }

            }

            // Walks copies, as the loops remove from the lists they read.
            foreach (AbstractSet absI in abstractSets.ToList())
            {
                // An abstract set is dropped whole when any of its intervals is empty. An "All
                // real numbers" interval adds no restriction and is removed from its list.
                foreach (Interval intervalI in absI.intersectedSets.OfType<Interval>().ToList())
                {
                    if (intervalI._noSolution)
                    {
                        abstractSets.Remove(absI);
                    }

                    if (intervalI.getInequality().Contains("All real numbers"))
                    {
                        absI.intersectedSets.Remove(intervalI);
                    }
                }
            }

            // Only an empty interval list together with an empty abstract list counts as no
            // solution. The flag is not cleared here.
            if (intervals.Count == 0 && abstractSets.Count == 0)
            {
                _noSolution = true;
            }

            // compareIntervals orders by numeric left bound; bounds closer than the 1e-5 threshold
            // compare as equal.
            intervals.Sort(compareIntervals);
        }

        /// <summary>
        /// Compares left bounds numerically after cleanVal maps "-Infinity" to -999999999, so a
        /// left-unbounded interval sorts before ordinary finite bounds. Example: left bounds 3 and
        /// 1 give a difference of 2, so the result is 1.
        /// </summary>
        private int compareIntervals(Interval I, Interval J)
        {
            double value = (new PolyStr(I.cleanVal(I._left)).toDecimal() - new PolyStr(J.cleanVal(J._left)).toDecimal());
            if (Math.Abs(value) < new Interval().threshold)
            {
                return 0;
            }

            if (value < 0)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Complement of the whole set. The complement of a union is the intersection of each
        /// part's complement. The running result starts empty, and getIntersection returns its
        /// other argument when one side has no pieces, so the first opposite becomes the seed.
        /// Example: {[1,3)} gives x&lt;1 or x&gt;=3.
        /// </summary>
        public SolutionSet opposite
        {
            get
            {
                // A set with no pieces is empty, and its complement is every real number.
                if (!hasIntervals)
                {
                    return new SolutionSet("All real numbers");
                }

                SolutionSet ret = new SolutionSet();
                foreach (Interval intervalI in intervals)
                {
                    SolutionSet oppositeI = intervalI.opposite();
                    ret = ret.getIntersection(oppositeI);
                }

                foreach (AbstractSet abstractSetI in abstractSets)
                {
                    SolutionSet oppositeI = abstractSetI.opposite();
                    ret = ret.getIntersection(oppositeI);
                }

                // The intersection may have taken its variable from an opposite, so this set's
                // variable is restored.
                ret._var = _var;
                return ret;
            }
        }

        /// <summary>
        /// Membership test. The value is reduced to a decimal string, then accepted if any interval
        /// or any abstract set contains it; an empty set returns false. cleanSet runs first, so
        /// this call also normalises the stored intervals.
        /// </summary>
        public bool valInsideSet(string v)
        {
            cleanSet();
            string vDec = new CompoundExprStr(v).toDecimalStr();
            foreach (Interval intervalI in intervals)
            {
                if (intervalI.valInInterval(vDec))
                {
                    return true;
                }

            }

            foreach (AbstractSet abstractSetI in abstractSets)
            {
                if (abstractSetI.valInSet(vDec))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds set-builder text "&lt;Z&gt;SET,var|..." from getInequality. Parts that
        /// EquationStr reports as inequalities are listed after the bar, and the other parts are
        /// appended at the end. Example: if "x&lt;1" counts as an inequality and "x=3" does not,
        /// "x&lt;1 or x=3" gives "&lt;Z&gt;SET,x|x&lt;1,x=3&lt;z&gt;".
        /// </summary>
        public string getAsSetofX
        {
            get
            {
                string ret = "";
                string set = "";
                // " or " and any comma are both treated as separators.
                foreach (string ineq in getInequality.Replace(" or ", ",").Split(','))
                {
                    EquationStr temp = new EquationStr(ineq);
                    if (temp.IsInequality)
                    {
                        ret += (ret == "") ? "<Z>SET," + _var + "|" + ineq : "," + ineq;
                    }
                    else
                    {
                        // Only the first equality keeps its full text; later ones add just their
                        // right side, so x=3 and x=5 become "x=3,5".
                        set += (set == "") ? temp.str : "," + temp.RightSide.str;
                    }
                }

                if (set != "")
                {
                    ret += (ret == "") ? "<Z>SET," + _var + "|" + set + "<z>" : "," + set + "<z>";
                }
                else
                {
                    // With only inequalities the brace is closed; with no parts at all the result
                    // stays empty.
                    ret += (ret == "") ? "" : "<z>";

                }


                return ret;
            }
        }

        /// <summary>
        /// Readable inequality form, joined with " or ". Abstract sets come first, then excluded
        /// points written as "var$value", then the remaining intervals in ascending order.
        /// Whole-line intervals are left out and give "All real numbers" only when nothing else was
        /// written, and an empty result becomes "No Solution".
        /// </summary>
        public string getInequality
        {
            get
            {
                //  orer by most negative to most positive
                cleanSet();
                string ret = "";
                Interval prevInt = null;
                Interval currInt = null;
                var leftOpen = new List<Interval>();
                var notEquals = new List<string>();

                // Each abstract set is written with the variable in front, as "x is of the form
                // ...".
                if (abstractSets.Count > 0)
                {
                    foreach (AbstractSet absI in abstractSets)
                    {
                        ret += _var + absI.getInequality() + " or ";
                    }
                }

                // Walks neighbours in sorted order. prevInt carries a merged span forward while
                // consecutive intervals share an open endpoint, so the chain x<1, 1<x<2, x>2
                // becomes one whole-line span with 1 and 2 recorded as excluded points.
                for (int x = 0; x < intervals.Count; x++)
                {
                    bool changed = false;
                    if (prevInt == null)
                    {
                        prevInt = intervals[x];
                    }


                    if (x + 1 < intervals.Count)
                    {
                        currInt = intervals[x + 1];

                        // Endpoints are compared as exact strings, and both sides must exclude the
                        // shared point. Otherwise the intervals are emitted separately.
                        if (
                            (prevInt._right == currInt._left && !prevInt.rightIncl && !currInt.leftIncl) ||
                            (prevInt._left == currInt._right && !prevInt.leftIncl && !currInt.rightIncl))
                        {
                            changed = true;

                            if (prevInt._right == currInt._left)
                            {
                                notEquals.Add(prevInt._right);

                                prevInt = new Interval((prevInt.leftIncl ? "[" : "(") + prevInt._left,
                                    currInt._right + (currInt.rightIncl ? "]" : ")"), _var);
                            }
                            else
                            {
                                notEquals.Add(prevInt._left);

                                prevInt = new Interval((currInt.leftIncl ? "[" : "(") + currInt._left,
                                    prevInt._right + (prevInt.rightIncl ? "]" : ")"), _var);
                            }
                        }
                    }

                    // The current span is emitted and prevInt reset only when no join happened, so
                    // the next pass starts a fresh span.
                    if (!changed)
                    //  if it was changed, then it was handled in the if statement above because the interval shouldnt' be added
                    {
                        leftOpen.Add(prevInt);
                        prevInt = null;
                    }


                }

                // compareByMag orders the excluded points by absolute value, so points 1, -2 and 3
                // are written as x$1 or x$-2 or x$3.
                notEquals.Sort(compareByMag);

                foreach (string s in notEquals)
                {
                    ret += _var + "$" + s + " or ";
                }

                bool doOnce = false;
                foreach (Interval intervalI in leftOpen)
                {
                    // An interval counts as the whole line only when both ends are infinite;
                    // either spelling of the infinity text is accepted.
                    if ((intervalI._left != "-Infinity" && intervalI._left != "-INFINITY") ||
                         (intervalI._right != "Infinity" && intervalI._right != "INFINITY"))
                    {
                        ret += intervalI.getInequality() + " or ";
                    }
                    else
                    {
                        doOnce = true;
                    }

                }


                // doOnce records that a whole-line span was skipped, and it matters only when
                // nothing else was written. Example: (-Infinity,2) and (2,Infinity) join into a
                // whole-line span and produce "x$2", not "All real numbers".
                if (doOnce && ret == "")
                {
                    ret = "All real numbers";
                }

                if (ret == "")
                {
                    ret = "No Solution";
                }


                // Drops the trailing separator: each " or " becomes "?", trailing "?" are trimmed,
                // and the rest are restored.
                return ret.Replace(" or ", "?").TrimEnd("?".ToCharArray()).Replace("?", " or ");
            }
        }

        /// <summary>
        /// Gives the same listing as getInequality but does not join intervals at open endpoints,
        /// so (-Infinity,2) and (2,Infinity) stay two inequalities, x&lt;2 or x&gt;2. Whole-line
        /// intervals are skipped as before.
        /// </summary>
        public string getInequalityNoNotEqual
        {
            get
            {
                cleanSet();
                string ret = "";

                if (abstractSets.Count > 0)
                {
                    foreach (AbstractSet absI in abstractSets)
                    {
                        ret += _var + absI.getInequality() + " or ";
                    }
                }


                foreach (Interval intervalI in intervals)
                {
                    if ((intervalI._left != "-Infinity" && intervalI._left != "-INFINITY") ||
                         (intervalI._right != "Infinity" && intervalI._right != "INFINITY"))
                    {
                        ret += intervalI.getInequality() + " or ";
                    }
                }

                if (ret == "")
                {
                    ret = "No Solution";
                }


                return ret.Replace(" or ", "?").TrimEnd("?".ToCharArray()).Replace("?", " or ");
            }
        }

        /// <summary>
        /// Comparer for excluded points: the smaller absolute value comes first, values within 1e-5
        /// are equal, and for the same magnitude the positive value comes first. Example: 2 against
        /// -2 gives -(2.CompareTo(-2)) = -1, so 2 is listed before -2.
        /// </summary>
        private int compareByMag(string x, string y)
        {
            var xVal = new PolyStr(x).toDecimal();
            var yVal = new PolyStr(y).toDecimal();

            if (Math.Abs(xVal - yVal) < new Interval().threshold)
            {
                return 0;
            }

            if (Math.Abs(xVal) < Math.Abs(yVal))
            {
                return -1;
            }

            if (Math.Abs(xVal) > Math.Abs(yVal))
            {
                return 1;
            }

            return -xVal.CompareTo(yVal);
        }

        /// <summary>
        /// Returns interval notation joined with "&lt;Z&gt;U&lt;z&gt;". After cleanSet, it joins
        /// sorted neighbours that meet at a point included by at least one of them, comparing
        /// bounds as decimals through Numeric.Equals. It then writes the joined list back into
        /// intervals. Example: [1,2) and [2,3] meet at 2, which the second includes, so they become
        /// [1,3].
        /// </summary>
        public string GetIntervalNotation()
        {
            Interval inter1 = null;
            Interval inter2 = null;
            List<Interval> newIntervals = new List<Interval>();
            cleanSet();
            string ret = "";


            if (hasIntervals)
            {
                for (int x = 0; x < intervals.Count; x++)
                {
                    bool changed = false;
                    if (inter1 == null)
                    {
                        inter1 = intervals[x];
                    }


                    // inter1 carries the merged span forward, as prevInt does in getInequality, so
                    // a run of touching intervals collapses into one.
                    if (x + 1 < intervals.Count)
                    {
                        inter2 = intervals[x + 1];

                        double inter1Left = new PolyStr(inter1._left).toDecimal();
                        double inter1Right = new PolyStr(inter1._right).toDecimal();
                        double inter2Left = new PolyStr(inter2._left).toDecimal();
                        double inter2Right = new PolyStr(inter2._right).toDecimal();

                        if ((Numeric.Equals(inter1Right, inter2Left) && (inter1.rightIncl || inter2.leftIncl))
                            || (Numeric.Equals(inter1Left, inter2Right) && (inter1.leftIncl || inter2.rightIncl)))
                        {
                            changed = true;

                            if (Numeric.Equals(inter1Right, inter2Left))
                            {
                                // The bracketed strings are rebuilt so the three-argument
                                // constructor can strip the brackets again and recompute inclusion
                                // and emptiness.
                                inter1 = new Interval((inter1.leftIncl ? "[" : "(") + inter1._left,
                                    inter2._right + (inter2.rightIncl ? "]" : ")"), _var);
                            }
                            else
                            {
                                inter1 = new Interval((inter2.leftIncl ? "[" : "(") + inter2._left,
                                    inter1._right + (inter1.rightIncl ? "]" : ")"), _var);
                            }
                        }
                    }

                    if (!changed)
                    //  if it was changed, then it was handled in the if statement above because the interval shouldnt' be added
                    {
                        newIntervals.Add(inter1);
                        inter1 = null;
                    }
                }

                // The stored list is replaced by the joined intervals, so later calls see the
                // merged form.
                intervals.Clear();
                foreach (Interval intervalI in newIntervals)
                {
                    intervals.Add(intervalI);
                    ret += (ret == "") ? intervalI.getSetNotation() : "<Z>U<z>" + intervalI.getSetNotation();

                }

                // Each abstract set's notation is appended directly after the interval text.
                foreach (AbstractSet absI in abstractSets)
                {
                    ret += absI.getSetNotation();
                }

                // Removes any trailing union separator, written either as "<Z>U<z>" or as " U ".
                // Every inner " U " also becomes "<Z>U<z>".
                ret = ret.Replace("<Z>U<z>", "?").Replace(" U ", "?").TrimEnd("?".ToCharArray())
                    .Replace("?", "<Z>U<z>");
            }
            else
            {
                // With neither intervals nor abstract sets the text is "No Solution".
                ret = "No Solution";
            }


            return ret;
        }

        /// <summary>
        /// The bound accessors read and write only the first interval, which after cleanSet has the
        /// lowest left bound. On an empty list the List indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public string leftBound
        {
            get { return intervals[0]._left; }
            set { intervals[0]._left = value; }
        }

        public string rightBound
        {
            get { return intervals[0]._right; }
            set { intervals[0]._right = value; }
        }

        /// <summary>
        /// The exact forms are the bound text captured before Interval converted it to a decimal.
        /// </summary>
        public string leftBoundExact
        {
            get { return intervals[0]._leftExact; }
            set { intervals[0]._leftExact = value; }
        }

        public string rightBoundExact
        {
            get { return intervals[0]._rightExact; }
            set { intervals[0]._rightExact = value; }
        }


        /// <summary>
        /// True when the first interval's bounds have the same text, as for x=3 stored as [3,3].
        /// Bounds that are numerically equal but written differently do not match.
        /// </summary>
        public bool singleVal => intervals[0]._left == intervals[0]._right;

        /// <summary>
        /// True when any interval or abstract set is stored, even one still flagged empty before
        /// cleanSet has run.
        /// </summary>
        public bool hasIntervals
        {
            get
            {
                if (intervals.Count > 0 || abstractSets.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Parses the text with the inequality constructor, then unions it into this set.
        /// </summary>
        public SolutionSet getUnion(string set)
        {
            SolutionSet temp = new SolutionSet(set);
            return getUnion(temp);
        }

        /// <summary>
        /// Adds the other set's pieces to this instance and returns that same object, so the
        /// receiver changes. A piece is skipped only when the very same object is already present,
        /// since these classes do not override Equals. cleanSet then merges overlaps. Example:
        /// {(1,3)} union {[2,5]} becomes {(1,5]}.
        /// </summary>
        public SolutionSet getUnion(SolutionSet solSet)
        {
            SolutionSet ret = this;

            foreach (Interval intervalI in solSet.intervals)
            {
                if (!ret.intervals.Contains(intervalI))
                {
                    ret.intervals.Add(intervalI);
                }
            }

            foreach (AbstractSet abstractSetI in solSet.abstractSets)
            {
                if (!ret.abstractSets.Contains(abstractSetI))
                {
                    ret.abstractSets.Add(abstractSetI);
                }
            }

            // The result is empty only when both inputs were.
            ret._noSolution = (solSet._noSolution && _noSolution);
            if (_var != "")
            {
                ret._var = _var;
            }
            else
            {
                ret._var = solSet._var;
            }

            // cleanSet runs on this instance, which is also ret.
            cleanSet();
            return ret;
        }

        /// <summary>
        /// Builds a new set from every interval-by-interval intersection, and from every pairing of
        /// this set's abstract sets with the other set's intervals and abstract sets. Empty pairs,
        /// such as (1,2) with (3,4), are still added and are dropped only at the next cleanSet.
        /// </summary>
        public SolutionSet getIntersection(SolutionSet solSet)
        {
            SolutionSet ret = new SolutionSet();
            // If either side is flagged empty, the result is a fresh set that carries only the
            // flag.
            if (_noSolution || solSet._noSolution)
            {
                ret._noSolution = true;
                return ret;
            }

            // A side with no pieces acts as the identity, and the other set object itself is
            // returned rather than a copy; opposite relies on this to start from an empty set.
            if (!hasIntervals)
            {
                return solSet;
            }

            if (!solSet.hasIntervals)
            {
                return this;
            }


            foreach (Interval intervalI in intervals)
            {
                foreach (Interval intervalJ in solSet.intervals)
                {
                    ret.intervals.Add(intervalI.intersect(intervalJ));
                }
            }

            foreach (AbstractSet abstractIKeyVal in abstractSets)
            {

                foreach (Interval element in solSet.intervals)
                {
                    ret.abstractSets.Add(abstractIKeyVal.getIntersection(element));
                }


                foreach (AbstractSet abstractJKeyVal in solSet.abstractSets)
                {
                    ret.abstractSets.Add(abstractIKeyVal.getIntersection(abstractJKeyVal));
                }
            }

            if (_var != "")
            {
                ret._var = _var;
            }
            else
            {
                ret._var = solSet._var;
            }

            return ret;
        }

        /// <summary>
        /// Returns one step holding a sentence that names the interval and its bounds, followed by
        /// three bare explanations with the interval, the low bound and the high bound, in that
        /// order, so callers can read them by position.
        /// </summary>
        public StepHolder getIntervalAndBoundaries(string functionAndIntervalIn)
        {
            StepHolder sh = new StepHolder();

            string low = "";
            string high = "";


            // The equations are rejoined with "?", and the text after the first "=" becomes v1,
            // the part that holds the interval or inequality.
            EquationSystemStr question = new EquationSystemStr(functionAndIntervalIn);

            string q = "";
            foreach (EquationStr eqtn in question.getAllEq())
            {
                q += (q == "") ? eqtn.str : "?" + eqtn.str;
            }

            string[] parts = q.Replace("=", "|").Split('|');
            var v1 = parts[1];

            var interval = "";

            // Brackets with no "<" or ">" (ignoring the <N> and <n> tags) mean an interval written
            // after the function. Example: v1 "x^2,[1,3]" becomes "x^2?[1,3]", so interval is
            // "[1,3]", low is "1" and high is "3".
            if ((v1.Contains("(") || v1.Contains(")") || v1.Contains("[") ||
                 v1.Contains("]")) && !v1.Replace("<N>", "").Replace("<n>", "").Contains("<")
                && !v1.Replace("<N>", "").Replace("<n>", "").Contains(">"))

            {
                v1 = v1.Replace("<N>", "?");
                v1 = v1.Replace("<n>", "");
                v1 = v1.Replace(",[", "?[");
                v1 = v1.Replace(",(", "?(");
                interval = v1.Split('?')[1];
                var tempStr = interval.Split(',');
                low = tempStr[0].TrimStart('+').TrimStart('(').TrimStart('[');
                high = tempStr[1].TrimEnd(')').TrimEnd(']');
            }
            else if (v1.Contains("<") || v1.Contains(">"))
            {
                // With an inequality, the second equation is parsed as a set. GetIntervalNotation
                // also merges its intervals before leftBound and rightBound read the first one.
                interval = q.Split('?')[1];
                SolutionSet solSet = new SolutionSet(interval);
                interval = solSet.GetIntervalNotation();
                low = solSet.leftBound;
                high = solSet.rightBound;
            }

            ProbStep step = new ProbStep();
            step.Add(new Explanation("The function has an interval {0}. The low boundary is {1} and the high boundary is {2}.",
                interval, low, high));
            step.Add(new Explanation(interval));
            step.Add(new Explanation(low));
            step.Add(new Explanation(high));
            sh.Add(step);

            return sh;
        }

        /// <summary>
        /// Returns a step whose result is the function alone, without the interval or inequality
        /// that follows it.
        /// </summary>
        public StepHolder getFunction(string functionAndIntervalIn)
        {
            StepHolder sh = new StepHolder();

            EquationSystemStr question = new EquationSystemStr(functionAndIntervalIn);

            string q = "";
            foreach (EquationStr eqtn in question.getAllEq())
            {
                q += (q == "") ? eqtn.str : "?" + eqtn.str;
            }

            string[] parts = q.Replace("=", "|").Split('|');
            var v1 = parts[1];
            var v0 = parts[0];

            var ret = "";

            if ((v1.Contains("(") || v1.Contains(")") || v1.Contains("[") ||
                 v1.Contains("]")) && !v1.Replace("<N>", "").Replace("<n>", "").Contains("<")
                && !v1.Replace("<N>", "").Replace("<n>", "").Contains(">"))

            {
                v1 = v1.Replace("<N>", "?");
                v1 = v1.Replace("<n>", "");
                v1 = v1.Replace(",[", "?[");
                v1 = v1.Replace(",(", "?(");

                // The piece before the first "?" is the function's right side, so when q is
                // "f=x^2,[1,3]" the result is "f=x^2".
                var tempStr = v1.Split('?');
                ret = v0 + "=" + tempStr[0];
            }
            else if (v1.Contains("<") || v1.Contains(">"))
            {

                // In the inequality case, the first equation, taken before any "?" separator, is
                // the function.
                ret = q.Split('?')[0].Replace("?", ",");

            }

            sh.add(ret, " The function is #" + ret + "#.");

            return sh;
        }

        /// <summary>
        /// Swaps the two sides of a single inequality and reverses the operator, so "5&gt;x"
        /// becomes "x&lt;5". The two-character operators are tested first so that "&lt;=" is not
        /// split at its "&lt;". Text without an operator returns an empty string.
        /// </summary>
        public string FlipIneq(string ineq)
        {
            string ret = "";

            if (ineq.Contains("<="))
            {
                var flipped = ineq.Replace("<=", "?").Split('?');
                ret = flipped[1] + ">=" + flipped[0];
            }
            else if (ineq.Contains(">="))
            {
                var flipped = ineq.Replace(">=", "?").Split('?');
                ret = flipped[1] + "<=" + flipped[0];
            }
            else if (ineq.Contains("<"))
            {
                var flipped = ineq.Replace("<", "?").Split('?');
                ret = flipped[1] + ">" + flipped[0];
            }
            else if (ineq.Contains(">"))
            {
                var flipped = ineq.Replace(">", "?").Split('?');
                ret = flipped[1] + "<" + flipped[0];
            }

            return ret;
        }

        /// <summary>
        /// Turns one bracketed interval into a compound inequality in x. Each half is written with
        /// its own x and the doubled "xx" is collapsed, so "(2,5]" gives "2&lt;x" plus "x&lt;=5",
        /// then "2&lt;x&lt;=5". Leading "+" signs and "++" are removed from the left bound.
        /// </summary>
        public string convertSimpleIntervalToInequality(string interval)
        {
            var rfirstHalf = "";
            var rsecondHalf = "";

            var set = interval.Split(',');

            if (set[0].Contains("("))
            {

                // When the bound contains "~;", only leading "+" and "(" are trimmed, so
                // parentheses inside the bound are kept. Otherwise every "(" is removed.
                if (set[0].Contains("~;"))
                {
                    rfirstHalf = set[0].TrimStart('+').TrimStart('(').Replace("++", "").TrimStart('+') + "<x";
                }
                else
                {
                    rfirstHalf = set[0].Replace("(", "").Replace("++", "").TrimStart('+') + "<x";
                }

            }
            else if (set[0].Contains("["))
            {
                rfirstHalf = set[0].Replace("[", "").Replace("++", "").TrimStart('+') + "<=x";
            }


            if (set[1].Contains(")"))
            {
                // The same rule applies to the right bound: with "~;" only trailing ")" are
                // trimmed.
                if (set[1].Contains("~;"))
                {
                    rsecondHalf = "x<" + set[1].TrimEnd(')');
                }
                else
                {
                    rsecondHalf = "x<" + set[1].Replace(")", "");
                }

            }
            else if (set[1].Contains("]"))
            {
                rsecondHalf = "x<=" + set[1].Replace("]", "");
            }


            return (rfirstHalf + rsecondHalf).Replace("xx", "x");
        }

        /// <summary>
        /// Converts interval notation, possibly with unions and intersections, to inequality text
        /// in x. Pieces are wrapped in temporary "?" and "!" markers, which are collapsed and
        /// turned into "&lt;Z&gt;U&lt;z&gt;" and "&lt;Z&gt;X&lt;z&gt;"; infinite bounds are then
        /// dropped. Example: "(2,INFINITY)" gives "2&lt;x&lt;INFINITY", then "2&lt;x", which is
        /// flipped to "x&gt;2".
        /// </summary>
        public StepHolder ConvertIntervalToInequality(string interval)
        {
            var sh = new StepHolder();
            // The whole line, written with a leading "+", is answered directly.
            if (interval.Equals("+(-INFINITY,INFINITY)"))
            {
                sh.add("-INFINITY<x<INFINITY", "The inequality form is #-INFINITY<x<INFINITY#.");
                return sh;
            }

            var ret = "";

            foreach (var set in interval.Replace("<Z>U<z>", "?").Split('?'))
            {

                // Each union piece adds a "?" and is wrapped in "?" markers, or its intersection
                // parts in "!" markers. Example: two pieces a and b give "??a???b?", which the
                // collapsing below turns into "a?b".
                ret += "?";
                var tempIntv = set.Replace("<Z>X<z>", "!").Split('!');

                if (tempIntv.Length > 1)
                {
                    foreach (var x in tempIntv)
                    {
                        ret += "!" + convertSimpleIntervalToInequality(x) + "!";
                    }
                }
                else
                {
                    ret += "?" + convertSimpleIntervalToInequality(set) + "?";
                }

            }

            ret = ret.Replace("+INFINITY", "INFINITY");
            ret = ret.TrimEnd('?').TrimEnd('!').TrimStart('?').TrimStart('!').Replace("!!", "!")
                .Replace("???", "?").Replace("??", "?").Replace("!?", "?").Replace("?!", "?");
            ret = ret.Replace("?", "<Z>U<z>").Replace("!", "<Z>X<z>");
            // By now every marker "?" has become "<Z>U<z>", so "?" is free to shield a full-line
            // inequality while the infinite bounds are stripped from the others. For example,
            // "-INFINITY<x<=3" becomes "x<=3".
            ret = ret.Replace("-INFINITY<x<INFINITY", "?");
            ret = ret.Replace("-INFINITY<=", "").Replace(">=-INFINITY", "")
                .Replace("-INFINITY<", "").Replace(">-INFINITY", "");
            ret = ret.Replace("INFINITY>=", "").Replace("<=INFINITY", "")
                .Replace("INFINITY>", "").Replace("<INFINITY", "");
            ret = ret.Replace("?", "-INFINITY<x<INFINITY");

            // Splitting on "<" and ">" gives exactly two parts only for a single simple
            // inequality, since union or intersection markers add more. When ExprStr reports
            // hasVariableNoConst for the right part, the inequality is flipped so the variable
            // reads first.
            var temp = ret.Replace("<", "?").Replace(">", "?").Split('?');
            if (temp.Length == 2 && new ExprStr(temp[1]).hasVariableNoConst)
            {
                ret = FlipIneq(ret);
            }

            sh.add(ret, "The inequality form is #" + ret + "#.");

            return sh;
        }

        /// <summary>
        /// Splits a range at the boundary values of an "or" inequality. The two right-hand values
        /// of the "or" parts and the two bounds of the compound inequality go to NumberSetStr for
        /// sorting, and consecutive values become open intervals joined with "&lt;Z&gt;U&lt;z&gt;".
        /// Example: "x&lt;1 or x&gt;4" with "0&lt;x&lt;5", sorted to 0,1,4,5, gives
        /// (0,1)&lt;Z&gt;U&lt;z&gt;(1,4)&lt;Z&gt;U&lt;z&gt;(4,5).
        /// </summary>
        public StepHolder mergeIntervals(string firstInterval, string secondInterval)
        {
            var sh = new StepHolder();

            string result = "";
            string rAnswer = "";

            if (firstInterval.Contains("or") && !secondInterval.Contains("or"))
            {
                //	A < x < B or C < x < D
                string[] firstSplit = firstInterval.Replace(" or ", "?").Split('?');

                string midInt = new MultiIneqStr(secondInterval).Center.str;

                //	1 < x < 3	-->	1 < x, x < 3
                var secondSplit = secondInterval.Replace(midInt, "?").Split('?');
                // The centre is cut out and reattached to each half, so "0<x<5" with centre x
                // becomes "0<x" and "x<5". The left side of the first half and the right side of
                // the second are the bounds.
                secondSplit[0] = secondSplit[0] + midInt;
                secondSplit[1] = midInt + secondSplit[1];

                var first1 = new ExprStr(new EquationStr(firstSplit[0]).RightSide.str);
                var first2 = new ExprStr(new EquationStr(firstSplit[1]).RightSide.str);
                var second1 = new ExprStr(new EquationStr(secondSplit[0]).LeftSide.str);
                var second2 = new ExprStr(new EquationStr(secondSplit[1]).RightSide.str);

                NumberSetStr nSetStr =
                    new NumberSetStr(first1.str + "," + first2.str + "," + second1.str + "," + second2);
                rAnswer = nSetStr.strSorted.Replace("<Z>SET,", "").Replace("<z>", "");
            }
            else if (!firstInterval.Contains("or") && secondInterval.Contains("or"))
            {
                //	A < x < B or C < x < D
                string[] secondSplit = secondInterval.Replace(" or ", "?").Split('?');

                string midInt = new MultiIneqStr(firstInterval).Center.str;

                //	1 < x < 3	-->	1 < x, x < 3
                var firstSplit = firstInterval.Replace(midInt, "?").Split('?');
                firstSplit[0] = firstSplit[0] + midInt;
                firstSplit[1] = midInt + firstSplit[1];

                var first1 = new ExprStr(new EquationStr(secondSplit[0]).RightSide.str);
                var first2 = new ExprStr(new EquationStr(secondSplit[1]).RightSide.str);
                var second1 = new ExprStr(new EquationStr(firstSplit[0]).LeftSide.str);
                var second2 = new ExprStr(new EquationStr(firstSplit[1]).RightSide.str);

                NumberSetStr nSetStr =
                    new NumberSetStr(first1.str + "," + first2.str + "," + second1.str + "," + second2);
                rAnswer = nSetStr.strSorted.Replace("<Z>SET,", "").Replace("<z>", "");
            }
            else if (firstInterval.Contains("All real numbers") || secondInterval.Contains("All real numbers"))
            {
                // just need first and last
                if (firstInterval.Contains("All real numbers"))
                {
                    // With "All real numbers" on one side, only the other side's two bounds are
                    // used, which gives one open interval between them.
                    string midInt = new MultiIneqStr(secondInterval).Center.str;

                    var secondSplit = secondInterval.Replace(midInt, "?").Split('?');
                    secondSplit[0] = secondSplit[0] + midInt;
                    secondSplit[1] = midInt + secondSplit[1];

                    var first1 = new ExprStr(new EquationStr(secondSplit[0]).LeftSide.str);
                    var first2 = new ExprStr(new EquationStr(secondSplit[1]).RightSide.str);

                    NumberSetStr nSetStr = new NumberSetStr(first1.str + "," + first2.str);
                    rAnswer = nSetStr.strSorted.Replace("<Z>SET,", "").Replace("<z>", "");
                }
                else
                {
                    string midInt = new MultiIneqStr(firstInterval).Center.str;

                    var firstSplit = firstInterval.Replace(midInt, "?").Split('?');
                    firstSplit[0] = firstSplit[0] + midInt;
                    firstSplit[1] = midInt + firstSplit[1];

                    var first1 = new ExprStr(new EquationStr(firstSplit[0]).LeftSide.str);
                    var first2 = new ExprStr(new EquationStr(firstSplit[1]).RightSide.str);


                    NumberSetStr nSetStr = new NumberSetStr(first1.str + "," + first2.str);
                    rAnswer = nSetStr.strSorted.Replace("<Z>SET,", "").Replace("<z>", "");


                }


            }

            // When no branch matched, rAnswer is empty and splits into a single item, so no
            // interval is built and the result is empty. Every interval made here is open at both
            // ends.
            string[] splitList = rAnswer.Split(','); //  numbers split in order
            for (int i = 0; i < splitList.Length - 1; i++)
            {
                result = result + "(" + Convert.ToString(splitList[i]) + "," + Convert.ToString(splitList[i + 1]) +
                         ")<Z>U<z>";
            }

            result = result.Replace("<Z>U<z>", "?").TrimEnd('?');
            result = result.Replace("?", "<Z>U<z>");

            var inq = ConvertIntervalToInequality(result).last;

            var exp = "The merged interval for #" + firstInterval + "# and #" + secondInterval + "# is #" + result +
                      "#.";
            sh.add(result, exp);

            return sh;
        }

        /// <summary>
        /// Exchanges rows a and b in place through a copy of row a.
        /// </summary>
        private void swapRows(double[,] matrix, int a, int b)
        {
            double[] temp = new double[matrix.GetLength(1)];

            for (int x = 0; x < matrix.GetLength(1); x++)
            {
                temp[x] = matrix[a, x];
            }

            for (int i = 0; i <= matrix.GetLength(1) - 1; i++)
            {
                matrix[a, i] = matrix[b, i];
            }

            for (int i = 0; i <= matrix.GetLength(1) - 1; i++)
            {
                matrix[b, i] = temp[i];
            }
        }

        /// <summary>
        /// Solves the square system coeffs times x = vals, using an augmented n by n+1 array and
        /// pivoting on the largest entry during forward elimination. A null or non-square matrix
        /// throws ArgumentException before any work is done.
        /// </summary>
        private double[] matrixSolve(double[,] coeffs, double[] vals)
        {
            if ((coeffs == null || coeffs.GetLength(0) != coeffs.GetLength(1)))
                throw new System.ArgumentException("The coefficient matrix is not n by n");


            int lrgR = 0;
            double lrg = 0.0;
            double ts = 0.00001;
            //Stores the rows of the matrix in an array
            double[,] arrCeffs = new double[coeffs.GetLength(0), coeffs.GetLength(0) + 1];
            //Solutions array
            double[] ans = new double[coeffs.GetLength(0)];
            //Construct the array from the provided rows

            for (int x = 0; x < coeffs.GetLength(0); x++)
            {
                // The vals entry for each row is placed in column n, after the coefficients.
                for (int i = 0; i < coeffs.GetLength(0) + 1; i++)
                {
                    if (i != coeffs.GetLength(0))
                        arrCeffs[x, i] = coeffs[x, i];
                    else
                        arrCeffs[x, i] = vals[x];
                }
            }

            // For column i, the rows from i down are scanned for the largest absolute entry, kept
            // in lrg and lrgR. When lrg is below ts (1e-5), an ArgumentException reports that
            // there is no solution.
            for (int i = 0; i < arrCeffs.GetLength(0); i++)
            {
                //Large first
                for (int x = i; x < arrCeffs.GetLength(0); x++)
                {
                    if (Math.Abs((arrCeffs[x, i])) > Math.Abs(lrg))
                    {
                        lrg = (arrCeffs[x, i]);
                        lrgR = x;
                    }
                }

                //Termination control, determines if a solution exists
                if (Math.Abs(lrg) < ts)
                    throw new System.ArgumentException(" There is no solution ");
                //If there is indeed a large number in the next row,this swaps the rows around
                if (lrgR != i)
                    swapRows(arrCeffs, i, lrgR);
                for (int x = i + 1; x < arrCeffs.GetLength(0); x++)
                {
                    //This performs the actual elimination steps
                    for (int z = i; z < arrCeffs.GetLength(0) + 1; z++)
                    {
                        arrCeffs[x, z] = arrCeffs[x, z] - (arrCeffs[x, i] / arrCeffs[i, i]) * arrCeffs[i, z];
                    }

                    arrCeffs[x, i] = 0; //Set the numbers below the pivot to zero

                }

                // Divides the whole of row i, value column included, by lrg.
                for (int x = 0; x < arrCeffs.GetLength(0) + 1; x++)
                {
                    arrCeffs[i, x] *= (1.0 / lrg); //Reduce the pivot to 1
                }
            }

            for (int i = arrCeffs.GetLength(0); i != 0; i--)
            {
                for (int x = i - 1; x != 0; x--)
                {
                    if (Math.Abs(arrCeffs[i, x]) >= ts)
                    {
                        for (int z = i; z < arrCeffs.GetLength(0) + 1; z++)
                        {
                            arrCeffs[x, z] = arrCeffs[x, z] - (arrCeffs[x, x] * arrCeffs[i, z]);
                        }
                    }
                }
            }

            // The answers are read from the last column, index n, of each row.
            for (int x = 0; x < arrCeffs.GetLength(0); x++)
            {
                ans[x] = arrCeffs[x, arrCeffs.GetLength(0)];
            }

            return ans;
        }


        public StepHolder mergeInt()
        {
            var hold = new StepHolder();

            return hold;
        }

        /// <summary>
        /// Splits the text on "&lt;Z&gt;X&lt;z&gt;" and each part on "&lt;Z&gt;U&lt;z&gt;", then
        /// solves union pieces two at a time with MultiInequalityOper in x. Every solution step is
        /// merged into the returned holder. A part with a single piece adds no steps.
        /// </summary>
        public StepHolder SolveMultiInequalities(string interval)
        {
            var sh = new StepHolder();
            foreach (var set in interval.Replace("<Z>X<z>", "?").Split('?'))
            {
                var tempIntv = set.Replace("<Z>U<z>", "!").Split('!');
                string prevInt = "";
                if (tempIntv.Length >= 2)
                {
                    for (int i = 0; i < tempIntv.Length; i = i + 2)
                    {
                        // An odd last part has no partner, so it goes to the else branch and is
                        // merged with the previous result.
                        if (i + 1 <= tempIntv.Length - 1)
                        {

                            var mioper = new MultiInequalityOper(tempIntv[i] + "<Z>U<z>" + tempIntv[i + 1], "x", new ProblemInfo());
                            sh.merge(mioper.solve(true));
                            // Only the first <N>-separated line of the latest result is kept, and
                            // it becomes the input for an odd last piece.
                            prevInt = sh.last.Replace("<N>", "?").Split('?')[0];
                        }
                        else if (prevInt != "")
                        {
                            //merge if it has 3 parts New and old
                            var mioper = new MultiInequalityOper(prevInt + "<Z>U<z>" + tempIntv[i], "x", new ProblemInfo());
                            sh.merge(mioper.solve(true));
                            prevInt = sh.last;
                        }
                    }
                }
            }

            return sh;
        }

        /// <summary>
        /// Runs two stages in order. The interval is converted to an inequality, whose text is read
        /// from the last step, and that inequality is then turned into set notation. Both stages
        /// are merged into one holder with their explanation sentences.
        /// </summary>
        public StepHolder ConvertFromIntervalToSetNotation(string interval)
        {
            var sh = new StepHolder();
            var shToIneq = new StepHolder();
            shToIneq.merge(ConvertIntervalToInequality(interval),
                "Convert the interval #" + interval + "# to an inequality.");
            sh.merge(shToIneq);
            var ineq = sh.last;
            var shToSet = new StepHolder();
            shToSet.merge(new MultiInequalityOper(ineq, "x", new ProblemInfo()).ConvertFromIneqToSetNotation(),
                "Use the inequality #" + ineq + "# to build the set notation.");
            sh.merge(shToSet);

            return sh;
        }

        /// <summary>
        /// Unions a list of bracketed intervals in x. Spaces are removed, the text is cut between
        /// adjacent intervals and at every "U", the first piece starts the set, and each later
        /// piece is unioned in. Example: "(1,3)U[2,5]" gives (1,5].
        /// </summary>
        public SolutionSet getUnionMultipleIntervals(string solSet)
        {
            solSet = solSet.Replace(" ", "");


            Collection<string> setStr = new Collection<string>();
            foreach (string setStrI in solSet.Replace("),(", ")?(").Replace("),[", ")?[")
                .Replace("],(", "]?(").Replace("],[", "]?[").Replace("U", "?").Replace(" ", "")
                .TrimEnd(',').Split('?'))
            {
                setStr.Add(setStrI);
            }

            SolutionSet ret = new SolutionSet();
            bool first = false;
            foreach (string setStrI in setStr)
            {
                if (!first)
                {
                    // The two-argument constructor needs a comma in the piece; a piece without one
                    // adds no interval.
                    ret = new SolutionSet(setStrI, "x");
                    first = true;
                }
                else
                {

                    ret = ret.getUnion(new SolutionSet(setStrI, "x"));
                }
            }

            return ret;
        }

        /// <summary>
        /// One interval of real numbers with text bounds. "-Infinity" and "Infinity" mark unbounded
        /// ends, leftIncl and rightIncl say whether the end points belong, and _noSolution marks an
        /// empty interval.
        /// </summary>
        private class Interval
        {
            public string _left = "";
            public bool leftIncl;
            /// <summary>
            /// _leftExact and _rightExact keep the bound text as parsed by the inequality
            /// constructor, before a bound containing "`" or "e" is converted to a decimal.
            /// </summary>
            public string _leftExact = "";
            public readonly ProblemInfo probInfo = new ProblemInfo();
            public string _right = "";
            public bool rightIncl;
            public string _rightExact = "";

            public bool _noSolution;
            /// <summary>
            /// Tolerance of 1e-5 for every numeric equality test here; the outer class reads it by
            /// creating a blank Interval.
            /// </summary>
            public double threshold = .00001;

            public string _var = "";


            public Interval()
            {
            }

            /// <summary>
            /// Takes "(a" or "[a" and "b)" or "b]". The first and last characters are removed and
            /// set the inclusion flags. Example: "(3" and "3]" give equal bounds with an open left
            /// end, so the interval is empty.
            /// </summary>
            public Interval(string left, string right, string var)
            {
                _left = left.Remove(0, 1);
                _right = right.Remove(right.Length - 1);
                leftIncl = left.StartsWith("[");
                rightIncl = right.EndsWith("]");
                _var = var;
                var max = stringMax(_left, _right, true);
                // stringMax returns the left text when it is larger, and "equal" within the
                // threshold, so an interval is empty when left is above right or when it is a
                // point with an open end. A bound containing a variable gives "No Maximum" and is
                // not flagged.
                _noSolution = max == _left || (max == "equal" && (!leftIncl || !rightIncl));
            }

            /// <summary>
            /// Parses inequality text. The recognised forms are a "No Solution" or "All real
            /// numbers" message, parts joined by "and", a compound inequality such as 1&lt;x&lt;=3,
            /// and a single relation with the variable on the left.
            /// </summary>
            public Interval(string inEquality)
            {
                if (inEquality.Contains("interval notation"))
                {
                    // Text that mentions "interval notation" is cut to its first <N>-separated
                    // line.
                    inEquality = inEquality.Replace("<N>", "?").Split('?')[0];
                }

                if (inEquality == "No Solution")
                {
                    _noSolution = true;
                    return;
                }

                // Returns before the checks below, so the exact bounds stay empty and this
                // constructor does not flag the whole line as empty.
                if (inEquality.Contains("All real numbers"))
                {
                    _left = "-Infinity";
                    _right = "Infinity";
                    return;
                }

                else if (inEquality.Contains("and"))
                {
                    // Each "and" part is parsed and intersected in turn, starting from the first
                    // part, so each part narrows the result.
                    string[] set = inEquality.Replace("and", "?").Split('?');
                    _var = new EquationStr(set[0]).getVar(0);

                    Interval interTemp = new Interval(set[0]);
                    foreach (string setI in set)
                    {
                        interTemp = interTemp.intersect(new Interval(setI));
                    }

                    _left = interTemp._left;
                    _right = interTemp._right;
                    leftIncl = interTemp.leftIncl;
                    rightIncl = interTemp.rightIncl;
                }
                else
                {
                    MultiIneqStr inequality = new MultiIneqStr(inEquality);

                    // A second operator marks a compound inequality. It is first solved for its
                    // variable, unless it contains INFINITY, and a solved form that differs from
                    // the input is parsed again recursively.
                    if (inequality.Equal2 != "")
                    {
                        string newEq = null;
                        var mop = new MultiInequalityOper(inequality.str, inequality.getVarNoConstants(0), probInfo);

                        newEq = inequality.str.Contains("INFINITY") ? 
                            inequality.str : 
                            mop.solve().last;

                        // Falls through to reading the bounds directly when the solver returned
                        // nothing, or returned the input text unchanged, after "<+" becomes "<",
                        // or as its first <N> line.
                        if (newEq != "" && newEq.Replace("<+", "<") != inequality.str
                            && newEq.Replace("<N>", "?").Split('?')[0] != inequality.str)
                        {
                            var tempInt = new Interval(newEq);
                            _left = tempInt._left;
                            _right = tempInt._right;
                            leftIncl = tempInt.leftIncl;
                            rightIncl = tempInt.rightIncl;
                        }
                        else
                        {
                            _left = inequality.LeftSide.str;
                            _right = inequality.RightSide.str;
                            _var = inequality.getVar(0);

                            // An operator that contains "=" makes its end inclusive, so a compound
                            // read directly as 1<=x<3 gives [1,3).
                            if (inequality.Equal1.IndexOf("=") >= 0)
                            {
                                leftIncl = true;
                            }

                            if (inequality.Equal2.IndexOf("=") >= 0)
                            {
                                rightIncl = true;
                            }
                        }
                    }
                    else
                    {
                        // A single relation maps to a ray or a point, with the variable assumed on
                        // the left: "x>=2" gives [2,Infinity) and "x=2" gives [2,2]. Any other
                        // operator leaves _left empty.
                        EquationStr eq = new EquationStr(inEquality);
                        _var = eq.varList(0);

                        if (eq.Equal == "<")
                        {
                            _left = "-Infinity";
                            _right = eq.RightSide.str;
                        }
                        else if (eq.Equal == "<=")
                        {
                            _left = "-Infinity";
                            _right = eq.RightSide.str;
                            rightIncl = true;
                        }
                        else if (eq.Equal == "=")
                        {
                            _left = eq.RightSide.str;
                            leftIncl = true;
                            _right = eq.RightSide.str;
                            rightIncl = true;
                        }
                        else if (eq.Equal == ">")
                        {
                            _left = eq.RightSide.str;
                            _right = "Infinity";
                        }
                        else if (eq.Equal == ">=")
                        {
                            _left = eq.RightSide.str;
                            leftIncl = true;
                            _right = "Infinity";
                        }

                    }
                }

                var max = stringMax(_left, _right, true);
                // An empty _left, such as one left by an unmatched operator, also marks the
                // interval empty.
                _noSolution = _left == "" || max == _left || (max == "equal" && (!leftIncl || !rightIncl));


                _leftExact = _left;
                _rightExact = _right;
                // Bounds containing "`" or "e" are converted to decimal strings after the exact
                // text is saved.
                if (_left.Contains("`") || _left.Contains("e"))
                {
                    _left = new ExprStr(_left).toDecimalStr();
                }

                if (_right.Contains("`") || _right.Contains("e"))
                {
                    _right = new ExprStr(_right).toDecimalStr();
                }


            }

            /// <summary>
            /// Maps "Infinity" to 999999999, so "-Infinity" becomes -999999999, which lets PolyStr
            /// compare unbounded ends as numbers.
            /// </summary>
            public string cleanVal(string instr)
            {
                return instr.Replace("Infinity", "999999999");
            }


            /// <summary>
            /// Returns whichever original string is smaller. Infinite ends are settled by text, a
            /// bound with a variable gives "No Minimum", and values within the threshold give
            /// "equal" when showEqual is set, or s1 otherwise. Callers compare the result with
            /// their own bound strings to learn which one won.
            /// </summary>
            private string stringMin(string s1, string s2, bool showEqual)
            {
                string mtemp = cleanVal(s1);
                string ntemp = cleanVal(s2);

                if (s1.Equals("-Infinity") || s2.Equals("Infinity"))
                {
                    return s1;
                }

                if (s2.Equals("-Infinity") || s1.Equals("Infinity"))
                {
                    return s2;
                }

                // no minimum if variable
                if (new EquationStr(mtemp).hasVariable() || new EquationStr(ntemp).hasVariable())
                {
                    return "No Minimum";
                }
                //if it gets to here neither contain variables

                double diff = new PolyStr(mtemp).toDecimal() - new PolyStr(ntemp).toDecimal();

                if (Math.Abs(diff) < threshold)
                {
                    if (showEqual)
                    {
                        return "equal";
                    }

                    return s1;
                }

                if (diff < 0)
                {
                    return s1;
                }

                return s2;
            }

            /// <summary>
            /// Mirror of stringMin that returns the larger string, or "No Maximum" when a variable
            /// is present. Example: "2" and "5" give a difference of -3, so "5" is returned.
            /// </summary>
            private string stringMax(string s1, string s2, bool showEqual)
            {
                string mtemp = cleanVal(s1);
                string ntemp = cleanVal(s2);

                if (s1.Equals("Infinity") || s2.Equals("-Infinity"))
                {
                    return s1;
                }

                if (s2.Equals("Infinity") || s1.Equals("-Infinity"))
                {
                    return s2;
                }

                // no maximum if variable
                if (new EquationStr(mtemp).hasVariable() || new EquationStr(ntemp).hasVariable())
                {
                    return "No Maximum";
                }
                //if it gets to here neither contain variables


                double diff = new PolyStr(mtemp).toDecimal() - new PolyStr(ntemp).toDecimal();

                if (Math.Abs(diff) < threshold)
                {
                    if (showEqual)
                    {
                        return "equal";
                    }

                    return s1;
                }

                if (diff < 0)
                {
                    return s2;
                }

                return s1;
            }

            /// <summary>
            /// Takes the larger left bound and the smaller right bound. An end point shared by both
            /// intervals stays included only if both include it. Example: [2,5] with (2,7) gives
            /// (2,5].
            /// </summary>
            public Interval intersect(Interval I)
            {
                Interval T = new Interval();
                T._left = stringMax(_left, I._left, false);
                T._right = stringMin(_right, I._right, false);

                if (T._left == _left)
                {
                    double valThis = new PolyStr(_left).toDecimal();
                    double valI = new PolyStr(I._left).toDecimal();
                    T.leftIncl = valThis == valI ? leftIncl && I.leftIncl : leftIncl;
                }
                else
                {
                    T.leftIncl = I.leftIncl;
                }

                if (T._right == _right)
                {
                    double valThis = new PolyStr(_right).toDecimal();
                    double valI = new PolyStr(I._right).toDecimal();
                    T.rightIncl = valThis == valI ? rightIncl && I.rightIncl : rightIncl;
                }
                else
                {
                    T.rightIncl = I.rightIncl;
                }

                T._var = _var;

                var max = stringMax(T._left, T._right, true);
                T._noSolution = max == T._left || (max == "equal" && (!T.leftIncl || !T.rightIncl));
                return T;
            }

            /// <summary>
            /// Spans both intervals from the smaller left bound to the larger right bound, taking
            /// each end's inclusion from the interval that supplied it. On a tie, stringMin and
            /// stringMax return this interval's text, so this interval's flag is used. cleanSet
            /// calls it only for intervals that intersect. Example: [1,3) with (1,5] gives [1,5].
            /// </summary>
            public Interval overlapUnion(Interval I)
            {
                Interval T = new Interval();
                T._left = stringMin(_left, I._left, false);
                T._right = stringMax(_right, I._right, false);

                if (T._left == _left)
                {
                    T.leftIncl = leftIncl;
                }
                else
                {
                    T.leftIncl = I.leftIncl;
                }

                if (T._right == _right)
                {
                    T.rightIncl = rightIncl;
                }
                else
                {
                    T.rightIncl = I.rightIncl;
                }

                T._var = _var;
                return T;
            }

			/// <summary>
			/// Writes the interval as "[a,b)"-style text, with infinity spelled INFINITY; an empty
			/// interval gives "No Solution".
			/// </summary>
			public string getSetNotation()
			{
				if (_noSolution)
				{
					return "No Solution";
				}

				string first = _left.Replace("Infinity", "INFINITY");
				string second = _right.Replace("Infinity", "INFINITY");
				string thirdTemp = "";

				if (leftIncl)
				{
					thirdTemp = thirdTemp + "[";
				}
				else
				{
					thirdTemp = thirdTemp + "(";
				}

				thirdTemp = thirdTemp + first + "," + second;

				if (rightIncl)
				{
					thirdTemp = thirdTemp + "]";
				}
				else
				{
					thirdTemp = thirdTemp + ")";
				}

				return thirdTemp;
			}

			/// <summary>
			/// Writes the interval as an inequality: "All real numbers", a ray such as x&lt;=3, a
			/// point x=3, or a compound form such as 2&lt;=x&lt;5 for [2,5). An empty _var is
			/// replaced by "x" in the field itself.
			/// </summary>
			public string getInequality()
			{
				if (_var == "")
				{
					_var = "x";
				}
				if (_noSolution)
				{
					return "No Solution";
				}

				string ret = "";
				if (_left == "-Infinity")
				{
					if (_right == "Infinity")
					{
						ret = "All real numbers";
					}
					else if (rightIncl)
					{
						ret = _var + "<=" + _right; 
					}
					else
					{
						ret = _var + "<" + _right; 
					}
				}
				else if (_right == "Infinity")
				{
					if (leftIncl)
					{
						ret = _var + ">=" + _left;
					}
					else
					{
						ret = _var + ">" + _left;
					}
				}
				else if (stringMax(_left, _right, true) == "equal")
				{
					if (leftIncl && rightIncl)
					{
						ret = _var + "=" + _left;
					}
					else
					{
						// A point with an open end holds no value.
						ret = "No Solution";
					}
				}
				else
				{
					ret = _left;
					if (leftIncl)
					{
						ret = ret + "<=";
					}
					else
					{
						ret = ret + "<";
					}

					ret = ret + _var;

					if (rightIncl)
					{
						ret = ret + "<=";
					}
					else
					{
						ret = ret + "<";
					}

					ret = ret + _right;
				}

				return ret;
			}

            /// <summary>
            /// The value is inside when it lies beyond neither bound, checked with stringMin and
            /// stringMax so that "equal" is accepted only at an included end. Example: for (2,5],
            /// v=2 gives "equal" at the open left end and is rejected, while v=5 is accepted.
            /// </summary>
            public bool valInInterval(string v)
            {
                string resLeft = stringMin(v, _left, true);
                string resRight = stringMax(v, _right, true);

                bool temp = (((leftIncl && (resLeft == _left || resLeft == "equal")) || (!leftIncl && resLeft == _left)));
                bool temp2 = (((rightIncl && (resRight == _right || resRight == "equal")) ||
                               (!rightIncl && resRight == _right)));

                return temp && temp2;
            }

            /// <summary>
            /// Returns the complement as a SolutionSet. Rays and points swap their operators
            /// through placeholder characters, so x&lt;=3 becomes x&gt;3 and x=2 becomes x$2, which
            /// the SolutionSet constructor splits into x&lt;2 or x&gt;2. A bounded interval becomes
            /// two rays with flipped inclusion; for example, [2,5) gives x&lt;2 or x&gt;=5.
            /// </summary>
            public SolutionSet opposite()
            {
                string ineq = "";
                string tleft = cleanVal(_left);
                string tright = cleanVal(_right);


                // tleft == tright recognises a point interval by its cleaned text.
                if (_left == "-Infinity" || _right == "Infinity" || tleft == tright)
                {
                    ineq = getInequality().Replace("<=", "#").Replace(">=", "?").Replace("=", "$").Replace("<", ",").
                        Replace(">", "<=").Replace("?", "<").Replace("#", ">").Replace(",", ">=");
                }
                else
                {
                    string firstPart = _var;
                    string secondPart = _var;

                    if (leftIncl)
                    {
                        firstPart = firstPart + "<" + tleft;
                    }
                    else
                    {
                        firstPart = firstPart + "<=" + tleft;
                    }
                    if (rightIncl)
                    {
                        secondPart = secondPart + ">" + tright;
                    }
                    else
                    {
                        secondPart = secondPart + ">=" + tright;
                    }

                    ineq = firstPart + " or " + secondPart;
                }

                // The whole line has no complement, so the result is "No Solution".
                if (_left == "-Infinity" && _right == "Infinity")
                {
                    ineq = "No Solution";
                }

                return new SolutionSet(ineq);
            }


        }


        /// <summary>
        /// A set described by a pattern string, optionally taken as its complement in the reals,
        /// and narrowed by the Interval and AbstractSet items it has been intersected with.
        /// </summary>
        private class AbstractSet
        {
            /// <summary>
            /// Set when an empty interval is intersected in.
            /// </summary>
            public bool _nosolution;
            public ArrayList intersectedSets = new ArrayList();
            private readonly bool mainSetIsComplement;

            private readonly string mainSetStr = "";

            public AbstractSet(string set, bool isComp)
            {
                mainSetStr = set;
                mainSetIsComplement = isComp;
            }

            /// <summary>
            /// Returns a new abstract set narrowed by the interval; an empty interval marks the
            /// result empty.
            /// </summary>
            public SolutionSet.AbstractSet getIntersection(Interval newInt)
            {
                AbstractSet set = new AbstractSet(mainSetStr, mainSetIsComplement);
                // The list is copied, so adding here leaves the source set as it was.
                set.intersectedSets = new ArrayList(intersectedSets);
                set.intersectedSets.Add(newInt);
                if (newInt._noSolution)
                {
                    set._nosolution = true;
                }

                return set;
            }

            /// <summary>
            /// Uses the same copy-then-add as the interval overload; an abstract set added here
            /// does not set _nosolution.
            /// </summary>
            public SolutionSet.AbstractSet getIntersection(AbstractSet newAbs)
            {
                var newSet = new AbstractSet(mainSetStr, mainSetIsComplement);
                newSet.intersectedSets = new ArrayList(intersectedSets);
                newSet.intersectedSets.Add(newAbs);
                return newSet;
            }

            /// <summary>
            /// Produces " is [not ]of the form &lt;pattern&gt;", followed by " and " and each
            /// nested condition, abstract sets first. The caller puts the variable in front.
            /// </summary>
            public string getInequality()
            {
                string first = " is ";
                if (mainSetIsComplement)
                {
                    first += "not ";
                }

                first = first + "of the form " + mainSetStr;

                // intersectedSets holds both Interval and AbstractSet items, so each loop takes
                // only its own type.
                foreach (AbstractSet a in intersectedSets.OfType<AbstractSet>())
                {
                    first = first + " and " + a.getInequality();
                }
                foreach (Interval i in intersectedSets.OfType<Interval>())
                {
                    first = first + " and " + i.getInequality();
                }

                return first;
            }

            /// <summary>
            /// Produces set notation "&lt;Z&gt;SET,&lt;pattern&gt;&lt;z&gt; where ...", prefixed by
            /// "&lt;Z&gt;R&lt;z&gt; except" for a complement and followed by "&lt;Z&gt;X&lt;z&gt;"
            /// and each narrowing set. The pattern must contain " where", since the text after the
            /// inserted ":" is read by index.
            /// </summary>
            public string getSetNotation()
            {
                string farr = mainSetStr.Replace(" where", ":where");
                string before = "<Z>SET," + farr.Split(':')[0] + "<z> " + farr.Split(':')[1];
                if (mainSetIsComplement)
                {
                    before = "<Z>R<z> except " + before;
                }

                foreach (Interval element in intersectedSets.OfType<Interval>())
                {
                    before = before + "<Z>X<z>" + element.getSetNotation();
                }

                foreach (AbstractSet element in intersectedSets.OfType<AbstractSet>())
                {
                    before = before + "<Z>X<z>" + element.getSetNotation();
                }

                return before;
            }

            /// <summary>
            /// A value belongs only if it first satisfies every nested abstract set and interval;
            /// the pattern test below decides the rest.
            /// </summary>
            public bool valInSet(string v)
            {
                foreach (AbstractSet element in intersectedSets.OfType<AbstractSet>())
                {
                    if (!element.valInSet(v))
                    {
                        return false;
                    }
                }

                foreach (Interval element in intersectedSets.OfType<Interval>())
                {
                    if (!element.valInInterval(v))
                    {
                        return false;
                    }
                }


                // Solves "v = pattern" for the pattern's parameter. The value fits the pattern
                // only if the parameter comes out whole within 1e-5. For example, v=6 with 2k
                // gives k=3. A complement set takes the values that do not fit.
                string incompleted = mainSetStr.Replace("where", "?").Split('?')[0];
                incompleted = v + "=" + incompleted;

                var oper = new EquationOperCore(incompleted, new Interval().probInfo,
                    new EquationStr(incompleted).getVarNoConstants(0));
                var rightStr = new EquationStr(oper.Solve().last).RightSide;

                // Measured from the nearest whole number, so a negative parameter or one just
                // below a whole number is judged alike.
                if (Math.Abs(Math.IEEERemainder(rightStr.evaluate(0d), 1)) > new Interval().threshold)
                {
                    return mainSetIsComplement;
                }


                return !mainSetIsComplement;
            }

            /// <summary>
            /// Builds the complement: "not (pattern and A and B)" equals "not pattern or not A or
            /// not B". So the opposites of the narrowing sets are unioned, and the pattern is added
            /// back with its complement flag flipped.
            /// </summary>
            public SolutionSet opposite()
            {
                SolutionSet ret = new SolutionSet();
                foreach (Interval element in intersectedSets.OfType<Interval>())
                {
                    ret = ret.getUnion(element.opposite());
                }

                foreach (AbstractSet element in intersectedSets.OfType<AbstractSet>())
                {
                    ret = ret.getUnion(element.opposite());
                }


                // Added straight to the list after the unions, so it does not pass through
                // getUnion's cleanSet.
                ret.abstractSets.Add(new AbstractSet(mainSetStr, !mainSetIsComplement));


                return ret;


            }
        }
    }
}
