namespace Solver
{
    // Back end for the suggestions given when a user's input cannot be parsed by mathSolverInterp.
    // choices is the accepted format.  Ex.  It a user enters 1/4x they will be prompted to enter (1)/(4)x.
    // type signifies how the replace should be made.  The options are word, char, and range.
    // prob only has one element, which is the percentage of users who had the same problem.
    public class DidYouMeanChoices
    {
        /// <summary>
        /// These are untyped ArrayLists whose entries line up by index between choices and type.
        /// </summary>
        public System.Collections.ArrayList choices, type, prob;
        public DidYouMeanChoices()
        {
            choices = new System.Collections.ArrayList();
            type = new System.Collections.ArrayList();
            prob = new System.Collections.ArrayList();
            // prob starts holding the single value 0.0, so reading element 0 works before any data
            // is set.
            prob.Add(0.0);
        }
    }
}
