/*
 * Plain data for one chemical element; the atomic mass is kept as text.
 */
namespace ZalleTo
{
    public class ChemElement
    {
        public int atomicNumber { get; set; }
        public string symbol { get; set; }
        public string name { get; set; }
        public string atomicMass { get; set; }
    }

}
