using Solver;
using Solver.Core;
using Solver.Equations;
using Solver.General;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Attributes;
using System;
using System.Linq;
namespace Solver.BasicMath
{
    /// <summary>
    /// The conversion oper class.
    /// </summary>
    class ConversionOper
    {
        /// <summary>
        /// The current value expression.
        /// </summary>
        public ValueStr CValueTxt;
        /// <summary>
        /// The current expression.
        /// </summary>
        public ExprStr CExprTxt;
        /// <summary>
        /// The problem information.
        /// </summary>
        private readonly ProblemInfo _probInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversionOper"/> class.
        /// </summary>
        /// <param name="ins">The ins.</param>
        /// <param name="pInfo">The p information.</param>
        public ConversionOper(string ins, ProblemInfo pInfo)
        {
            // Both views start from the same text, but only CValueTxt is ever reassigned in this
            // class, so after an angle method runs the two can describe different values;
            // Supplement and Complement take the sign from CExprTxt but the text from CValueTxt.
            CValueTxt = new ValueStr(ins);
            CExprTxt = new ExprStr(ins);
            // The same ProblemInfo object is mutated by InDegrees and ConvertDegreeToPercentGrade
            // and passed on to every helper built here, so unit flags set in one method affect the
            // others.
            _probInfo = pInfo;
        }

        /// <summary>
        /// Rpms to radians per second.
        /// </summary>
        /// <param name="pr">The pr.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder RpmToRadiansPerSecond(string pr)
        {
            var sh = new StepHolder();
            // Only the literal "rpm" text is removed; the remainder must be something
            // SolverParser.MakeNode can turn into a node, since it is parsed again for each of the
            // three displayed expressions.
            pr = pr.Replace(@"rpm", "");

            // The target unit rad/sec, reused in the opening explanation and as the unit factor of
            // the final simplified product.
            var sol = new global::Solver2.Operators.BinaryOperators.Fraction(
                      new WordLiteral("rad"),
                      new WordLiteral("sec"));

            // Chain of three factors: the input as (value·round)/min, then (2π·rad)/round, then
            // min/(60·sec). The second and third equal one, so the product keeps the value while
            // the units turn into rad/sec. For "30rpm" it reads 30 round/min · 2π rad/round ·
            // min/60 sec.
            var unsimp = new global::Solver2.Operators.BinaryOperators.Multiplication(
                         new global::Solver2.Operators.BinaryOperators.Multiplication(
                         new global::Solver2.Operators.BinaryOperators.Fraction(
                         new global::Solver2.Operators.BinaryOperators.Multiplication(
                             global::Solver2.Parser.SolverParser.MakeNode(pr),
                             new WordLiteral("round")),
                             new WordLiteral("min")),
                         new global::Solver2.Operators.BinaryOperators.Fraction(
                         new global::Solver2.Operators.BinaryOperators.Multiplication(
                         new global::Solver2.Operators.BinaryOperators.Multiplication(
                             global::Solver2.Factors.RationalNumber.Two,
                             global::Solver2.Factors.Constant.Pi, true),
                             new WordLiteral("rad")),
                             new WordLiteral("round"))),
                         new global::Solver2.Operators.BinaryOperators.Fraction(
                             new WordLiteral("min"),
                             new global::Solver2.Operators.BinaryOperators.Multiplication(
                             new global::Solver2.Factors.RationalNumber(60),
                             new WordLiteral("sec"))));

            // First step states both conversion facts (2π per revolution, 60 seconds per minute)
            // and shows the chain before anything cancels.
            sh.Add(new ProbStep
            {
                Explanation.MakeWordExplanation("Use the fact that each revolution is {0} radians and each minute is {1} seconds to convert from {2} to {3}",
                new global::Solver2.Operators.BinaryOperators.Multiplication(
                    global::Solver2.Factors.RationalNumber.Two,
                    global::Solver2.Factors.Constant.Pi, true),
                new global::Solver2.Factors.RationalNumber(60), new WordLiteral("rpm"), sol),

                new Explanation("{0}", unsimp)
            });

            // Same first two factors rebuilt with the round and min words marked CrossedOut, so
            // the second step shows which units cancel; rad is left unmarked because it survives.
            var left = new global::Solver2.Operators.BinaryOperators.Multiplication(
                       new global::Solver2.Operators.BinaryOperators.Fraction(
                       new global::Solver2.Operators.BinaryOperators.Multiplication(
                           global::Solver2.Parser.SolverParser.MakeNode(pr),
                           new WordLiteral("round") { Attribute = new CrossedOut() }),
                           new WordLiteral("min") { Attribute = new CrossedOut() }),
                       new global::Solver2.Operators.BinaryOperators.Fraction(
                       new global::Solver2.Operators.BinaryOperators.Multiplication(
                       new global::Solver2.Operators.BinaryOperators.Multiplication(
                           global::Solver2.Factors.RationalNumber.Two,
                           global::Solver2.Factors.Constant.Pi, true),
                           new WordLiteral("rad")),
                           new WordLiteral("round") { Attribute = new CrossedOut() }));

            // The min in the last fraction is crossed out as well, cancelling against the min in
            // the first factor; sec stays and becomes the denominator of the result.
            unsimp = new global::Solver2.Operators.BinaryOperators.Multiplication(
            left,
                     new global::Solver2.Operators.BinaryOperators.Fraction(
                         new WordLiteral("min") { Attribute = new CrossedOut() },
                         new global::Solver2.Operators.BinaryOperators.Multiplication(
                         new global::Solver2.Factors.RationalNumber(60),
                         new WordLiteral("sec"))));

            sh.Add(new ProbStep
            {
                Explanation.MakeWordExplanation("Cancel the common units."),
                new Explanation("{0}", unsimp)
            });

            // Units are already cancelled here: the numeric part value·2π/60 is kept apart from
            // the rad/sec fraction so that only the number needs simplifying. For 30 rpm the
            // numeric part is 30·2π/60.
            var simp = new global::Solver2.Operators.BinaryOperators.Multiplication(
                       new global::Solver2.Operators.BinaryOperators.Fraction(
                       new global::Solver2.Operators.BinaryOperators.Multiplication(
                           global::Solver2.Parser.SolverParser.MakeNode(pr),
                       new global::Solver2.Operators.BinaryOperators.Multiplication(
                           2, global::Solver2.Factors.Constant.Pi, true)),
                           new global::Solver2.Factors.RationalNumber(60)),
                           sol, true);

            // Apply simplifies only the left child, the numeric factor, and leaves the rad/sec
            // unit fraction as it stands, turning the sequence into a StepHolder.
            var rhss = simp.Apply<global::Solver2.Node>(simp.LeftChild, x => x.Simplify()).ToStepHolder(false);
            // Attaches the closing wording, which names the target unit, to the simplification
            // steps before they are merged.
            rhss.CreateMoreSteps(
                new Explanation("Simplify the expression to find the solution in {0}.", sol)
                );

            // Merged last, so the holder reads in the order setup, cancel, simplify.
            sh.merge(rhss);

            return sh;
        }


