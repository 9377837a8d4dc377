/*
 * Answers questions about pairs of named relations, each a set of points, by writing the working
 * out as steps in a StepHolder. The constructor parses every relation once. The name-based
 * overloads look two relations up by name and pass them to the overloads that do the work.
 * Composition matches each inner output against the outer relation's inputs to build the composed
 * set. The inverse check compares the domain and range text reported for each relation.
 */
using System;

namespace Solver
{
    class RelationSystemsOper
    {
        /// <summary>
        /// Holds every parsed relation, and function returns null when no relation has the given
        /// name.
        /// </summary>
        readonly RelationSystemsStr cRelationSystemsStr;
        readonly Input.ProblemInfo cProbInfo;

        internal RelationSystemsOper(String initStr, Input.ProblemInfo probInfo)
        {
            cRelationSystemsStr = new RelationSystemsStr(initStr);
            cProbInfo = probInfo;
        }

        /// <summary>
        /// Composition of functions, given the names of each function.
        /// The output is given as a set of ordered pairs.
        /// </summary>
        /// <param name="func1"></param>
        /// <param name="func2"></param>
        /// <returns></returns>
        internal StepHolder composition(String func1, String func2)
        {
            // func1 is the outer relation and func2 the inner one, giving func1(func2(x)), and
            // each name must match a relation's name exactly.
            StepHolder ret = new StepHolder();
            RelationStr firstFunction = cRelationSystemsStr.function(func1);
            RelationStr secondFunction = cRelationSystemsStr.function(func2);

            ret.merge(composition(firstFunction, secondFunction));  //Passes it to version of this function where the work is actually done
            return ret;
        }

        /// <summary>
        /// Composition of functions, given the actual functions.
        /// The output is given as a set of ordered pairs. With correct but verbose explanation.
        /// </summary>
        /// <param name="firstFunction"></param>
        /// <param name="secondFunction"></param>
        /// <returns></returns>
        internal StepHolder composition(RelationStr firstFunction, RelationStr secondFunction)
        {
            //Initialize
            StepHolder ret = new StepHolder();
            // Each string gathers one displayed step across all inner points, comma-separated and
            // trimmed after the loop.
            string secondEvaluated = "";
            string firstEvaluated = "";
            string compEvaluate = "";
            string pairs = "";

            //This section takes composition of functions. First input from second function becomes input to first function.
            for (int i = 0; i < secondFunction.points.Count; i++)
            {
                // Starts true, so an outer relation with no points gives neither a pair nor a "not
                // defined" entry for this inner point.
                bool valuesMatch = true;

                secondEvaluated = secondEvaluated + firstFunction.name + "(" + secondFunction.name + "(" + secondFunction.points[i].X + ")),";
                firstEvaluated = firstEvaluated + firstFunction.name + "(" + secondFunction.points[i].Y + "),";
                for (int j = 0; j < firstFunction.points.Count; j++)
                {
                    // Matches the inner y to an outer x by equivalence rather than by text, and
                    // the first matching outer point wins. With inner g {(1,2),(3,4)} and outer f
                    // {(2,5)}, (1,2) meets (2,5), adding f(2)=5 and the pair (1,5). For (3,4) no x
                    // is 4, so f(4) is listed as not defined, and the set is (1,5).
                    if (secondFunction.points[i].Y.get_isEquivalentTo(firstFunction.points[j].X))
                    {
                        compEvaluate = compEvaluate + firstFunction.name + "(" + secondFunction.points[i].Y + ")=" + firstFunction.points[j].Y + ",";
                        // The pair shown is (original x, outer y).
                        pairs = pairs + "(" + secondFunction.points[i].X + "," + firstFunction.points[j].Y + "),";
                        valuesMatch = true;
                        break;
                    }
                    else
                        valuesMatch = false;
                }
                // Reached only after every outer point was tried without a match, so an inner
                // output outside the outer domain is reported but left out of the pairs.
                if (!valuesMatch)
                    compEvaluate = compEvaluate + firstFunction.name + "(" + secondFunction.points[i].Y + ") is not defined,";
            }

            //Trim extrenuous commas before use.
            secondEvaluated = secondEvaluated.TrimEnd(',');
            firstEvaluated = firstEvaluated.TrimEnd(',');
            compEvaluate = compEvaluate.TrimEnd(',');
            pairs = pairs.TrimEnd(',');

            //Build output set
            ret.add(secondEvaluated, "First, evaluate the relation #" + secondFunction.name + "# for each of the #x# values.");
            ret.add(firstEvaluated, "Next, take the results and evaluate the outer function #" + firstFunction.name + " for each value of the inner function.");
            ret.add(compEvaluate, "Evaluate the outer function for each value.");
            // The label puts the outer relation's name before the inner one's.
            ret.startPoly = "<O>fogmode," + firstFunction.name + "o" + secondFunction.name + "<o>";
            // No inner output matched any outer input, so the last step states the composition is
            // not defined instead of showing an empty set.
            if (pairs == "")
                ret.add(" is not defined.", "There are no defined points.");
            else
                ret.add("=<Z>SET," + pairs + "<z>",
                    "The composition of the two functions is each defined #(x,y)# point that is defined.");
            return ret;
        }

        /// <summary>
        /// Determines if firstFunc is an inverse of secondFunc by comparing
        /// Domains and Ranges of each.  Does not use or require the definition of "inverse" because
        /// it has to do more instead of confirming that g(f(x)) = x = f(g)(x) for the respective functions,
        /// which is very difficult to do and not intuitive to the students.
        /// </summary>
        /// <param name="func1"></param>
        /// <param name="func2"></param>
        /// <returns></returns>
        internal StepHolder determineIfInverse(String func1, String func2)
        {
            StepHolder ret = new StepHolder();
            RelationStr firstFunction = cRelationSystemsStr.function(func1);
            RelationStr secondFunction = cRelationSystemsStr.function(func2);

            ret.merge(determineIfInverse(firstFunction, secondFunction));
            return ret;
        }

