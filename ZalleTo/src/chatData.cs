/*
 * A plain bag of chat message fields: the content, flags for who wrote it and how to show it, the
 * math input and topic it refers to, and solution details.
 */
using System;

namespace ZalleTo
{
    public class chatData
    {
        public string content { get; set; }
        public bool user { get; set; }
        public string mathML { get; set; }
        public bool isMathML { get; set; }
        public string asciiText { get; set; }
        public string topicText { get; set; }
        public string topicId { get; set; }
        public string graphInput { get; set; }
        public bool scrollTo { get; set; }
        public bool isHistory { get; set; }
        public int numTopics { get; set; }
        public bool hasSubscription { get; set; }
        /// <summary>
        /// A double, the same type Globals.UnixTicks returns.
        /// </summary>
        public Double timeStamp { get; set; }
        public long solutionId { get; set; }
        public bool error { get; set; }
    }
}
