using System;
using System.Globalization;

namespace Solver.Graph
{
    /// <summary>
    /// This class evaluates a math expression, using the standard precedence order (PMDAS). It can also handle functions,
    /// such as the trigonometric functions.
    /// 
    /// Expressions can be in the syntax x * ((2 + 3) * 5) + 2 * (3 + 3)
    /// </summary>
    public class ExprEval{
        /// <summary>
        ///   Defines a list of predefined operators and precedence levels to process math expressions properly. The enum
        /// is defined in descending order so that it can be compared with 0 to determine precendence level.
        /// Add any custom operators here in the correct location to specify proper ordering.
        /// </summary>
        public enum Precedence : int {
            /// <summary>
            ///   Empty value
            /// </summary>
            None = 11,

            /// <summary>
            ///   Unary operator
            /// </summary>
            Unary = 10,

            /// <summary>
            ///   ^ The power operator, processed first as they are the highest in precedence order.
            /// </summary>
            Power = 9,

            /// <summary>
            ///   * The multiply operator processed after the power
            /// </summary>
            Times = 8,

            /// <summary>
            ///   / The division operator
            /// </summary>
            Div = 7,

            /// <summary>
            ///   \ The integer division operator
            /// </summary>
            IntDiv = 6,

            /// <summary>
            ///   % The modulus operator
            /// </summary>
            Modulus = 5,

            /// <summary>
            ///   + The addition operator
            /// </summary>
            Plus = 4
        }

        /// <summary>
        ///   Cleans the passed expression removing any invalid characters, e.g. missing multiplication operators and so on.
        ///   
        ///   Changes:
        ///   (max input)min input(max input)(min input) -> (max input)*min input*(max input)*(min input)
        ///   all trig functions must have a multiplication right after them
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns> A cleaned version of the passed string </returns>
        public static string CleanExpression(string expression){
            // Inserts the implied "*" in juxtapositions the evaluator cannot split, for example
            // "2(x+1)sin(x)" becomes "2*(x+1)*sin(x)". Without it, EvaluateExpression would treat
            // "(a)(b)" as one parenthesised group and throw.
            string retValue = expression;

            retValue = retValue.Replace(" ", "");

            //These need to precede the non-parenthesis versions to insure correct replacement.
            retValue = retValue.Replace(")(", ")*(");
            retValue = retValue.Replace(")sqr", ")*sqr");
            retValue = retValue.Replace(")sin", ")*sin");
            retValue = retValue.Replace(")cos", ")*cos");
            retValue = retValue.Replace(")tan", ")*tan");
            retValue = retValue.Replace(")abs", ")*abs");
            retValue = retValue.Replace(")log", ")*log");

            // The "x" and "y" prefixes cover "sinh" and "cosh" too, because "xsin" is a prefix of
            // "xsinh".
            retValue = retValue.Replace("xsqr", "x*sqr");
            retValue = retValue.Replace("xsin", "x*sin");
            retValue = retValue.Replace("xcos", "x*cos");
            retValue = retValue.Replace("xtan", "x*tan");
            retValue = retValue.Replace("xabs", "x*abs");
            retValue = retValue.Replace("xlog", "x*log");

            retValue = retValue.Replace("ysqr", "y*sqr");
            retValue = retValue.Replace("ysin", "y*sin");
            retValue = retValue.Replace("ycos", "y*cos");
            retValue = retValue.Replace("ytan", "y*tan");
            retValue = retValue.Replace("yabs", "y*abs");
            retValue = retValue.Replace("ylog", "y*log");

            //Add missing multiplication signs where the expression would otherwise fail
            //Fails: 2(..) "2..", (..)(..), (..)2
            for (int i = 0; i <= 9; i++){
                // The digit loop only matches a digit directly before "(" or a function name.
                // Letters other than x or y before a function name get no "*".
                retValue = retValue.Replace(i + "(", i + "*(");
                retValue = retValue.Replace(")" + i, ")*" + i);
                retValue = retValue.Replace(")." + i, ")*." + i);
                retValue = retValue.Replace(i + "sqr(", i + "*sqr(");
                retValue = retValue.Replace(i + "sin(", i + "*sin(");
                retValue = retValue.Replace(i + "sinh(", i + "*sinh(");
                retValue = retValue.Replace(i + "cos(", i + "*cos(");
                retValue = retValue.Replace(i + "cosh(", i + "*cosh(");
                retValue = retValue.Replace(i + "tan(", i + "*tan(");
                retValue = retValue.Replace(i + "tanh(", i + "*tanh(");
                retValue = retValue.Replace(i + "abs(", i + "*abs(");
                retValue = retValue.Replace(i + "log(", i + "*log(");
                retValue = retValue.Replace(i + "logtn(", i + "*logtn(");
            }

            return retValue;
        }

