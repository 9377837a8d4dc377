/*
 * Recognises word problems by reducing the input to a template and looking it up in the shared
 * Variables.GWordProb table, then fills that entry's instructions with the user's own words.
 * InitializeWordProblems loads the table once from an embedded resource. CheckWordProblem triggers
 * that load, but GetWordProblemInstructions reads the table without loading it, so it depends on
 * an earlier check. Input without a space is never treated as a word problem.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Solver.General;

namespace Solver.Input
{
    public static class WordProblem
    {
        internal static bool CheckWordProblem(string userProb)
        {
            bool retValue = false;

            if (userProb.Contains(" "))
            {
                InitializeWordProblems();
                string template = CreateTemplate(userProb);

                if (Variables.GWordProb.ContainsKey(template))
                {
                    retValue = true;
                }
            }

            return retValue;
        }

        internal static string[] GetWordProblemInstructions(string prob)
        {
            // Stays as two nulls when the input has no space or its template is not in the table.
            string[] returnValue = new string[2];

            if (prob.Contains(" "))
            {
                string template = CreateTemplate(prob);

                if (Variables.GWordProb.ContainsKey(template))
                {
                    // Matches placeholder tokens in the stored pattern: a capital N followed by a
                    // digit 1-9 or a dot, such as N1.
                    Regex pattern = new Regex("[N][1-9\\.]");
                    string[] problemArray = prob.Split(' ');
                    string[] instructionsArray = Variables.GWordProb[template][0].Split(' ');
                    string instructions = Variables.GWordProb[template][1];

                    // Placeholders are positional: the word at the same space-separated index of
                    // the user's problem replaces that placeholder everywhere in the instructions,
                    // so the problem needs at least as many words as the stored pattern.
                    for (int cnt = 0; cnt < Enumerable.Count(instructionsArray); cnt++)
                    {
                        string instruction = instructionsArray[cnt];

                        if (pattern.IsMatch(instruction))
                        {
                            instructions = instructions.Replace(instruction, problemArray[cnt]);
                        }
                    }

                    returnValue = new string[2] { instructions, Variables.GWordProb[template][2] };
                }
            }

            return returnValue;
        }

        private static string CreateTemplate(string ins)
        {
            string template = ins;

            // Replacement runs on the original case before lowering, so 'sin 30' becomes 'T 30'
            // and then 't 30'. An upper-case 'Sin' is not replaced and is only lowered.
            template = template.Replace("tan", "T").Replace("sin", "T").Replace("cos", "T").Replace("cot", "T").Replace("sec", "T").Replace("csc", "T").Replace("log", "L").Replace("ln", "L");
            template = template.ToLower();

            Regex numberPattern = new Regex("[0-9\\.]+");
            // Number runs become a capital N after lowering, so 'find sin 30' yields the key 'find
            // t N'.
            template = numberPattern.Replace(template, "N");

            return template;
        }

        public static void InitializeWordProblems()
        {
            // Loads only while the table is empty, so repeated calls do nothing more, and a
            // missing resource leaves the table empty.
            if (Variables.GWordProb.Count == 0)
            {
                var assembly = Assembly.GetExecutingAssembly();
                var resourceName = "Solver.Data.WordProblems.txt";

                var stream = assembly.GetManifestResourceStream(resourceName);
                if (stream != null)
                {
                    StreamReader reader = new StreamReader(stream);

                    do
                    {
                        string line = reader.ReadLine();
                        if (line != null)
                        {
                            // Each line needs at least four comma-separated fields and no commas
                            // inside them: the template key, the spaced pattern whose N tokens
                            // mark positions, the instruction text, and the value returned second
                            // by GetWordProblemInstructions.
                            string[] elements = line.Split(',');
                            string[] info = new string[3] { elements[1], elements[2], elements[3] };

                            Variables.GWordProb.Add(elements[0], info);
                        }
                    }
                    while (reader.Peek() >= 0);
                }
            }
        }
    }
}
