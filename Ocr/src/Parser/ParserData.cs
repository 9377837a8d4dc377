/*
 * Holds the result types, the syntax-tree node and the input cursor shared by every parser. A
 * success carries the advanced cursor and an AST that may be null. End of stream is a subclass of
 * ErrorParserResult, so a check with "is ErrorParserResult" catches both kinds of failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.Parser
{
    /// <summary>
    /// Base result type for parser actions
    /// </summary>
    public abstract class ParserResult<T>
    {
    }

    public class GoodParserResult<T> : ParserResult<T>
    {
        public GoodParserResult(ParserInput<T> input, AstNode ast)
        {
            Input = input;
            Ast = ast;
        }

        public ParserInput<T> Input;
        public AstNode Ast;
    }

    /// <summary>
    /// Type for defining nodes in a syntax tree
    /// </summary>
    public class AstNode
    {
        public string Value;
        public List<AstNode> Children;
        /// <summary>
        /// Index of the alternative that won, set by ChoiceParser; it is zero otherwise.
        /// </summary>
        public int Choice;

        public AstNode(string value, List<AstNode> children = null, int choice = 0)
        {
            Value = value;
            Children = children;
            Choice = choice;
        }

        public void Add(AstNode n)
        {
            // Null children, such as those from an unmatched option or an empty repetition, are
            // skipped. The list is created on first use.
            if (n != null)
            {
                if (Children == null)
                    Children = new List<AstNode>();
                Children.Add(n);
            }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class ErrorParserResult<T> : ParserResult<T>
    {
    }

    public class ErrorEndOfStreamParserResult<T> : ErrorParserResult<T>
    {
    }

    /// <summary>
    /// Helper class to hold generic input
    /// </summary>
    public class ParserInput<T>
    {
        private List<T> _TokenList;
        int _pos;

        public ParserInput(List<T> tokenList, int pos = 0)
        {
            _TokenList = tokenList;
            _pos = pos;
        }

        /// <summary>
        /// Returns a new cursor over the same list instead of moving this one. Earlier cursors
        /// therefore stay valid for backtracking, and a parse that consumes a token always returns
        /// a different object.
        /// </summary>
        public ParserInput<T> Increment()
        {
            return new ParserInput<T>(_TokenList, _pos + 1);
        }

        public bool HasNext()
        {
            return _pos < _TokenList.Count;
        }

        public T Peek()
        {
            return _TokenList[_pos];
        }

        public override string ToString()
        {
            if (HasNext()) return string.Join(" ", _TokenList.Skip(_pos));
            return "<empty>";
        }

        /// <summary>
        /// Searches the tokens from the start through the current one inclusive. At position 2 of 5
        /// tokens it checks indices 0 to 2; past the end it clamps to the whole list.
        /// </summary>
        public bool HistoryHas(T s)
        {
            return _TokenList.GetRange(0, Math.Min(_pos + 1, _TokenList.Count)).Contains(s);
        }
    }
}
