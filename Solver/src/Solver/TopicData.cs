/*
 * Holds the descriptive settings of one topic as public mutable fields, with no logic. Only
 * category is initialized, to an empty collection, so the string fields start as null.
 */
using System.Collections.ObjectModel;

namespace Solver
{
    public class TopicData
    {
        public TopicData()
        {
        }
        public int newid;
        public string id;
        public string solveMethod;
        public bool isCommentedTopic;
        public string userScreen;
        public string practiceTest;
        public string subjRequirement;
        public string example;
        public string alternateTopic1;
        public string alternateTopic2;
        public string keyword;
        public string subjectList;
        public Collection<string> category = new Collection<string>();
    }
}
