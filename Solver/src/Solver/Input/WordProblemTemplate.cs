using System.Collections.Generic;
using System.Linq;
using Solver.Solver2;
using Solver.Solver2.Explanations;

namespace Solver.Input
{
    /// <summary>
    /// A stored word-problem template (WordProblem, data WordProblems.txt: key,pattern,
    /// instructions,topics) that a typed word problem matches: it turns the problem into solver
    /// input and names the topics (ids separated by spaces or ';') that fit it.
    /// </summary>
    internal class WordProblemTemplate
    {
        private readonly List<int> topics = new List<int>();

        private WordProblemTemplate(string topicIds)
        {
            foreach (string id in topicIds.Split(' ', ';'))
            {
                int topic;
                if (int.TryParse(id, out topic))
                    topics.Add(topic);
            }
        }

        /// <summary>The template the problem's text matches, or null when none does.</summary>
        public static WordProblemTemplate GetTemplate(Explanation problem)
        {
            WordProblem.InitializeWordProblems();
            string text = problem.ToString();
            if (!WordProblem.CheckWordProblem(text))
                return null;
            return new WordProblemTemplate(WordProblem.GetWordProblemInstructions(text)[1]);
        }

        /// <summary>Without a template the translation is the problem's math, each piece in solver format, comma separated.</summary>
        public static string GetDefaultTranslation(Explanation problem)
        {
            return string.Join(",", problem.objects.OfType<ISolverable>().Select(math => math.ToSolverFormat()));
        }

        /// <summary>The template's instructions with the problem's numbers put in, e.g. "add 3 and 4" gives "3+4".</summary>
        public string Translate(Explanation problem)
        {
            return WordProblem.GetWordProblemInstructions(problem.ToString())[0];
        }

        public bool AllowTopic(int topicId)
        {
            return topics.Contains(topicId);
        }
    }
}
