/*
 * Recognizes a mixed number written as digits then "{digits}/{digits}", for example 2{3}/{4}, and
 * emits a token whose text is the three digit runs joined by commas, here "2,3,4". A missing or
 * malformed part returns null, which leaves the input for other terminals.
 */
using System.Text;
using Irony.Parsing;

namespace Solver2._0.Parser
{
	class MixedNumberTerminal : Terminal
	{
		public MixedNumberTerminal(string name) : base(name)
		{
		}

		public override Token TryMatch(ParsingContext context, ISourceStream source)
		{
			StringBuilder builder = new StringBuilder();

			int pos = source.Location.Position;
			int end = source.Text.Length;

			//one or more digits
			if (!OneOrMoreDigits(ref pos, ref builder, end, source.Text))
			{
				return null;
			}
			
			//{
			if (source.Text.Length == pos || source.Text[pos] != '{')
			{
				return null;
			}
			builder.Append(',');
			pos++;

			//one or more digits
			if (!OneOrMoreDigits(ref pos, ref builder, end, source.Text))
			{
				return null;
			}

			//}/{
			if (source.Text.Length < pos + 3 || !source.Text.Substring(pos, 3).Equals("}/{"))
			{
				return null;
			}
			builder.Append(',');
			pos += 3;

			//one or more digits
			if (!OneOrMoreDigits(ref pos, ref builder, end, source.Text))
			{
				return null;
			}

			//}
			if (source.Text.Length == pos || source.Text[pos] != '}')
			{
				return null;
			}
			pos++;

			// Sets where the scanner resumes, just past the closing brace.
			source.PreviewPosition = pos;

			return source.CreateToken(OutputTerminal, builder.ToString());
		}

		/// <summary>
		/// Appends the digits and advances pos past them; returns false without consuming anything
		/// when pos is at the end or not on a digit.
		/// </summary>
		static bool OneOrMoreDigits(ref int pos, ref StringBuilder str, int end, string input)
		{
			if (pos == end || !IsDigit(input[pos]))
			{
				return false;
			}
			do
			{
				str.Append(input[pos]);
				pos++;
			}
			while (input.Length > pos && IsDigit(input[pos]));

			return true;
		}

		static bool IsDigit(char c)
		{
			// Only ASCII digits 0 to 9 are accepted.
			return c == '0' || c == '1' || c == '2' || c == '3' || c == '4' || c == '5' || c == '6' || c == '7' || c == '8' || c == '9';
		}
	}
}
