/*
 * Built as a union of the inner expression and a constant "eps" node, so it inherits the union's
 * table building. The inner node is kept only so ToString can print "x?".
 */
using Ocr;

namespace Ocr.RegEx
{
    public class OptionalRegularExpression : UnionRegularExpression
    {
        private readonly RegularExpressionNode _re;
        public OptionalRegularExpression(RegularExpressionNode re) : base(new RegularExpressionNode[]
        { re, new ConstantRegularExpression("eps") })
        {
            _re = re;
        }

        public override string ToString()
        {
            return _re.GroupString() + "?";
        }        
    }
}
