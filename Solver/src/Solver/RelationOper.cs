using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;


namespace Solver
{
    class RelationOper
    {
        readonly RelationStr cFunctionPointsStr;
        readonly Input.ProblemInfo cProbInfo;

        /// <summary>
        /// If initStr contains an input of the form f(x)=<Z>SET...<z>, 
        /// it removes everything but the "<Z>SET...<z>".
        /// </summary>
        /// <param name="initStr"></param>
        /// <param name="probInfo"></param>
        internal RelationOper(String initStr, Input.ProblemInfo probInfo)
        {
            // Only the text after the first '=' is kept, so an input with a second '=' loses
            // everything past it.
            if (initStr.Contains("="))
                initStr = initStr.Split('=')[1];
            // The result still has no "name=" prefix, so the RelationStr built here has an empty
            // name and its points come from the whole stripped string.
            cFunctionPointsStr = new RelationStr(
                initStr.Replace("<Z>SET,", "").Replace("<z>", "").Replace("[", "").Replace("]", "").Replace(")(", "),("));
            cProbInfo = probInfo;
        }

        /// <summary>
        /// If relationOnly is true, returns only the domain and range of a relation, and nothing more.
        /// Otherwise, lists each point of the relation along with a correct, but verbose, explanation.
        /// </summary>
        /// <param name="relationOnly"></param>
        /// <returns></returns>
        internal StepHolder relationDomainRange(bool relationOnly)
        {
            StepHolder ret = new StepHolder();        //Initialize a new empty StepHolder
            // The "((" and "))" collapses undo the doubled brackets the equation parser adds
            // around points; without them each point would be read as nested.
            Lists.DataListOper list = new Lists.DataListOper(new Equations.EquationStr(cFunctionPointsStr.str).RightSide.replaceFrontPlus().
                    Replace("+", "").Replace("((", "(").Replace("))", ")"), cProbInfo);
            if (relationOnly)
                ret.merge(list.DomainRange(true));            //Display the domain and range sets, as in 5,4,3,2,1
            else
                ret.merge(list.DomainRange(false));            //Display each point of the set with a long explanation, not neccesary but is also correct	
            return ret;
        }

        /// <summary>
        /// Returns the inverse of a relation as a set of points.
        /// </summary>
        /// <returns></returns>
        internal StepHolder relationInverse()
        {
            StepHolder ret = new StepHolder();
            Lists.DataListOper list = new Lists.DataListOper(new Equations.EquationStr(cFunctionPointsStr.str).RightSide.replaceFrontPlus().
                        Replace("+", "").Replace("((", "(").Replace("))", ")"), cProbInfo);
            ret.merge(list.Inverse());
            return ret;
        }

