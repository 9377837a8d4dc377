/*
 * Holds the fields of an aligned problem as a plain data object; the constructor creates the three
 * lists empty, while the integer and string fields stay zero and null until a caller sets them.
 */
using Solver.Core;

namespace Solver.BasicMath
{
    class AlignedProb
    {
        public System.Collections.ArrayList Top;
        public System.Collections.ArrayList Bot;
        public System.Collections.ArrayList Carry;
        public int Add1Dec;
        public int Add2Dec;
        public int Add1Whole;
        public int Add2Whole;
        public string Add1;
        public string Add2;
        public int MaxDec;
        public int DecimalInt;
        public AlignedProb()
        {
            Top = new System.Collections.ArrayList();
            Bot = new System.Collections.ArrayList();
            Carry = new System.Collections.ArrayList();
            
        }
    }
}
