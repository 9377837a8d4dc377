/*
 * Strips a set marker, parses the rest as a list, and simplifies each item as a polynomial in
 * turn, merging every item's steps into one StepHolder whose start and end text show the items
 * around the one being worked on.
 */
using System;
using Solver.Core;
using Solver.Input;

namespace Solver.Lists
{
    class ListOper
    {
        protected ListStr ListTxt;
        protected readonly ProblemInfo ProbInfo = new ProblemInfo();
        public ListOper(string str, ProblemInfo probInfo)
        {
            ProbInfo = probInfo;
            ListTxt = new ListStr(str.Replace("<Z>SET,", "").Replace("<z>",""));
        }
        public StepHolder Simplify()
        {
            StepHolder sh = new StepHolder();
            int index = 0;
            string sProcessed = "";
            foreach (string item in ListTxt.ItemsStr)
            {
                sh.endPoly = ",";
                // Collects the items after the current one; for items a,b,c at index 0 this gives
                // ",b,c", and at the last index it gives "".
                for (int i = index + 1; i < ListTxt.ItemsStr.Count; i++)
                {
                    sh.endPoly += ListTxt.ItemsStr[i] + ",";
                }

                sh.endPoly = sh.endPoly.TrimEnd(',');
                
                sh.startPoly = sProcessed;
                var ho = new PolyOper(item, ProbInfo).simplify(false);

                // An empty last means the item produced no steps, so the item itself is carried
                // forward unchanged.
                if (ho.last != "")
                {
                    sh.merge(ho);
                    sProcessed += ho.last + ",";
                }

                else { sProcessed += item + ","; }
           
            index++;
            }
            // Stores the final simplified text, so later reads of ListTxt see the simplified
            // items.
            if (sh.last != "") ListTxt = new ListStr(sh.last);
            return sh;
            
        }
     
    }
}