        /// <summary>
        /// Units the coversion.
        /// </summary>
        /// <param name="uIn">The u in.</param>
        /// <param name="uInName">Name of the u in.</param>
        /// <param name="uOut">The u out.</param>
        /// <param name="uOutName">Name of the u out.</param>
        /// <param name="convFactor">The conv factor.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder UnitsCoversion(string uIn, string uInName, string uOut, string uOutName, string convFactor)
        {
            var sh = new StepHolder();
            // The conversion factor is parsed as a fraction; its numerator and denominator text
            // are spliced around the unit placeholders below.
            var expre = new ExprStr(convFactor);

            // A negative input ends the method with a single message step and no conversion.
            if(this.CValueTxt.isNegative()) {
                sh.add("Invalid input", "Weight and length cannot be zero or negative.");
                return sh;
            }

            // fs is the full expression with the unit placeholders, var is a working copy that
            // later has the cancelled units removed, and inV and outV are the unit names finally
            // substituted for Y and Z.
            string fs;/*full solution*/
            string units;
            string var;
            string inV;
            string outV;
            // The placeholder roles depend on the lengths of the unit texts. When uIn is at least
            // as long as uOut, Y stands for the input unit and Z for the output unit; otherwise
            // the roles swap. In both branches the factor puts the input unit's placeholder in its
            // denominator so it cancels. Example: uIn "feet", uOut "in", factor 12/1, value
            // "3feet" gives fs "3Y*12Z/1Y".
            if (uIn.Length >= uOut.Length)
            {
                inV = uIn;
                outV = uOut;

                // A numerator of one is left out so the factor reads "Z/…" rather than "1Z/…".
                if (expre.numerator.isOne)
                    units = "Z/" + expre.denominator.str + "Y";
                else
                    units = expre.numerator.str + "Z/" + expre.denominator.str + "Y";

                // Only occurrences of uIn in the value are replaced, so the value's own unit
                // becomes Y and then matches the Y in the factor's denominator.
                fs = CValueTxt.str.Replace(uIn, "Y") + "*" + units;
                // Every Y, both in the value and in the factor denominator, is wrapped in <X>…<x>
                // markers so the next step shows them cancelled; the marked copies are stripped
                // right after that step is added.
                var = fs.Replace("Y", "<X>Y<x>");
            }
            else
            {
                // Here Y names the output unit and Z the input unit, so the input text is replaced
                // by Z and the factor is written num·Y/(den·Z).
                inV = uOut;
                outV = uIn;
                
                if (expre.numerator.isOne)
                    units = "Y/" + expre.denominator.str + "Z";
                else
                    units = expre.numerator.str + "Y/" + expre.denominator.str + "Z";
                
                fs = CValueTxt.str.Replace(uIn, "Z") + "*" + units;
                // Both Z copies are marked for cancellation, mirroring the other branch.
                var = fs.Replace("Z", "<X>Z<x>");
            }
            
            sh.add(fs, "Convert " + uInName + " to " + uOutName + " using the conversion factor of #" + units + "#.");
            sh.add(var, "Cancel the " + uInName + " units.");

            var = var.Replace("<X>Y<x>", "");
            var = var.Replace("<X>Z<x>", "");
            // Drops slashes left dangling at the end once a marked unit is removed from a
            // denominator with nothing else in it.
            var = var.TrimEnd("/".ToCharArray());

            sh.add(var, "Remove the cancelled units from the expression.");
            // The simplified steps follow the "remove cancelled units" step; sh.last is the
            // simplified result from here on.
            sh.merge(new PolyOper(var, _probInfo).simplify());

            string makeDecimal;
            // A decimal step is added only when the remaining unit is Z, the text before
            // simplification had a division and the last step shows no decimal point yet. The
            // decimal is computed from var with every Z and * removed, then Z is appended again.
            if (var.Contains("Z") && var.Contains("/") && !sh.last.Contains("."))
            {
                makeDecimal = new PolyStr(var.Replace("Z", "").Replace("*", "")).toDecimal() + "Z";
                sh.Add(new ProbStep
                {
                    new Explanation("Convert to decimal."),
                    new Explanation("{0}", makeDecimal)
                });
            }

            // The same decimal step for a result in Y, skipped when the last step is exactly "1Y".
            if (var.Contains("Y") && var.Contains("/") && !sh.last.Contains(".") && !sh.last.Equals("1Y"))
                sh.Add(new ProbStep
                {
                    new Explanation("Convert to decimal."),
                    new Explanation("{0}", new PolyStr(var.Replace("Y", "").Replace("*", "")).toDecimal() + "Y")
                });

            // Placeholders are replaced by the real unit names across all steps only at the end,
            // so simplification never sees the unit names; Y is replaced before Z.
            sh.replaceVarWithValue("Y", inV);
            sh.replaceVarWithValue("Z", outV);

            return sh;
        }

        /// <summary>
        /// Degrees to radians.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder DegreeToRadians()
        {
            var sh = new StepHolder();
            string ins;
            // An input already carrying a degree mark (a power variable "o" or the ° sign) is used
            // as is; otherwise ° is appended so the first step reads in degrees. The backtick
            // stands for π in this string notation, as the explanation's "#2`# radians" shows.
            if (CValueTxt.power().hasVariable("o") || CValueTxt.str.Contains("°"))
            {
                ins = CValueTxt.str + "*" + "`/180°";
            }
            else
            {
                ins = CValueTxt.str + "°*" + "`/180°";
            }

            // endPoly is set before the steps are added, so the " radians" suffix goes with the
            // result.
            sh.endPoly = " radians";

            sh.add(ins, "To convert degrees to radians, multiply by #`/180°#, since a full circle is #360°# or #2`# radians.");
            // Degree marks are stripped before simplification so PolyOper works on plain numbers:
            // 90°·`/180° becomes 90*`/180, which reduces to `/2.
            sh.merge(new PolyOper(ins.Replace("^+o^", "").Replace("°", ""), _probInfo).simplify());

            return sh;
        }

        /// <summary>
        /// Radianses to degrees.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder RadiansToDegrees()
        {
            var sh = new StepHolder();

            // Input marked with the degree power variable is refused with a message step and
            // nothing else.
            if (CValueTxt.power().hasVariable("o"))
            {
                sh.add("Cannot Convert from Radians", "Cannot convert from radians to degrees, since the input is in degrees.");
                return sh;
            }

            // Parentheses keep a compound input such as `/3+1 multiplied by 180/` as a whole.
            string ins = "(" + CValueTxt.str + ")*" + "180°/`";
            sh.add(ins, "To convert radians to degrees, multiply by #180/`#, since a full circle is #360°# or #2`# radians.");
            // The ° signs are removed for simplification; the displayed step still shows them.
            sh.merge(new PolyOper(ins.Replace("°", ""), _probInfo).simplify());

            // π in the simplified result is replaced by a decimal approximation in parentheses and
            // the unit text is removed, so the next step can be evaluated numerically.
            ins = sh.last.Replace("`", "(" + "3.14159159" + ")").Replace(" degrees", "").Replace("°", "");
            sh.add(ins, "#`# is approximately equal to #3.14159159#.");
            
            // The numeric value is evaluated and the degree sign put back.
            sh.add(new ExprStr(ins).toDecimalStr() + "°", "Convert to a decimal.");
            
            return sh;
        }

