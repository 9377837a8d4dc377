using System.Collections.Generic;

namespace Solver.General
{
    public static partial class TopicOrder
    {
        /// <summary>
        /// Maps a stage name to its patterns, each pattern keyed to a Topic. Keys are regex sources
        /// matched against the sentence; "and_split" and "to_be" share a pattern but belong to
        /// different stages, so a sentence starting "X is" matches in both.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, string>> Ordering = new Dictionary<string, Dictionary<string, string>>
        {
            ["and"] = new Dictionary<string, string>
                    {
                    {@"\w+(?:[ ]\w+)*[ ]and[ ]+\w+(?:[ ]\w+)*", Topic.And }, 
                    },
            ["and_split"] = new Dictionary<string, string>/* This is the bullcrap required to split up multi-token WHO statements. Both of the 
                     * form: WHO is John and Mike, and WHO is John and Mike are. Splits to just John and Mike. */
                    {
                        {@"^(?:\w+)[ ]is", Topic.WhoIs }        //WHO is John and Mike. Discard WH0 is.
                    },

            ["to_be"] = new Dictionary<string, string>
                    {
                        {@"^(?:\w+)[ ]is", Topic.WhoIs }        //WHO is John and Mike. Parse as WHO.
                    },

                //SPLIT stages

                //Operators
                ["vtwo"] = new Dictionary<string, string>
                    {
                        {@"^(?:\w+)[ ]are", Topic.WhoIs }        //WHO are John and Mike. Parse as WHO.
                    },
    };

        /// <summary>The topic names the ordering patterns map to.</summary>
        private static class Topic
        {
            public const string And = nameof(And), WhoIs = nameof(WhoIs);
        }
    }
}
