/*
 * Turns an integer factorial such as 3! into explained steps. The constructor strips every "!"
 * from the input. BasicSimplify writes out the product n*(n-1)*...*1 as a step, then has PolyOper
 * multiply it and merges those steps in. Calls made through IOperations forward to the public
 * lower-case methods. Limit, convergence, derivative and factoring each return an empty
 * StepHolder.
 */
using Solver.Calculus;
using Solver.Core;
using Solver.Input;
using System;
using System.Collections;

namespace Solver.BasicMath
{
	//Handles Factorial Expressions.
	internal class FactorialOper : IOperations
	{
		//Class Variables.
		private CompoundExprStr _expr;
		private readonly ProblemInfo _probInfo;

		//Constructor
		//Parameters: ins - The String. (Ex. 3!)
		public FactorialOper(string ins, ProblemInfo pInfo)
		{
			// Every "!" is removed, so "3!" is stored as "3"; text without any "!" is not parsed
			// and gets an empty CompoundExprStr.
			_expr = ins.Contains("!") ? new CompoundExprStr(ins.Replace("!", "")) : new CompoundExprStr();
			_probInfo = pInfo;
		}

		//Simplifies a Factorial.
		public StepHolder simplify()
		{
			return BasicSimplify();
		}

		StepHolder IOperations.Simplify()
		{
			return simplify();
		}

		public StepHolder simplifyForLimit(string var)
		{
			return new StepHolder();
		}

		StepHolder IOperations.SimplifyForLimit(string var)
		{
			return simplifyForLimit(var);
		}
		//Basic Simplify of a factorial.
		//Uses Expression.
		public StepHolder BasicSimplify()
		{
			var s = new StepHolder();
			var addstr = "";
			if (!_expr.hasVariable())
			{
				// For a fraction whose numerator holds the factorial, the denominator is kept in
				// startPoly as "/denominator" and only the numerator is expanded below.
				if (_expr.IsCompound && _expr.numerator.hasFactorial && _expr.IsFraction)
				{
					s.startPoly = ("/" + _expr.denominator.str);
					_expr = new CompoundExprStr(_expr.numerator.str);
				}
				if (s.last != "")	_expr = new CompoundExprStr(s.last);
				if (!_expr.IsCompound & !_expr.IsFraction & !_expr.hasDecimal() & !_expr.hasVariable())
				{
					string expl;
					// Counts down from n and appends each value with a trailing "*", so 4 gives
					// "4*3*2*1*"; for 0 the loop body never runs and addstr stays empty.
					for (var i = int.Parse(_expr.removeMultDot().str); i >= 1; i += -1)	addstr += (i + "*");
					if (addstr == "")
					{
						addstr = "1";
						expl = "#0!# is defined to equal #1#.";
					}
					else
					{
						expl = "The factorial (#!#) of a positive integer #n# is the product of all positive integers less than or equal to #n#.";
					}
					// The trailing "*" is trimmed first, so "4*3*2*1*" becomes "4*3*2*1".
					addstr = new ExprStr(addstr.TrimEnd("*".ToCharArray())).addplus();
					if (_expr.oper == "*")	s.startPoly = "*";
					s.add(addstr, expl);
					// PolyOper multiplies the product out (4*3*2*1 gives 24), and its front
					// operator is removed before its steps follow the expansion step.
					var @out = new PolyOper(addstr, _probInfo).simplify(false);
					@out.removeFrontOper();
					s.merge(@out);
				}
			}
			return s;
		}
		
		public StepHolder checkConvergent(string var, string start, string lim)
		{
			return new StepHolder();
		}

		StepHolder IOperations.CheckConvergent(string var, string start, string lim)
		{
			return checkConvergent(var, start, lim);
		}

		public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
		{
			return new StepHolder();
		}

		StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
		{
			return derivative(var, implicitIdent, usedName);
		}

		public StepHolder evaluateLimit(string lim, string var)
		{
			return new StepHolder();
		}

		StepHolder IOperations.EvaluateLimit(string lim, string var)
		{
			return evaluateLimit(lim, var);
		}

		public StepHolder factor()
		{
			return new StepHolder();
		}

		StepHolder IOperations.Factor()
		{
			return factor();
		}
	}
}