        /// <summary>
        /// Determines whether [is in degrees].
        /// </summary>
        /// <returns><c>true</c> if [is in degrees]; otherwise, <c>false</c>.</returns>
        public bool InDegrees()
        {
            // Checks run in a fixed order, and the first match decides. An explicit degree mark or
            // an earlier forceDegrees wins and is recorded, so when both force flags are set the
            // answer is degrees.
            if (CExprTxt.str.Contains("^+o") || CExprTxt.str.Contains("°") || this._probInfo.forceDegrees)
            {
                _probInfo.forceDegrees = true;
                return true;
            }

            // π in the expression, or an earlier radians decision, means radians; the flag is
            // recorded so later callers sharing the ProblemInfo agree.
            if (CExprTxt.hasPI || _probInfo.forceRadians)
            {
                _probInfo.forceRadians = true;
                return false;
            }

            // Zero counts as degrees but sets no flag, since its value is the same in both units.
            if (CExprTxt.toDecimal() == 0)
                return true;

            // Values above 10 are taken as degrees and recorded; a value of 45, for instance,
            // returns true here.
            if (CExprTxt.toDecimal() > 10)
            {
                _probInfo.forceDegrees = true;
                return true;
            }
            
            // closestFrac1 is the distance above the last multiple of 5, read as degrees.
            // closestFrac is the smaller distance above a multiple of π/4 or π/6, read as radians.
            // Math.Abs is needed because C# % keeps the sign of a negative value.
            var closestFrac1 = Math.Abs(CExprTxt.toDecimal() % 5);
            var closestFrac = (Math.Abs(CExprTxt.toDecimal() % (Math.PI / 4)) > Math.Abs(CExprTxt.toDecimal() % (Math.PI / 6))) 
                ? Math.Abs(CExprTxt.toDecimal() % (Math.PI / 6)) : Math.Abs(CExprTxt.toDecimal() % (Math.PI / 4));

            // Only values written with a decimal point reach the nearness test; whole numbers from
            // 1 to 10 and negative integers fall through to degrees.
            if (CExprTxt.toDecimalStr().Contains(".") || CExprTxt.str.Contains("."))
            {
                // Degrees are chosen when the value sits within 0.01 of a multiple of 5 and that
                // gap, converted to radians, is smaller than the gap to the nearest π/4 or π/6
                // multiple. Example: 5.0 gives closestFrac1 0, and 5 mod π/4 and 5 mod π/6 both
                // leave about 0.288, so 0 < 0.288 and 5.0 is degrees; 0.5 gives closestFrac1 0.5 >
                // 0.01, so it is radians.
                if ((closestFrac1 * Math.PI / 180) < closestFrac && closestFrac1 <= 0.01)
                {
                    _probInfo.forceDegrees = true;
                    return true;
                }

                _probInfo.forceRadians = true;
                return false;
            }

            _probInfo.forceDegrees = true;
            return true;
        }

        /// <summary>
        /// Supplements this instance.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Supplement()
        {
            var sh = new StepHolder();
            string supplementExpr;
            string ins;
            bool show = false;
            // InDegrees may record a unit flag on the shared ProblemInfo as a side effect.
            if (InDegrees())
            {
                // Degree marks are stripped only for the range test; angles of 180 or more end the
                // method with a message step, while the radian branch has no range check.
                var check = new ExprStr(CValueTxt.str.Replace("^+o^", "").Replace("°", ""));
                if (check.toDecimal() >= 180)
                {
                    sh.add("There is no supplement", "Since the angle is greater than or equal to #180^o^# the supplement does not exist.");
                    return sh;
                }

                supplementExpr = "180°";
                ins = "The supplement of #" + CValueTxt.str + "# is the angle that when added together form a straight angle (#180°#).";
                show = true;
            }
            else
            {
                // The straight angle in radians is π, written as a backtick.
                supplementExpr = "`";
                ins = "The supplement of #" + CValueTxt.str + "# is the angle that when added together form a straight angle (#`# radians).";
            }

            // A negative input is subtracted inside parentheses, giving 180°-(-30°) rather than
            // 180°--30°; the sign test uses CExprTxt.
            if (CExprTxt.isNegative)
                supplementExpr += "-(" + CValueTxt.str + ")";
            else
                supplementExpr += "-" + CValueTxt.replaceFrontPlus();

            sh.add(supplementExpr, ins);


            // Only degree answers get the ° suffix, which is needed because the degree marks are
            // stripped from the expression before simplification.
            if (show)
                sh.endPoly = @"°";
            sh.merge(new PolyOper(supplementExpr.Replace("^+o^", "").Replace("°", ""), this._probInfo).simplify());

            return sh;
        }

        /// <summary>
        /// Complements this instance.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder Complement()
        {
            var sh = new StepHolder();
            string complementExpr;
            string ins;
            // Unit marks are stripped once up front; this stripped text, unlike in Supplement, is
            // what goes into the subtraction.
            var inputAngle = new ExprStr(CValueTxt.str.Replace("^+o^", "").Replace("°", ""));
            bool show = false;
            if (InDegrees())
            {
                // Angles of 90 or more end the method with a message step; the radian branch has
                // no range check.
                if (inputAngle.toDecimal() >= 90)
                {
                    sh.add("There is no complement", "Since the angle is greater than #90°# the complement does not exist.");
                    return sh;
                }

                complementExpr = "90°";
                ins = "The complement of #" + CValueTxt.str + "# is the angle that when added together form a right angle (#90°#).";
                show = true;
            }
            else
            {
                // The right angle in radians, π/2, in backtick notation.
                complementExpr = "`/2";
                ins = "The complement of #" + CValueTxt.str + "# is the angle that when added together form a right angle (#`/2# radians).";
            }

            // A negative angle is subtracted inside parentheses so the subtraction keeps its sign:
            // 90°-(-20) rather than 90°--20.
            if (CExprTxt.isNegative)
                complementExpr += "-(" + inputAngle.str + ")";
            else
                complementExpr += "-" + inputAngle.replaceFrontPlus();

            sh.add(complementExpr, ins);
            
            // As in Supplement, ° is restored only for degree answers because the simplified
            // expression has the marks removed.
            if (show)
                sh.endPoly = @"°";
            sh.merge(new PolyOper(complementExpr.Replace("^+o^", "").Replace("°", ""), this._probInfo).simplify());

            return sh;
        }

        /// <summary>
        /// Ranges the restricted sin tan CSC.
        /// </summary>
        /// <param name="func">The function.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder RangeRestrictedSinTanCsc(string func)
        {
            var sh = new StepHolder();
            // A trig wrapper such as a sine term is peeled off so that the reference angle and the
            // quadrant are computed for its argument alone.
            if (CValueTxt.hasTrig)
                CValueTxt = new ValueStr(new TrigTermStr(CValueTxt.str).inside.str);

            // ReferenceAngle replaces CValueTxt with the coterminal angle in the 0 to 360° or 0 to
            // 2π range, so the quadrant lookup below sees that reduced angle rather than the
            // original input.
            sh.merge(ReferenceAngle(), "Find the reference angle.");

            var qua = new NumberOper(CValueTxt.str).FindQuadrantOfAnAngleInt();

            // && binds tighter than ||, so the two groups are tangent in quadrants 2 or 4 and sine
            // or cosecant in quadrants 3 or 4. In those cases a minus sign is put in front of the
            // reference angle: sine of 210° has reference angle 30° in quadrant 3, giving -30°.
            if (((func == "tangent") && (qua == 2 || qua == 4)) ||
                (func == "sine" || func == "cosecant") && (qua == 3 || qua == 4))
                sh.add("-" + sh.last, "Switch the sign of the angle to maintain the negative value of " + func + ".");

            return sh;
        }

        /// <summary>
        /// Ranges the restricted cos sec cot.
        /// </summary>
        /// <param name="func">The function.</param>
        /// <returns>StepHolder.</returns>
        public StepHolder RangeRestrictedCosSecCot(string func)
        {
            var sh = new StepHolder();
            // The argument of a trig wrapper is used, as in the sine/tangent variant.
            if (CValueTxt.hasTrig)
                CValueTxt = new ValueStr(new TrigTermStr(CValueTxt.str).inside.str);

            sh.merge(ReferenceAngle(), @"Find the reference angle.");

            // The reference angle is captured before any further steps, because the supplement is
            // built from it rather than from the input.
            var refT = sh.last;
            var qua = new NumberOper(CValueTxt.str).FindQuadrantOfAnAngleInt();

            // For cotangent in quadrants 2 or 4 and cosine or secant in quadrants 2 or 3, the
            // reference angle is replaced by its supplement on a fresh ConversionOper sharing the
            // same ProblemInfo, whose InDegrees picks 180° or π. Example: cosine of 240° has
            // reference angle 60° in quadrant 3, giving 180°-60° = 120°.
            if (((func == "cotangent") && (qua == 2 || qua == 4)) ||
                (((func == "cosine") || (func == "secant")) && (qua == 2 || qua == 3)))
                sh.merge(new ConversionOper(refT, _probInfo).Supplement(),  @"Find the value of the angle in the second quadrant to maintain the negative value of " + func + ".");

            return sh;
        }