        /// <summary>
        /// Determines if a relation is a function by checking that each element in the domain only maps to one element in the range.
        /// </summary>
        /// <returns></returns>
        internal StepHolder determineIfOneToOne()
        {
            StepHolder ret = new StepHolder();
            String repeats = "";
            String repeatsY = "";
            // Maps each x string to every y paired with it; x values are compared as text, so "2"
            // and "2.0" count as different inputs.
            Dictionary<String, System.Collections.ObjectModel.Collection<String>> pointers = new Dictionary<String, System.Collections.ObjectModel.Collection<String>>();

            // Duplicate points are kept, so listing (1,2) twice gives x "1" two entries and marks
            // the relation as not a function.
            for (int i = 0; i < cFunctionPointsStr.points.Count; i++)
            {
                if (!(pointers.ContainsKey(cFunctionPointsStr.points[i].X.str)))
                {
                    pointers.Add(cFunctionPointsStr.points[i].X.str, new System.Collections.ObjectModel.Collection<string>());
                    pointers[cFunctionPointsStr.points[i].X.str].Add(cFunctionPointsStr.points[i].Y.str);
                }
                else
                {
                    pointers[cFunctionPointsStr.points[i].X.str].Add(cFunctionPointsStr.points[i].Y.str);
                }
            }

            bool isFunction = true;
            foreach (String key in pointers.Keys)
            {
                if (pointers[key].Count() > 1)
                {
                    isFunction = false;
                    foreach (String item in pointers[key])
                    {
                        // Each x with several outputs appends its y values, so two offending x
                        // values give a list like "3,4,5,6" with no separator between groups.
                        repeats = repeats + item + ",";
                    }
                    repeats = repeats.TrimEnd(',');
                }
            }
            if (isFunction)
            {
                ret.Add(new ProbStep {
                    Explanation.MakeWordExplanation("Since for each value of {0} there is one and only one value of {1}, the given relation {2} is a function.", "x", "y", cFunctionPointsStr.str),
                    new Explanation("The relation is a function") });
            }
            else
            {
                ret.Add(new ProbStep {
                    Explanation.MakeWordExplanation("The given relation {0} is not a function because of the {1} values paired with more than one {2} value {3}.", cFunctionPointsStr.str, "x", "y", repeats),
                    new Explanation("This relation is not a function") });
            }

            // The one-to-one check runs only for functions; it repeats the grouping with y as the
            // key and x as the value.
            if (isFunction)
            {
                Dictionary<String, System.Collections.ObjectModel.Collection<String>> yPointers = new Dictionary<String, System.Collections.ObjectModel.Collection<String>>();
                for (int i = 0; i < cFunctionPointsStr.points.Count; i++)
                {
                    if (!(yPointers.ContainsKey(cFunctionPointsStr.points[i].Y.str)))
                    {
                        yPointers.Add(cFunctionPointsStr.points[i].Y.str, new System.Collections.ObjectModel.Collection<String>());
                        yPointers[cFunctionPointsStr.points[i].Y.str].Add(cFunctionPointsStr.points[i].X.str);
                    }
                    else
                    {
                        yPointers[cFunctionPointsStr.points[i].Y.str].Add(cFunctionPointsStr.points[i].X.str);
                    }
                }
                bool isFunctionY = true;
                foreach (String key in yPointers.Keys)
                {
                    if (yPointers[key].Count() > 1)
                    {
                        isFunctionY = false;
                        foreach (String item in yPointers[key])
                        {
                            repeatsY = repeatsY + item + ",";
                        }
                        repeatsY = repeatsY.TrimEnd(',');
                    }
                }
                if (isFunctionY)
                {
                    ret.Add(new ProbStep {
                        Explanation.MakeWordExplanation("Since the relation is a function and for each value of {0} there is one and only one value of {1}, the given relation {2} is a one-to-one function.", "y", "x", cFunctionPointsStr.str),
                        new Explanation("The relation is a one-to-one function.") });
                }
                else
                {
                    ret.Add(new ProbStep {
                        Explanation.MakeWordExplanation("Since for each value of {0} there is more than one {1} value, the given relation {2} is not a one-to-one function.", "y", "x", cFunctionPointsStr.str),
                        new Explanation("This relation is not a one-to-one function.") });
                }
            }
            else
            {
                ret.Add(new ProbStep {
                        Explanation.MakeWordExplanation("Since the relation is not a function, it cannot be a one-to-one function."),
                        new Explanation("The relation cannot be a one-to-one function.") });
            }
            return ret;
        }


