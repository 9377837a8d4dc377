/*
 * Turns one input string into either a function with its y-equation or a list of points. The text
 * is split by EquationSystemStr; equations with '=' set function and equation, each later one
 * replacing the earlier, while entries without '=' are parsed as points and collected.
 */
using System;
using System.Collections.ObjectModel;
using Solver.Points;
using Solver.Equations;
using Solver.Input;
namespace Solver
{
    /// <summary>
    /// Represents a user input in the form of either an equation or a bunch of points.
    /// </summary>
    class FunctionMultiPointStr
    {
        public FunctionStr function;
        public EquationStr equation;
        /// <summary>
        /// False when the input was already in function form, true when it had to be solved for y.
        /// </summary>
        public bool wasYequation;

        public Collection<PointStr> points = new Collection<PointStr>();

        public FunctionMultiPointStr()
        {
        }

        public FunctionMultiPointStr(string intxt)
        {
            EquationSystemStr eqSys = new EquationSystemStr(intxt);
            foreach (EquationStr eq in eqSys.getAllEq())
            {
                if (eq.hasEqual)
                {
                    if (eq.isFunction())
                    {
                        this.wasYequation = false;
                        this.function = new FunctionStr(eq.str);
                        this.equation = new EquationStr(this.function.str.Replace("f(x)", "y").Replace("+f(+x)","y"));
                    }
                    else
                    {

                        this.wasYequation = true;

                        // Solves for y so the equation reads y = …, then every y becomes f(x) to
                        // form the function.
                        EquationOperCore theSolver = new EquationOperCore(eq.str, new ProblemInfo(), "y");

                        this.equation = new EquationStr(theSolver.Solve().lastOrOriginal(eq.str));
                        this.function = new FunctionStr(this.equation.str.Replace("y", "f(x)"));



                    }

                }
                else
                {
                    this.points.Add(new PointStr(eq.str.Replace("?", ",")));
                }
            }
        }
    }

}
