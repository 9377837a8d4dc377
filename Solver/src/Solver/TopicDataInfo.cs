/*
 * Holds the settings of one topic. The constructor copies its string arguments, looks up the
 * practice-test title in Variables.GExampleTitle by newId, and splits the comma-separated
 * categories into the category collection. The constructor does not set id or isCommentedTopic.
 */
using System;
using System.Collections.ObjectModel;
using Solver.General;

namespace Solver
{
    public class TopicDataInfo
    {
        public int newid;
        public String id;
        public String solveMethod;
        public Collection<string> category = new Collection<string>();
        public Boolean isCommentedTopic;
        public string userScreen;
        public string practiceTest;
        public string subjRequirement;
        public string example;
        public string alternateTopic1;
        public string alternateTopic2;
        public string keyword;
        public string subjectList;

        public TopicDataInfo(int newId, string method, string subjReq, string user, string ex, string categories, string altTopic1, string altTopic2, string key, string subjects)
        {
            newid = newId;
            solveMethod = method;
            subjRequirement = subjReq;
            userScreen = user;
            example = ex;
            alternateTopic1 = altTopic1;
            alternateTopic2 = altTopic2;
            keyword = key;
            subjectList = subjects;

            // The title is read only here, so GExampleTitle must be filled before construction; a
            // missing key leaves the title empty.
            if (Variables.GExampleTitle.ContainsKey(newId))
            {
                practiceTest = Variables.GExampleTitle[newId];
            }
            else
            {
                practiceTest = "";
            }

            // "a,b" yields two entries, and an empty string yields one empty entry because
            // String.Split returns the whole input.
            var splits = categories.Split(',');
            foreach (var split in splits)
            {
                category.Add(split);
            }
        }

        public TopicDataInfo()
        {
        }
    }
}