        /// <summary>
        ///   Processes the specified math expression in precedence order (relying on the prior string rearrangement)
        ///   and returns a double as the result. The calling method shoul parse the output to an int or other data type.
        ///   The system evaluates expressions of various types, including trigonometric expressions,
        /// and can be expanded to include new functions by adding to the list of predefined operators above.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns> An evaluation of the numeric expression. </returns>
        public static double EvaluateExpression(string expression){
            // A leading sign becomes a binary operation on 0. This runs on every recursive call,
            // so "-3^2" evaluates as 0-(3^2) = -9.
            if (expression.StartsWith("-") || expression.StartsWith("+")){
                expression = "0" + expression;
            }

            bool unaryOK = false;
            bool isOperator = false;
            int parenDepth = 0;
            int expressLength = 0;
            string elementAtIndex = null;
            string LHExpression = null;
            string RHExpression = null;
            int indexAtPrecedence = 0;
            Precedence precedence = Precedence.None;
            string workingExpression = expression;

            //removes the need for the noise below
            expressLength = workingExpression.Length;

            //nothing to do, return 0
            if (expressLength == 0) return 0;

            unaryOK = true;
            precedence = Precedence.None;

            // The scan finds the depth-0 operator that binds loosest; a larger enum value means
            // tighter binding. The ">=" tests let a later operator of equal level replace an
            // earlier one, so the split is at the rightmost one. For example, "8-3-2" splits at
            // the second "-" to give (8-3)-2 = 3.
            for (int expressIndex = 0; expressIndex <= expressLength - 1; expressIndex++){
                //this could be any function such as sin, cos that returns some value
                //let the method eat up the expressions before this one, or the lower precedence parenthesis
                //take care of themselves
                elementAtIndex = workingExpression.Substring(expressIndex, 1);

                isOperator = false;

                if (elementAtIndex == "("){
                    //indicate that a paren was found to circumvent the order of operations
                    parenDepth++;
                    isOperator = true;
                }
                else if (elementAtIndex == ")"){
                    parenDepth--;
                    isOperator = false;

                    if (parenDepth < 0)
                        throw new FormatException("Too many close parentheses in '" + expression + "'");
                }
                else if (parenDepth == 0 &&
                    (elementAtIndex == "^" || elementAtIndex == "*" || elementAtIndex == "/" || elementAtIndex == "\\" ||
                elementAtIndex == "%" || elementAtIndex == "+" || elementAtIndex == "-")){

                    //indicate an operator that can be unary or a binary operator
                    isOperator = true;

                    //This is the precedence list
                    switch (elementAtIndex){
                        // "^" also splits at its rightmost occurrence, so "2^3^2" evaluates as
                        // (2^3)^2 = 64.
                        case "^":

                            //The current precedence is lower than the one we are currently testing for, so iterate through and exit
                            //This will put the newest index in place of the old one, or at the very least any change from None indicates
                            //math needs to be performed.  Repeat for each operator
                            if (Convert.ToInt64(precedence) >= Convert.ToInt64(Precedence.Power)) {
                              precedence = Precedence.Power;
                              indexAtPrecedence = expressIndex; //put in place of old one
                            }
                            break;
                        case "*":
                            //this allows / to be compared to * and it will have lower precedence given the ordering of *,/
                            //they will both use times.
                        case "/":
                            if (Convert.ToInt64(precedence) >= Convert.ToInt64(Precedence.Times)) {
                              precedence = Precedence.Times;
                              indexAtPrecedence = expressIndex; //put in place of old one
                            }
                            break;
                        case "\\":
                            if (Convert.ToInt64(precedence) >= Convert.ToInt64(Precedence.IntDiv)) {
                              precedence = Precedence.IntDiv;
                              indexAtPrecedence = expressIndex; //put in place of old one
                            }
                            break;
                        case "%":
                            if (Convert.ToInt64(precedence) >= Convert.ToInt64(Precedence.Modulus)) {
                              precedence = Precedence.Modulus;
                              indexAtPrecedence = expressIndex; //put in place of old one
                            }
                            break;
                        case "+":
                        case "-":
                            isOperator = true;

                            //this if examines unary rules
                            //The current precedence is lower than the one we are currently testing for, so iterate through and exit
                            //This will put the newest index in place of the old one, or at the very least any change from None indicates
                            //math needs to be performed. 
                            if (unaryOK == false && Convert.ToInt64(precedence) >= Convert.ToInt64(Precedence.Plus)) {
                              precedence = Precedence.Plus;
                              indexAtPrecedence = expressIndex; //put in place of old one
                            }
                            break;
                    }
                }

                //Boolean logic to catch unary expressions
                unaryOK = isOperator;
            }

            if (parenDepth != 0)
                throw new FormatException("Missing close parenthesis in '" + expression + "'");

            //if the precedence of the last operator found does not show back up in the none category, 
            //then split the string and process
            if (Convert.ToInt64(precedence) < Convert.ToInt64(Precedence.None)){
                //split the string, creating strings that will recurse back through this function until the precedence order
                //returns none and it will solve the smallest of the crap down to the nasty 357*4, etc... Then it goes to the next operator included in
                //precedence order (if still present)
                LHExpression = workingExpression.Substring(0, indexAtPrecedence);
                RHExpression = workingExpression.Substring(indexAtPrecedence + 1);

                switch (workingExpression.Substring(indexAtPrecedence, 1)){
                    case "^":
                        //return the Math.Pow function that will recursively process this part of the string that has been split
                        return Math.Pow(EvaluateExpression(LHExpression), EvaluateExpression(RHExpression));
                    case "*":
                        return EvaluateExpression(LHExpression) * EvaluateExpression(RHExpression);
                    case "/":
                        return EvaluateExpression(LHExpression) / EvaluateExpression(RHExpression);
                    case "\\":
                        // Both sides are rounded to the nearest Int64 (midpoints to even) before
                        // dividing. For example, 7.5\2 gives 8/2 = 4. The integer quotient is
                        // returned as a double.
                        return Convert.ToInt64(EvaluateExpression(LHExpression)) / Convert.ToInt64(EvaluateExpression(RHExpression));
                    case "%":
                        return EvaluateExpression(LHExpression) % EvaluateExpression(RHExpression);
                    case "+":
                        return EvaluateExpression(LHExpression) + EvaluateExpression(RHExpression);
                    case "-":
                        return EvaluateExpression(LHExpression) - EvaluateExpression(RHExpression);
                }
            }

            //if we make it here, the expression is reduced to only operators with the same precedence (or unary)
            //check for outmost parenthesis, if they are still there then these have the highest value, otherwise
            //move on

            //When all parenthesis and some operators have been solved, this will become the next operator in the string
            //as it is going from one to ten in the list of operators, follow the logic until all are cleared or an exception it thrown.
            if (workingExpression.StartsWith("(") && workingExpression.EndsWith(")")){

                //returns the LH (and only expression besides the outer most two parenthesis as we know there
                //is only one expression IIRC, only one set of parenthesis are left to deal with
                return EvaluateExpression(workingExpression.Substring(1, expressLength - 2));
            }

            //process unary operator here, don't know at what point they are to be processed as we know there isn't
            // binary operators with this same precedence defined, maybe some kind of check is needed for exceptions or an assumption that a "0" starts this off
            if (workingExpression.StartsWith("-")){
                return -EvaluateExpression(workingExpression.Substring(1));
            }

            if (workingExpression.StartsWith("+")){
                return EvaluateExpression(workingExpression.Substring(2));
            }

            //function call
            if (expressLength > 5 && workingExpression.EndsWith(")")){
                //got the starting function part of the string, no clear idea yet if it will split at exactly the needed point
                //to process the functions in the correct order, seems like it might work if they are processed innnermost,
                //then this could be testing for the open paren character and then splitting when it finds it?
                int indx = workingExpression.IndexOf("(");
                if (indx > 0){
                    LHExpression = workingExpression.Substring(0, indx);
                    RHExpression = workingExpression.Substring(indx + 1, expressLength - indx - 2);

                    switch (LHExpression.ToLower()){
                        case "abs":
                            return Math.Abs(EvaluateExpression(RHExpression));
                        case "log":
                            return Math.Log(EvaluateExpression(RHExpression));
                        case "logtn":
                            return Math.Log10(EvaluateExpression(RHExpression));
                        case "sin":
                            return Math.Sin(EvaluateExpression(RHExpression));
                        case "cos":
                            return Math.Cos(EvaluateExpression(RHExpression));
                        case "tan":
                            return Math.Tan(EvaluateExpression(RHExpression));
                        case "asi":
                            return Math.Asin(EvaluateExpression(RHExpression));
                        case "aco":
                            return Math.Acos(EvaluateExpression(RHExpression));
                        case "ata":
                            return Math.Atan(EvaluateExpression(RHExpression));
                        case "sqr":
                            return Math.Sqrt(EvaluateExpression(RHExpression));
                        case "fact":
                            return Factorial(EvaluateExpression(RHExpression));
                        case "sinh":
                            return Math.Sinh(EvaluateExpression(RHExpression));
                        case "cosh":
                            return Math.Cosh(EvaluateExpression(RHExpression));
                        case "tanh":
                            return Math.Tanh(EvaluateExpression(RHExpression));
                        case "sec":
                            return 1 / Math.Cos(EvaluateExpression(RHExpression));
                        case "csc":
                            return 1 / Math.Sin(EvaluateExpression(RHExpression));
                        case "cot":
                            return 1 / Math.Tan(EvaluateExpression(RHExpression));
                    }
                }
            }

            double retValue;

            // Anything left must be a plain number, parsed with the invariant culture's format.
            // Otherwise a FormatException is thrown.
            if (Double.TryParse(workingExpression, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out retValue))
                return retValue;

            throw new FormatException("Error evaluating '" + expression + "' as a constant.");
        }

        /// <summary>
        ///   This private function calculates factorials.
        /// </summary>
        /// <param name="value"> The value to be transformed </param>
        /// <returns> A double containing the factorialized integer. </returns>
        private static double Factorial(double value){
            // Only whole values are accepted, and Convert.ToInt64 throws OverflowException beyond
            // the Int64 range. Zero and negative integers return 1. For example, 5 gives 5*4*3*2 =
            // 120.
            double workingValue = 0;

            //convert to int64 and compare to itself, this is technically a double by the data type
            if (Convert.ToInt64(value) != value)
                throw new ArgumentException("Parameter to Factorial function must be an integer in Factorial(" + value + ")");

            workingValue = 1;

            //knock down until either 0 or 1
            for (; value > 1; value--){
                workingValue = workingValue * value;
            }

            return workingValue;
        }
    }
}