        /// <summary>
        /// Coterminals the angle.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder CoterminalAngle()
        {
            // Without the flag, radians are used only when the angle contains π.
            return CoterminalAngle(false);
        }


        /// <summary>
        /// Coterminals the angle.
        /// </summary>
        /// <param name="isInRadian">if set to <c>true</c> [is in radian].</param>
        /// <returns>StepHolder.</returns>
        public StepHolder CoterminalAngle(bool isInRadian)
        {
            var sh = new StepHolder();
            // The argument of a trig wrapper is reduced, not the whole term.
            if (CValueTxt.hasTrig)
                CValueTxt = new ValueStr(new TrigTermStr(CValueTxt.str).inside.str);

            // The radian branch is taken when π appears or the caller forces it; every other input
            // is treated as degrees.
            if (CValueTxt.hasPI | isInRadian)
            {
                var angleOld = CValueTxt.str;

                // The angle is evaluated as a float only to pick the direction and count of turns;
                // the steps themselves work on the expression text.
                var angle = float.Parse(new ExprStr(CValueTxt.str).toDecimalStr());
                // rotateCount is the number of 2π turns needed: for negatives the ceiling of
                // |angle|/2π, so the sum becomes non-negative, for positives the floor. Example:
                // 40 gives 40/6.283 ≈ 6.37, so 6 turns are subtracted; -40 gives 7 turns added.
                double rotateCount = angle < 0 ? Math.Ceiling(Math.Abs(angle / (2 * Math.PI))) : Math.Floor(angle / (2 * Math.PI));

                // More than five turns are handled in one step of rotateCount·2π instead of one
                // step per turn, which keeps the holder short.
                if (rotateCount > 5)
                {
                    if (angle < 0)
                    {
                        sh.Add(new ProbStep
                        {
                            new Explanation("Add full rotations ({0}) to {1} until the angle falls between {2} and {0}. In this case, {0} needs to be added {3} times.",
                                "2`",
                                CValueTxt.str,
                                0,
                                rotateCount
                                ),
                             new Explanation("{0}", 
                                new global::Solver2.Operators.BinaryOperators.Addition(
                                    global::Solver2.Parser.SolverParser.MakeNode(CValueTxt.str),
                                    new global::Solver2.Operators.BinaryOperators.Multiplication(
                                        rotateCount,
                                        global::Solver2.Parser.SolverParser.MakeNode("2`"), true))
                                    )
                        });

                        // The expression is built as text, for example "-40+7(2`)", and
                        // simplified.
                        sh.merge(new PolyOper(CValueTxt.str + "+" + rotateCount + "(2`)", _probInfo).simplify(), @"Simplify.");
                    }
                    else
                    {
                        sh.Add(new ProbStep
                        {
                            new Explanation("Subtract full rotations ({0}) from {1} until the angle falls between {2} and {0}. In this case, {0} needs to be subtracted {3} times.",
                                "2`",
                                CValueTxt.str,
                                0,
                                rotateCount
                                ),
                             new Explanation("{0}", 
                                new global::Solver2.Operators.BinaryOperators.Addition(
                                    global::Solver2.Parser.SolverParser.MakeNode(CValueTxt.str),
                                    new global::Solver2.Operators.BinaryOperators.Multiplication(
                                        rotateCount,
                                        global::Solver2.Parser.SolverParser.MakeNode("2`"), true))
                                    )
                        });

                        sh.merge(new PolyOper(CValueTxt.str + "-" + rotateCount + "(2`)", _probInfo).simplify(), @"Simplify.");
                    }


                    // CValueTxt is set to the reduced angle so callers such as ReferenceAngle read
                    // the new value after this method returns.
                    CValueTxt = new ValueStr(sh.last);
                    return sh;
                }

                // Otherwise one 2π turn is added or subtracted per pass until the angle lies in
                // [0, 2π], both ends included; the bound is recomputed from the 2` string each
                // time. Example: -`/2 needs one pass to reach 3`/2.
                while (angle < 0 || angle > float.Parse(new ExprStr("2`").toDecimalStr()))
                {
                    if (angle < 0)
                    {
                        sh.add(CValueTxt.str + "+2`", @"Add #2`# to #" + CValueTxt.str + "#.");
                        // The new angle is the last simplified step, and the float is re-evaluated
                        // from it to test the loop condition and choose the wording.
                        CValueTxt = new ValueStr(new PolyOper(CValueTxt.str + "+2`", _probInfo).simplify().last);
                        angle = float.Parse(new ExprStr(CValueTxt.str).toDecimalStr());
                        if (angle < 0)
                            sh.add(CValueTxt.str, @"The resulting angle of #" + CValueTxt.str + "# is coterminal with #" + angleOld + @"# but isn't positive. Repeat the step.");
                        else
                            sh.add(CValueTxt.str, @"The resulting angle of #" + CValueTxt.str + "# is positive and coterminal with #" + angleOld + @"#.");
                    }
                    else
                    {
                        sh.add(CValueTxt.str + "-2`", @"Subtract #2`# from #" + CValueTxt.str + "#.");

                        // A step that still leaves the angle above 2π is worded "Repeat the step",
                        // and the loop runs again.
                        CValueTxt = new ValueStr(new PolyOper(CValueTxt.str + "-2`", _probInfo).simplify().last);
                        angle = float.Parse(new ExprStr(CValueTxt.str).toDecimalStr());
                        if (angle > float.Parse(new ExprStr("2`").toDecimalStr()))
                            sh.add(CValueTxt.str, @"The resulting angle of #" + CValueTxt.str + "# is positive and coterminal with #" + angleOld + @"# but isn't less than #2`#. Repeat the step.");
                        else
                            sh.add(CValueTxt.str, @"The resulting angle of #" + CValueTxt.str + "# is positive, less than #2`#, and coterminal with #" + angleOld + @"#.");
                    }
                }
            }
            else
            {
                // The marked original is kept for wording, while the working value has every
                // degree mark form stripped so it can be evaluated as a number.
                string actualAngle = CValueTxt.str;
                CValueTxt = new ValueStr(CValueTxt.str.Replace("^+o^", "").Replace("^(+o)^", "").Replace("°", ""));
                // Turn count with 360° per turn, as in the radian branch. Example: -2200 gives
                // ceil(6.11) = 7, and -2200 + 7·360 = 320; 2000 gives floor(5.55) = 5, which is
                // not over five, so the loop runs five times to reach 200.
                var rotateCount = new ExprStr(CValueTxt.str).toDecimal() < 0 ? Math.Ceiling(Math.Abs(new ExprStr(CValueTxt.str).toDecimal() / 360)) : Math.Floor(new ExprStr(CValueTxt.str).toDecimal() / 360);
                if (rotateCount > 5)
                {
                    if (new ExprStr(CValueTxt.str).toDecimal() < 0)
                    {
                        sh.Add(new ProbStep
                        {
                            new Explanation("Add full rotations ({0}) to {1} until the angle falls between {2} and {0}. In this case, {0} needs to be added {3} times.",
                                "360°",
                                CValueTxt.str,
                                0,
                                rotateCount
                                ),
                             new Explanation("{0}", 
                                new global::Solver2.Operators.BinaryOperators.Addition(
                                    global::Solver2.Parser.SolverParser.MakeNode(CValueTxt.str),
                                    new global::Solver2.Operators.BinaryOperators.Multiplication(
                                        rotateCount,
                                        360, true))
                                    )
                        });

                        // Built as text, for example "-2200+7(360)", then simplified.
                        sh.merge(new PolyOper(CValueTxt.str + "+" + rotateCount + "(360)" + "", _probInfo).simplify(), @"Simplify.");

                    }
                    else
                    {
                        sh.Add(new ProbStep
                        {
                            new Explanation("Subtract full rotations ({0}) from {1} until the angle falls between {2} and {0}. In this case, {0} needs to be subtracted {3} times.",
                                "360°",
                                CValueTxt.str,
                                0,
                                rotateCount
                                ),
                             new Explanation("{0}", 
                                new global::Solver2.Operators.BinaryOperators.Addition(
                                    global::Solver2.Parser.SolverParser.MakeNode(CValueTxt.str),
                                    new global::Solver2.Operators.BinaryOperators.Multiplication(
                                        rotateCount,
                                        360, true))
                                    )
                        });

                        sh.merge(new PolyOper(CValueTxt.str + "-" + rotateCount + "(360)" + "", _probInfo).simplify(), @"Simplify.");
                    }

                    // The reduced angle is kept in CValueTxt for callers, as in the radian branch.
                    CValueTxt = new ValueStr(sh.last);
                    return sh;
                }

                // Loop bound is [0, 360], both ends included.
                while (new ExprStr(CValueTxt.str).toDecimal() < 0 || new ExprStr(CValueTxt.str).toDecimal() > 360)
                {
                    if (new ExprStr(CValueTxt.str).toDecimal() < 0)
                    {
                        sh.add(CValueTxt.str + "°+360°", "Add #360°# to #" + CValueTxt.str + "°#.");
                        
                        // Unlike the radian loop, the next value is computed numerically and
                        // converted back to a string rather than taken from a PolyOper step, so it
                        // is a plain decimal.
                        CValueTxt = new ValueStr(System.Convert.ToString(360 + new ExprStr(CValueTxt.str).toDecimal()));
                        if (CValueTxt.ToDouble() < 0)
                            sh.add(CValueTxt.str + "°", "The resulting angle of #" + CValueTxt.str + "°# is coterminal with #" + actualAngle + "# but isn't positive. Repeat the step.");
                        else
                            sh.add(CValueTxt.str + "°", "The resulting angle of #" + CValueTxt.str + "°# is positive and coterminal with #" + actualAngle + "#.");
                    }
                    else
                    {
                        sh.add(CValueTxt.str + "°-360°", "Subtract #360°# from #" + CValueTxt.str + "°#.");

                        // Same numeric update for the subtracting direction; the check afterwards
                        // decides whether another pass is announced.
                        CValueTxt = new ValueStr(System.Convert.ToString(new ExprStr(CValueTxt.str).toDecimal() - 360));
                        if (new ExprStr(CValueTxt.str).toDecimal() > 360)
                            sh.add(CValueTxt.str + "°", "The resulting angle of #" + CValueTxt.str + "°# is positive and coterminal with #" + actualAngle + "# but isn't less than #360°#. Repeat the step.");
                        else
                            sh.add(CValueTxt.str + "°", "The resulting angle of #" + CValueTxt.str + "°# is positive, less than #360°#, and coterminal with #" + actualAngle + "#.");
                    }
                }
            }
            return sh;
        }

