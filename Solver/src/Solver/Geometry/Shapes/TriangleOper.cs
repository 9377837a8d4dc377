/*
 * Solves triangles step by step, returning StepHolder sequences in which each step pairs an
 * expression with an explanation. A TriangleOper owns one mutable TriangleStr, CTriTxt. Solve
 * dispatches either to right-triangle routines (trig ratios, inverse trig, Pythagorean theorem) or
 * to non-right routines (law of sines, law of cosines, 180-degree angle sum). Each routine writes
 * the values it finds back into CTriTxt, so the known-angle and known-side counts steer which
 * routine runs next. Expressions are built as strings in the solver's @name(...)& markup and
 * passed to PolyOper, EquationOper, TanOper and ConversionOper, whose steps are merged in;
 * ambiguous law-of-sines cases are finished on a second TriangleOper built from CTriTxt.str() that
 * shares the same ProblemInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.BasicMath;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2.Operators.BinaryOperators;
using static Solver.WordProblems;
using Solver.Solver2;
using Solver2.Parser;

namespace Solver.Geometry.Shapes
{
    /// <summary>
    /// Each instance owns one triangle state and every solving method both reads and overwrites it.
    /// Values found by one call are therefore already known to the next call on the same instance,
    /// and the order in which the methods run changes what they see.
    /// </summary>
    class TriangleOper
    {
        /// <summary>
        /// The triangle being solved: angle names and values, side names and lengths, the
        /// hypotenuse and right angle for right triangles. An empty string marks an unknown value
        /// throughout this class. knownAngleCount and knownSideCount on this object drive every
        /// branch choice, and each finished step stores its result here through setAngle or
        /// setSide.
        /// </summary>
        public TriangleStr CTriTxt;
        /// <summary>
        /// Problem settings handed to every operator created here. SolveNonRight assigns
        /// forceDegrees on this object, and the second-triangle copies are built with the same
        /// reference, so they see that setting as well.
        /// </summary>
        private readonly ProblemInfo _probInfo;

        /// <summary>
        /// Parses the triangle description text into CTriTxt. Every method that reads CTriTxt needs
        /// an instance built this way.
        /// </summary>
        public TriangleOper(string ins, ProblemInfo pInfo)
        {
            CTriTxt = new TriangleStr(ins);
            _probInfo = pInfo;
        }

        /// <summary>
        /// Leaves CTriTxt null. Only the methods that receive their sides and angles as parameters
        /// (InvTan, InvSin, InvCos, GetTan, GetSin, GetCos) work until CTriTxt is assigned through
        /// the public field.
        /// </summary>
        public TriangleOper(ProblemInfo pInfo)
        {
            _probInfo = pInfo;
        }

        /// <summary>
        /// Finds angle ang from its opposite and adjacent sides. Two explanation steps state the
        /// inverse-tangent formula and then substitute the lengths. TanOper simplifies the value in
        /// radians, and ConversionOper converts the final radian value to degrees. The side lengths
        /// are inserted into the expression as they are, without any sign check.
        /// </summary>
        public StepHolder InvTan(string ang, TriangleSide opp, TriangleSide adj)
        {
            StepHolder h = new StepHolder();
            string toa = "";
            string ex = "";
            ex = "The angle #" + ang + "# can be found using the inverse tangent function.";
            // The first formula step uses the literal words opp and adj, and the next step
            // replaces them with the lengths. For example, opp 3 and adj 4 on angle B give
            // B=@ata(3/4)&.
            toa = ang + "=@ata(opp/adj)&";
            h.add(toa, ex, "", "", false, false, false);
            ex = "Substitute in the values of the adjacent (#" + adj.length + "#) and opposite (#" + opp.length + "#) sides to angle #" + ang + "# of the triangle.";
            toa = ang + "=@ata(" + opp.length + "/" + adj.length + ")&";
            h.add(toa, ex, "", "", false, false, false);

            // startPoly and endPoly frame the steps merged next, so the simplification reads as an
            // equation for the angle with a radians suffix.
            h.startPoly = ang + "=";
            h.endPoly = " radians";

            // The expression handed to TanOper keeps the leading + sign, the same signed form the
            // other operators here receive. th.last, the final simplified radian value, is used
            // again by the conversion below.
            StepHolder th = new TanOper("+@ata(" + opp.length + "/" + adj.length + ")&", _probInfo).simplify();
            h.merge(th);
            // The radians suffix is cleared before the degree conversion is merged, so the
            // converted steps do not carry it. startPoly stays set, so the conversion steps are
            // also labelled with the angle name.
            h.endPoly = "";
            h.merge(new ConversionOper(th.last, _probInfo).RadiansToDegrees());

            return h;
        }

        /// <summary>
        /// Finds angle ang from the opposite side and the hypotenuse with inverse sine, then
        /// converts the radian result to degrees. A negative length ends the method with one
        /// invalid step. If the merged simplification comes back flagged problemComplete, the value
        /// is reported as undefined instead of being converted.
        /// </summary>
        public StepHolder InvSin(string ang, TriangleSide opp, TriangleSide hyp)
        {
            StepHolder StepHolder = new StepHolder();

            //check valid
            if(new ExprStr(opp.length).isNegative || new ExprStr(hyp.length).isNegative)
            {
                // Only a negative sign is tested here, on either length as text; the rest of the
                // method runs only when both pass.
                StepHolder.add("Invalid triangle.", "Triangles cannot have negative sides or negative angles.");
            }
            else
            {
                string toa = "";
                string ex = "The angle #" + ang + "# can be found using the inverse sine function.";

                toa = ang + "=@asi(opp/hyp)&";
                StepHolder.add(toa, ex);
                ex = "Substitute in the values of the opposite side to angle #" + ang + "# and hypotenuse (#" + hyp.length + "#) " +
                    "of the triangle.";
                toa = ang + "=@asi(" + opp.length + "/" + hyp.length + ")&";
                StepHolder.add(toa, ex);

                StepHolder.startPoly = ang + "=";
                StepHolder.endPoly = " radians";

                // PolyOper evaluates the inverse sine of the substituted ratio. Example: opposite
                // 3 and hypotenuse 6 give +@asi(3/6)& to simplify. The flag set on the merged
                // holder decides the branch below.
                StepHolder th = new PolyOper("+@asi(" + opp.length + "/" + hyp.length + ")&", _probInfo).simplify(false);
                StepHolder.merge(th);

                StepHolder.endPoly = "";

                // problemComplete is read after the merge, so it reflects the simplification just
                // merged. The explanation in the else branch treats that flag as an undefined
                // angle.
                if (!StepHolder.problemComplete)
                {
                    // The conversion steps go into their own holder so that CreateMoreSteps can
                    // group them under one "Convert … to degrees" heading before they join the
                    // main sequence.
                    StepHolder convTh = new StepHolder();

                    convTh.merge(new ConversionOper(th.last, _probInfo).RadiansToDegrees());
                    convTh.CreateMoreSteps("Convert #" + th.last + "# to degrees.");

                    StepHolder.merge(convTh);
                }
                else
                {
                    // startPoly is cleared so the invalid message is not prefixed with "ang=".
                    StepHolder.startPoly = "";
                    StepHolder.add("Invalid Triangle Parameters", "Because the value of #" + ang + "# is undefined, the values " +
                        "provided do not create a valid triangle.");
                }
            }


            return StepHolder;
        }

        /// <summary>
        /// Same flow as InvSin, but with the inverse cosine of adjacent over hypotenuse. The degree
        /// conversion is merged straight into the result rather than being grouped under its own
        /// heading.
        /// </summary>
        public StepHolder InvCos(string ang, TriangleSide adj, TriangleSide hyp)
        {
            StepHolder StepHolder = new StepHolder();

            //check valid
            if (new ExprStr(adj.length).isNegative || new ExprStr(hyp.length).isNegative)
            {
                StepHolder.add("Invalid triangle.", "Triangles cannot have negative sides or negative agles.");
            }
            else
            {
                string toa = "";
                string ex = "The angle #" + ang + "# can be found using the inverse cosine function.";

                toa = ang + "=@aco(adj/hyp)&";
                StepHolder.add(toa, ex);
                ex = "Substitute in the values of the adjacent side to angle #" + ang + "# and hypotenuse (#" + hyp.length + "#) " +
                    "of the triangle.";
                toa = ang + "=@aco(" + adj.length + "/" + hyp.length + ")&";
                StepHolder.add(toa, ex);

                StepHolder.startPoly = ang + "=";
                StepHolder.endPoly = " radians";

                // Example: adjacent 4 and hypotenuse 5 on angle A give +@aco(4/5)& for the
                // simplifier. The same problemComplete test below distinguishes an undefined
                // result.
                StepHolder th = new PolyOper("+@aco(" + adj.length + "/" + hyp.length + ")&", _probInfo).simplify(false);
                StepHolder.merge(th);

                StepHolder.endPoly = "";

                if (!StepHolder.problemComplete)
                {
                    StepHolder.merge(new ConversionOper(th.last, _probInfo).RadiansToDegrees());
                }
                else
                {
                    StepHolder.startPoly = "";
                    StepHolder.add("Invalid Triangle Parameters", "Because the value of #" + ang + "# is undefined, the values " +
                        "provided do not create a valid triangle.");
                }
            }


            return StepHolder;
        }

        /// <summary>
        /// Finds side `side` from angle ang using tangent. If side is the opposite side, it is
        /// adjacent times tan; if it is the adjacent side, it is opposite divided by tan. The
        /// tangent is evaluated once up front and inserted as a number into the final expression.
        /// If side matches neither name, only the two definition steps are returned.
        /// </summary>
        public StepHolder GetTan(string side, TriangleAngle ang, TriangleSide opp, TriangleSide adj)
        {
            StepHolder StepHolder = new StepHolder();
            // Converts the angle's degree value to radians by multiplying by the constant and
            // dividing by 180. double.Parse throws a FormatException if ang.value is empty or is
            // not a plain number, so the angle must already be known and numeric.
            string dec = Convert.ToString(((double.Parse(ang.value) * 3.14159159) / 180));
            // dec2 is the simplified text of the tangent at that radian value. It is reused as a
            // literal factor or divisor in the final computation step.
            string dec2 = new PolyOper("@tan(" + dec + ")&", _probInfo).simplify(false).last;
            string toa = "";
            string ex = "";

            toa = "@tan(" + ang.angleName + ")&=opp/adj";
            ex = "The tangent of an angle is equal to the ratio of the opposite side to the adjacent side.";
            StepHolder.add(toa, ex);
            toa = "@tan(" + ang.angleName + ")&=" + opp.sideName + "/" + adj.sideName;
            ex = "Substitute the name of each side into the definition of the tangent function.";
            StepHolder.add(toa, ex);
            // Sides are matched by name, so side must equal opp.sideName or adj.sideName exactly,
            // for example "AC".
            if (side == opp.sideName)
            {
                ex = "Setup the equation to solve for the opposite side, in this case #" + side + "#.";
                toa = side + "=" + adj.sideName + "*@tan(" + ang.angleName + ")&";
                StepHolder.add(toa, ex);
                toa = side + "=" + adj.length + "*@tan(" + ang.value + ")&";
                ex = "Substitute the values of each variable into the formula for tangent.";
                StepHolder.add(toa, ex);
                StepHolder.startPoly = side + "=";
                // Example: adjacent length 10 and a tangent value t give the expression 10*t.
                // PolyOper multiplies it out, and startPoly labels the result with the side name.
                toa = adj.length + "*" + dec2;
                StepHolder.merge(new PolyOper(toa, _probInfo).simplify(false));
            }
            else if (side == adj.sideName)
            {
                ex = "Setup the equation to solve for the adjacent side, in this case #" + side + "#.";
                toa = side + "=" + opp.sideName + "/@tan(" + ang.angleName + ")&";
                StepHolder.add(toa, ex);
                toa = side + "=" + opp.length + "/@tan(" + ang.value + ")&";
                ex = "Substitute the values of each variable into the formula for tangent.";
                StepHolder.add(toa, ex);
                StepHolder.startPoly = side + "=";
                // The tangent value is wrapped in parentheses so the division applies to the whole
                // value, including any sign or decimal part.
                toa = opp.length + "/(" + dec2 + ")";
                StepHolder.merge(new PolyOper(toa, _probInfo).simplify(false));
            }

            return StepHolder;
        }

        /// <summary>
        /// Same layout as GetTan, but using sine. The opposite side is the hypotenuse times sin,
        /// and the hypotenuse is the opposite side divided by sin. The angle must be numeric
        /// because of the double.Parse below.
        /// </summary>
        public StepHolder GetSin(string side, TriangleAngle ang, TriangleSide opp, TriangleSide hyp)
        {
            StepHolder StepHolder = new StepHolder();
            string dec = Convert.ToString(((double.Parse(ang.value) * 3.14159159) / 180));
            string dec2 = new PolyOper("@sin(" + dec + ")&", _probInfo).simplify(false).last;
            string toa = "";
            string ex = "";

            toa = "@sin(" + ang.angleName + ")&=opp/hyp";
            ex = "The sine of an angle is equal to the ratio of the opposite side to the hypotenuse.";
            StepHolder.add(toa, ex);
            toa = "@sin(" + ang.angleName + ")&=" + opp.sideName + "/" + hyp.sideName;
            ex = "Substitute the name of each side into the definition of the sine function.";
            StepHolder.add(toa, ex);
            // Example for this branch: hypotenuse 10 and an angle of 30 give 10 times the
            // evaluated sine, which simplifies to about 5.
            if (side == opp.sideName)
            {
                ex = "Setup the equation to solve for the opposite side, in this case #" + side + "#.";
                toa = side + "=" + hyp.sideName + "*@sin(" + ang.angleName + ")&";
                StepHolder.add(toa, ex);
                toa = side + "=" + hyp.length + "*@sin(" + ang.value + ")&";
                ex = "Substitute the values of each variable into the formula for sine.";
                StepHolder.add(toa, ex);
                StepHolder.startPoly = side + "=";
                toa = hyp.length + "*" + dec2;
                StepHolder.merge(new PolyOper(toa, _probInfo).simplify(false));
            }
            else if (side == hyp.sideName)
            {
                ex = "Setup the equation to solve for the hypotenuse, in this case #" + side + "#.";
                toa = side + "=" + opp.sideName + "/@sin(" + ang.angleName + ")&";
                StepHolder.add(toa, ex);
                toa = side + "=" + opp.length + "/@sin(" + ang.value + ")&";
                ex = "Substitute the values of each variable into the formula for sine.";
                StepHolder.add(toa, ex);
                StepHolder.startPoly = side + "=";
                // Example for this branch: opposite side 5 and an angle of 30 give 5 divided by
                // the evaluated sine, which simplifies to about 10.
                toa = opp.length + "/(" + dec2 + ")";
                StepHolder.merge(new PolyOper(toa, _probInfo).simplify(false));
            }

            return StepHolder;
        }

        /// <summary>
        /// Same layout using cosine: the adjacent side is the hypotenuse times cos, and the
        /// hypotenuse is the adjacent side divided by cos. It differs from GetSin and GetTan in two
        /// ways: the radian value passes through PiStr's standard-angle check before the cosine is
        /// built, and the hypotenuse branch adds a step showing the cosine's value.
        /// </summary>
        public StepHolder GetCos(string side, TriangleAngle ang, TriangleSide adj, TriangleSide hyp)
        {
            StepHolder StepHolder = new StepHolder();
            // Converts the angle's degree value to radians, as in GetTan; double.Parse requires a
            // numeric angle.
            string dec = Convert.ToString(((double.Parse(ang.value) * 3.14159159) / 180));
            
            //standard angles
            string toSimp = "@cos(" + new PiStr(dec).checkStandardAngle().str + ")&";
            
            
            // toSimp holds the cosine of whatever checkStandardAngle returned for the radian
            // value. dec2 is its simplified text and is reused below as a literal.
            string dec2 = new PolyOper(toSimp, _probInfo).simplify(false).last;
            string toa = "";
            string ex = "";

            toa = "@cos(" + ang.angleName + ")&=adj/hyp";
            ex = "The cosine of an angle is equal to the ratio of the adjacent side to the hypotenuse.";
            StepHolder.add(toa, ex);
            toa = "@cos(" + ang.angleName + ")&=" + adj.sideName + "/" + hyp.sideName;
            ex = "Substitute the name of each side into the definition of the cosine function.";
            StepHolder.add(toa, ex);
            if (side == adj.sideName)
            {
                ex = "Setup the equation to solve for the adjacent side, in this case #" + side + "#.";
                toa = side + "=" + hyp.sideName + "*@cos(" + ang.angleName + ")&";
                StepHolder.add(toa, ex);
                toa = side + "=" + hyp.length + "*@cos(" + ang.value + ")&";
                ex = "Substitute the values of each variable into the formula for cosine.";
                StepHolder.add(toa, ex);
                StepHolder.startPoly = side + "=";
                toa = hyp.length + "*" + dec2;
                StepHolder.merge(new PolyOper(toa, _probInfo).simplify(false));
            }
            else if (side == hyp.sideName)
            {
                ex = "Setup the equation to solve for the hypotenuse, in this case #" + side + "#.";
                toa = side + "=" + adj.sideName + "/@cos(" + ang.angleName + ")&";
                StepHolder.add(toa, ex);
                toa = side + "=" + adj.length + "/@cos(" + ang.value + ")&";
                ex = "Substitute the values of each variable into the formula for cosine.";
                StepHolder.add(toa, ex);
                StepHolder.startPoly = side + "=";
                toa = adj.length + "/(" + dec2 + ")";
                // This extra step shows the cosine's evaluated value, so the division that follows
                // has a visible source. Example: adjacent side 5 and an angle of 60 give 5 divided
                // by the value of cos, which simplifies to 10.
                StepHolder.add(toa, "The value of #" + toSimp + "# is #" + dec2 + "#.");
                StepHolder.merge(new PolyOper(toa, _probInfo).simplify(false));
            }
            
            return StepHolder;
        }

        /// <summary>
        /// Solves for the unknown angle from the 180-degree sum, writes it back into CTriTxt and
        /// returns the steps. A zero or negative given angle adds an invalid step and prevents the
        /// equation from being built. A negative computed angle sets problemComplete, which
        /// SolveNonRight and its law-of-sines branches check in order to stop.
        /// </summary>
        public StepHolder FindLastAngle()
        {
            string addAngles = "";
            StepHolder StepHolder = new StepHolder();
            string lastAngle = "";
            bool invTri = false;
            
            // Angles are visited in the key order of CTriTxt.angles. Known values and the unknown
            // angle's name are concatenated in that order to form the left side of the equation.
            foreach (string s in CTriTxt.angles.Keys)
            {
                // The stored value is cast to string, so every entry in the angles collection must
                // be a string.
                ExprStr ang = new ExprStr((string)CTriTxt.angles[s]);

                //check angle validity
                if(ang.isNegative || ang.isZero())
                {
                    // The loop continues after an invalid angle, so each invalid angle adds its
                    // own step. invTri then blocks the equation below.
                    StepHolder.add("Invalid triangle.", "None of the angles can be negative or zero.");
                    invTri = true;
                    continue;
                }


                // If more than one angle is unknown, each is added to the sum, but lastAngle keeps
                // only the last one. That is the variable the equation is solved for.
                if (CTriTxt.get_angle(s).value != "")
                {
                    addAngles = addAngles + new ExprStr(CTriTxt.get_angle(s).value).addplus();
                }
                else
                {
                    // angleName supplies the display name for this key, which becomes the variable
                    // in the equation.
                    lastAngle = Convert.ToString(CTriTxt.angleName[s]);
                    addAngles = addAngles + "+" + lastAngle;
                }
            }

            // & is the non-short-circuit "and"; with two plain bool operands the result is the
            // same as &&.
            if (lastAngle != "" & !invTri)
            {
                // Example: known angles 50 and 60 with C unknown build an equation of the form
                // 50+60+C=+180 (the signs come from addplus). EquationOperCore solves it to C=70.
                addAngles = addAngles + "=+180";
                StepHolder.add(addAngles, "The sum of all the angles in a triangle is #180# degrees.");
                StepHolder newTh = new EquationOperCore(addAngles, _probInfo, lastAngle).Solve();
                newTh.CreateMoreSteps("Solve the equation for #" + lastAngle + "#.");
                newTh.CreateMoreSteps("Solve the equation for #" + lastAngle + "#.");
                // The solved value is stored without its " degrees" or degree-sign suffix, so
                // later calls can use it as a bare number.
                CTriTxt.setAngle(lastAngle, new Solver.Equations.EquationStr(newTh.last).RightSide.str.Replace(" degrees", "").Replace("°", ""));
                StepHolder.merge(newTh);

                //if the third angle is negative, the triangle is invalid
                if (new EquationStr(newTh.last).RightSide.getExpr(0).isNegative)
                {
                    // getExpr(0) tests the first term on the right side. A negative value means
                    // the two known angles already add up to more than 180. The step is added
                    // after the angle has been stored.
                    StepHolder.add("Invalid Triangle", "Since the third angle is negative, this triangle is invalid.");
                    StepHolder.problemComplete = true;
                }
            }

            return StepHolder;
        }

        /// <summary>
        /// Solves a right triangle whose side lengths contain a variable. It writes the Pythagorean
        /// equation with the hypotenuse on the right and solves it. Unless solveForX is set, it
        /// substitutes the value back into each variable side. The final step lists the sides as
        /// b=AC, a=CB, c=AB, and FindSidesHasVar reads them back by those letters.
        /// </summary>
        public StepHolder PhythagWithVar(bool solveForX)
        {
            StepHolder StepHolder = new StepHolder();
            string rightTri = "";
            string toa = "";
            ExprStr AC = new ExprStr(CTriTxt.get_sides("AC").length);
            ExprStr CB = new ExprStr(CTriTxt.get_sides("CB").length);
            ExprStr AB = new ExprStr(CTriTxt.get_sides("AB").length);

            //check side validity
            if(AC.isNegative || AC.isZero() || CB.isNegative || CB.isZero()|| AB.isNegative || AB.isZero())
            {
                StepHolder.add("Invalid side length.", "Length cannot be negative or zero.");
            }


            //to find the length of AC
            if (!CTriTxt.hypotenuse.sideName.ToUpper().Contains("A"))
            {
                // Each side name lacks exactly one of the letters A, B and C, so the hypotenuse is
                // identified by the letter it lacks. A hypotenuse named CB has no A, which makes
                // AC and AB the legs. Example: AC=x, AB=x+1, CB=5 give (x)^2^+(x+1)^2^=(5)^2^.
                toa = "(" + AC.str + ")^2^" + "+" + "(" + AB.str + ")^2^" + "=" + "(" + CB.str + ")^2^";
            }

            //to find the length of CB
            if (!CTriTxt.hypotenuse.sideName.ToUpper().Contains("B"))
            {
                // A hypotenuse named AC lacks B, so CB and AB are the legs. If several tests pass,
                // the last assignment to toa wins.
                toa = "(" + CB.str + ")^2^" + "+" + "(" + AB.str + ")^2^" + "=" + "(" + AC.str + ")^2^";
            }

            //to find the length of AB
            if (!CTriTxt.hypotenuse.sideName.ToUpper().Contains("C"))
            {
                // A hypotenuse named AB lacks C, so AC and CB are the legs.
                toa = "(" + AC.str + ")^2^" + "+" + "(" + CB.str + ")^2^" + "=" + "(" + AB.str + ")^2^";
            }

            // The equation is shown before solving, so the steps from EquationOper read as its
            // solution.
            StepHolder.add(toa, "Use the pythagorean theorem.");

            // EquationOper receives an empty name for the variable. Its last merged step is an
            // equation whose right side holds the solution or solutions.
            StepHolder.merge(new EquationOper(toa, _probInfo, "").Solve());
            // A comma on the right side means the solver returned several roots. For example,
            // (x)^2^+(x+1)^2^=(5)^2^ gives x=3 and x=-4.
            if (new EquationStr(StepHolder.last).RightSide.str.Contains(","))
            {
                var answers = new EquationStr(StepHolder.last).RightSide.str.Split(',');
                foreach (var answer in answers)
                {
                    if (new ExprStr(answer).isPositive)
                    {
                            // Only the first positive root is added, as a step stating that side
                            // lengths are positive. The break stops after it, so for x=3,-4 only 3
                            // is added.
                            StepHolder.Add(new ProbStep(new Explanation("The length of the side is always positive."),new Explanation("{0}", SolverParser.MakeNode(answer))));
                        break;
                    }
                }
            }

            string value;
            // solveForX callers want only the variable's value, so the substitution into the sides
            // is skipped.
            if (solveForX)
            {
                return StepHolder;
            }
            // value is the right side of the last step. It is wrapped in parentheses when
            // substituted, so a negative or compound value keeps its grouping. Example: x=3
            // substituted into AC=2x gives 2(3), which simplifies to 6.
            value = new EquationStr(StepHolder.last).RightSide.str;

            //substituting value back into the equation
            if (new PolyStr(AC.str).hasVariableNoConst)
            {
                // AC is evaluated through evaluate on the raw string. CB and AB below go through
                // evalaute with a MonomialStr and lastOrOriginal. In each case the result is
                // simplified again and shown as its own substitution step.
                string ACValue = new PolyOper(AC.str, _probInfo).evaluate(AC.str, AC.getVarNoConstants(0), "(" + value + ")").last;
                ACValue = new PolyOper(ACValue, _probInfo).simplify(false).last;
                StepHolder.Add(new ProbStep(new Explanation("Substitute {0} for {1} in {2} to get the length of {3}",SolverParser.MakeNode(value),SolverParser.MakeNode(AC.getVarNoConstants(0)),SolverParser.MakeNode(AC.str),SolverParser.MakeNode("AC")),new Explanation("{0}",SolverParser.MakeNode(ACValue))));
                // The b, a and c labels follow the same convention as the law-of-cosines text
                // here: a=CB, b=AC, c=AB. A side with no variable keeps its given length.
                rightTri = rightTri + "b=" + ACValue + ",";
            }
            else
            {
                rightTri = rightTri + "b=" + AC.str + ",";
            }

            if (new PolyStr(CB.str).hasVariableNoConst)
            {
                // Same substitution for CB, stored under label a. The variable is the first
                // non-constant variable that CB's expression reports.
                string ACValue = new PolyOper(CB.str, _probInfo).evalaute(new MonomialStr(CB.str), CB.getVarNoConstants(0), "(" + value + ")").lastOrOriginal(CB.str);
                ACValue = new PolyOper(ACValue, _probInfo).simplify(false).last;
                StepHolder.Add(new ProbStep(new Explanation("Substitute {0} for {1} in {2} to get the length of {3}", SolverParser.MakeNode(value), SolverParser.MakeNode(CB.getVarNoConstants(0)), SolverParser.MakeNode(CB.str), SolverParser.MakeNode("CB")), new Explanation("{0}", SolverParser.MakeNode(ACValue))));
                rightTri = rightTri + "a=" + ACValue + ",";
            }
            else
            {
                rightTri = rightTri + "a=" + CB.str + ",";
            }

            if (new PolyStr(AB.str).hasVariableNoConst)
            {
                string ACValue = new PolyOper(AB.str, _probInfo).evalaute(new MonomialStr(AB.str), AB.getVarNoConstants(0), "(" + value + ")").lastOrOriginal(AB.str);
                ACValue = new PolyOper(ACValue, _probInfo).simplify(false).last;
                StepHolder.Add(new ProbStep(new Explanation("Substitute {0} for {1} in {2} to get the length of {3}", SolverParser.MakeNode(value), SolverParser.MakeNode(AB.getVarNoConstants(0)), SolverParser.MakeNode(AB.str), SolverParser.MakeNode("AB")), new Explanation("{0}", SolverParser.MakeNode(ACValue))));
                rightTri = rightTri + "c=" + ACValue + ",";
            }
            else
            {
                rightTri = rightTri + "c=" + AB.str + ",";
            }

            // Drops the trailing comma so the list reads b=…,a=…,c=… when FindSidesHasVar parses
            // it as an equation system.
            rightTri = rightTri.TrimEnd(',');

            // The combined list is the last step, and FindSidesHasVar reads it back through
            // EquationSystemStr.
            StepHolder.Add(new ProbStep(new Explanation("{0}",SolverParser.MakeNode(rightTri))));
            return StepHolder;

        }

        /// <summary>
        /// Finds the unknown side of a right triangle from the other two. The legs are the side
        /// adjacent to the right angle and the remaining non-hypotenuse side. The unknown is the
        /// hypotenuse if its length is empty; otherwise the first leg if that is empty; otherwise
        /// the second leg. The result is written back into CTriTxt, and an imaginary result adds an
        /// invalid-parameters step.
        /// </summary>
        public StepHolder Phythag()
        {
            StepHolder StepHolder = new StepHolder();
            string otherSide;
            string toa;
            string phyth;
            string ex;

            ExprStr hyp = new ExprStr(CTriTxt.hypotenuse.length);
            ExprStr hypName = new ExprStr(CTriTxt.hypotenuse.sideName);
            // One leg is the side adjacent to the right angle. The other leg is taken as
            // get_otherSide of that leg's name, on the next lines.
            ExprStr adj = new ExprStr(CTriTxt.get_adjacent(CTriTxt.getRightAngle().angleName).length);
            ExprStr nadj2 = new ExprStr(CTriTxt.get_adjacent(CTriTxt.getRightAngle().angleName).sideName);
            ExprStr otherNadj = new ExprStr(CTriTxt.get_otherSide(nadj2.str).length);
            ExprStr otherNadj2 = new ExprStr(CTriTxt.get_otherSide(nadj2.str).sideName);

            //check side validity
            if(adj.isNegative || adj.isZero() || adj.hasImag() || hyp.isNegative || hyp.isZero() || hyp.hasImag() || otherNadj.isNegative || otherNadj.isZero() || otherNadj.hasImag())
            {
                // A negative, zero or imaginary length among the three ends the method with this
                // single step, and nothing is stored.
                StepHolder.add("Invalid side length.", "Length cannot be negative or zero.");
                return StepHolder;
            }

            // phyth starts as the symbolic theorem, leg1²+leg2²=hyp², written with side names. The
            // branches below replace it with the numeric expression to simplify.
            phyth = nadj2.str + "^2^" + "+" + otherNadj2.str + "^2^" + "=" + hypName.str + "^2^";

            // Hypotenuse unknown: the squares of the two legs are summed inside the ~;2;(…)~ form.
            // Example: legs 3 and 4 give (3)^2^+(4)^2^, which simplifies to 5.
            if (hyp.str == "")
            {
                otherSide = hypName.str;
                toa = phyth;
                ex = otherSide + "=~;2;(" + new EquationStr(toa).LeftSide.str + ")~";
                phyth = "~;2;((" + adj.str + ")^2^+(" + otherNadj.str + ")^2^)~";
            }
            else
            {
                // First leg unknown: the square of the known leg is subtracted from the square of
                // the hypotenuse. Example: hypotenuse 13 and other leg 5 give (13)^2^-(5)^2^ in
                // the same form, which simplifies to 12.
                if (adj.str == "")
                {
                    otherSide = nadj2.str;
                    toa = otherSide + "^2^" + "+" + otherNadj2.str + "^2^" + "=" + hypName.str + "^2^";
                    phyth = "~;2;((" + hyp.str + ")^2^-(" + otherNadj.str + ")^2^)~";
                }
                else
                {
                    // Second leg unknown: same subtraction, using the first leg's length.
                    otherSide = otherNadj2.str;
                    toa = nadj2.str + "^2^" + "+" + otherSide + "^2^" + "=" + hypName.str + "^2^";
                    phyth = "~;2;((" + hyp.str + ")^2^-(" + adj.str + ")^2^)~";
                }
                ex = otherSide + "=~;2;(" + new EquationStr(toa).LeftSide.str + ")~";
            }
            // The theorem is shown with the unknown side's name in place, before the rearranged
            // and substituted forms.
            StepHolder.Add(new ProbStep(new Explanation("Use the Pythagorean theorem to find the unknown side. In any right triangle, the area of the square whose side is the hypotenuse (the side of a right triangle opposite the right angle) is equal to the sum of areas of the squares whose sides are the two legs (the two sides other than the hypotenuse)."), new Explanation("{0}", SolverParser.MakeNode(toa))));

            StepHolder.add(ex, "Solve the equation for #" + otherSide + "#.");
            StepHolder.add(otherSide + "=" + phyth, "Substitute the actual values into the equation.");

            // startPoly prefixes the simplification steps with the unknown side's name. It is
            // cleared right after, so later merges are not labelled with it.
            StepHolder.startPoly = otherSide + "=";
            StepHolder.merge(new PolyOper(phyth, _probInfo).simplify(false));
            StepHolder.startPoly = "";
            // The simplified value is taken from the right side of the last step and stored on
            // CTriTxt. SolveRightNoVar and SolveRightWithVar then see the side as known.
            CTriTxt.setSide(otherSide, new EquationStr(StepHolder.last).RightSide.str);
            // hasImag on the final step detects a result with an imaginary part. The side has
            // already been stored when this step is added.
            if (new ExprStr(StepHolder.last).hasImag())
            {
                StepHolder.add("Invalid Triangle Parameters", "Because the value of #" + otherSide + "# is imaginary, the values " +
                    "provided do not create a valid triangle.");
            }

            return StepHolder;
        }

        /// <summary>
        /// Runs LawOfSinesAngles for the pair, takes one solution, stores it in CTriTxt, and finds
        /// the third angle if that leaves exactly two known angles. ambiguous chooses the second of
        /// two comma-separated solutions instead of the first; this is how the second triangle of
        /// an ambiguous case is built.
        /// </summary>
        private StepHolder LawOfSines(string ang1Name, string ang2Name, bool ambiguous, TriangleStr TriangleTxt)
        {
            StepHolder StepHolder = new StepHolder();
            // The steps from LawOfSinesAngles come first, and their last step holds the equation
            // whose right side is split below.
            StepHolder.merge(LawOfSinesAngles(ang1Name, ang2Name));


            string lastStep;


            if (!ambiguous)
            {
                // The first solution is the one used when the case is not ambiguous, and when only
                // one solution exists.
                lastStep = new EquationStr(StepHolder.last).RightSide.str.Split(',')[0];
            }
            else
            {
                // Index 1 exists only when the right side contains a comma. This branch is reached
                // from HasValidAmbiguousCase after its Contains(",") test, and from the callers'
                // ambiguous branches after that check.
                lastStep = new EquationStr(StepHolder.last).RightSide.str.Split(',')[1];
            }

            // The left side names the unknown. A one-character name is an angle; a longer name is
            // a side such as AC, matching the unknownName convention in LawOfSinesAngles.
            string opName = new EquationStr(StepHolder.last).LeftSide.str;
            if (opName.Length == 1)
            {
                // For an angle, the chosen text is read as an equation and its right side is
                // stored without " degrees" or the degree sign.
                CTriTxt.setAngle(opName.TrimStart('+'), new EquationStr(lastStep).RightSide.str.Replace(" degrees", "").Replace("°", ""));
            }
            else
            {
                // For a side, the chosen text is stored as it is, under the name without a leading
                // +.
                CTriTxt.setSide(opName.TrimStart('+'), lastStep);
            }

            // FindLastAngle runs only when exactly two angles are known. Its resulting equation is
            // written back once more through setAngle, using the left side's name and the right
            // side's value.
            if(CTriTxt.knownAngleCount() == 2)
            {
                StepHolder.merge(FindLastAngle());
                EquationStr eq = new EquationStr(StepHolder.last);
                CTriTxt.setAngle(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
            } 

            return StepHolder;
        }

        /// <summary>
        /// Builds one law-of-sines proportion for two angles. The unknown is the first empty value
        /// in this order: angle 1, the side opposite angle 1, angle 2, the side opposite angle 2.
        /// The values of the other pair are inserted directly, so that pair must be known. Solving
        /// for an angle may give two comma-separated solutions, which callers treat as the
        /// ambiguous case. CTriTxt is only read here, never written.
        /// </summary>
        private StepHolder LawOfSinesAngles(string ang1Name, string ang2Name)
        {
            StepHolder StepHolder = new StepHolder();
            string toa = "";
            // The introductory step states the general law with sin(A)/a=sin(B)/b=sin(C)/c. It is
            // added even when no unknown is found.
            StepHolder.Add(new ProbStep(new Explanation("The law of sines is based on the proportionality of sides and angles in triangles. The law states that for the angles of a non-right triangle, each angle of the triangle has the same ratio of angle measure to sine value."),new Explanation("{0}", "@sin(A)&/a=@sin(B)&/b=@sin(C)&/c")));
            string unknownName = "";
            if (CTriTxt.get_angle(ang1Name).value == "")
            {
                // Example: A unknown, a=7, B=30, b=5 give +@sin(A)&/7=+@sin(30)&/5, which is
                // solved for A.
                toa = "+@sin(" + ang1Name + ")&/" + CTriTxt.get_opposite(ang1Name).length + "=+@sin(" + CTriTxt.get_angle(ang2Name).value +
                ")&/" + CTriTxt.get_opposite(ang2Name).length;
                unknownName = ang1Name;
            }
            else if (CTriTxt.get_opposite(ang1Name).length == "")
            {
                // The side opposite angle 1 is unknown, so its name stands in the denominator.
                // Example: A=30, B=45, b=10 give +@sin(30)&/CB=+@sin(45)&/10.
                toa = "+@sin(" + CTriTxt.get_angle(ang1Name).value + ")&/" + CTriTxt.get_opposite(ang1Name).sideName + "=+@sin(" + CTriTxt.get_angle(ang2Name).value +
              ")&/" + CTriTxt.get_opposite(ang2Name).length;
                unknownName = CTriTxt.get_opposite(ang1Name).sideName;
            }
            else if (CTriTxt.get_angle(ang2Name).value == "")
            {
                // Mirror case of the first branch, with angle 2 unknown and angle 1's pair
                // supplying the known ratio.
                toa = "+@sin(" + ang2Name + ")&/" + CTriTxt.get_opposite(ang2Name).length + "=+@sin(" + CTriTxt.get_angle(ang1Name).value +
             ")&/" + CTriTxt.get_opposite(ang1Name).length;
                unknownName = ang2Name;
            }
            else if (CTriTxt.get_opposite(ang2Name).length == "")

            {
                // Mirror case of the second branch, with the side opposite angle 2 unknown.
                toa = "+@sin(" + CTriTxt.get_angle(ang2Name).value + ")&/" + CTriTxt.get_opposite(ang2Name).sideName + "=+@sin(" + CTriTxt.get_angle(ang1Name).value +
             ")&/" + CTriTxt.get_opposite(ang1Name).length;
                unknownName = CTriTxt.get_opposite(ang2Name).sideName;
            }
            // If all four values are known, toa stays empty and only the introductory step is
            // returned.
            if (toa != "")
            {

                // The substituted proportion is shown before the solver's own steps.
                StepHolder.add(toa, "Substitute the known values into the law of sines to find #" + unknownName + "#.");
                StepHolder newTh;
                // A two-letter unknown is a side name such as AC. It is replaced by x for solving,
                // and replaceVarWithValue writes the side name back into the resulting steps.
                if (unknownName.Length == 2)
                {
                    // The boolean arguments configure EquationOper for this proportion. They are
                    // the same in both branches, so only the variable differs.
                    newTh = new EquationOper(toa.Replace(unknownName, "x"), _probInfo, "x", false, true, false, false, false, false).Solve();
                    newTh.replaceVarWithValue("x", unknownName);
                }
                else
                {
                    newTh = new EquationOper(toa, _probInfo, unknownName, false, true, false, false, false, false).Solve();
                }
                // The solver's steps are merged under a heading that names the unknown.
                StepHolder.merge(newTh, "Solve the equation for #" + unknownName + "#.");

                // noSolution adds a step saying there are not enough parameters, after the
                // solver's steps.
                if(newTh.noSolution)
                {
                    StepHolder.add("Unknown triangle", "There are not enough parameters given to solve the triangle.");
                    return StepHolder;
                }

            }
            return StepHolder;
        }

        /// <summary>
        /// Applies the law of cosines with a=CB, b=AC, c=AB, where side1, side2 and side3 are the
        /// sides opposite A, B and C. With three known sides it finds angle ang by inverse cosine
        /// and converts it to degrees unless forceDegrees is set. Otherwise, when the two sides
        /// around ang are known, it finds the side opposite ang. The result is stored in CTriTxt;
        /// if neither case applies, an empty holder is returned.
        /// </summary>
        private StepHolder LawOfCosines(string ang, string newPoly)
        {
            StepHolder StepHolder = new StepHolder();
            string startEx = "";
            string form = "";
            string sub = ""; 
            string side1; string side2; string side3; string opName = "";


            // When newPoly is given, its three equations supply the sides in the order b, a, c
            // (equation 0 gives side2) instead of reading CTriTxt.
            if(newPoly != "")
            {
                side2 = new EquationSystemStr(newPoly).get_equation(0).RightSide.str;
                side1 = new EquationSystemStr(newPoly).get_equation(1).RightSide.str;
                side3 = new EquationSystemStr(newPoly).get_equation(2).RightSide.str;
            }
            else
            {
                // side1, side2 and side3 are the lengths opposite A, B and C. An empty string
                // means that side is unknown.
                side1 = CTriTxt.get_opposite("A").length;
                side2 = CTriTxt.get_opposite("B").length;
                side3 = CTriTxt.get_opposite("C").length;
            }

            // The three-side case needs ang to be A, B or C; any other name leaves startEx empty.
            if(CTriTxt.knownSideCount() == 3)
            {
                if (ang == "A")
                {
                    // startEx and form are display text only. The computation is built from sub.
                    startEx = "a^2^=b^2^+c^2^-2bc@cos(A)& where a=CB,b=AC,c=AB";
                    form = "A=" + "@cos^-1^((b^2^+c^2^-a^2^)/2bc)&";
                    // Example for A with a=7, b=5, c=8: sub is
                    // A=@aco(((5)^2^+(8)^2^-(7)^2^)/(2(5)(8)))&, which is the inverse cosine of
                    // 40/80, giving 60 degrees.
                    sub = "A=" + "@aco(" + "((" + side2 + ")^2^+(" + side3 + ")^2^-(" + side1 + ")^2^)/" + "(2(" + 
                        side2 + ")(" + side3 + ")))&";
                    opName = "A";
                }
                if (ang == "B")
                {
                    startEx = "b^2^=a^2^+c^2^-2accos(B) where a=CB,b=AC,c=AB";
                    form = "B=" + "cos^-1^((a^2^+c^2^-b^2^)/2ac)";
                    sub = "B=" + "@aco(" + "((" + side1 + ")^2^+(" + side3 + ")^2^-(" + side2 +")^2^)/" +
                        "(2(" + side1 + ")(" + side3 + ")))&";
                    opName = "B";
                }
                if (ang == "C")
                {
                    startEx = "c^2^=a^2^+b^2^-2abcos(C) where a=CB,b=AC,c=AB";
                    form = "C=" + "cos^-1^((b^2^+a^2^-c^2^)/2ab)";
                    sub = "C=" + "@aco(" + "((" + side2 + ")^2^+(" + side1 + ")^2^-(" + side3 + ")^2^)/" + "(2(" + 
                        side1 + ")(" + side2 + ")))&";
                    opName = "C";
                }
            }
            else if (ang == "A" & side2 != "" & side3 != "")
            {
                // The two sides around A plus angle A give the opposite side CB. Example: b=3,
                // c=4, A=90 give 9+16 minus a zero cosine term, which simplifies to 5.
                startEx = "a^2^=b^2^+c^2^-2ab@cos(A)& where a=CB,b=AC,c=AB";
                form = "a=~(b^2^+c^2^-2bc@cos(A)&)~";
                sub = "a=~((" + side2 + ")^2^+(" + side3 + ")^2^-2(" + side2 + ")(" + side3 + ")(@cos(" + 
                    CTriTxt.get_angle("A").value + ")&))~";
                opName = "CB";
            }
            else if (ang == "B" & side1 != "" & side3 != "")
            {
                // Same for B, using a and c around it. The result is stored as side AC.
                startEx = "b^2^=a^2^+c^2^-2ac@cos(B)& where a=CB,b=AC,c=AB";
                form = "b=~(a^2^+c^2^-2ac@cos(B)&)~";
                sub = "b=~((" + side1 + ")^2^+(" + side3 + ")^2^-2(" + side1 + ")(" + side3 + ")(@cos(" + 
                    CTriTxt.get_angle("B").value + ")&))~";
                opName = "AC";
            }
            else if (ang == "C" & side1 != "" & side2 != "")
            {
                startEx = "c^2^=a^2^+b^2^-2ab@cos(C)& where a=CB,b=AC,c=AB";
                form = "c=~(a^2^+b^2^-2ab@cos(C)&)~";
                sub = "c=~((" + side1 + ")^2^+(" + side2 + ")^2^-2(" + side1 + ")(" + side2 + ")(@cos(" + 
                    CTriTxt.get_angle("C").value + ")&))~";
                opName = "AB";
            }
            // startEx is non-empty only when a branch above matched, so the steps and the
            // write-back run once at most.
            if (startEx != "")
            {
                StepHolder.add(startEx, "Use the law of cosines to find the unknown side of the triangle, given the other two sides and the included angle.");
                StepHolder.add(form, "Solve the equation.");
                StepHolder.add(sub, "Substitute the known values into the equation.");
                // The left side of sub, either the angle letter or a lower-case side letter,
                // labels the simplification steps.
                StepHolder.startPoly = new EquationStr(sub).LeftSide.str + "=";
                StepHolder newTh = new PolyOper(new EquationStr(sub).RightSide.str, _probInfo).simplify(false);
                // opName has two letters when a side was found and one letter when an angle was
                // found.
                if (opName.Length == 2)
                {
                    StepHolder.merge(newTh, "Simplify the results.");
                    EquationStr eq = new EquationStr(StepHolder.last);
                    // removeFrontOper strips the leading operator from the right side before the
                    // side is stored.
                    CTriTxt.setSide(opName, eq.RightSide.removeFrontOper());
                }
                else
                {
                    // Without forceDegrees the inverse-cosine result is labelled as radians and
                    // then converted. With forceDegrees neither the label nor the conversion is
                    // applied.
                    if (!_probInfo.forceDegrees)
                        StepHolder.endPoly = " radians";
                    StepHolder.merge(newTh, "Simplify the results.");
                    StepHolder.startPoly = opName + "=";
                    if (!_probInfo.forceDegrees)
                    {
                        // The conversion takes newTh.last, the final simplified radian value, and
                        // the clear endPoly keeps the radians label off the converted steps.
                        newTh = new ConversionOper(newTh.last, _probInfo).RadiansToDegrees();
                        StepHolder.endPoly = "";
                        StepHolder.merge(newTh, "Convert the angle to degrees.");
                    }
                    // Unit suffixes are stripped before the value is read, so CTriTxt holds a bare
                    // number for the angle.
                    EquationStr eq = new EquationStr(StepHolder.last.Replace(" radians", "").Replace(" degrees", "").Replace("°", ""));
                    CTriTxt.setAngle(opName, eq.RightSide.removeFrontOper());
                } 
            }

            return StepHolder;
        }

        /// <summary>
        /// True when exactly one of the angle and its opposite side is known; the | and &amp;
        /// combination acts as an exclusive or. Example: B=40 with AC empty gives true; both known
        /// or both empty give false.
        /// </summary>
        private bool HasSideOrAngle(string name)
        {
            return ((CTriTxt.get_angle(name).value != "" | CTriTxt.get_opposite(name).length != "")
                & (CTriTxt.get_angle(name).value == "" | CTriTxt.get_opposite(name).length == ""));
        }

        /// <summary>
        /// True when both the angle and its opposite side are known. This is the complete ratio
        /// that the law-of-sines branches need.
        /// </summary>
        private bool HasSideAndAngle(string name)
        {
            return CTriTxt.get_angle(name).value != "" & CTriTxt.get_opposite(name).length != "";
        }

        /// <summary>
        /// True when the law of sines for name1 and name2 gives two solutions and the second
        /// solution does not end in an "Invalid Triangle" step. The second test runs LawOfSines on
        /// t, which writes into t's triangle, so callers build a fresh copy from CTriTxt.str()
        /// after calling this. &amp;&amp; skips that call when there is only one solution.
        /// </summary>
        private bool HasValidAmbiguousCase(string name1, string name2, TriangleOper t)
        {
            return LawOfSinesAngles(name1, name2).last.Contains(",") && t.LawOfSines(name1, name2, true, CTriTxt).last != "Invalid Triangle";
        }

        /// <summary>
        /// Chooses between the variable and the plain right-triangle solvers. Both scans set the
        /// variable that SolveRightWithVar solves for.
        /// </summary>
        private StepHolder SolveRight(bool solveForX)
        {
            StepHolder StepHolder = new StepHolder();
            bool sideHasVar = false;
            bool angHasVar = false;
            string var = "";
            
            // The side scan stops at the first length that contains a variable and takes that
            // variable.
            foreach(string s in CTriTxt.lengths.Values)
            {
                if(new ExprStr(s).hasVariableNoConst)
                {
                    sideHasVar = true;
                    // The variable is read from the right side of an EquationStr built on the
                    // length text.
                    var = new EquationStr(s).RightSide.getVarNoConstants(0);
                    break;
                }
            }
            // The angle scan has no break, so every angle is checked. The last angle with a
            // variable supplies var, overriding a variable taken from a side.
            foreach(string s in CTriTxt.angles.Values)
            {
                if(new ExprStr(s).hasVariable())
                {
                    angHasVar = true;
                    var = new ExprStr(s).getVarNoConstants(0);
                }
            }

            if(sideHasVar | angHasVar)
            {
                StepHolder.merge(SolveRightWithVar(var, angHasVar, sideHasVar, solveForX));
            }
            else if(!angHasVar && !sideHasVar)
            {
                // Both flags false: everything is numeric.
                StepHolder.merge(SolveRightNoVar());
            }
            return StepHolder;
        }

        /// <summary>
        /// First rejects cases that cannot be solved. A variable angle needs all three angles
        /// given; a variable side needs all three sides given; one side with one angle is too
        /// little; and no sides is allowed only when all three angles are given with a variable.
        /// Example: sides x, x+1 and 5 pass these checks, and with solveForX false the method
        /// reaches FindSidesHasVar(true), which runs PhythagWithVar.
        /// </summary>
        private StepHolder SolveRightWithVar(string var, bool angHasVar, bool sideHasVar, bool solveForX)
        {
            StepHolder StepHolder = new StepHolder();

            // The four conditions are joined with ||, so any one of them produces the "Unknown
            // triangle." step and an "Invalid" result.
            if((angHasVar && CTriTxt.knownAngleCount() < 3) || (sideHasVar && CTriTxt.knownSideCount() < 3) ||
                (CTriTxt.knownSideCount() == 1 && CTriTxt.knownAngleCount() == 1) ||
                (CTriTxt.knownSideCount() == 0 && !(CTriTxt.knownAngleCount() == 3 & angHasVar)))
            {
                StepHolder.Add(new ProbStep(new Explanation("Unknown triangle."),new Explanation("Invalid")));
                return StepHolder;
            }

            // Two known plain angles: the third follows from the sum and is stored before the next
            // block reads the angles.
            if(CTriTxt.knownAngleCount() == 2 && !angHasVar)
            {
                StepHolder.merge(FindLastAngle(), "Find the last angle of the triangle.");
                EquationStr eq = new EquationStr(StepHolder.last);
                CTriTxt.setAngle(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
            }
            // A variable angle: FindAllAnglesWithVar solves for the variable and substitutes it.
            // With no known sides that is the whole answer.
            if(angHasVar)
            {
                StepHolder.merge(FindAllAnglesWithVar(var, solveForX));

                // With no sides there is nothing left to solve, so the angle list is the final
                // step.
                if (CTriTxt.knownSideCount() == 0)
                {
                    return StepHolder;
                }
            }
            else
            {
                // Runs FindLastAngle even when the block above already did. With no empty angle
                // left it builds no equation and only repeats the zero and negative checks.
                StepHolder.merge(FindLastAngle());
            }
            // Only variable sides go to FindSidesHasVar. Its final step, read as the equation
            // system a=…,b=…,c=…, supplies the three side entries of the summary.
            if (CTriTxt.knownSideCount() != 0 && !solveForX && sideHasVar)
            {
                StepHolder.merge(FindSidesHasVar(sideHasVar));
                // FindSidesHasVar ends with an "Invalid" step when PhythagWithVar gives no
                // solution, and then no summary is added.
                if (StepHolder.last == "Invalid")
                {
                    return StepHolder;
                }
                // The angles are read from CTriTxt, while the sides are read from the equations in
                // the last step.
                StepHolder.Add(new ProbStep(new Explanation("These are the results for all angles and sides for the given triangle."),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("A"),SolverParser.MakeNode(CTriTxt.get_angle("A").value),null,null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("B"),SolverParser.MakeNode(CTriTxt.get_angle("B").value),null,null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("C"),SolverParser.MakeNode(CTriTxt.get_angle("C").value),null,null)),
                    new Explanation("{0}", SolverParser.MakeNode(new EquationSystemStr(StepHolder.last).get_equation(0).str)),
                    new Explanation("{0}", SolverParser.MakeNode(new EquationSystemStr(StepHolder.last).get_equation(1).str)),
                    new Explanation("{0}", SolverParser.MakeNode(new EquationSystemStr(StepHolder.last).get_equation(2).str))));

            }
            else if(!sideHasVar)
            {
                // Plain sides: the third side comes from Phythag, and the summary reads every
                // value from CTriTxt.
                StepHolder tempTh = new StepHolder();
                tempTh.merge(Phythag(), "Find the last side of the triangle using the Pythagorean theorem.");

                StepHolder.merge(tempTh);
                StepHolder.Add(new ProbStep(new Explanation("These are the results for all angles and sides for the given triangle."),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("A"), SolverParser.MakeNode(CTriTxt.get_angle("A").value), null, null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("B"), SolverParser.MakeNode(CTriTxt.get_angle("B").value), null, null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("C"), SolverParser.MakeNode(CTriTxt.get_angle("C").value), null, null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("CB"), SolverParser.MakeNode(CTriTxt.get_sides("CB").length), null, null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("AC"), SolverParser.MakeNode(CTriTxt.get_sides("AC").length), null, null)),
                    new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("AB"), SolverParser.MakeNode(CTriTxt.get_sides("AB").length), null, null))));
            }
            return StepHolder;
        }

        /// <summary>
        /// Solves a right triangle with plain numbers in a fixed order. First the third angle is
        /// found from two known angles, then the third side from two known sides. With one known
        /// side, a second side comes from sine or cosine and the last from Phythag. With one known
        /// angle, an angle comes from inverse sine and the last from the angle sum. Each result is
        /// stored in CTriTxt, so the counts tested by later blocks reflect the earlier ones.
        /// </summary>
        private StepHolder SolveRightNoVar()
        {
            StepHolder StepHolder = new StepHolder();
           
            //0 or 1 known angles and sides, no triangle can be created
            if((CTriTxt.knownSideCount() == 1 && CTriTxt.knownAngleCount() == 1) || (CTriTxt.knownSideCount() == 0))
            {
                // Example: only one angle and one side known fails here, as does having no side at
                // all.
                StepHolder.add("Unknown triangle", "One side and one angle is not enough to solve a triangle.");
                return StepHolder;
            }

            //if there are two angles, there is only one equation to solve for the third
            if (CTriTxt.knownAngleCount() == 2)
            {
                // The third angle is stored from the returned equation with its leading + removed
                // and the value's leading operator stripped.
                StepHolder.merge(FindLastAngle(), "Find the last angle of the triangle.");
                EquationStr eq = new EquationStr(StepHolder.last);
                CTriTxt.setAngle(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
            }

            //if there are two sides there is only one equation to plug in to find the last side
            if (CTriTxt.knownSideCount() == 2)
            {
                // Phythag stores the side itself. The last step is then read back and stored
                // again, under the left side's name with its leading + removed.
                StepHolder.merge(Phythag(), "Find the last side of the triangle using the Pythagorean theorem.");
                EquationStr eq = new EquationStr(StepHolder.last);
                CTriTxt.setSide(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
            }

            // One known side, at this point with the angles already filled in by the block above.
            // If the hypotenuse is known, the leg next to the angle comes from cosine; otherwise
            // the hypotenuse is found by sine or cosine, depending on which leg is known.
            if (CTriTxt.knownSideCount() == 1)
            {
                if (CTriTxt.hypotenuse.length != "")
                {
                    // The leg is taken as get_otherSide of the hypotenuse, and the angle is the
                    // one next to that leg. GetCos then matches the adjacent-side branch and
                    // computes hypotenuse times the cosine.
                    TriangleSide cornerSide = CTriTxt.get_otherSide(CTriTxt.hypotenuse.sideName);
                    StepHolder.merge(GetCos(cornerSide.sideName, CTriTxt.get_adjAngle(cornerSide.sideName), cornerSide, CTriTxt.hypotenuse), 
                        "Find #" + cornerSide.sideName + "#.");
                    EquationStr eq = new EquationStr(StepHolder.last);
                    CTriTxt.setSide(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
                }
                else
                {
                    // The angle next to the hypotenuse is used for both trig choices below.
                    TriangleAngle hypAngle = CTriTxt.get_adjAngle(CTriTxt.hypotenuse.sideName);
                    // If that angle's adjacent leg is empty, the known side is its opposite leg,
                    // so GetSin computes the hypotenuse as opposite divided by the sine.
                    if (CTriTxt.get_adjacent(hypAngle.angleName).length == "")
                    {
                        StepHolder.merge(GetSin(CTriTxt.hypotenuse.sideName, hypAngle, CTriTxt.get_opposite(hypAngle.angleName), CTriTxt.hypotenuse), 
                        "Find #" + CTriTxt.hypotenuse.sideName + "#.");
                        EquationStr eq = new EquationStr(StepHolder.last);
                        CTriTxt.setSide(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
                    }
                    else
                    {
                        // Otherwise the adjacent leg is known, and GetCos computes the hypotenuse
                        // as adjacent divided by the cosine.
                        StepHolder.merge(GetCos(CTriTxt.hypotenuse.sideName, hypAngle, CTriTxt.get_adjacent(hypAngle.angleName), CTriTxt.hypotenuse), 
                            "Find #" + CTriTxt.hypotenuse.sideName + "#.");
                        EquationStr eq = new EquationStr(StepHolder.last);
                        CTriTxt.setSide(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
                    }
                }
                // With two sides now known, Phythag finds the third, and the result is stored
                // again from its last step.
                StepHolder.merge(Phythag(), "Find the last side of the triangle using the Pythagorean theorem.");
                EquationStr eq2 = new EquationStr(StepHolder.last);
                CTriTxt.setSide(eq2.LeftSide.replaceFrontPlus(), eq2.RightSide.removeFrontOper());
            }

            
            // One known angle here means the given data were sides. The angle next to the
            // hypotenuse comes from inverse sine of its opposite side over the hypotenuse, and the
            // last angle comes from the 180 sum.
            if(CTriTxt.knownAngleCount() == 1)
            {
                TriangleAngle hypAngle = CTriTxt.get_adjAngle(CTriTxt.hypotenuse.sideName);
                StepHolder.merge(InvSin(hypAngle.angleName, CTriTxt.get_opposite(hypAngle.angleName), CTriTxt.hypotenuse), 
                    "Find #" + hypAngle.angleName + "#.");
                // InvSin's last step is in degrees, so " degrees" and the degree sign are stripped
                // before storing.
                EquationStr eq = new EquationStr(StepHolder.last.Replace(" degrees", "").Replace("°", ""));
                CTriTxt.setAngle(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
                // FindLastAngle now has two known angles, so it solves for the remaining one.
                StepHolder.merge(FindLastAngle(), "Find the last angle of the triangle.");
                EquationStr eq2 = new EquationStr(StepHolder.last);
                CTriTxt.setAngle(eq2.LeftSide.replaceFrontPlus(), eq2.RightSide.removeFrontOper());
            }
            // The summary lists every angle and side from CTriTxt as it was finally filled.
            ProbStep item2 = new ProbStep();
            item2.Add(new Explanation("These are the results for all angles and sides for the given triangle."));
            item2.AddRange(CTriTxt.angleSideList());
            StepHolder.Add(item2);

            


            return StepHolder;
        }

        /// <summary>
        /// Checks the strict triangle inequality on the three sides opposite A, B and C. Example:
        /// 3, 4, 8 fails because 8 &lt; 3+4 is false; 3, 4, 5 passes.
        /// </summary>
        private bool sidesAreValid()
        {
            // Convert.ToDecimal throws a FormatException for a length that is not a plain number.
            // The only caller invokes this when knownSideCount is 3.
            decimal a = Convert.ToDecimal(CTriTxt.get_opposite("A").length);
            decimal b = Convert.ToDecimal(CTriTxt.get_opposite("B").length);
            decimal c = Convert.ToDecimal(CTriTxt.get_opposite("C").length);

            return a < (b + c) && b < (a + c) && c < (a + b);
        }

        /// <summary>
        /// Solves an oblique triangle in repeated passes, at most six, until all three angles and
        /// all three sides are known. A pass tries the law of cosines when only sides are known,
        /// the law of sines around any angle whose opposite side is known, the law of cosines for
        /// two sides with an angle, and the angle sum when two angles are known. When the law of
        /// sines gives two valid angles, this triangle keeps the first and a copy solves the
        /// second; the copy's steps are appended after the loop. displayTriangle adds the final
        /// summary and is false for those copies.
        /// </summary>
        private StepHolder SolveNonRight(bool displayTriangle, bool solveForX)
        {
            StepHolder StepHolder = new StepHolder();
            // tempSteps holds the second triangle's steps until the loop ends, so they follow the
            // first triangle's steps.
            StepHolder tempSteps = new StepHolder();
            //counts number of iterations in the loop (chosen due to lack of information that prevents solution)
            int numIter = 0;

            // graphSteps collects the second triangle's values. More than one entry later switches
            // the summary to two combinations.
            ProbStep graphSteps = new ProbStep();

            // sideHasVar ends true only if every length has a variable; angHasVar is true if any
            // angle has one.
            bool sideHasVar = false;
            bool angHasVar = false;
            string addAngles = "";
            string ang1 = "";
            string ang2 = "";
            string ang3 = "";
            // findVar is the variable of the last angle that contains one; the angle-sum equation
            // is solved for it.
            string findVar = "";


            //add angles together to find an unknown one
            foreach (string s in CTriTxt.angles.Values)
            {
                if (s != "")
                {
                    addAngles = addAngles + s + "+";
                }
                // The inner test repeats the outer one, so findVar is updated for every angle that
                // has a variable.
                if (new ExprStr(s).hasVariable())
                {
                    angHasVar = true;
                    if (new ExprStr(s).hasVariable())
                    {
                        findVar = new ExprStr(s).getVarNoConstants(0);
                    }
                }
                // The scan stops when an angle holds the "Invalid Triangle" marker text.
                if (s == "Invalid Triangle")
                    break;
            }

            // The first length without a variable sets the flag to false and stops the scan. With
            // no lengths at all the flag stays false.
            foreach(object side in CTriTxt.lengths.Values)
            {
                if (new PolyStr((string)side).hasVariableNoConst)
                    sideHasVar = true;
                else
                {
                    sideHasVar = false;
                    break;
                }
            }

            // Non-empty angles are joined with +, the trailing + is trimmed and =180 is appended.
            // Example: angles 2x, x+30 and 60 give 2x+x+30+60=180, so x=30.
            addAngles = addAngles.TrimEnd('+') + "=180";

            // A variable angle needs all three angles given, and sides that all contain variables
            // are not handled by this method.
            if ((angHasVar && CTriTxt.knownAngleCount() < 3) || sideHasVar)
            {
                StepHolder.Add(new ProbStep(new Explanation("Invalid triangle."),new Explanation("Unknown triangle")));
                return StepHolder;
            }
            if(angHasVar)
            {
                // The angle-sum equation is solved for findVar, and its steps are merged under one
                // heading.
                StepHolder.merge(new EquationOper(addAngles, _probInfo, findVar).Solve(), "The sum of all the angles in a triangle is #180# degrees, add the three angles and solve for #" + findVar + "#.");

                // An empty last step or noSolution from the angle-sum equation means there is no
                // valid value for the variable.
                if (StepHolder.last == "" || StepHolder.noSolution)
                {
                    StepHolder.Add(new ProbStep(new Explanation("Invalid triangle."), new Explanation("Invalid")));
                    return StepHolder;
                }

                // solveForX stops after solving for the variable, before any substitution.
                if (solveForX)
                {
                    return StepHolder;
                }

                // num, the variable's value, is substituted into each angle that still has a
                // variable; each result is simplified and stored. Example: x=30 turns 2x into 60
                // and x+30 into 60, giving angles 60, 60 and 60.
                string num = new EquationStr(StepHolder.last).RightSide.str;

                //substituting value back into the equation if there are still variables
                if (new PolyStr(CTriTxt.get_angle("A").value).hasVariableNoConst)
                {
                    // The evaluated expression is simplified, and the simplified last step becomes
                    // angle A's stored value.
                    ang1 = new PolyOper(CTriTxt.get_angle("A").value, _probInfo).evaluate(CTriTxt.get_angle("A").value,
                        new PolyStr(CTriTxt.get_angle("A").value).getVarNoConstants(0), num).last;
                    StepHolder.merge(new PolyOper(ang1, _probInfo).simplify(false), "Substitute and simplify to find angle #A#.");
                    CTriTxt.setAngle("A", StepHolder.last);
                    ang1 = StepHolder.last;
                }
                else
                {
                    ang1 = CTriTxt.get_angle("A").value;
                }
                if (new PolyStr(CTriTxt.get_angle("B").value).hasVariableNoConst)
                {
                    ang2 = new PolyOper(CTriTxt.get_angle("B").value, _probInfo).evaluate(CTriTxt.get_angle("B").value,
                        new PolyStr(CTriTxt.get_angle("B").value).getVarNoConstants(0), num).last;
                    StepHolder.merge(new PolyOper(ang2, _probInfo).simplify(false), "Substitute and simplify to find angle #B#.");
                    CTriTxt.setAngle("B", StepHolder.last);
                    ang2 = StepHolder.last;
                }
                else
                {
                    ang2 = CTriTxt.get_angle("B").value;
                }
                if (new PolyStr(CTriTxt.get_angle("C").value).hasVariableNoConst)
                {
                    // C's steps are gathered in their own holder before being merged, while A and
                    // B merge directly.
                    StepHolder newTh = new StepHolder();
                    ang3 = new PolyOper(CTriTxt.get_angle("C").value, _probInfo).evaluate(CTriTxt.get_angle("C").value,
                        new PolyStr(CTriTxt.get_angle("C").value).getVarNoConstants(0), num).last;
                    newTh.merge(new PolyOper(ang3, _probInfo).simplify(false), "Substitute and simplify to find angle #C#.");
                    StepHolder.merge(newTh);
                    CTriTxt.setAngle("C", StepHolder.last);
                    ang3 = StepHolder.last;
                }
                else
                {
                    ang3 = CTriTxt.get_angle("C").value;
                }
                
            }

            // negotiatedForce makes the forceDegrees choice once per call, from the first angle
            // used together with its opposite side. Later branches keep that choice.
            bool negotiatedForce = false;
            // Each pass can add values that enable a different branch on the next pass. The exit
            // test after the body requires all six values known, or six passes done.
            do
            {
                //if the sides are known only
                if (CTriTxt.knownSideCount() == 3 & CTriTxt.knownAngleCount() == 0)
                {
                    //check if the sides are valid
                    if (!sidesAreValid())
                    {
                        // With three sides and no angles, the triangle inequality is checked
                        // first; a failure ends the method with this step.
                        StepHolder.Add(new ProbStep(new Explanation("For a triangle to be valid, each side must be less than the sum of the other two sides."), new Explanation("Invalid triangle")));
                        return StepHolder;
                    }

                    // Angle A is found by the law of cosines. The passes that follow can then use
                    // the law of sines or the angle sum.
                    StepHolder.merge(LawOfCosines("A", ""));
                }

                // A fresh copy of the triangle for this pass, built from its text form, so changes
                // to the copy leave CTriTxt alone. It is rebuilt before each second-triangle solve
                // because HasValidAmbiguousCase has written into it.
                TriangleOper newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                // At least two sides and one angle: the law of sines is tried around A, then B,
                // then C, each only if that angle and its opposite side are known and free of
                // variables. Then the law of cosines is tried.
                if (CTriTxt.knownSideCount() >= 2 & CTriTxt.knownAngleCount() >= 1)
                {
                    //if angle A and its opposite side are given
                    if (HasSideAndAngle("A") && !new PolyStr(CTriTxt.get_angle("A").value).hasVariableNoConst
                        && !new PolyStr(CTriTxt.get_sides("CB").length).hasVariableNoConst)
                    {
                        // Angle A and side CB form the known ratio. The partner is C if exactly
                        // one of C and AB is known; otherwise it is B.
                        if(!negotiatedForce)
                        {
                            // The result of ConversionOper.InDegrees on angle A's value sets
                            // forceDegrees for the rest of the problem; LawOfCosines reads it.
                            _probInfo.forceDegrees = new ConversionOper(CTriTxt.get_angle("A").value, _probInfo).InDegrees();
                            negotiatedForce = true;
                        }
                        if (HasSideOrAngle("C"))
                        {
                            // Ambiguous: this triangle continues with the first solution, and the
                            // copy takes the second. The copy is solved fully by a recursive
                            // SolveNonRight with displayTriangle false, and its steps wait in
                            // tempSteps.
                            if (HasValidAmbiguousCase("A", "C", newTri))
                            {
                                // Rebuilt because HasValidAmbiguousCase just wrote the second
                                // solution into the previous copy.
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("A", "C", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                // The copy's own LawOfSines stores the second solution in the
                                // copy's triangle before the recursive solve continues from there.
                                tempSteps.merge(newTri.LawOfSines("A", "C", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                // The copy's finished angles and sides are saved for the
                                // two-combination summary.
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else if (HasSideOrAngle("B"))
                            {
                                // C does not give an ambiguous split, so B is tried, on a copy
                                // rebuilt because the check against C has already written into the
                                // old one.
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                if (HasValidAmbiguousCase("A", "B", newTri ))
                                {
                                    newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                    StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                    StepHolder.merge(LawOfSines("A", "B", false, CTriTxt));
                                    tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                    tempSteps.merge(newTri.LawOfSines("A", "B", true, CTriTxt));
                                    tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                    graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                                }
                                else
                                {
                                    // Neither partner is ambiguous, so the single solution with C
                                    // as the partner is used.
                                    StepHolder.merge(LawOfSines("A", "C", false, CTriTxt));
                                }
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("A", "C", false, CTriTxt));
                            }
                        }
                        else if (HasSideOrAngle("B"))
                        {
                            if (HasValidAmbiguousCase("A", "B",newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("A", "B", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("A", "B", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("A", "B", false, CTriTxt));
                            }
                        }
                    }
                    // problemComplete, set for example by FindLastAngle on a negative angle, ends
                    // the loop; numIter is not raised on this exit.
                    if(StepHolder.problemComplete)
                    {
                        break;
                    }
                    //if angle B and its opposite side are given
                    if (HasSideAndAngle("B") && !new PolyStr(CTriTxt.get_angle("B").value).hasVariableNoConst &&
                        !new PolyStr(CTriTxt.get_sides("AC").length).hasVariableNoConst)
                    {
                        // Same scheme with B and side AC as the known ratio, trying C and then A
                        // as the partner. forceDegrees is set here only if the A branch did not
                        // already set it.
                        if (!negotiatedForce)
                        {
                            _probInfo.forceDegrees = new ConversionOper(CTriTxt.get_angle("B").value, _probInfo).InDegrees();
                            negotiatedForce = true;
                        }
                        // Same rule as for A: a partner with exactly one of its angle and opposite
                        // side known is tried for the ambiguous case first.
                        if (HasSideOrAngle("C"))
                        {
                            if(HasValidAmbiguousCase("B", "C", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("B", "C", false, CTriTxt ));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("B", "C", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else if (HasSideOrAngle("A"))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                if(HasValidAmbiguousCase("B", "A", newTri))
                                {
                                    newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                    StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                    StepHolder.merge(LawOfSines("B", "A", false, CTriTxt));
                                    tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                    tempSteps.merge(newTri.LawOfSines("B", "A", true, CTriTxt));
                                    tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                    graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                                }
                                else
                                {
                                    StepHolder.merge(LawOfSines("B", "C", false, CTriTxt));
                                }
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("B", "C",false, CTriTxt));
                            }
                        }
                        else if (HasSideOrAngle("A"))
                        {
                            if (HasValidAmbiguousCase("B", "A", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("B", "A", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("B", "A", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("B", "A", false, CTriTxt));
                            }
                        }
                    }
                    if (StepHolder.problemComplete)
                    {
                        break;
                    }
                    //if angle C and its opposite side are given
                    if (HasSideAndAngle("C") && !new PolyStr(CTriTxt.get_angle("C").value).hasVariableNoConst
                        && !new PolyStr(CTriTxt.get_sides("AB").length).hasVariableNoConst)
                    {
                        // Same scheme with C and side AB as the known ratio, trying A and then B
                        // as the partner.
                        if (!negotiatedForce)
                        {
                            _probInfo.forceDegrees = new ConversionOper(CTriTxt.get_angle("C").value, _probInfo).InDegrees();
                            negotiatedForce = true;
                        }
                        // If A does not qualify, B is tried as the partner, with the same copy and
                        // rebuild steps as above.
                        if (HasSideOrAngle("A"))
                        {
                            if(HasValidAmbiguousCase("C", "A", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("C", "A", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("C", "A", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else if (HasSideOrAngle("B"))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                if (HasValidAmbiguousCase("C", "B", newTri))
                                {
                                    newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                    StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                    StepHolder.merge(LawOfSines("C", "B", false, CTriTxt));
                                    tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                    tempSteps.merge(newTri.LawOfSines("C", "B", true, CTriTxt));
                                    tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                    graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                                }
                                else
                                {
                                    StepHolder.merge(LawOfSines("C", "A", false, CTriTxt));
                                }
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("C", "A", false, CTriTxt));
                            }
                        }
                        else if (HasSideOrAngle("B"))
                        {
                            if (HasValidAmbiguousCase("C", "B", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("C", "B", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("C", "B", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("C", "B", false, CTriTxt));
                            }
                        }
                    }
                    if (StepHolder.problemComplete)
                    {
                        break;
                    }


                    //if one angle and its opposite side are not given, but only two of three sides are given, use law of cosines
                    foreach (string s in CTriTxt.angles.Keys)
                    {
                        // Law of cosines with the first known angle in key order, but only while
                        // exactly two sides are known. LawOfCosines produces nothing unless the
                        // two known sides are the ones around that angle.
                        if (CTriTxt.get_angle(s).value != "" & CTriTxt.knownSideCount() == 2)
                        {
                            StepHolder.merge(LawOfCosines(s, ""));
                            break;
                        }
                    }
                    // A negative angle found by FindLastAngle inside LawOfSines can set this flag
                    // during the pass.
                    if (StepHolder.problemComplete)
                    {
                        break;
                    }
                }
                // One side with at least two angles: the side's own angle and another known angle
                // form the law-of-sines pair, so the proportion solves for the partner's opposite
                // side.
                if (CTriTxt.knownSideCount() == 1 & CTriTxt.knownAngleCount() >= 2)
                {
                    //find angle connected to the side
                    if (HasSideAndAngle("A"))
                    {
                        // forceDegrees is settled from angle A's value, unless an earlier branch
                        // in this call has already settled it.
                        if (!negotiatedForce)
                        {
                            _probInfo.forceDegrees = new ConversionOper(CTriTxt.get_angle("A").value, _probInfo).InDegrees();
                            negotiatedForce = true;
                        }
                        // The partner angle is the first known one of B and C. The ambiguous check
                        // runs first, as in the two-side branches.
                        if (CTriTxt.get_angle("B").value != "")
                        {
                            if (HasValidAmbiguousCase("A", "B", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("A", "B", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("A", "B", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("A", "B", false, CTriTxt));
                            }
                        }
                        else if (CTriTxt.get_angle("C").value != "")
                        {
                            if (HasValidAmbiguousCase("A", "C", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("A", "C", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("A", "C", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("A", "C", false, CTriTxt));
                            }
                        }
                    }
                    if (StepHolder.problemComplete)
                    {
                        break;
                    }
                    // Same pattern when the known side is AC, opposite B, with A and then C as the
                    // partner.
                    if (HasSideAndAngle("B"))
                    {
                        if (!negotiatedForce)
                        {
                            _probInfo.forceDegrees = new ConversionOper(CTriTxt.get_angle("B").value, _probInfo).InDegrees();
                            negotiatedForce = true;
                        }
                        if (CTriTxt.get_angle("A").value != "")
                        {
                            if (HasValidAmbiguousCase("B", "A", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("B", "A", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("B", "A", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("B", "A", false, CTriTxt));
                            }
                        }
                        else if (CTriTxt.get_angle("C").value != "")
                        {
                            if (HasValidAmbiguousCase("B", "C", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("B", "C", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("B", "C", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("B", "C", false, CTriTxt));
                            }
                        }
                    }
                    if (StepHolder.problemComplete)
                    {
                        break;
                    }
                    // Same pattern when the known side is AB, opposite C, with A and then B as the
                    // partner.
                    if (HasSideAndAngle("C"))
                    {
                        if (!negotiatedForce)
                        {
                            _probInfo.forceDegrees = new ConversionOper(CTriTxt.get_angle("C").value, _probInfo).InDegrees();
                            negotiatedForce = true;
                        }
                        if (CTriTxt.get_angle("A").value != "")
                        {
                            if (HasValidAmbiguousCase("C", "A", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("C", "A", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("C", "A", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("C", "A", false, CTriTxt));
                            }
                        }
                        else if (CTriTxt.get_angle("B").value != "")
                        {
                            if (HasValidAmbiguousCase("C", "B", newTri))
                            {
                                newTri = new TriangleOper(CTriTxt.str(), _probInfo);
                                StepHolder.add("Solve for the first triangle.", "The Law of Sines produces an ambiguous angle result. This means that there are #2# angles that will correctly solve the equation. For the first triangle, use the first possible angle value.");
                                StepHolder.merge(LawOfSines("C", "B", false, CTriTxt));
                                tempSteps.add("Solve for the second triangle.", "For the second triangle, use the second possible angle value.");
                                tempSteps.merge(newTri.LawOfSines("C", "B", true, CTriTxt));
                                tempSteps.merge(newTri.SolveNonRight(false, solveForX));
                                graphSteps.AddRange(newTri.CTriTxt.angleSideList());
                            }
                            else
                            {
                                StepHolder.merge(LawOfSines("C", "B", false, CTriTxt));
                            }
                        }
                    }
                    if(StepHolder.problemComplete)
                    {
                        break;
                    }
                }
                // Reaching this point with problemComplete set raises numIter to 6, so the summary
                // reports the triangle as not solvable.
                if(StepHolder.problemComplete)
                {
                    numIter = 6;
                    break;
                }
                //here, we already have two angles so we just use the equation to plug in to find the remaining angle
                if (CTriTxt.knownAngleCount() == 2)
                {
                    // Two known angles: the third comes from the sum. problemComplete there, from
                    // a negative third angle, returns at once without any summary.
                    StepHolder.merge(FindLastAngle());
                    if (StepHolder.problemComplete)
                    {
                        return StepHolder;
                    }
                    // The third angle is stored again from the returned equation, as in the
                    // right-triangle paths.
                    EquationStr eq = new EquationStr(StepHolder.last);
                    CTriTxt.setAngle(eq.LeftSide.replaceFrontPlus(), eq.RightSide.removeFrontOper());
                }
                // Every pass counts, so a triangle the rules cannot finish exits after six passes.
                numIter++;
            }
            while (!(CTriTxt.knownAngleCount() == 3 & CTriTxt.knownSideCount() == 3 | numIter >= 6));

            // With displayTriangle false, as in the recursive copies, only the steps are returned.
            if (displayTriangle)
            {
                if (numIter < 6)
                {
                    // The second triangle's steps are appended after the first triangle's, and
                    // only when there are any.
                    if (tempSteps.last != "")
                    {
                        StepHolder.merge(tempSteps);
                    }

                    // A count above 1 means second-triangle values were collected. The summary
                    // then lists this triangle first and the saved copy second.
                    if (graphSteps.Count > 1)
                    {
                        // The saved copy values are moved aside so the header and the first
                        // combination can come before them.
                        ProbStep oldStep = graphSteps;
                        graphSteps = new ProbStep();
                        graphSteps.Add(new Explanation("These are the results for all angles and sides for the given triangle."));
                        graphSteps.Add(new Explanation("First Triangle Combination:"));
                        graphSteps.AddRange(CTriTxt.angleSideList());
                        graphSteps.Add(new Explanation("Second Triangle Combination:"));
                        graphSteps.AddProbStep(oldStep);
                    }
                    else
                    {
                        // A single triangle: one header followed by every angle and side from
                        // CTriTxt.
                        graphSteps.Add(new Explanation("These are the results for all angles and sides for the given triangle."));
                        graphSteps.AddRange(CTriTxt.angleSideList());
                    }

                    StepHolder.Add(graphSteps);
                }
                else
                {
                    // numIter reached 6, either because the passes ran out or because
                    // problemComplete cut the loop short.
                    StepHolder.add("Unknown triangle", "There are not enough parameters given to solve the triangle.");
                }
            }
            
            
            return StepHolder;
        }

        public StepHolder FindTrigValuesGivenAngle(string findIt)
        {
            StepHolder StepHolder = new StepHolder();  
            string toTh;

            //find equation that contains this ang
            if (CTriTxt.hypotenuse.length != "")
            {
                //cos
                if (CTriTxt.get_adjacent(findIt).length != "")
                {
                    // cos(findIt) equals the adjacent side over the hypotenuse, with the adjacent
                    // side taken relative to findIt.
                    toTh = "@cos(" + findIt + ")&=" + CTriTxt.get_adjacent(findIt).length + "/" + CTriTxt.hypotenuse.length;  
                }
                //sin
                else
                {
                    // The sine branch assumes the opposite side is known, because the adjacent
                    // side was empty.
                    toTh = "@sin(" + findIt + ")&=" + CTriTxt.get_opposite(findIt).length + "/" + CTriTxt.hypotenuse.length;            
                }
            }
            else
            {
                // Without a hypotenuse, tangent is the only ratio built from the two legs.
                toTh = "@tan(" + findIt + ")&=" + CTriTxt.get_opposite(findIt).length + "/" + CTriTxt.get_adjacent(findIt).length;    
            }
            //solves other trig functions
            StepHolder.merge(new EquationOper(toTh, _probInfo, findIt, false, false).OtherTrigs("I", true));
            
            return StepHolder;
        }
        
        //easy if the side and angle are given
        //ang example find = "A", side example find = "AB"
        public StepHolder Solve(string findIt, bool solveForX)
        {
            // Entry point. An empty findIt solves the whole triangle, a two-letter findIt names a
            // side, and any other value is taken as an angle name. A single side or angle is found
            // with the right-triangle tools only. graphInput on the result is cleared before
            // returning.
            StepHolder StepHolder = new StepHolder();
            // theSide is the same text as findIt. It is used as a side name in the branches below
            // and as an angle name in the last group.
            string theSide = findIt;

            //if find all
            if (findIt == "")
            {
                // isRight picks SolveRight; otherwise SolveNonRight runs with its summary shown.
                // solveForX is passed through to either solver.
                if (CTriTxt.isRight)
                {
                    if (solveForX)
                    {
                        StepHolder.merge(SolveRight(true));
                    }
                    else
                    {
                        StepHolder.merge(SolveRight(false));
                    }
                }
                else
                {
                    if(solveForX)
                    {
                        StepHolder.merge(SolveNonRight(true, true));
                    }
                    else
                    {
                        StepHolder.merge(SolveNonRight(true, false));
                    }
                }
            }

            //if find opposite side - make sure you're not trying to find the 90
            else if (findIt.Length == 2)
            {
                if (theSide == CTriTxt.hypotenuse.sideName)
                {

                    //so the length of the hypotenuse 
                    if (CTriTxt.get_angle("A").value != "" & CTriTxt.get_sides("CB").length != "")
                    {
                        // Hypotenuse requested: sine with an angle and its opposite side is tried
                        // first, in the order A/CB, B/AC, C/AB.
                        StepHolder.merge(GetSin(theSide, CTriTxt.get_angle("A"), CTriTxt.get_sides("CB"), CTriTxt.get_sides(theSide)));

                    }
                    else if (CTriTxt.get_angle("B").value != "" & CTriTxt.get_sides("AC").length != "")
                    {
                        StepHolder.merge(GetSin(theSide, CTriTxt.get_angle("B"), CTriTxt.get_sides("AC"), CTriTxt.get_sides(theSide)));
                    }
                    else if (CTriTxt.get_angle("C").value != "" & CTriTxt.get_sides("AB").length != "")
                    {
                        StepHolder.merge(GetSin(theSide, CTriTxt.get_angle("C"), CTriTxt.get_sides("AB"), CTriTxt.get_sides(theSide)));
                    }
                    else if (theSide == "AC")
                    {
                        // Otherwise, by which side is the hypotenuse: cosine with an angle and its
                        // adjacent leg, or the Pythagorean theorem when both legs are known. For
                        // hypotenuse AC, angle C pairs with leg CB and angle A with leg AB.
                        if (CTriTxt.get_angle("C").value != "" & CTriTxt.get_sides("CB").length != "")
                        {
                            StepHolder.merge(GetCos(theSide, CTriTxt.get_angle("C"), CTriTxt.get_sides("CB"), CTriTxt.get_sides(theSide)));
                        }
                        else if (CTriTxt.get_angle("A").value != "" & CTriTxt.get_sides("AB").length != "")
                        {
                            StepHolder.merge(GetCos(theSide, CTriTxt.get_angle("A"), CTriTxt.get_sides("AB"), CTriTxt.get_sides(theSide)));
                        }
                        else if (CTriTxt.get_sides("AB").length != "" & CTriTxt.get_sides("CB").length != "")
                        {
                            StepHolder.merge(Phythag());
                        }
                    }
                    else if (theSide == "AB")
                    {
                        // Hypotenuse AB, whose legs are AC and CB.
                        if (CTriTxt.get_angle("A").value != "" & CTriTxt.get_sides("AC").length != "")
                        {
                            StepHolder.merge(GetCos(theSide, CTriTxt.get_angle("A"), CTriTxt.get_sides("AC"), CTriTxt.get_sides(theSide)));
                        }
                        else if (CTriTxt.get_angle("B").value != "" & CTriTxt.get_sides("CB").length != "")
                        {
                            StepHolder.merge(GetCos(theSide, CTriTxt.get_angle("B"), CTriTxt.get_sides("CB"), CTriTxt.get_sides(theSide)));
                        }
                        else if (CTriTxt.get_sides("AC").length != "" & CTriTxt.get_sides("CB").length != "")
                        {
                            StepHolder.merge(Phythag());
                        }
                    }
                    else if (theSide == "CB")
                    {
                        // Hypotenuse CB, whose legs are AC and AB.
                        if (CTriTxt.get_angle("C").value != "" & CTriTxt.get_sides("AC").length != "")
                        {
                            StepHolder.merge(GetCos(theSide, CTriTxt.get_angle("C"), CTriTxt.get_sides("AC"), CTriTxt.get_sides(theSide)));
                        }
                        else if (CTriTxt.get_angle("B").value != "" & CTriTxt.get_sides("AB").length != "")
                        {
                            StepHolder.merge(GetCos(theSide, CTriTxt.get_angle("B"), CTriTxt.get_sides("AB"), CTriTxt.get_sides(theSide)));
                        }
                        else if (CTriTxt.get_sides("AC").length != "" & CTriTxt.get_sides("AB").length != "")
                        {
                            StepHolder.merge(Phythag());
                        }
                    }
                }
                else if (CTriTxt.get_oppAngle(theSide).value != "" & CTriTxt.get_otherSide(theSide).length != "")
                {
                    // A leg: first tangent with the angle opposite it and the other leg. Example:
                    // an opposite angle of 30 with the other leg 10 gives the side as 10 times tan
                    // 30.
                    StepHolder.merge(GetTan(theSide, CTriTxt.get_oppAngle(theSide), CTriTxt.get_sides(theSide), CTriTxt.get_otherSide(theSide)));

                }
                else if (CTriTxt.get_adjAngle(theSide).value != "" & CTriTxt.get_otherSide(theSide).length != "")
                {
                    // Tangent with the angle next to the leg, where the requested side is the
                    // adjacent one, so GetTan divides the other leg by the tangent.
                    StepHolder.merge(GetTan(theSide, CTriTxt.get_adjAngle(theSide), CTriTxt.get_otherSide(theSide), CTriTxt.get_sides(theSide)));
                }
                else if (CTriTxt.get_oppAngle(theSide).value != "" & CTriTxt.hypotenuse.length != "")
                {
                    // Sine with the opposite angle and a known hypotenuse, then cosine with the
                    // adjacent angle, on the next branch.
                    StepHolder.merge(GetSin(theSide, CTriTxt.get_oppAngle(theSide), CTriTxt.get_sides(theSide), CTriTxt.hypotenuse));
                }
                else if (CTriTxt.get_adjAngle(theSide).value != "" & CTriTxt.hypotenuse.length != "")
                {
                    StepHolder.merge(GetCos(theSide, CTriTxt.get_adjAngle(theSide), CTriTxt.get_sides(theSide), CTriTxt.hypotenuse));
                }
                else if (CTriTxt.hypotenuse.length != "" & (CTriTxt.get_sides("CB").length != "" | CTriTxt.get_sides("AC").length != ""))
                {
                    // Last resort: the hypotenuse and one of CB or AC known, so Phythag finds the
                    // missing side.
                    StepHolder.merge(Phythag());
                }
            }

            //angle name only, this is when they find all sides
            else if (CTriTxt.get_opposite(theSide).length != "" & CTriTxt.hypotenuse.length != "")
            {
                // An angle: inverse sine from its opposite side and the hypotenuse, else inverse
                // cosine from its adjacent side, else inverse tangent from both legs, else the
                // angle sum when another angle is known.
                StepHolder.merge(InvSin(theSide, CTriTxt.get_opposite(theSide), CTriTxt.hypotenuse));
            }
            else if (CTriTxt.get_adjacent(theSide).length != "" & CTriTxt.hypotenuse.length != "")
            {
                StepHolder.merge(InvCos(theSide, CTriTxt.get_adjacent(theSide), CTriTxt.hypotenuse));
            }
            else if (CTriTxt.get_opposite(theSide).length != "" & CTriTxt.get_adjacent(theSide).length != "")
            {
                StepHolder.merge(InvTan(theSide, CTriTxt.get_opposite(theSide), CTriTxt.get_adjacent(theSide)));
            }
            else if (CTriTxt.get_otherAngle(theSide).value != "")
            {
                StepHolder.merge(FindLastAngle());
            }

            // graphInput is cleared for every branch, including when nothing matched and the
            // holder is empty.
            StepHolder.graphInput = "";

            return StepHolder;
        }

        

        /// <summary>
        /// Solves A+B+C=180 for var and substitutes the value into each angle that still has a
        /// variable, storing each result in CTriTxt, then lists all three angles. With solveForX
        /// the method stops right after the equation, before the validity check. Example: A=x,
        /// B=2x, C=90 give x=30, so A=30 and B=60.
        /// </summary>
        public StepHolder FindAllAnglesWithVar(string var, bool solveForX)
        {
            StepHolder StepHolder = new StepHolder();
            string ang1;
            string ang2;
            string ang3;

            StepHolder.merge(new EquationOper(CTriTxt.get_angle("A").value + "+" + CTriTxt.get_angle("B").value + "+" + CTriTxt.get_angle("C").value + "=180", _probInfo, var).Solve(), "The sum of all the angles in a triangle is #180# degrees. Add the three angles and solve for #" + var + "#.");

            if (solveForX)
            {
                return StepHolder;
            }

            // An empty last step or noSolution means no value of the variable satisfies the sum.
            if (StepHolder.last == "" || StepHolder.noSolution)
            {
                StepHolder.Add(new ProbStep(new Explanation("Invalid triangle."),new Explanation("Invalid")));
                return StepHolder;
            }

            // num is the variable's value, taken from the right side of the solved equation.
            string num = new EquationStr(StepHolder.last).RightSide.str;

            //substituting value back into the equation if there are still variables
            if (new PolyStr(CTriTxt.get_angle("A").value).hasVariableNoConst)
            {
                // Each angle with a variable gets its own holder, so its substitution and
                // simplification merge under one heading.
                StepHolder newTh = new StepHolder();

                // The substituted expression is added as its own step before it is simplified.
                newTh.add(new PolyOper(CTriTxt.get_angle("A").value, _probInfo).evaluate(CTriTxt.get_angle("A").value,
                    new PolyStr(CTriTxt.get_angle("A").value).getVarNoConstants(0), num).last, "Substitute #" + num + "# for #" + var + "#.");
                // startPoly on the outer holder labels the merged steps with the angle name and is
                // cleared right after.
                StepHolder.startPoly = "A=";
                newTh.merge(new PolyOper(newTh.last, _probInfo).simplify(false));
                StepHolder.merge(newTh, "Substitute and simplify to find angle #A#.");
                StepHolder.startPoly = "";
                // newTh.last, the simplified value, is both stored and used in the summary.
                CTriTxt.setAngle("A", newTh.last);

                ang1 = newTh.last;
            }
            else
            {
                ang1 = CTriTxt.get_angle("A").value;
            }
            if (new PolyStr(CTriTxt.get_angle("B").value).hasVariableNoConst)
            {
                StepHolder newTh = new StepHolder();
                newTh.add(new PolyOper(CTriTxt.get_angle("B").value, _probInfo).evaluate(CTriTxt.get_angle("B").value,
                    new PolyStr(CTriTxt.get_angle("B").value).getVarNoConstants(0), num).last, "Substitute #" + num + "# for #" + var + "#.");
                StepHolder.startPoly = "B=";
                newTh.merge(new PolyOper(newTh.last, _probInfo).simplify(false));
                StepHolder.merge(newTh, "Substitute and simplify to find angle #B#.");
                StepHolder.startPoly = "";
                CTriTxt.setAngle("B", newTh.last);

                ang2 = newTh.last;
            }
            else
            {
                ang2 = CTriTxt.get_angle("B").value;
            }
            if (new PolyStr(CTriTxt.get_angle("C").value).hasVariableNoConst)
            {
                StepHolder newTh = new StepHolder();
                newTh.add(new PolyOper(CTriTxt.get_angle("C").value, _probInfo).evaluate(CTriTxt.get_angle("C").value,
                    new PolyStr(CTriTxt.get_angle("C").value).getVarNoConstants(0), num).last, "Substitute #" + num + "# for #" + var + "#.");
                StepHolder.startPoly = "C=";
                newTh.merge(new PolyOper(newTh.last, _probInfo).simplify(false));
                StepHolder.merge(newTh, "Substitute and simplify to find angle #C#.");
                StepHolder.startPoly = "";
                CTriTxt.setAngle("C", newTh.last);

                ang3 = newTh.last;
            }
            else
            {
                ang3 = CTriTxt.get_angle("C").value;
            }

            // The summary pairs each angle name with its value as an Equality node.
            StepHolder.Add(new ProbStep(new Explanation("These are the results for all angles:"), new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("A"),SolverParser.MakeNode(ang1),null,null)),
                new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("B"),SolverParser.MakeNode(ang2),null,null)),
                new Explanation("{0}", new Solver.Solver2.Operators.BinaryOperators.Equality(SolverParser.MakeNode("C"),SolverParser.MakeNode(ang3),null,null))));

            return StepHolder;
        }

        /// <summary>
        /// Produces a=CB, b=AC, c=AB for the final summary. With plain sides and one known side it
        /// fills in the other two by the law of sines. With variable sides it runs PhythagWithVar
        /// and reads its b=…,a=…,c=… list back. The last step lists the three equations.
        /// </summary>
        public StepHolder FindSidesHasVar(bool sideHasVar)
        {
            StepHolder StepHolder = new StepHolder();

            string bc = "";
            string ac = "";
            string ab = "";
            // The Solved flags keep a label set in an earlier block from being replaced in a later
            // one.
            bool acSolved = false;
            bool cbSolved = false;
            bool abSolved = false;


            //use law of sines to find sides
            if (!sideHasVar && CTriTxt.knownSideCount() == 1)
            {
                //use sines to find sides, set up equations
                if (CTriTxt.get_sides("AB").length != "")
                {
                    // Because LawOfSines stores what it finds, the later blocks also run for sides
                    // found here. Each block therefore rebuilds its labels from CTriTxt.
                    ab = "c=" + CTriTxt.get_sides("AB").length;
                    abSolved = true;
                    // Stores AB's own length again before the law of sines reads the triangle.
                    CTriTxt.setSide("AB", CTriTxt.get_sides("AB").length);
                    //if side AC or CB are empty, length is not available
                    if (CTriTxt.get_sides("AC").length == "")
                    {
                        // For a missing AC, opposite B, angle C and side AB form the known ratio,
                        // so LawOfSines("C", "B") solves for AC once both angles are known.
                        StepHolder.merge(LawOfSines("C", "B", false, CTriTxt), "Find side #AC# using law of sines.");
                        ac = "b=" + new EquationStr(StepHolder.last).RightSide.str;
                        acSolved = true;
                    }
                    else
                    {
                        ac = "b=" + CTriTxt.get_sides("AC").length;
                    }
                    if (CTriTxt.get_sides("CB").length == "")
                    {
                        // For a missing CB, opposite A, the same known ratio is paired with A.
                        StepHolder.merge(LawOfSines("C", "A", false, CTriTxt), "Find side #CB# using law of sines.");
                        bc = "a=" + new EquationStr(StepHolder.last).RightSide.str;
                        cbSolved = true;
                    }
                    else
                    {
                        bc = "a=" + CTriTxt.get_sides("CB").length;
                    }
                }
                // AC is known here, either from the input or from the block above; its own ratio
                // with angle B fills AB and CB.
                if (CTriTxt.get_sides("AC").length != "")

                {
                    ac = "b=" + CTriTxt.get_sides("AC").length;
                    acSolved = true;
                    CTriTxt.setSide("AC", CTriTxt.get_sides("AC").length);
                    if (CTriTxt.get_sides("AB").length == "")
                    {
                        StepHolder.merge(LawOfSines("B", "C", false, CTriTxt), "Find side #AB# using law of sines.");
                        ab = "c=" + new EquationStr(StepHolder.last).RightSide.str;
                        abSolved = true;
                    }
                    else
                    {
                        ab = "c=" + CTriTxt.get_sides("AB").length;
                    }
                    if (CTriTxt.get_sides("CB").length == "")
                    {
                        StepHolder.merge(LawOfSines("B", "A", false, CTriTxt), "Find side #CB# using law of sines.");
                        bc = "a=" + new EquationStr(StepHolder.last).RightSide.str;
                    }
                    else if (!cbSolved)
                    {
                        bc = "a=" + CTriTxt.get_sides("CB").length;
                    }
                }
                // CB's own ratio with angle A fills AC and AB when they are still empty.
                if (CTriTxt.get_sides("CB").length != "")
                {
                    bc = "a=" + CTriTxt.get_sides("CB").length;
                    CTriTxt.setSide("CB", CTriTxt.get_sides("CB").length);
                    if (CTriTxt.get_sides("AC").length == "")
                    {
                        StepHolder.merge(LawOfSines("A", "B", false, CTriTxt), "Find side #AC# using law of sines.");
                        ac = "b=" + new EquationStr(StepHolder.last).RightSide.str;
                    }
                    else if (!acSolved)
                    {
                        ac = "b=" + CTriTxt.get_sides("AC").length;
                    }
                    if (CTriTxt.get_sides("AB").length == "")
                    {
                        StepHolder.merge(LawOfSines("A", "C", false, CTriTxt), "Find side #AB# using law of sines.");
                        ab = "c=" + new EquationStr(StepHolder.last).RightSide.str;
                    }
                    else if (!abSolved)
                    {
                        ab = "c=" + CTriTxt.get_sides("AB").length;
                    }
                }
            }

            // Variable sides: PhythagWithVar solves for the variable and substitutes, and its
            // final list is parsed back by label.
            if (sideHasVar | (CTriTxt.knownSideCount() == 2 & sideHasVar))
            {
                StepHolder tempTh = new StepHolder();
                // PhythagWithVar is called with solveForX false, so its final step is the labelled
                // side list.
                tempTh.merge(PhythagWithVar(false));
                StepHolder.merge(tempTh, "Find the length of each side using the Pythagorean theorem.");

                // An empty last step or noSolution from PhythagWithVar ends the method with an
                // "Invalid" step.
                if (StepHolder.last == "" || StepHolder.noSolution)
                {
                    StepHolder.Add(new ProbStep(new Explanation("Invalid triangle."), new Explanation("Invalid")));
                    return StepHolder;
                }

                // Each equation is matched by its left side: c or AB first, then b or AC, then a
                // or CB.
                foreach (var e in new EquationSystemStr(StepHolder.last).getAllEq())
                {
                    if (e.LeftSide.str.Contains("c") || e.LeftSide.str.Contains("AB"))
                    {
                        ab = "c=" + e.RightSide.str;
                    }
                    else if (e.LeftSide.str.Contains("b") || e.LeftSide.str.Contains("AC"))
                    {
                        ac = "b=" + e.RightSide.str;
                    }
                    else if (e.LeftSide.str.Contains("a") || e.LeftSide.str.Contains("CB"))
                    {
                        bc = "a=" + e.RightSide.str;
                    }
                }
                // Labels the list did not set fall back to the lengths stored in CTriTxt.
                if (bc == "")
                    bc = "a=" + CTriTxt.get_sides("CB").length;
                if (ac == "")
                    ac = "b=" + CTriTxt.get_sides("AC").length;
                if (ab == "")
                    ab = "c=" + CTriTxt.get_sides("AB").length;
            }

            // One summary step lists CB, AC and AB in the a, b, c order.
            StepHolder.Add(new ProbStep(new Explanation("These are the results for all the sides for the given triangle:"), new Explanation("{0}", SolverParser.MakeNode(bc))
                , new Explanation("{0}", SolverParser.MakeNode(ac)), new Explanation("{0}", SolverParser.MakeNode(ab))));

            return StepHolder;
        }

    }
}
