/*
 * Defines an internally constructed type whose only method walks an input string one character at
 * a time.
 */
namespace Solver
{
    public class FindSubjectData
    {

        internal FindSubjectData()
        {
        }

        void setProperties(string probIn) {
            for (int i=0; i<probIn.Length;i++) {
                var barNumber = probIn.Substring(i, 1);
            }
        }
    }
}
