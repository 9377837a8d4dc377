/*
 * Pairs a glossary term with its explanation and gives it the value equality, ordering, HTML
 * rendering and translation the glossary uses; its inflections are the phrases that GlossaryTrie
 * indexes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Solver.Solver2.Explanations
{
    public class GlossaryEntry : IComparable
    {
        public string Term { get; private set; }
        public Explanation Definition { get; private set; }
        public int Id { get; set; }

        public GlossaryEntry(string term, Explanation definition, int id = -1)
        {
            Term = term;
            Definition = definition;
            Id = id;
        }

        /// <summary>
        /// Id plays no part in equality or hashing, so entries that differ only in Id compare
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {

            var other = obj as GlossaryEntry;

            if (other == null)
            {

                return false;
            }

            return other.Term.Equals(Term) && other.Definition.Equals(Definition);
        }

        public override int GetHashCode()
        {
            return Term.GetHashCode()+Definition.GetHashCode();
        }

        public override string ToString()
        {
            return Term + ":" + Definition;
        }

        /// <summary>
        /// Sorts by Term alone, using culture-sensitive string.CompareTo. A null or non-entry
        /// argument returns -1, so this entry sorts before it.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as GlossaryEntry;
            if (other == null)
            {
                return -1;
            }
            else
            {
                return Term.CompareTo(other.Term);
            }
        }
        
        public string ToDisplayHTML(CultureInfo ci=null)
        {
            ci = ci??CultureInfo.InvariantCulture;
            return "<span><span style='font-weight:bold;font-size:13;'>" + Term + "</span><br/>" + Definition.ToHTML(ci, true)+"</span>";
        }

        public string GetTranslatedTerm(string culture)
        {
            var language = new Input.Language();
            // Only the exact names "en" and "en-US" skip translation; other English culture names
            // go through the translator. A null culture throws here.
            if (culture.Equals("en")||culture.Equals("en-US"))
            {
                return Term;
            }
            else
            {
                return language.TranslateFormattedString(Term, culture, false);
            }
        }

        public string GetTranslatedDefinition(string culture)
        {
            // An unknown culture name makes the CultureInfo constructor throw.
            return Definition.ToHTML(new CultureInfo(culture), true);
        }

        public IEnumerable<string> GetInflections()
        {
            // Yields only the bare term and the term with "s" appended, for example root and
            // roots.
            yield return Term;
            yield return Term + "s";
        }
    }
}