        /// <summary>
        /// Checks the second relation only when the first passes as a function, and ret collects
        /// every step in the order run.
        /// </summary>
        internal StepHolder determineIfInverse(RelationStr firstFunction, RelationStr secondFunction)
        {
            StepHolder ret = new StepHolder();
            string firstDomain = "";
            string secondDomain = "";
            string firstRange = "";
            string secondRange = "";
            //Determine if they are functions.
            StepHolder oneToOneCheck = new StepHolder();
            // The first relation passes only if the last step text contains "is a function.",
            // while the later check on the second relation matches "is a function" without the
            // period.
            oneToOneCheck.merge(new RelationOper(firstFunction.str, cProbInfo).relationDomainRange(true));
            ret.merge(oneToOneCheck);
            if (oneToOneCheck.last.Contains("is a function."))
            {
                StepHolder domainRange = new StepHolder();
                domainRange.merge(new RelationOper(firstFunction.str, cProbInfo).relationDomainRange(false));
                ret.merge(domainRange);
                // ret.last is now the last detailed domain-range step. The text before <N> is the
                // domain and the text after it is the range, with <n> removed. Text without <N>
                // throws IndexOutOfRangeException at index 1.
                string[] domainRanges = ret.last.Replace("<N>", "?").Replace("<n>", "").Split('?');
                firstDomain = domainRanges[0];
                firstRange = domainRanges[1];

                StepHolder oneToOneCheck2 = new StepHolder();
                oneToOneCheck2.merge(new RelationOper(secondFunction.str, cProbInfo).relationDomainRange(true));
                ret.merge(oneToOneCheck2);
                if (oneToOneCheck2.last.Contains("is a function"))
                {
                    StepHolder domainRange2 = new StepHolder();
                    domainRange2.merge(new RelationOper(secondFunction.str, cProbInfo).relationDomainRange(false));
                    ret.merge(domainRange2);
                    // Splits the second relation's detailed output the same way.
                    string[] secondDomainRanges = ret.last.Replace("<N>", "?").Replace("<n>", "").Split('?');
                    secondDomain = secondDomainRanges[0];
                    secondRange = secondDomainRanges[1];




                    // With the "Domain:" and "Range:" labels removed, the sets are compared as
                    // exact strings, so the same elements in another order or spacing count as
                    // different. Both crossings equal means inverse, the next two branches say
                    // which half matched, and the last says neither did.
                    if ((firstDomain.Replace("Domain:", "") == secondRange.Replace("Range:", "")) &&
                        (secondDomain.Replace("Domain:", "") == firstRange.Replace("Range:", "")))
                        ret.add(firstFunction + " is the inverse of " + secondFunction,
                            "The domain of the first relation " + "#" + firstFunction + "#" + " is equal to the range of the second relation " + "#" + secondFunction + "#" +
                            ". Also, the range of the first relation is equal to the domain of the second relation " + "#" + secondFunction + "#" +
                            ", which means that " + "#" + firstFunction + "#" + " is the inverse of " + "#" + secondFunction + "#" + " and vise versa.");

                    else if ((firstDomain.Replace("Domain:", "") == secondRange.Replace("Range:", "")) &&
                        (secondDomain.Replace("Domain:", "") != firstRange.Replace("Range:", "")))
                        ret.add(firstFunction + " is not the inverse of " + secondFunction,
                            "The domain of the first relation " + "#" + firstFunction + "#" + " is equal to the range of the second relation " + "#" + secondFunction + "#" +
                            ". However, the range of the first relation is not equal to the domain of the second relation " + "#" + secondFunction + "#" +
                            ", which means that " + "#" + firstFunction + "#" + " is not the inverse of " + "#" + secondFunction + "#" + " and vise versa.");

                    else if ((firstDomain.Replace("Domain:", "") != secondRange.Replace("Range:", "")) &&
                        (secondDomain.Replace("Domain:", "") == firstRange.Replace("Range:", "")))
                        ret.add(firstFunction + " is not the inverse of " + secondFunction,
                            "The range of the first relation " + "#" + firstFunction + "#" + " is equal to the domain of the second relation " + "#" + secondFunction + "#" +
                            ". However, The domain of the first relation " + "#" + firstFunction + "#" + " is not equal to the range of the second relation " + "#" + secondFunction + "#" +
                            ", which means that " + "#" + firstFunction + "#" + " is not the inverse of " + "#" + secondFunction + "#" + " and vise versa.");
                    else
                        ret.add(firstFunction + " is not the inverse of " + secondFunction,
                            "The domain of the first relation " + "#" + firstFunction + "#" + " is not equal to the range of the second relation " + "#" + secondFunction + "#" +
                            " and the range of the first relation is not equal to the domain of the second relation " + "#" + secondFunction + "#" +
                            ", which means that " + "#" + firstFunction + "#" + " is not the inverse of " + "#" + secondFunction + "#" + " and vise versa.");
                }
                else
                    ret.add(firstFunction + " is not the inverse of " + secondFunction,
                            "The relation " + "#" + secondFunction.str + "#" + " is not a function, so there is no inverse for such relation.");
            }
            else
                ret.add(firstFunction + " is not the inverse of " + secondFunction,
                    "The inverse of a function is a function. The relation " + "#" + firstFunction.str + "#" + " is not a function, so it can not be an inverse to any function.");

            // ret holds the function checks, whichever domain-range steps were reached, and one
            // verdict.
            return ret;
        }

    }
}