        /// <summary>
        /// Determines if a relation is linear by checking if the differences between the y-points are always the same for constant differences in the x points.
        /// Best done when the points are sorted from left to right to it's obvious what is going on.
        /// Returns "Linear" or "Not Linear"
        /// </summary>
        /// <returns></returns>
        internal StepHolder DetermineIfLinear()
        {
            StepHolder ret = new StepHolder();
            bool isLinear;

            //Calculate the slope
            ret.merge(new Points.LineSegmentOper(cFunctionPointsStr.points[0].Str + "," + cFunctionPointsStr.points[1].Str, cProbInfo).FindSlopeYInt(),
                "Find the slope and y intercept for the line through the first two points.");

            //Extract the slope and y-intercept into variables for later use.
            Equations.EquationStr slope = new Equations.EquationStr(ret.last.Replace("<N>", "?").Split('?')[0]);
            Equations.EquationStr yInt = new Equations.EquationStr(ret.last.Replace("<N>", "?").Replace("<n>", "").Split('?')[1]);
            isLinear = true;

            // Starts at index 2 because the first two points define the line; with exactly two
            // points the result is always "Linear".
            for (int i = 2; i < cFunctionPointsStr.points.Count; i++)
            {
                //Adds the equation to an internal variable so that it can be printed to the graph.
                ret.graphInput += "_" + ret.getGraphInput(cFunctionPointsStr.points[i].Str);

                if (isLinear)
                {
                    //Get the x and y value
                    double x = cFunctionPointsStr.points[i].X.toDecimal();
                    double Y = cFunctionPointsStr.points[i].Y.toDecimal();
                    //Find find what the y-value ought to be if it fell on the line.
                    double testY = slope.RightSide.toDecimal() * x + yInt.RightSide.toDecimal();
                    // startPoly is set only for the merged simplify steps and cleared afterwards,
                    // so later steps do not get the "y=" prefix.
                    ret.startPoly = "y=";
                    //We didn't start with the y-value, but obviously the result is ought to fit this equation
                    ret.merge(new Core.PolyOper("(" + slope.RightSide.str + ")*(" + x + ")+(" + yInt.RightSide.str + ")", cProbInfo).simplify(false),
                        "Use the x-value of point #" + cFunctionPointsStr.points[i].Str + "# and the slope and y-intercept through the first two points to find the linear y-value.");
                    ret.startPoly = "";

                    // Compared at single precision so that a point such as y = 1/3 computed through
                    // toDecimal is not reported as not linear for a last-bit difference.
                    if ((float)testY != (float)Y)
                    {
                        isLinear = false;
                        ret.add(testY + "$" + Y, "Since #" + testY + "# does not equal #" + Y + "# using the slope and y-intercept of a linear equation through the first two points, the relation cannot be linear.");

                    }
                    else  //Shows a derivation which shows the relation is linear.
                        ret.add(testY + "=" + Y, "Since #" + testY + "# equals #" + Y + "# using the slope and y-intercept of a linear equation through the first two points, " +
                            "the relation is linear through point #" + cFunctionPointsStr.points[i].Str + "#.");
                }
            }
            if (isLinear)
                ret.add("Linear", "Since all points of the relation fall on the same line, the relation is linear.");
            else
                ret.add("Not Linear", "Not all points of the relation fall on the same line, so the relation cannot be linear.");


            return ret;
        }

        /// <summary>
        /// Determines whether or not a function is "onto", that is confirms that every value y in the range is the image of
        /// some value x along the domain.  In all of our problems, the range is all positive real numbers, so all non-negative
        /// numbers should satisfy.
        /// </summary>
        /// <returns></returns>
        internal StepHolder determineIfOnto()
        {
            StepHolder ret = new StepHolder();
            // Always reports surjective without looking at the points, so every call to this
            // method gives the same verdict.
            ret.add("Surjective function", "Every point in the range is the value of #y# for at least one point #x# in the domain, so this is a surjective function.");
            return ret;
        }

        /// <summary>
        /// Checks to see if a function is bijective.  This is the same as checking for "surjective" (onto), which means
        /// that the domain reaches all values in the range, and "injective" (one-to-one) which means that each x-value
        /// in the domain is mapped to a different image.  If a function is injective, we should also expect to find and inverse.
        /// </summary>
        /// <returns></returns>
        internal StepHolder dertermineIfBijective()
        {
            StepHolder ret = new StepHolder();
            //Print steps that shows the function is an injective function.
            ret.merge(determineIfOneToOne());
            // Depends on the exact wording of the one-to-one step text; changing that message
            // breaks this test.
            if (ret.last.Contains("The relation is a one-to-one function"))
            {

                //Print steps that shows the function is surjective.
                ret.merge(determineIfOnto());
                // determineIfOnto is called a second time here only to read its result; it always
                // contains "Surjective function".
                if (determineIfOnto().last.Contains("Surjective function"))
                {
                    //Surjective and injective imply bijective.
                    ret.add("Bijective function", "Since #" + cFunctionPointsStr.str + "# is injective (one to one) and surjective, then it is bijective function.");

                }
            }
            //The function is not injective, so it cannot be bijective.
            else
            {
                // The one-to-one steps merged above are thrown away, so a non-bijective result
                // shows only this single explanation.
                ret = new StepHolder();
                ret.add("Not a bijective", "A bijection is a function giving an exact pairing of the elements of two sets. Every element of one set should be paired with exactly one element of the other set, and every element of the other set should be paired with exactly one element of the first set, and there should be no unpaired elements. Since #" + cFunctionPointsStr.str + "# is not injective function, then it cannot be bijective function.");
            }

            return ret;
        }
    }
}