        /// <summary>
        /// References the angle.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder ReferenceAngle()
        {
            var sh = new StepHolder();
            string simp;
            // r stays empty unless the input is a trig term; later it holds that term with its
            // argument replaced by the INS placeholder, so the reference angle can be put back at
            // the end.
            string r = "";
            if (CValueTxt.hasTrig)
            {
                r = CValueTxt.str.Replace(new TrigTermStr(CValueTxt.str).inside.str, "INS");
                // From here on CValueTxt is the bare argument.
                CValueTxt = new ValueStr(new TrigTermStr(CValueTxt.str).inside.str);
            }

            if (CValueTxt.hasPI)
            {
                var angleOld = CValueTxt.str;

                var ss = new StepHolder();
                // CoterminalAngle replaces CValueTxt with the angle in [0, 2π], so the numeric
                // check on the next line reads the reduced angle.
                ss.merge(CoterminalAngle(), @"Find an angle that is positive, less than #2`#, and coterminal with #" + angleOld + "#.");

                var chec = float.Parse(new ExprStr(CValueTxt.str).toDecimalStr());
                // startPoly is set only around this merge so the A「c」= label goes on the
                // coterminal steps and on nothing after them.
                sh.startPoly = @"A「c」=";
                sh.merge(ss);
                sh.startPoly = @"";

                // Quadrants are picked by closed upper bounds: [0, π/2] first, (π/2, π] second,
                // (π, 3π/2] third, and anything else fourth.
                if (chec >= 0 & chec <= Math.PI / 2)
                {
                    // In the first quadrant the reference angle is the coterminal angle itself.
                    simp = CValueTxt.str;
                    sh.add(@"A「r」=" + CValueTxt, @"Since the angle #" + CValueTxt + "# is in the first quadrant, the reference angle formula is # A「r」=A「c」#.");
                    sh.add(@"" + CValueTxt, @"The reference angle is #" + CValueTxt + "#.");
                }
                else if (chec > Math.PI / 2 & chec <= Math.PI)
                {
                    // Second quadrant: reference angle is π minus the angle.
                    simp = "`-" + CValueTxt.replaceFrontPlus();
                    sh.add("A「r」=" + simp, @"Since the angle #" + CValueTxt + "# is in the second quadrant, the reference angle formula is #A「r」=`-A「c」#.");
                    new PolyOper(simp, _probInfo).simplify().CreateMoreSteps("Simplify the right side of the equation # A「r」=" + simp + "#");
                    sh.merge(new PolyOper(simp, _probInfo).simplify(), @"Simplify the result.");
                }
                else if (chec > Math.PI && chec <= 3 * Math.PI / 2)
                {
                    // Third quadrant: reference angle is the angle minus π.
                    simp = CValueTxt.str + "-`";
                    sh.add("A「r」 =" + simp, @"Since the angle #" + CValueTxt + "# is in the third quadrant, the reference angle formula is #A「r」 = A「c」-`#.");
                    var simp1 = new PolyOper(simp, _probInfo).simplify();
                    simp1.CreateMoreSteps("Simplify the right side of the equation # A「r」=" + simp + "#");
                    sh.merge(simp1);
                }
                else
                {
                    // Fourth quadrant: reference angle is 2π minus the angle.
                    simp = "2`-" + CValueTxt.replaceFrontPlus();
                    sh.add("A「r」=" + simp, "Since the angle #" + CValueTxt + "# is in the fourth quadrant, the reference angle formula is #A「r」 = 2`-A「c」#");
                    var simp1 = new PolyOper(simp, _probInfo).simplify();
                    simp1.CreateMoreSteps("Simplify the right side of the equation #A「r」 =" + simp + "#");
                    sh.merge(simp1);
                }

                // A subtraction of a negative term that produced "--" is rewritten as "-(-…)"
                // before the final simplification, so the parser sees an explicit negated group.
                if (simp.Contains("--"))
                    simp = simp.Replace("--", "-(-") + ")";
                // The chosen formula is simplified once more with the extra PolyOper arguments set
                // (false, true), and this becomes sh.last, the value put back into r below.
                sh.merge(new PolyOper(simp, _probInfo, false, true).simplify(), @"Simplify the result.");
            }
            else
            {
                string actualAngle = CValueTxt.str;
                // All degree mark forms are removed so the angle can be read as a number.
                CValueTxt = new ValueStr(CValueTxt.str.Replace("°", "").Replace("^+o^", "").Replace("^(+o)^", ""));

                var ss = new StepHolder();
                ss.merge(CoterminalAngle(), @"Find an angle that is positive, less than #360°#, and coterminal with #" + actualAngle + "#.");
                // lastOrOriginal covers angles already in range, where CoterminalAngle adds no
                // steps; the result is stripped again because the coterminal steps carry ° signs.
                CValueTxt = new ValueStr(ss.lastOrOriginal(CValueTxt.str).Replace("^+o^", "").Replace("^(+o)^", "").Replace("°", ""));

                sh.startPoly = @"A「c」=";
                sh.merge(ss);
                sh.startPoly = "";
                // Both affixes are cleared so the quadrant steps that follow carry no label.
                sh.endPoly = "";

                // Same closed-upper-bound quadrants in degrees: [0, 90], (90, 180], (180, 270] and
                // the rest. Here the reference angle is computed numerically; 200° falls in the
                // third quadrant, giving 200 - 180 = 20°.
                if (CValueTxt.ToDouble() >= 0 & CValueTxt.ToDouble() <= 90)
                {
                    sh.add(@"A「r」=" + CValueTxt + @"°", @"Since the angle #" + CValueTxt + "°# is in the first quadrant, the reference angle formula is # A「r」=A「c」#.");
                    sh.add(@"" + CValueTxt + @"°", @"The reference angle is #" + CValueTxt + "#.");
                }
                else if (CValueTxt.ToDouble() > 90 & CValueTxt.ToDouble() <= 180)
                {
                    simp = System.Convert.ToString(180 - CValueTxt.ToDouble());
                    sh.add(@"A「r」=180°-" + CValueTxt.replaceFrontPlus() + @"°", @"Since the angle #" + CValueTxt + "°# is in the second quadrant, the reference angle formula is #A「r」=180°-A「c」#.");
                    sh.add(simp + "°", @"The reference angle is #A「r」=" + simp + "°#");
                    // In the second quadrant cosine and tangent are negative, so those function
                    // names in the kept trig term get a minus sign.
                    r = r.Replace("cos", "-cos").Replace("tan", "-tan");
                }
                else if (CValueTxt.ToDouble() > 180 & CValueTxt.ToDouble() <= 270)
                {
                    simp = System.Convert.ToString(CValueTxt.ToDouble() - 180);
                    sh.add(@"A「r」=" + CValueTxt.replaceFrontPlus() + @"°-180°", @"Since the angle #" + CValueTxt + "°# is in the third quadrant, the reference angle formula is #A「r」=A「c」-180°#.");
                    sh.add(simp + "°", @"The reference angle is #A「r」=" + simp + "°#");
                    // In the third quadrant cosine and sine are negative while tangent stays
                    // positive.
                    r = r.Replace("cos", "-cos").Replace("sin", "-sin");
                }
                else
                {
                    simp = System.Convert.ToString(360 - CValueTxt.ToDouble());
                    sh.add(@"A「r」=360°-" + CValueTxt.replaceFrontPlus() + @"°", @"Since the angle #" + CValueTxt + "°# is in the fourth quadrant, the reference angle formula is #A「r」 = 360°-A「c」#");
                    sh.add(simp + "°", @"The reference angle is #A「r」=" + simp + "°#");
                    // In the fourth quadrant sine and tangent are negative.
                    r = r.Replace("sin", "-sin").Replace("tan", "-tan");
                }
            }

            if (r != "")
            {
                // r is non-empty only for a trig input; the placeholder is filled with the last
                // step, the computed reference angle, giving the equivalent trig term.
                r = r.Replace("INS", sh.last);
                sh.add(r, @"Insert the reference angle back into the original expression.");
            }
            return sh;
        }

