/*
 * Plain data shapes with no behaviour beyond two constructors: groups of string, number, date and
 * enum properties for sign-in, anonymous users, topics and solving, saved problems and solutions,
 * examples, feedback, settings and purchases. APIResult pairs a status code with an optional
 * message, message id and data string, and the types whose names end in ResultData hold lists,
 * counts and solution text. dymData alone uses public fields instead of properties.
 * refreshProblemsData and deleteAccountData have no access modifier, so only code in the same
 * assembly can use them.
 */
using System;
using System.Collections.Generic;

namespace ZalleTo
{
    public class APIResult
    {
        public APIResultCode status { get; set; }
        public string data { get; set; }
        public MessageId messageId { get; set; }
        public string message { get; set; }

        /// <summary>
        /// Only the status is required; omitted arguments leave message and data as empty strings
        /// and messageId as MessageId.NotSet, so new APIResult(code) yields non-null strings.
        /// Because this constructor is declared, the class has no parameterless one.
        /// </summary>
        public APIResult(APIResultCode _status, string _message = "", MessageId _messageId = MessageId.NotSet, string _data = "")
        {
            this.status = _status;
            this.message = _message;
            this.messageId = _messageId;
            this.data = _data;
        }
    }

    public class anonymousUserRequestData
    {
        public string userId { get; set; }
        public string culture { get; set; }
        public string incomingCulture { get; set; }
        public string device { get; set; }
        public string sourcePath { get; set; }
    }

    public class signInUpData
    {
        public string email { get; set; }
        public string password { get; set; }
        public string device { get; set; }
        public string subSource { get; set; }
        public string subType { get; set; }
        public string subEndDate { get; set; }
        public string subId { get; set; }
        public string anonUserId { get; set; }

        /// <summary>
        /// Declaring this constructor removes the implicit parameterless one, so every instance
        /// starts with email, password and device supplied, while the subscription fields and
        /// anonUserId stay null until set.
        /// </summary>
        public signInUpData(string _email, string _password, string _device)
        {
            email = _email;
            password = _password;
            device = _device;
        }
    }

