/*
 * Finds glossary terms in a sentence using a character trie that compares letters without regard
 * to case, by upper-casing them under the construction culture. The public constructor adds every
 * inflection of every entry. Each level keeps the entries whose phrase ends on a character there,
 * plus child tries for longer phrases. MatchAt takes candidate ends from GetMatchesAt, longest
 * first, and accepts the first one that falls on word boundaries.
 */
using System.Collections.Generic;
using System;
using System.Globalization;

namespace Solver.Solver2.Explanations
{
    class GlossaryTrie
    {
        private readonly CultureInfo _culture;
        /// <summary>
        /// Entries whose phrase ends with this character at this depth.
        /// </summary>
        private readonly Dictionary<char, GlossaryEntry> _keys = new Dictionary<char, GlossaryEntry>();
        private readonly Dictionary<char, GlossaryTrie> _suffixes = new Dictionary<char, GlossaryTrie>();


        public GlossaryTrie(IEnumerable<GlossaryEntry> entries, CultureInfo culture)
        {
            _culture = culture;
            foreach (var entry in entries)
            {
                foreach (var phrase in entry.GetInflections())
                {
                    Add(phrase, entry);
                }
            }
        }

        private GlossaryTrie(CultureInfo culture)
        {
            _culture = culture;
        }

        public int MatchAt(string sentence, int start, out GlossaryEntry glossaryEntry)
        {
            // A letter just before start means the match would begin inside a word.
            if (start != 0 && char.IsLetter(sentence[start - 1]))
            {
                glossaryEntry = null;
                return -1;
            }

            // For entry root, the sentence "square roots." at start 7 gives the candidate roots
            // ending at 12, before the period, so 12 is returned. For "rooted", the only
            // candidate, root, is followed by a letter, so -1 is returned.
            foreach (var pair in GetMatchesAt(sentence, start))
            {
                var end = pair.Item1;
                var entry = pair.Item2;
                if (end >= sentence.Length || !char.IsLetter(sentence[end]))
                {
                    glossaryEntry = entry;
                    return end;
                }
            }
            glossaryEntry = null;
            return -1;
        }

        private void Add(string phrase, GlossaryEntry entry)
        {
            if (string.IsNullOrEmpty(phrase)) return;
            var key = char.ToUpper(phrase[0], _culture);
            if (phrase.Length == 1)
            {
                // The last entry added for the same phrase wins.
                _keys[key] = entry;
            }
            else
            {
                var suffix = phrase.Substring(1);
                GlossaryTrie trie;
                if (!_suffixes.TryGetValue(key, out trie))
                {
                    trie = new GlossaryTrie(_culture);
                    _suffixes[key] = trie;
                }
                trie.Add(suffix, entry);
            }
        }

        private IEnumerable<Tuple<int, GlossaryEntry>> GetMatchesAt(string sentence, int start)
        {
            if (sentence == null || start >= sentence.Length) yield break;
            char key = char.ToUpper(sentence[start], _culture);
            GlossaryTrie suffix;
            if (_suffixes.TryGetValue(key, out suffix))
            {
                // Recursing before checking _keys yields longer matches before the one ending
                // here. Each end is the exclusive index after the last matched character.
                foreach (var pair in suffix.GetMatchesAt(sentence, start + 1))
                {
                    yield return pair;
                }
            }
            GlossaryEntry entry;
            if (_keys.TryGetValue(key, out entry))
            {
                yield return Tuple.Create(start + 1, entry);
            }
        }

    }
}
