// The service contract of the DataSvc web service, as the generated client calls it (its metadata
// was not kept): the Begin/End pairs of the client's channel, in the default namespaces
// (actions http://tempuri.org/IDataSvc/<operation>).
namespace RefDataSvc {
    
    /// <summary>
    /// Contract that the client's channel implements. ConfigurationName is the contract name that
    /// an endpoint in the application configuration must give for ClientBase to find it. No
    /// Namespace or Name is set, so operation names and message element names come straight from
    /// the method and parameter names. Renaming a method or parameter here changes what is sent on
    /// the wire and breaks calls unless the service changes to match.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RefDataSvc.IDataSvc")]
    public interface IDataSvc {
        
        /// <summary>
        /// With AsyncPattern=true, WCF treats each Begin/End pair as one operation named after the
        /// Begin method without its prefix, here getUserByID. Only the Begin method carries the
        /// attribute, and the End method is found by its matching name. Each Begin takes the
        /// request parameters plus callback and asyncState, and each End takes the IAsyncResult
        /// that Begin returned and yields the reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetUserByID(int id, System.AsyncCallback callback, object asyncState);
        /// <summary>
        /// Returns one SyvilinUser. The four lookups that follow return the same type and differ
        /// only in the key they send.
        /// </summary>
        RefDataSvc.SyvilinUser EndgetUserByID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetUserByEmail(string email, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser EndgetUserByEmail(System.IAsyncResult result);
        
        /// <summary>
        /// The one user lookup with two keys; email and password are sent as separate message parts
        /// in that order.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetUserByEmailPassword(string email, string password, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser EndgetUserByEmailPassword(System.IAsyncResult result);
        
        /// <summary>
        /// The parameter name affiliatecode is all lower case and becomes the element name in the
        /// message, so it has to stay that way to match the service.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetUserByAffiliateCode(string affiliatecode, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser EndgetUserByAffiliateCode(System.IAsyncResult result);
        
        /// <summary>
        /// fbid is a 64-bit long, so ids above Int32.MaxValue pass unchanged; narrowing it to int
        /// would make those ids unrepresentable.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetUserByFBID(long fbid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser EndgetUserByFBID(System.IAsyncResult result);
        
        /// <summary>
        /// Takes one DateTime and returns an array of users, unlike the single-user lookups above.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetNonPremiumUsers(System.DateTime signupdate, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser[] EndgetNonPremiumUsers(System.IAsyncResult result);
        
        /// <summary>
        /// Takes an affiliate id plus a start and end date and returns only an int count.
        /// getOrdersByAffiliateID and getTotalOrdersByAffiliateID below take the same three
        /// parameters in the same order.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetTotalUsersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState);
        int EndgetTotalUsersByAffiliateID(System.IAsyncResult result);
        
        /// <summary>
        /// Save operations send a whole entity. All of them except saveOrder return an entity of
        /// the same type from End, so callers receive the object the service sends back rather than
        /// only keeping their own.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveUser(RefDataSvc.SyvilinUser user, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser EndsaveUser(System.IAsyncResult result);
        
        /// <summary>
        /// Delete operations take an int and return bool from End. Every delete in this contract
        /// has that shape, though deleteProblem names its parameter problem.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegindeleteUser(int id, System.AsyncCallback callback, object asyncState);
        bool EnddeleteUser(System.IAsyncResult result);
        
        /// <summary>
        /// Single-folder lookup by id. The folder list operations below return arrays of the same
        /// SyvilinFolder type.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetFolder(int id, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder EndgetFolder(System.IAsyncResult result);
        
        /// <summary>
        /// The four folder list operations up to getFoldersByFolderID each take an int key and a
        /// FolderTypes value. Because parameter names are message element names, userid, studentid
        /// and folderid must stay as written.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetAllFoldersByUserID(int userid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder[] EndgetAllFoldersByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetAllFoldersByStudentID(int studentid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder[] EndgetAllFoldersByStudentID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetFoldersByUserID(int userid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder[] EndgetFoldersByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetFoldersByFolderID(int folderid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder[] EndgetFoldersByFolderID(System.IAsyncResult result);
        
        /// <summary>
        /// Returns the same SyvilinFolder array type as the folder lists but takes no FolderTypes
        /// argument.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetClassesByStudentID(int studentid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder[] EndgetClassesByStudentID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveFolder(RefDataSvc.SyvilinFolder folder, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinFolder EndsaveFolder(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegindeleteFolder(int id, System.AsyncCallback callback, object asyncState);
        bool EnddeleteFolder(System.IAsyncResult result);
        
        /// <summary>
        /// Problems, graphs, worksheets and solutions each have a get-by-id operation that returns
        /// one entity of their own type.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblem(int id, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem EndgetProblem(System.IAsyncResult result);
        
        /// <summary>
        /// Operations with startrow and endrow pass both ints through unchanged, and which rows
        /// they select is decided by the service. Each such operation has a Count counterpart below
        /// with the same key and no range; for example, getProblemsByUserID pairs with
        /// getProblemsCountByUserID.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblemsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem[] EndgetProblemsByUserID(System.IAsyncResult result);
        
        /// <summary>
        /// The Mobile variants share the parameter list and result type of the plain ones, but they
        /// are separate operations with their own names and actions.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetMobileProblemsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem[] EndgetMobileProblemsByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblemsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem[] EndgetProblemsByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetMobileProblemsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem[] EndgetMobileProblemsByFolderID(System.IAsyncResult result);
        
        /// <summary>
        /// This and getProblemsByGraphID return problem arrays for one key with no row range, and
        /// neither has a count operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblemsByWorksheetID(int worksheetid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem[] EndgetProblemsByWorksheetID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblemsByGraphID(int graphid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem[] EndgetProblemsByGraphID(System.IAsyncResult result);
        
        /// <summary>
        /// Count operations take only the key and return a plain int.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblemsCountByUserID(int userid, System.AsyncCallback callback, object asyncState);
        int EndgetProblemsCountByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetMobileProblemsCountByUserID(int userid, System.AsyncCallback callback, object asyncState);
        int EndgetMobileProblemsCountByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetProblemsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState);
        int EndgetProblemsCountByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetMobileProblemsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState);
        int EndgetMobileProblemsCountByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveProblem(RefDataSvc.SyvilinProblem problem, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinProblem EndsaveProblem(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegindeleteProblem(int problem, System.AsyncCallback callback, object asyncState);
        bool EnddeleteProblem(System.IAsyncResult result);
        
        /// <summary>
        /// Graph operations follow the same get, ranged list, count, save and delete layout as
        /// problems, without Mobile variants.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetGraph(int id, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinGraph EndgetGraph(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetGraphsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinGraph[] EndgetGraphsByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetGraphsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinGraph[] EndgetGraphsByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetGraphsCountByUserID(int userid, System.AsyncCallback callback, object asyncState);
        int EndgetGraphsCountByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetGraphsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState);
        int EndgetGraphsCountByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveGraph(RefDataSvc.SyvilinGraph graph, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinGraph EndsaveGraph(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegindeleteGraph(int id, System.AsyncCallback callback, object asyncState);
        bool EnddeleteGraph(System.IAsyncResult result);
        
        /// <summary>
        /// Worksheet operations repeat the graph layout with SyvilinWorksheet as the entity type.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetWorksheet(int id, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinWorksheet EndgetWorksheet(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetWorksheetsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinWorksheet[] EndgetWorksheetsByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetWorksheetsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinWorksheet[] EndgetWorksheetsByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetWorksheetsCountByUserID(int userid, System.AsyncCallback callback, object asyncState);
        int EndgetWorksheetsCountByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetWorksheetsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState);
        int EndgetWorksheetsCountByFolderID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveWorksheet(RefDataSvc.SyvilinWorksheet worksheet, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinWorksheet EndsaveWorksheet(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegindeleteWorksheet(int id, System.AsyncCallback callback, object asyncState);
        bool EnddeleteWorksheet(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetSolution(int id, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinSolution EndgetSolution(System.IAsyncResult result);
        
        /// <summary>
        /// Solutions have user-keyed lists only, in plain and Mobile forms, each with its own count
        /// operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetSolutionsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinSolution[] EndgetSolutionsByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetMobileSolutionsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinSolution[] EndgetMobileSolutionsByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetSolutionsCountByUserID(int userid, System.AsyncCallback callback, object asyncState);
        int EndgetSolutionsCountByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetMobileSolutionsCountByUserID(int userid, System.AsyncCallback callback, object asyncState);
        int EndgetMobileSolutionsCountByUserID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveSolution(RefDataSvc.SyvilinSolution solution, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinSolution EndsaveSolution(System.IAsyncResult result);
        
        /// <summary>
        /// Takes no request parameters, so its Begin method has only the callback and state.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetLatestSolution(System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinSolution EndgetLatestSolution(System.IAsyncResult result);
        
        /// <summary>
        /// Returns nothing, but EndshareSolution must still be called to observe a fault.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginshareSolution(int id, System.AsyncCallback callback, object asyncState);
        void EndshareSolution(System.IAsyncResult result);
        
        /// <summary>
        /// Returns a single SyvilinOrder. The affiliate order queries below use a separate type,
        /// SyvilinOrders: an array of it for getOrdersByAffiliateID and a single value for
        /// getTotalOrdersByAffiliateID.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetOrderByOrderNumber(string ordernumber, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinOrder EndgetOrderByOrderNumber(System.IAsyncResult result);
        
        /// <summary>
        /// The one save operation that returns nothing.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginsaveOrder(RefDataSvc.SyvilinOrder order, System.AsyncCallback callback, object asyncState);
        void EndsaveOrder(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetOrdersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinOrders[] EndgetOrdersByAffiliateID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetTotalOrdersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinOrders EndgetTotalOrdersByAffiliateID(System.IAsyncResult result);
        
        /// <summary>
        /// The one lookup keyed by two ints, studentid then classroomid. The three list operations
        /// below return SyvilinClassroomStudent arrays, two keyed by adminid and one by studentid.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetClassroomStudent(int studentid, int classroomid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinClassroomStudent EndgetClassroomStudent(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetClassroomStudentsByAdminID(int adminid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinClassroomStudent[] EndgetClassroomStudentsByAdminID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetStudentsByAdminID(int adminid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinClassroomStudent[] EndgetStudentsByAdminID(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetClassroomStudentsByStudentID(int studentid, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinClassroomStudent[] EndgetClassroomStudentsByStudentID(System.IAsyncResult result);
        
        /// <summary>
        /// Sends one string and receives a string.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegincreateHash(string value, System.AsyncCallback callback, object asyncState);
        string EndcreateHash(System.IAsyncResult result);
        
        /// <summary>
        /// register takes an int user id and returns nothing.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult Beginregister(int userid, System.AsyncCallback callback, object asyncState);
        void Endregister(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginforgotPassword(string email, System.AsyncCallback callback, object asyncState);
        string EndforgotPassword(System.IAsyncResult result);
        
        /// <summary>
        /// refreshSubscription and cancelSubscription both take an int id, and only
        /// refreshSubscription returns a result, a SyvilinUser.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginrefreshSubscription(int id, System.AsyncCallback callback, object asyncState);
        RefDataSvc.SyvilinUser EndrefreshSubscription(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegincancelSubscription(int id, System.AsyncCallback callback, object asyncState);
        void EndcancelSubscription(System.IAsyncResult result);
        
        /// <summary>
        /// getGooglePlaySubscription and cancelGooglePlaySubscription take the same two strings in
        /// the same order. getAmazonReceipt also takes two strings, but its first is named userID.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetGooglePlaySubscription(string subscriptionID, string purchaseToken, System.AsyncCallback callback, object asyncState);
        RefDataSvc.GooglePlaySubscription EndgetGooglePlaySubscription(System.IAsyncResult result);
        
        /// <summary>
        /// Returns AmazonReceiptPayload, a type no other operation here uses.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegingetAmazonReceipt(string userID, string purchaseToken, System.AsyncCallback callback, object asyncState);
        RefDataSvc.AmazonReceiptPayload EndgetAmazonReceipt(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BegincancelGooglePlaySubscription(string subscriptionID, string purchaseToken, System.AsyncCallback callback, object asyncState);
        void EndcancelGooglePlaySubscription(System.IAsyncResult result);
        
        /// <summary>
        /// Sends one string and returns a string. Like every End method here, EndvalidateIOSReceipt
        /// throws any failure of the call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true)]
        System.IAsyncResult BeginvalidateIOSReceipt(string receiptdata, System.AsyncCallback callback, object asyncState);
        string EndvalidateIOSReceipt(System.IAsyncResult result);
    }
}