        /// <summary>
        /// Conversion from Celsius to Fahrenheit.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder CtoF()
        {
            var sh = new StepHolder();

            // The formula step always comes first, before the input is substituted.
            sh.add("T「F」=9/5*T「C」+32",
                   "This is the conversion formula for Celsius to Fahrenheit, where #T「F」# is temperature in Fahrenheit and #T「C」# is temperature in Celsius.");

            // Every "C" and "c" is removed from the input text to leave the number.
            var ins = "T「C」=9/5*" + CValueTxt.str.Replace("C", "").Replace("c", "") + "+32";
            sh.add(ins,  "Substitute the Celsius temperature into the formula.");

            // Steps merged from here on carry the T「F」= label.
            sh.startPoly = "T「F」=";
            // Only the right side of the substituted equation is simplified. Example: 100C becomes
            // 9/5*100+32, which reduces to 212.
            sh.merge(new PolyOper(new EquationStr(ins.Replace("「F」", "")).RightSide.str, _probInfo).simplify());
            // A second simplification pass and then a decimal conversion each start from the right
            // side of the latest step.
            sh.merge(new PolyOper(new EquationStr(sh.last).RightSide.str, _probInfo).simplify());
            sh.merge(new PercentOper(new EquationStr(sh.last).RightSide.str, _probInfo).ConvertToDecimal());
            return sh;
        }

        /// <summary>
        /// Conversion from Fahrenheit to Celsius.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder FtoC()
        {
            var sh = new StepHolder();

            sh.add("T「C」=5/9*(T「F」-32)",
                "This is the conversion formula for Fahrenheit to Celsius, where #T「F」# is temperature in Fahrenheit and #T「C」# is temperature in Celsius.");

            // Every "F" and "f" is removed from the input, and the subtraction is kept in
            // parentheses so 5/9 multiplies the whole difference. Example: 212F becomes
            // 5/9*(212-32), which reduces to 100.
            string ins = "T「F」=5/9*(" + CValueTxt.str.Replace("F", "").Replace("f", "") + "-32)";
            sh.add(ins, "Substitute the Fahrenheit temperature into the formula.");

            sh.startPoly = "T「c」=";

            // Only the right-hand side is simplified, then simplified again from the latest step.
            sh.merge(new PolyOper(new EquationStr(ins).RightSide.str, _probInfo).simplify());
            sh.merge(new PolyOper(new EquationStr(sh.last).RightSide.str, _probInfo).simplify());

            // The decimal conversion is added only when the numerator of the result is not already
            // a decimal.
            if (!new ExprStr(new EquationStr(sh.last).RightSide.str).numerator.valu.isDecimal())
                sh.merge(new PercentOper(new EquationStr(sh.last).RightSide.str, _probInfo).ConvertToDecimal());
            return sh;
        }

        /// <summary>
        /// From scientific to regular notation.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder SciToReg()
        {
            var sh = new StepHolder();

            var scientific = new ScientificStr(CValueTxt.str);
            string instruct;

            // The value is computed in double arithmetic as mantissa·10^exponent. The custom
            // format of # digits prints no leading or trailing zeros, and no decimal point for
            // whole numbers, so 5 prints as "5" and 0.5 as ".5".
            string regular = (scientific.Val.ToDouble() * Math.Pow(10, scientific.Exp.toDecimal())).ToString("####################################.###########################################");
            // The wording depends on the exponent's sign, and the number of places moved is its
            // absolute value.
            if (scientific.Exp.isNegative)
            {
                instruct = "Since the exponent of the scientific notation is negative (#" + scientific.Exp.str + "#), move the decimal point " +
                           "#" + scientific.Exp.absNoSign() + "# places to the left.";
            }
            else
            {
                instruct = "Since the exponent of the scientific notation is positive (#" + scientific.Exp.str + "#), move the decimal point " +
                           "#" + scientific.Exp.absNoSign() + "# places to the right.";
            }

            sh.add(regular, instruct);

            // The holder is flagged noRounding so the digits of the formatted result are kept.
            sh.noRounding = true;

            return sh;
        }