    /// <summary>
    /// Every field here is a string, including verified, timezone and updated_time, so any
    /// conversion to a bool, number or date is left to the code that reads them.
    /// </summary>
    public class authFBData
    {
        public string id { get; set; }
        public string first_name { get; set; }
        public string gender { get; set; }
        public string last_name { get; set; }
        public string link { get; set; }
        public string locale { get; set; }
        public string name { get; set; }
        public string timezone { get; set; }
        public string updated_time { get; set; }
        public string verified { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// Unlike signInUpData it has no constructor, so every field, fbid included, starts null.
    /// </summary>
    public class signInFBData
    {
        public string fbid { get; set; }
        public string email { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string device { get; set; }
        public string subSource { get; set; }
        public string subType { get; set; }
        public string subEndDate { get; set; }
        public string subId { get; set; }
        public string anonUserId { get; set; }
    }

    public class forgotPasswordData
    {
        public string email { get; set; }
    }

    public class getTopicsData
    {
        public string subject { get; set; }
        public string mathML { get; set; }
        public string asciiText { get; set; }
    }
    
    public class chatHistoryData
    {
        public string mathML { get; set; }
        public string asciiText { get; set; }
        public string topicText { get; set; }
        public string topicId { get; set; }
    }

    public class editorData
    {
        public string asciiText { get; set; }
        public string mathML { get; set; }
    }

    /// <summary>
    /// These are fields, not properties, so code that reflects over properties alone will not see
    /// asciimath or html.
    /// </summary>
    public class dymData
    {
        public string asciimath;
        public string html;
    }

    public class solveData
    {
        public string subject { get; set; }
        public string mathML { get; set; }
        public string asciiText { get; set; }
        public string topicId { get; set; }
        public string topicText { get; set; }
        public bool noSave { get; set; }
        public string version { get; set; }
    }

    public class solveResultData
    {
        /// <summary>
        /// solutionid is a long here and in uploadOCRImageData and solutionFeedbackData, but
        /// loadSolutionData holds an int and clickMoreStepsData a string, so moving an id between
        /// them needs a conversion that fits its range.
        /// </summary>
        public long solutionid { get; set; }
        public string solutionhtml { get; set; }
        public string graphinput { get; set; }
        public string answer { get; set; }
        /// <summary>
        /// solutionSteps is null, not empty, until something assigns it.
        /// </summary>
        public string[] solutionSteps { get; set; }
        public bool error { get; set; }
    }

    public class RefreshSubscriptionData
    {
        /// <summary>
        /// userId is an int here but a string in anonymousUserRequestData, updateEmailSettingsData
        /// and clickMoreStepsData.
        /// </summary>
        public int userId { get; set; }
        public string subscriptionId { get; set; }
        public SubscriptionSources subscriptionSource { get; set; }
        public SubscriptionTypes subscriptionType { get; set; }
        /// <summary>
        /// An unset DateTime is DateTime.MinValue, year 1, which DataHelper.IsNull(DateTime)
        /// reports as null because it lies before the Unix epoch.
        /// </summary>
        public DateTime subscriptionEndDate { get; set; }
    }

    public class uploadOCRImageData
    {
        public string filename { get; set; }
        public long solutionid { get; set; }
        public string capturetext { get; set; }
        public string cameradetails { get; set; }
    }

    public class saveProblemData
    {
        public string subject { get; set; }
        public int topicid { get; set; }
        public string topictext { get; set; }
        public string inputtext { get; set; }
        public string presentationmathml { get; set; }
    }

    public class getGlossaryDefinitionData
    {
        public int index { get; set; }
    }

    public class solutionFeedbackData
    {
        public long solutionid { get; set; }
        public short rating { get; set; }
        public string comments { get; set; }
    }

    public class expandExampleNodeData
    {
        public string value { get; set; }
        public string text { get; set; }
        public string english { get; set; }
        public string category { get; set; }
    }

    public class generateExampleData
    {
        public string subject { get; set; }
        public string topicid { get; set; }
    }

    /// <summary>
    /// pagesize is a short, so one page can ask for at most 32767 items, while pageindex and
    /// folderid are plain ints.
    /// </summary>
    class refreshProblemsData
    {
        public int folderid { get; set; }
        public int pageindex { get; set; }
        public short pagesize { get; set; }
    }

    /// <summary>
    /// items is null, not empty, until assigned, and each row is a bare string array with no named
    /// columns.
    /// </summary>
    public class refreshProblemsResultData
    {
        public string headerhtml { get; set; }
        public List<string[]> items { get; set; }
        public int count { get; set; }
    }

    public class loadProblemData
    {
        public int problemid { get; set; }
    }

    public class updateMathSettingsData
    {
        /// <summary>
        /// These short values mirror MWstepDetail, MWexampleDifficulty and MWroundVar in
        /// SyvilinUserLocal.
        /// </summary>
        public short stepdetail { get; set; }
        public short exampledifficulty { get; set; }
        public short roundvar { get; set; }
    }

    public class updateEmailSettingsData
    {
        public string userid { get; set; }
        public string email { get; set; }
        public string password { get; set; }
    }

    public class updatePasswordSettingsData
    {
        public string userid { get; set; }
        public string password { get; set; }
        public string newpassword { get; set; }
        public string newpasswordcheck { get; set; }
    }

    public class updateGeneralSettingsData
    {
        public string firstname { get; set; }
        public string lastname { get; set; }
    }

    class deleteAccountData
    {
        public string password { get; set; }
    }

    public class refreshSolutionsData
    {
        public int pageindex { get; set; }
        public short pagesize { get; set; }
    }

    public class refreshSolutionsResultData
    {
        public List<string[]> items { get; set; }
        public int count { get; set; }
    }

    public class loadSolutionData
    {
        public int solutionid { get; set; }
    }

    public class clickMoreStepsData
    {
        public string userId { get; set; }
        public string solutionId { get; set; }
    }

    public class openGraphData
    {
        public string mathMl { get; set; }
        public string graphInput { get; set; }
    }

    /// <summary>
    /// Both DateTime fields default to DateTime.MinValue when unset, which DataHelper.IsNull treats
    /// as null; orderamount is a decimal, so amounts keep exact decimal digits.
    /// </summary>
    public class updatePurchaseData
    {
        public SubscriptionSources subscriptionsource { get; set; }
        public SubscriptionTypes subscriptiontype { get; set; }
        public string subscriptionid { get; set; }
        public DateTime subscriptionenddate { get; set; }
        public DateTime orderdate { get; set; }
        public decimal orderamount { get; set; }
        public string orderdetail { get; set; }
        public string ordernumber { get; set; }
    }
}
