/*
 * Represents one topic by its numeric id and reads that topic's settings from the static
 * TopicData.Topics table on each property access. Most getters check ContainsKey and fall back to
 * an empty string, an empty collection or false. example, subjRequirement, altTopic1, altTopic2
 * and newId index the table directly, so they need an id that is present. PopulateTopicDataFile
 * generates C# source for that table from an embedded text resource: it calls InitializeHeader,
 * writes one entry per valid line, then calls CloseParenthesesTopicData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Solver.General;

namespace Solver
{
    public class Subject
    {
        /// <summary>
        /// Cache for userScreen; an empty value means it has not been loaded yet or was cleared.
        /// </summary>
        private string _userScreen = "";
        private int _subjectID;
        private bool isGraphSubj = false;
        public string prob;
        public string _actProb;
        public bool _hasSetExample;

        public string title
        {
            get
            {
                if (TopicData.Topics.ContainsKey(_subjectID))
                    return TopicData.Topics[_subjectID].practiceTest;
                return "";
            }
        }

        public string example
        {
            get
            {
                return TopicData.Topics[_subjectID].example;
            }
        }

        public string solveMethod
        {
            get
            {
                if (TopicData.Topics.ContainsKey(_subjectID))
                    return TopicData.Topics[_subjectID].solveMethod;
                return "";
            }
        }

        public string actualProblem
        {
            get { return _actProb; }
            set { _actProb = value; }
        }

        public ProductName productInfo { get; set; }

        public string userScreen
        {
            get
            {
                // The first non-empty lookup is cached and returned on later calls even if the
                // table changes; a topic whose userScreen is empty is looked up again each time,
                // and the setter overrides the table.
                if (_userScreen == "")
                {
                    if (TopicData.Topics.ContainsKey(_subjectID))
                    {
                        _userScreen = TopicData.Topics[_subjectID].userScreen;
                        return _userScreen;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return _userScreen;
                }
            }
            set { _userScreen = value; }
        }

        public Collection<string> category
        {
            get
            {
                if (TopicData.Topics.ContainsKey(_subjectID))
                {
                    return TopicData.Topics[_subjectID].category;
                }
                return new Collection<string>();
            }
        }

        public String importantKeys { get { return ""; } }

        public string subjRequirement
        {
            get
            {
                return TopicData.Topics[_subjectID].subjRequirement;
            }
        }

        public string altTopic1
        {
            get
            {
                return TopicData.Topics[_subjectID].alternateTopic1;
            }
        }

        public string altTopic2
        {
            get
            {
                return TopicData.Topics[_subjectID].alternateTopic2;
            }
        }

        public Boolean isTopic
        {
            get
            {
                return TopicData.Topics.ContainsKey(_subjectID) ? true : false;
            }
        }

        public String chapter { get { return ""; } }

        public int id
        {
            get { return _subjectID; }
            set { _subjectID = value; }
        }

        public int newId
        {
            get { return TopicData.Topics[_subjectID].newid; }
        }

        public String keyword
        {
            get
            {
                if (TopicData.Topics.ContainsKey(_subjectID))
                    return TopicData.Topics[_subjectID].keyword;
                else
                    return "";
            }
        }

        public Boolean isEvaluate
        {
            get
            {
                // Compares the decimal text of the id, which amounts to checking that it is 25,
                // 202, 222, 402 or 404.
                var sid = Convert.ToString(id);
                if (sid == "25" || sid == "202" || sid == "222" || sid == "402" || sid == "404")
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean isSolveEquation
        {
            get
            {
                // Requires an exact match on the method string; for an unknown id solveMethod is
                // empty, so the result is false.
                if (solveMethod == "solve")
                {
                    return true;
                }
                return false;
            }
        }

        public Boolean isCommentedTopic
        {
            get
            {
                // True exactly when the id is missing from the table, the inverse of isTopic; the
                // isCommentedTopic field of TopicDataInfo is not read.
                var sid = false;
                if (!TopicData.Topics.ContainsKey(_subjectID))
                {
                    sid = true;
                }
                return sid;
            }
        }

        public string subjectList
        {
            get
            {
                if (TopicData.Topics.ContainsKey(_subjectID))
                    return TopicData.Topics[_subjectID].subjectList;
                return "";
            }
        }

        public Boolean needsNthTerm
        {
            get
            {
                // Matches "first_nth" anywhere in the method string; an unknown id gives an empty
                // string and so false.
                if (solveMethod.IndexOf("first_nth") >= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public ArrayList definition(string word)
        {
            // The list always starts with the word itself; only "domain" adds further phrases.
            var formulas = new ArrayList();
            formulas.Add(word);
            if (word == "domain")
            {
                formulas.Add("values that make denominator zero");
                formulas.Add("values that make undefined");
            }
            return formulas;
        }

        public String toFind { get; set; }

        /// <summary>
        /// Writes the generated file up to the opening of the Topics initializer;
        /// CloseParenthesesTopicData writes the matching closing lines, so the two calls must
        /// bracket the entries.
        /// </summary>
        private void InitializeHeader(StreamWriter osw)
        {
            osw.WriteLine("using System;");
            osw.WriteLine("using System.Collections.Generic;");
            osw.WriteLine("using System.Linq;");
            osw.WriteLine("using System.Text;\n");
            osw.WriteLine("namespace Solver.General");
            osw.WriteLine("{");
            osw.WriteLine("\tpublic static class TopicData");
            osw.WriteLine("\t{");
            osw.WriteLine("\t\tpublic static SortedDictionary<int, TopicDataInfo> Topics = new SortedDictionary<int, TopicDataInfo>");
            osw.WriteLine("\t\t{");
        }

        private void CloseParenthesesTopicData(StreamWriter osw)
        {
            osw.WriteLine("\t\t};");
            osw.WriteLine("\t}");
            osw.WriteLine("}");
        }

        public void PopulateTopicDataFile()
        {
            var filePath = "C:\\Users\\" + Environment.UserName + "\\Desktop\\Galmevex\\Syvilin2.0\\Syvilin2.0\\Solver\\General\\TopicData.cs";
            // The target file is deleted and then opened for appending, so each run writes a fresh
            // file instead of extending the old one.
            File.Delete(filePath);
            var osw = File.AppendText(filePath);
            InitializeHeader(osw);
            var inputStream = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Solver.Data.TopicData.txt"));
            do
            {
                var currStr = inputStream.ReadLine();
                // Fields are separated by ";;", which becomes '?' so that a single-character split
                // works; any literal '?' in the data therefore also acts as a separator.
                var split = currStr.Replace(";;", "?").Split('?');
                // Only lines that do not start with "//" and have exactly ten fields become
                // entries; all others are skipped.
                if (!split[0].StartsWith("//") & split.Length == 10)
                {
                    // The first field is both the dictionary key and the TopicDataInfo id; fields
                    // two to ten fill the constructor's string parameters in order, from method to
                    // subjects, each wrapped in quotes as written.
                    var line = "\t\t\t{" +
                                split[0] + ", new TopicDataInfo(" +
                                split[0] + ", \"" +
                                split[1] + "\", \"" +
                                split[2] + "\", \"" +
                                split[3] + "\", \"" +
                                split[4] + "\", \"" +
                                split[5] + "\", \"" +
                                split[6] + "\", \"" +
                                split[7] + "\", \"" +
                                split[8] + "\", \"" +
                                split[9] + "\")}";
                    // A comma follows an entry whenever more input remains, so the final entry
                    // ends without one when the last line is valid.
                    line += inputStream.Peek() >= 0 ? "," : "";
                    osw.WriteLine(line);
                }
            }
            while (inputStream.Peek() >= 0);
            CloseParenthesesTopicData(osw);
            osw.Close();
        }

        internal static void Initialize()
        {
        }

        public Subject(string id)
        {
            // Convert.ToInt16 limits ids to the Int16 range and throws for non-numeric text; only
            // this overload fills the shared example table when it is empty.
            _subjectID = Convert.ToInt16(id);
            productInfo = new ProductName();
            if (Variables.GExample.Count == 0)
            {
                Example.Init();
            }
            Initialize();
        }

        public Subject(int id)
        {
            _subjectID = id;
            productInfo = new ProductName();
            Initialize();
        }

        public Subject(string id, bool isGraph)
        {
            _subjectID = Convert.ToInt16(id);
            isGraphSubj = isGraph;
            productInfo = new ProductName();
            Initialize();
        }

        public Subject(string id, bool isGraph, ProductName productInfo)
        {
            // int.Parse accepts the full Int32 range here, unlike the other string overloads.
            _subjectID = int.Parse(id);
            isGraphSubj = isGraph;
            this.productInfo = productInfo;
            Initialize();
        }

        public static Boolean CheckStepByStep(string ids)
        {
            // Parses with the same Int16 limit as the constructors and returns true for the six
            // listed ids only.
            var sid = Convert.ToInt16(ids);
            return ((sid == 1) || (sid == 2) || (sid == 395) || (sid == 78) || (sid == 41) || (sid == 1077));
        }

        /// <summary>
        /// Leaves the id at 0 and productInfo null.
        /// </summary>
        public Subject()
        {
            Initialize();
        }
    }
}
