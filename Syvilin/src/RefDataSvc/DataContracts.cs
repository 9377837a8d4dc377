// The data contracts of the DataSvc web service (no piece kept them): the records with the
// members the app reads and writes, and the enums with the values ZalleTo keeps for the same
// service. The other records the client names carry nothing this app uses.
using System;
using System.Runtime.Serialization;

namespace RefDataSvc {
    
    /// <summary>
    /// The numbers follow from NotSet = 0 and one-step implicit increments: BasicMath is 1, Algebra
    /// 3, Geometry 8 and Chemistry 11. Inserting a member in the middle renumbers every member
    /// after it, which changes what stored or cast ints mean.
    /// </summary>
    public enum Subjects {
        NotSet = 0,
        BasicMath,
        PreAlgebra,
        Algebra,
        Trigonometry,
        Precalculus,
        Calculus,
        Statistics,
        Geometry,
        FiniteMath,
        LinearAlgebra,
        Chemistry
    }
    
    /// <summary>
    /// Zero is NotSet, which is also the value a SyvilinUser holds in MWSubscriptionType until one
    /// is assigned.
    /// </summary>
    public enum SubscriptionTypes {
        NotSet = 0,
        Monthly = 1,
        Yearly = 2
    }
    
    /// <summary>
    /// The values are explicit, so reordering members keeps each number. A new SyvilinUser starts
    /// at NotSet in MWSubscriptionSource.
    /// </summary>
    public enum SubscriptionSources {
        NotSet = 0,
        Recurly = 1,
        GooglePlay = 2,
        iTunes = 3,
        Amazon = 4,
        ASecureCart = 5
    }
    
    /// <summary>
    /// MWadmin on a new SyvilinUser starts at 0, which is NotSet.
    /// </summary>
    public enum AdminTypes {
        NotSet = 0,
        SysAdmin = 1,
        Tester = 2,
        Teacher = 3,
        BillingAdmin = 4,
        Translator = 5,
        Affiliate = 6
    }
    
    /// <summary>
    /// NotSet has no initializer, but as the first member it is 0, matching NotSet in the other
    /// enums.
    /// </summary>
    public enum FolderTypes {
        NotSet,
        Classroom = 1,
        Problem = 2,
        Worksheet = 3,
        Graph = 4
    }
    
    /// <summary>
    /// Every member is a DataMember with no Name or Order, so its wire name is the property name
    /// and the serializer orders members alphabetically. Renaming a property changes its wire name
    /// and breaks exchange with the service.
    /// </summary>
    [DataContract]
    public class SyvilinUser {
        [DataMember] public string MWemail { get; set; }
        [DataMember] public string MWpassword { get; set; }
        [DataMember] public string MWfirstName { get; set; }
        [DataMember] public string MWlastName { get; set; }
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public SubscriptionTypes MWSubscriptionType { get; set; }
        [DataMember] public SubscriptionSources MWSubscriptionSource { get; set; }
        [DataMember] public string MWSubscriptionID { get; set; }
        /// <summary>
        /// DateTime members are value types, so an unset date holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        [DataMember] public DateTime MWSubscriptionEndDate { get; set; }
        [DataMember] public DateTime MWlastLogin { get; set; }
        [DataMember] public int MWtodayLogins { get; set; }
        [DataMember] public AdminTypes MWadmin { get; set; }
        [DataMember] public short MWadminMonthly { get; set; }
        [DataMember] public short MWadminAnnual { get; set; }
        [DataMember] public bool MWstudent { get; set; }
        [DataMember] public int MWadminID { get; set; }
        [DataMember] public string MWusedPromo { get; set; }
        [DataMember] public bool MWstudentStepAccess { get; set; }
        [DataMember] public DateTime MWsignupDate { get; set; }
        [DataMember] public string MWsignupDevice { get; set; }
        [DataMember] public string MWaffiliateCode { get; set; }
        [DataMember] public int MWtotalMobileLogins { get; set; }
        [DataMember] public short MWstepDetail { get; set; }
        [DataMember] public short MWexampleDifficulty { get; set; }
        [DataMember] public short MWroundVar { get; set; }
        /// <summary>
        /// FBID is a long, while MWuserID and MWadminID are int.
        /// </summary>
        [DataMember] public long FBID { get; set; }
        [DataMember] public string MWAnonUserID { get; set; }
    }
    
    [DataContract]
    public class SyvilinFolder {
        [DataMember] public int ID { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public int FolderID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public FolderTypes Type { get; set; }
    }
    
    [DataContract]
    public class SyvilinProblem {
        [DataMember] public int ID { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public int MWuserID { get; set; }
        [DataMember] public int FolderID { get; set; }
        [DataMember] public int WorksheetID { get; set; }
        [DataMember] public int GraphID { get; set; }
        /// <summary>
        /// SubjectID uses the Subjects enum, while SyvilinSolution.Subject is a plain string.
        /// </summary>
        [DataMember] public Subjects SubjectID { get; set; }
        [DataMember] public int TopicID { get; set; }
        [DataMember] public string TopicText { get; set; }
        [DataMember] public string InputText { get; set; }
        [DataMember] public string LatexText { get; set; }
        [DataMember] public string Color { get; set; }
    }
    
    [DataContract]
    public class SyvilinSolution {
        [DataMember] public int ID { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public int MWuserID { get; set; }
        /// <summary>
        /// A string, unlike SyvilinProblem.SubjectID, so nothing here limits it to the Subjects
        /// names.
        /// </summary>
        [DataMember] public string Subject { get; set; }
        [DataMember] public int TopicID { get; set; }
        [DataMember] public string TopicText { get; set; }
        [DataMember] public string ProblemText { get; set; }
        [DataMember] public string LatexText { get; set; }
        [DataMember] public string Device { get; set; }
        [DataMember] public string Culture { get; set; }
        [DataMember] public bool Error { get; set; }
        [DataMember] public short Rating { get; set; }
        [DataMember] public string Comments { get; set; }
        [DataMember] public bool StepByStep { get; set; }
        [DataMember] public string AnonUserID { get; set; }
    }
    
    [DataContract]
    public class SyvilinOrder {
        [DataMember] public string OrderNumber { get; set; }
        [DataMember] public string MWemail { get; set; }
        [DataMember] public DateTime OrderDate { get; set; }
        /// <summary>
        /// OrderAmount is decimal, so amounts keep their exact decimal digits with no binary
        /// rounding.
        /// </summary>
        [DataMember] public decimal OrderAmount { get; set; }
        [DataMember] public string OrderDetail { get; set; }
    }
    
    /// <summary>
    /// These types have no DataMember, so an instance writes as an empty element. Any members the
    /// service sends for them are dropped when read, since none of them implement
    /// IExtensibleDataObject.
    /// </summary>
    [DataContract] public class SyvilinOrders { }
    [DataContract] public class SyvilinGraph { }
    [DataContract] public class SyvilinWorksheet { }
    [DataContract] public class SyvilinClassroomStudent { }
    [DataContract] public class SyvilinPromo { }
    [DataContract] public class SyvilinSurvey { }
    [DataContract] public class AmazonReceiptPayload { }
    [DataContract] public class GooglePlaySubscription { }
}
