/*
 * Builds and solves a synthetic-division tableau for dividing one polynomial by another in a given
 * variable. The constructor fills row 0 with the dividend's coefficients, puts the divisor's root
 * to their left in column -1, and underlines row 1. The caller then alternates AddStep and
 * MultStep column by column: MultStep(col) reads the row 2 sum at col - 1, and AddStep(col) reads
 * rows 0 and 1 at col. GetAnswer and GetRemainder read row 2 once every column is filled. Each
 * change replaces Grid with the grid returned by its Put, UnderlineContent or AddClass call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;

namespace Solver.Solver2 
{
    class SyntheticDivision
    {
        internal readonly List<Node> Coffs;
        internal readonly List<Node> RootCoffs;
        internal readonly Variable Wrt;
        internal readonly bool ChangedDivisor;

        internal Node Root;
        internal Node Divisor;
        internal Node NewestAns;
        internal Node NewestProd;

        internal GridExplanation Grid = new GridExplanation("SyntheticDivision");

        public SyntheticDivision(Node dividend, Node divisor, Variable wrt)
        {
            if (!dividend.IsPolynomialIn(wrt) || !divisor.IsPolynomialIn(wrt))
            {
                throw new ArgumentException("Dividend and divisor are not both polynomials in " + wrt + ".");
            }
            this.Wrt = wrt;
            RootCoffs = divisor.AddZeroCoefficientsToPoly(wrt).EnumerateOver<Addition>().Select(x => x.GetCoefficient(wrt)).ToList();
            // The root is minus the second divisor coefficient over the first: for 2x - 4 it is
            // 4/2, simplified to 2.
            Root = new Fraction(RootCoffs[1].Negate(), RootCoffs[0]).Simplify();
            Coffs = dividend.AddZeroCoefficientsToPoly(wrt).EnumerateOver<Addition>().Select(x => x.GetCoefficient(wrt)).ToList();
            // With a leading coefficient other than one, Divisor becomes the divisor divided by
            // that coefficient and ChangedDivisor records this; GetAnswer puts the remainder over
            // this Divisor.
            if (RootCoffs[0].Equals(RationalNumber.One))
            {
                this.ChangedDivisor = false;
                Divisor = divisor;
            }
            else
            {
                var newOptions = new SimplifyOptions { DivideIt = true };
                Divisor = new Fraction(divisor, RootCoffs[0]).Simplify(newOptions);
                this.ChangedDivisor = true;
            }
            for (int i = 0; i < Coffs.Count; i++)
            {
                Grid = Grid.Put(0, i, new NodeCell(Coffs[i]));
            }
            Grid = Grid.Put(0, -1, new NodeCell(Root));
            // Blank cells at the first and last coefficient columns of row 1 make the underline
            // below span the full width before any product is written.
            Grid = Grid.Put(1, 0, new BlankCell(true));
            Grid = Grid.Put(1, Coffs.Count - 1, new BlankCell(true));
            Grid = Grid.UnderlineContent(1);
            Grid = Grid.AddClass(0, 0, "gridCellLeftBorder");
            Grid = Grid.AddClass(1, 0, "gridCellLeftBorder");
        }

        internal GridExplanation GetExplanation()
        {
            return Grid;
        }

        internal void AddStep(int col)
        {
            var aboveCell = Grid.Get(0, col) as NodeCell;
            var xedCell = Grid.Get(1, col) as NodeCell;
            var above = aboveCell.Node;
            // Column 0 holds only a blank in row 1, so its cast yields null and the sum there is
            // the leading coefficient plus zero.
            Node xed = xedCell == null ? RationalNumber.Zero : xedCell.Node;
            var newAns = new Addition(above, xed).Simplify();
            Grid = Grid.Put(2, col, new NodeCell(newAns));
        }

        internal void MultStep(int col)
        {
            NewestAns = ((NodeCell)Grid.Get(2, col - 1)).Node;
            NewestProd = new Multiplication(NewestAns, Root).Simplify();
            // The new cell replaces whatever row 1 held at this column, so it is underlined here
            // to keep the row's line.
            Grid = Grid.Put(1, col, new NodeCell(NewestProd).Underline());
        }

        internal Node GetAnswer()
        {
            var addends = new List<Node>();
            // Every column but the last holds a quotient coefficient, column i having degree Count
            // - 2 - i: a cubic with four coefficients gives degrees 2, 1 and 0.
            for (var i = 0; i < Coffs.Count - 1; i++)
            {
                var power = new RationalNumber(Coffs.Count - 2 - i);
                var coff = ((NodeCell)Grid.Get(2, i)).Node;
                // A zero coefficient gives no term; the others are simplified, so 1x is written x.
                if (coff.Equals(RationalNumber.Zero))
                {
                    continue;
                }
                if (power.Equals(RationalNumber.Zero))
                {
                    addends.Add(coff);
                    continue;
                }
                else if (power.Equals(RationalNumber.One))
                {
                    addends.Add(new Multiplication(coff, Wrt, impliedOperator: true).Simplify());
                    continue;
                }
                else
                {
                    addends.Add(new Multiplication(coff,
                                                   new Exponentiation(Wrt, power),
                                                   impliedOperator: true).Simplify());
                }
            }
            var remainder = GetRemainder();
            if (!remainder.Equals(RationalNumber.Zero))
            {
                addends.Add(new Fraction(remainder, Divisor));
            }
            return Addition.MakeFromList(addends);
        }

        internal Node GetRemainder()
        {
            // The last column of row 2 holds the remainder.
            return ((NodeCell)Grid.Get(2, Coffs.Count - 1)).Node;
        }
    }
}
