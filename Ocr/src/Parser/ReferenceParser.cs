/*
 * Stands in for a parser that is looked up by key at parse time, so a rule can refer to itself or
 * to a rule registered later. The registry is static, so there is one table per token type T,
 * shared by all references.
 */
using System.Collections.Generic;

namespace Ocr.Parser
{
    public class ReferenceParser<T> : Parser<T>
    {
        string _reference;
        static Dictionary<string, Parser<T>> _referenceDictionary = new Dictionary<string, Parser<T>>();

        public ReferenceParser(string reference)
        {
            _reference = reference;
        }

        public static void Register(Parser<T> p, string r = null)
        {
            if (r == null)
                r = p.Name;
            // Dictionary.Add throws when the key is null or already registered.
            _referenceDictionary.Add(r, p);
        }

        public override ParserResult<T> Parse(ParserInput<T> input)
        {
            // Throws KeyNotFoundException if nothing was registered under the key by parse time.
            return _referenceDictionary[_reference].Parse(input);
        }

        public override string ToString()
        {
            if (_referenceDictionary.TryGetValue(_reference, out Parser<T> p))
                return p.ToString();
            return "ref:" + _reference;
        }

        public override string NameOrToString()
        {
            if (_referenceDictionary.TryGetValue(_reference, out Parser<T> p))
                return p.NameOrToString();
            return "ref:" + _reference;
        }
    }
}