        /// <summary>
        /// From regular notation to scientific notation.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder RegToScig()
        {
            var sh = new StepHolder();

            Solver2.Explanations.Explanation why;
            int exp = 0;
            var value = CValueTxt.ToDouble();
            // Values with magnitude in [1, 10) and zero are shown unchanged, whole numbers with
            // ".0" added (5 becomes "5.0"). Zero has to stop here, because the loops below could
            // never bring it into [1, 10).
            if ((Math.Abs(value) >= 1 & Math.Abs(value) < 10) || value == 0)
            {
                sh.Add(new ProbStep
                    {
                        Explanation.MakeWordExplanation("The scientific notation for numbers between {0} and {1} is the same as regular notation.",
                            global::Solver2.Factors.RationalNumber.One, new global::Solver2.Factors.RationalNumber(10)),
                        new Explanation("{0}", value % 1 == 0 ? value + ".0" : value.ToString())
                    }
                    );

                return sh;
            }

            // Magnitudes of 10 or more are divided by 10 until they fall in [1, 10), counting the
            // exponent up: 4500 → 450 → 45 → 4.5 gives exponent 3. Math.Abs lets negatives go the
            // same way, -4500 giving -4.5.
            if (Math.Abs(value) > 1)
            {
                do
                {
                    value = value / 10;
                    exp++;
                } while (!(Math.Abs(value) >= 1 & Math.Abs(value) < 10));
            }
            else {
                // Magnitudes below 1 are multiplied by 10 until in range, counting down: 0.045 →
                // 0.45 → 4.5 gives exponent -2.
                do
                {
                    value = value * 10;
                    exp--;
                } while (!(Math.Abs(value) >= 1 & Math.Abs(value) < 10));
            }

            // The result is written in the <V>sci,mantissa,exponent<v> markup used for display.
            var sci = "<V>sci," + value + "," + System.Convert.ToString(exp) + "<v>";

            var ov = global::Solver2.Parser.SolverParser.MakeNode(CValueTxt.str);
            var expon = new global::Solver2.Factors.RationalNumber(exp);
            var val = global::Solver2.Parser.SolverParser.MakeNode(value.ToString());
            // The wording is picked from the original value: above 1 it describes dividing by 10,
            // otherwise multiplying.
            if (CValueTxt.ToDouble() > 1)
            {
                why = Explanation.MakeWordExplanation(
                    "The goal of writing a number in scientific notation is to have a decimal number, with one digit to the left of the decimal point, followed by a "
                    + @"{0}" + "{1} to some power. To format the number this way, divide the {2} by {1} {3} times, making it {4}. " +
                    "Each division by {1} moves the decimal point to the right one digit, but in order to keep the same number, " +
                    "multiply {4} by {5}.", Solver2.LiteralNodes.OperatorLiteral.MultCross, new global::Solver2.Factors.RationalNumber(10), ov, expon, val,
                    new global::Solver2.Operators.BinaryOperators.Exponentiation(new global::Solver2.Factors.RationalNumber(10), expon));
            }
            else {
                why = Explanation.MakeWordExplanation(
                    "The goal of writing a number in scientific notation is to have a decimal number, with one digit to the left of the decimal point, followed by a "
                    + @"{0}" + "{1} to some power. To format the number this way, multiply the {2} by {1} {3} times, making it {4}. " +
                    "Each multiplication by {1} moves the decimal point one digit to the left, but in order to keep the same number, " +
                    "multiply {4} by {5}.", Solver2.LiteralNodes.OperatorLiteral.MultCross, new global::Solver2.Factors.RationalNumber(10), ov, expon, val,
                    new global::Solver2.Operators.BinaryOperators.Exponentiation(new global::Solver2.Factors.RationalNumber(10), expon));
            }

            sh.Add(new ProbStep { why, new Explanation("{0}", sci) });
            return sh;
        }

        /// <summary>
        /// Conversions to percent.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder ConvertToPercent()
        {
            var sh = new StepHolder();

            var decs = new ExprStr(CValueTxt.str);
            // Mixed numbers need MixedNumber to reach a decimal; any other input goes through
            // ExprStr.
            if (decs.hasMixedNumber())
                sh.add(new MixedNumber(decs.str, _probInfo).toDecimalStr(), "Convert to decimal.");
            else
                sh.add(decs.toDecimalStr(), "Convert to decimal.");

            // A decimal step is always added just above, so lastOrOriginal returns that decimal.
            // Example: 3/4 gives 0.75, then 0.75*100.
            var ins = sh.lastOrOriginal(CValueTxt.str) + "*100";
            sh.add(ins, "Multiply #" + sh.lastOrOriginal(CValueTxt.str) + "# by #100# to convert to a percentage.");

            // Only the decimal value of the simplified product, with % appended, is kept as a
            // step, so 0.75*100 shows as 75%.
            sh.add(new PolyOper(ins, _probInfo).simplify().toDecimal() + "%", "Simplify #" + ins + "#.");
            return sh;

        }

        /// <summary>
        /// Converts the percent grade to slope.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder ConvertPercentGradeToSlope()
        {
            var sh = new StepHolder();
            var instruct = CValueTxt.str.Replace("%", "");

            // The equation sets the original text, % included, equal to the stripped number over
            // 100; for 12% that is 12%=12/100.
            var st = CValueTxt + "=" + instruct + "/100";

            sh.add(
                st,
                "To convert from percent grade to slope, divide the percent grade by a hundred."
            );

            // Only the right side is simplified, so 12/100 reduces while the left side stays out
            // of the steps.
            sh.merge(new PolyOper(new EquationStr(st).RightSide.str, _probInfo).simplify());

            return sh;
        }

        /// <summary>
        /// Converts the slope to percent grade.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder ConvertSlopeToPercentGrade()
        {
            var sh = new StepHolder();
            var instruct = CValueTxt.str.Replace("%", "");

            // Same shape as the grade-to-slope equation, with multiplication by 100 instead.
            var st = CValueTxt + "=" + instruct + "*100";

            sh.Add(new ProbStep
            {
                new Explanation("To convert from slope to percent grade, multiply the slope by a hundred."),
                new Explanation("{0}", st)
            });

            // The % suffix is set before the simplification steps are merged so they read as a
            // percent.
            sh.endPoly = "%";
            sh.merge(new PolyOper(new EquationStr(st).RightSide.replaceFrontPlus(), _probInfo).simplify());

            return sh;
        }

