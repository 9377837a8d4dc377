// Stand-in for the apps' web service (DataSvc SOAP, APIService REST): the records it keeps.
// The SOAP side writes them with DataContractSerializer in the namespace the Syvilin client's
// RefDataSvc data contracts take by default; the REST side writes the same names as JSON.
using System;
using System.Runtime.Serialization;

namespace DataService
{
    public enum Subjects { NotSet = 0, BasicMath, PreAlgebra, Algebra, Trigonometry, Precalculus, Calculus, Statistics, Geometry, FiniteMath, LinearAlgebra, Chemistry }

    public enum SubscriptionSources { NotSet = 0, Recurly = 1, GooglePlay = 2, iTunes = 3, Amazon = 4, ASecureCart = 5 }

    public enum SubscriptionTypes { NotSet = 0, Monthly = 1, Yearly = 2 }

    public enum AdminTypes { NotSet = 0, SysAdmin = 1, Tester = 2, Teacher = 3, BillingAdmin = 4, Translator = 5, Affiliate = 6 }

    public enum FolderTypes { NotSet, Classroom = 1, Problem = 2, Worksheet = 3, Graph = 4 }

    public static class Contract
    {
        public const string DataNamespace = "http://schemas.datacontract.org/2004/07/RefDataSvc";
    }

    [DataContract(Namespace = Contract.DataNamespace)]
    public class SyvilinUser
    {
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public string MWemail { get; set; } = "";
        [DataMember] public string MWpassword { get; set; } = "";
        [DataMember] public string MWfirstName { get; set; } = "";
        [DataMember] public string MWlastName { get; set; } = "";
        [DataMember] public SubscriptionTypes MWSubscriptionType { get; set; }
        [DataMember] public SubscriptionSources MWSubscriptionSource { get; set; }
        [DataMember] public string MWSubscriptionID { get; set; } = "";
        [DataMember] public DateTime MWSubscriptionEndDate { get; set; }
        [DataMember] public DateTime MWlastLogin { get; set; }
        [DataMember] public int MWtodayLogins { get; set; }
        [DataMember] public AdminTypes MWadmin { get; set; }
        [DataMember] public short MWadminMonthly { get; set; }
        [DataMember] public short MWadminAnnual { get; set; }
        [DataMember] public bool MWstudent { get; set; }
        [DataMember] public int MWadminID { get; set; }
        [DataMember] public string MWusedPromo { get; set; } = "";
        [DataMember] public bool MWstudentStepAccess { get; set; }
        [DataMember] public DateTime MWsignupDate { get; set; }
        [DataMember] public string MWsignupDevice { get; set; } = "";
        [DataMember] public string MWaffiliateCode { get; set; } = "";
        [DataMember] public int MWtotalMobileLogins { get; set; }
        [DataMember] public short MWstepDetail { get; set; } = 1;
        [DataMember] public short MWexampleDifficulty { get; set; } = 1;
        [DataMember] public short MWroundVar { get; set; } = 4;
        [DataMember] public long FBID { get; set; }
        [DataMember] public string MWAnonUserID { get; set; } = "";
    }

    [DataContract(Namespace = Contract.DataNamespace)]
    public class SyvilinFolder
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public int FolderID { get; set; }
        [DataMember] public string Name { get; set; } = "";
        [DataMember] public FolderTypes Type { get; set; }
    }

    [DataContract(Namespace = Contract.DataNamespace)]
    public class SyvilinProblem
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public int FolderID { get; set; }
        [DataMember] public int WorksheetID { get; set; }
        [DataMember] public int GraphID { get; set; }
        [DataMember] public Subjects SubjectID { get; set; }
        [DataMember] public int TopicID { get; set; }
        [DataMember] public string TopicText { get; set; } = "";
        [DataMember] public string InputText { get; set; } = "";
        [DataMember] public string LatexText { get; set; } = "";
        [DataMember] public string Color { get; set; } = "";
    }

    [DataContract(Namespace = Contract.DataNamespace)]
    public class SyvilinSolution
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public string Subject { get; set; } = "";
        [DataMember] public int TopicID { get; set; }
        [DataMember] public string TopicText { get; set; } = "";
        [DataMember] public string ProblemText { get; set; } = "";
        [DataMember] public string LatexText { get; set; } = "";
        [DataMember] public string Device { get; set; } = "";
        [DataMember] public string Culture { get; set; } = "";
        [DataMember] public bool Error { get; set; }
        [DataMember] public short Rating { get; set; }
        [DataMember] public string Comments { get; set; } = "";
        [DataMember] public bool StepByStep { get; set; }
        [DataMember] public string AnonUserID { get; set; } = "";
        // Sent by ZalleTo's syncSolution only (more-steps clicks, app version, answer).
        [DataMember] public int MoreStepsClicks { get; set; }
        [DataMember] public string Version { get; set; } = "";
        [DataMember] public string Answer { get; set; } = "";
    }

    [DataContract(Namespace = Contract.DataNamespace)]
    public class SyvilinOrder
    {
        [DataMember] public string OrderNumber { get; set; } = "";
        [DataMember] public string MWemail { get; set; } = "";
        [DataMember] public DateTime OrderDate { get; set; }
        [DataMember] public decimal OrderAmount { get; set; }
        [DataMember] public string OrderDetail { get; set; } = "";
    }
}
