/*
 * Holds one solution record: who asked it (user ID or anonymous ID), its topic, the problem and
 * LaTeX text, device and culture, an error flag, a rating, comments, whether steps were shown and
 * a count of more-steps clicks. There is no behaviour beyond the constructor, which gives each
 * property a known starting value so that fields never set can be told from set ones.
 */
using Newtonsoft.Json;
using System;

namespace ZalleTo
{
    /// <summary>
    /// Solution
    /// </summary>
    public class SyvilinSolution
    {
        // Member attributes
        public int ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        public String Subject { get; set; }
        public int TopicID { get; set; }
        public String TopicText { get; set; }
        public String ProblemText { get; set; }
        public String LatexText { get; set; }
        public String Device { get; set; }
        public String Culture { get; set; }
        public Boolean Error { get; set; }
        public Int16 Rating { get; set; }
        public String Comments { get; set; }
        public Boolean StepByStep { get; set; }
        public String AnonUserID { get; set; }
        public int MoreStepsClicks { get; set; }

        /// <summary>
        ///  the constructor definition.
        /// </summary>
        public SyvilinSolution()
        {
            // Every property starts at DataHelper's Null constant for its type (Int32Null,
            // StringNull, DateTimeNull, BooleanNull, Int16Null), so an instance built without data
            // carries those constants rather than the language defaults.
            this.ID = DataHelper.Int32Null;
            this.TimeStamp = DataHelper.DateTimeNull; 
            this.MWuserID = DataHelper.Int32Null;
            this.Subject = DataHelper.StringNull;
            this.TopicID = DataHelper.Int32Null;
            this.TopicText = DataHelper.StringNull;
            this.ProblemText = DataHelper.StringNull;
            this.LatexText = DataHelper.StringNull;
            this.Device = DataHelper.StringNull;
            this.Culture = DataHelper.StringNull;
            this.Error = DataHelper.BooleanNull;
            this.Rating = DataHelper.Int16Null;
            this.Comments = DataHelper.StringNull;
            this.StepByStep = DataHelper.BooleanNull;
            this.AnonUserID = DataHelper.StringNull;
            this.MoreStepsClicks = DataHelper.Int32Null;
        }
    }
}