        /// <summary>
        /// Converts the degree to percent grade.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder ConvertDegreeToPercentGrade()
        {
            var sh = new StepHolder();
            // The tangent term is written in the @…& notation that TanOper reads.
            var ins = "@tan(" + CValueTxt.str + ")&";
            // Degrees are forced on the shared ProblemInfo before TanOper is built, so the tangent
            // treats the input as degrees; the flag stays set for later users of the same object.
            this._probInfo.forceDegrees = true;
            var tanstep = new TanOper(ins, this._probInfo).checkConstant();

            // An angle whose tangent comes back as the <Z>CI<z> marker or is flagged undefined,
            // such as 90°, is reported as an infinite grade and nothing else is done.
            if (tanstep.last == "<Z>CI<z>" || tanstep.undefined)
            {
                sh.add("∞", "#" + CValueTxt.str + "°# is a vertical slope. The percent grade of a vertical slope is #∞#.");
                return sh;
            }

            sh.merge(tanstep);
            // The tangent steps are turned into a decimal and multiplied by 100. Example: 45° has
            // tangent 1, giving 1*100 = 100, shown as 100%.
            sh.add(sh.toDecimal() + "*100", "Multiply by #100#.");
            sh.merge(new PolyOper(sh.last, this._probInfo).simplify());

            var ps = new ExprStr(sh.last);
            // The final step shows the simplified number followed by the percent operator.
            sh.Add(new ProbStep
            {
                new Explanation("The percent grade is {0}{1}.", global::Solver2.Node.Make(ps.replaceFrontPlus()), OperatorLiteral.Percent),
                new Explanation("{0}{1}.", global::Solver2.Node.Make(ps.replaceFrontPlus()), OperatorLiteral.Percent)
            });

            return sh;
        }

        /// <summary>
        /// Converts the percent grade to degree.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder ConvertPercentGradeToDegree()
        {
            var sh = new StepHolder();
            // The % sign is removed and the value divided by 100: 100% becomes 100/100.
            string ins = CValueTxt.str.Replace("%", "") + "/100";
            
            sh.add(ins, "Divide by #100#.");
            sh.merge(new PolyOper(sh.last, this._probInfo).simplify());
            // The simplified ratio becomes the argument of an inverse tangent in the @…& notation,
            // and TanOper's inverse steps produce the angle; 1 leads to tan^-1(1).
            sh.merge(new TanOper("@tan^-1^(" + sh.last + ")&", this._probInfo).inverse());
            return sh;
        }

        /// <summary>
        /// Decimals the degrees to degrees minutes and seconds.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder DecimalDegreesToDegreesMinutesAndSeconds()
        {
            var sh = new StepHolder();
            var stuff = CValueTxt.str.Replace("°", "");
            // The whole-number part of the decimal degrees stays as the degrees. Example: 30.2625°
            // keeps 30, and 0.2625*60 = 15.75 gives the minutes.
            var deg = new ExprStr(stuff).getWholeNumberPortion;

            // obtain minutes
            sh.add("0." + new ExprStr(stuff).getDecimalPortion + "*60",
                "To convert decimal degree to degree, minutes, and seconds, the whole units of degrees will remain the same. Multiply the decimal by #60#. The whole number becomes the minutes.");

            // rhs2.last is the minutes value with any fraction, 15.75 in the example, and its
            // whole part 15 becomes the minutes.
            var rhs2 = new PolyOper(sh.last, this._probInfo).simplify();
            var min = new ExprStr(rhs2.last).getWholeNumberPortion;
            // reMin is kept to decide later whether a seconds value exists at all.
            var reMin = rhs2.last;
            
            // get seconds
            if (new ExprStr(rhs2.last).hasDecimal())
            {
                // A seconds step is added only when the minutes have a fraction: 0.75*60 = 45.
                rhs2.Add(new ProbStep
                {
                    Explanation.MakeWordExplanation(
                        "Take the remaining decimal and multiply by {0} and take the whole number portion to find the seconds.", 60),
                    new Explanation("{0}", 
                        new global::Solver2.Operators.BinaryOperators.Multiplication(
                            global::Solver2.Parser.SolverParser.MakeNode("0." + new ExprStr(rhs2.last).getDecimalPortion),
                            60))
                });
            }

            // The last step is simplified again; with no seconds step this re-simplifies the
            // minutes, and that value is discarded just below.
            rhs2.merge(new PolyOper(rhs2.last, this._probInfo).simplify());
            sh.merge(rhs2);

            // The seconds are the whole simplified value, not only its whole-number part.
            var sec = new ExprStr(rhs2.last).ToString();
            // With whole minutes there are no seconds, so sec is forced to 0 in place of the
            // re-simplified minutes.
            if (!new ExprStr(reMin).hasDecimal())
                sec = "0";

            // When the whole-number portion comes back as a bare "+", as for inputs below one
            // degree such as 0.5°, it is made "+0" so a degree figure still shows; all + signs are
            // removed when displayed.
            if (deg == "+")
                deg = "+0";

            // obtian the final value.
            sh.Add(new ProbStep
            {
                new Explanation(
                    "Take the three sets of whole numbers and combine them, using the symbols for degrees {0}, minutes {1}, and seconds {2}.",
                    new ParenthesesLiteral(OperatorLiteral.Degrees), new ParenthesesLiteral(OperatorLiteral.Minutes), new ParenthesesLiteral(OperatorLiteral.Seconds)),
                new Explanation("{0}{1}{2}{3}{4}{5}", deg.Replace("+", ""), OperatorLiteral.Degrees, min.Replace("+", ""), 
                OperatorLiteral.Minutes, sec.Replace("+", ""), OperatorLiteral.Seconds)
            });

            return sh;
        }

        /// <summary>
        /// Converts the degrees minutes and seconds to decimal.
        /// </summary>
        /// <returns>StepHolder.</returns>
        public StepHolder convertDegreesMinutesAndSecondsToDecimal()
        {
            var sh = new StepHolder();
            // Each part is taken from its regex match on the input, and a missing part becomes
            // "0". All degree mark forms are stripped from the degrees, the ' from the minutes and
            // the '' from the seconds.
            var deg = Variables.Degrees.IsMatch(CValueTxt.str) ? Variables.Degrees.Match(CValueTxt.str).ToString().Replace("°", "").Replace("^", "").Replace("+o", "").Replace("o", "") : "0";
            var min = Variables.Minutes.IsMatch(CValueTxt.str) ? Variables.Minutes.Match(CValueTxt.str).ToString().Replace("'", "") : "0";
            var sec = Variables.Seconds.IsMatch(CValueTxt.str) ? Variables.Seconds.Match(CValueTxt.str).ToString().Replace("''", "") : "0";
            // Each minute is 1/60 degree and each second 1/3600. Example: 30°15'45'' becomes
            // (30)+(15*1/60)+(45*1/3600), which is 30.2625.
            var minn = "(" + min + "*1/60)";
            var secc = "(" + sec + "*1/3600)";
            sh.add("(" + deg + ")+" + minn + "+" + secc,
                "Since #" + deg + "# is a whole number, it is a full degree. Since each minute is equal to #1/60# degree, multiply #" + min + "# by #1/60#. Since each second is equal to #1/3600# degree, multiply #" + sec + "# by #1/3600#. Add them together.");


            var rhs3 = new StepHolder();
            // The sum is simplified in its own holder so CreateMoreSteps can label just those
            // steps before they are merged.
            rhs3.merge(new PolyOper(sh.last, this._probInfo).simplify());

            rhs3.CreateMoreSteps("Simplify.");
            
            sh.merge(rhs3);


            // A result that is still a sum of terms or a fraction is converted to a decimal, with
            // ° attached only to those conversion steps.
            if (new PolyStr(sh.last).numberOfTerms > 1 || new ExprStr(sh.last).IsFraction)
            {
                sh.endPoly = "°";
                sh.merge(new PercentOper(rhs3.last, this._probInfo).ConvertToDecimal());
                sh.endPoly = "";
            }

            // A ° sign is added when the final step lacks one, which happens when no decimal
            // conversion took place.
            if(!sh.last.Contains("°"))
               sh.add(sh.last + "°", "Add a degree symbol to the value.");
            return sh;
        }
    }
}
