// The completed-event arguments of the generated DataSvcClient (no piece kept them): Result is the
// operation's reply, or throws the call's error.
namespace RefDataSvc {
    /// <summary>
    /// Base of every completed-event argument type below. It pairs the reply values with the error,
    /// cancel flag and caller state that AsyncCompletedEventArgs keeps, and exposes the first reply
    /// value typed as T. Each subclass only fixes T and passes its four constructor arguments on
    /// unchanged, so all reply handling lives here and a change to Result changes every operation
    /// at once.
    /// </summary>
    public class DataSvcCompletedEventArgs<T> : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Reply values as handed to the constructor. Only index 0 is ever read, by Result. Nothing
        /// checks the array's length or element type when it is stored, so a bad array only shows
        /// up when Result is first read.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// exception, cancelled and userState go straight to AsyncCompletedEventArgs, which exposes
        /// them as Error, Cancelled and UserState. The results field keeps the same array reference
        /// rather than a copy, so a later write into element 0 by whoever holds that array is what
        /// Result returns.
        /// </summary>
        public DataSvcCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// A handler that reads Result on a failed or cancelled call gets an exception instead of a
        /// default value. Handlers that want to react to failure should test Error or Cancelled
        /// before reading it.
        /// </summary>
        public T Result {
            get {
                // This check throws before any cast. When Error is not null it throws a
                // TargetInvocationException wrapping that error. Otherwise, when Cancelled is
                // true, it throws InvalidOperationException. Only a call with no error and no
                // cancel reaches the cast.
                base.RaiseExceptionIfNecessary();
                // For a reference T such as SyvilinUser, a null element gives null and an element
                // of another type throws InvalidCastException. For a value T the cast unboxes and
                // needs the exact boxed type: results {42} with T int gives 42, but {42L} throws
                // InvalidCastException and {null} throws NullReferenceException. A null results
                // array throws NullReferenceException and an empty one throws
                // IndexOutOfRangeException.
                return ((T)(this.results[0]));
            }
        }
    }
    /// <summary>
    /// Result is a single SyvilinUser taken from element 0, or null when that element is null. The
    /// same holds for each other subclass typed with SyvilinUser below.
    /// </summary>
    public class getUserByIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public getUserByIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getUserByEmailCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public getUserByEmailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Same shape as the other user lookups. A null Result after a call with no error is simply a
    /// null element 0, not an exception, so callers tell "no user" apart from failure by testing
    /// for null.
    /// </summary>
    public class getUserByEmailPasswordCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public getUserByEmailPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getUserByAffiliateCodeCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public getUserByAffiliateCodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getUserByFBIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public getUserByFBIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is an array of SyvilinUser, so Result hands back the array object itself. A null element 0
    /// gives a null array, not an empty one, so a loop over Result without a null check fails on
    /// that reply.
    /// </summary>
    public class getNonPremiumUsersCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser[]> {
        public getNonPremiumUsersCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is int, so Result unboxes. A reply whose element 0 is null or a boxed long throws instead
    /// of returning 0, as traced on Result.
    /// </summary>
    public class getTotalUsersByAffiliateIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getTotalUsersByAffiliateIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// The reply of a save is typed as the same record that was saved. Result returns whatever
    /// instance sits in element 0, which is not necessarily the object the caller passed in.
    /// </summary>
    public class saveUserCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public saveUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is bool, so a null element 0 throws on Result rather than reading as false.
    /// </summary>
    public class deleteUserCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public deleteUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is one SyvilinFolder, or null for a null element 0.
    /// </summary>
    public class getFolderCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder> {
        public getFolderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Each folder list below hands back a SyvilinFolder array that can be null.
    /// </summary>
    public class getAllFoldersByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder[]> {
        public getAllFoldersByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getAllFoldersByStudentIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder[]> {
        public getAllFoldersByStudentIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getFoldersByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder[]> {
        public getFoldersByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getFoldersByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder[]> {
        public getFoldersByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Despite the word "Classes" in its name, T here is the same SyvilinFolder array as the folder
    /// lists above, so handlers receive folder records.
    /// </summary>
    public class getClassesByStudentIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder[]> {
        public getClassesByStudentIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class saveFolderCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinFolder> {
        public saveFolderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class deleteFolderCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public deleteFolderCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is one SyvilinProblem. Each problem list after it is typed as a SyvilinProblem array.
    /// </summary>
    public class getProblemCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem> {
        public getProblemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getProblemsByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem[]> {
        public getProblemsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getMobileProblemsByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem[]> {
        public getMobileProblemsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getProblemsByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem[]> {
        public getProblemsByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getMobileProblemsByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem[]> {
        public getMobileProblemsByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getProblemsByWorksheetIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem[]> {
        public getProblemsByWorksheetIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getProblemsByGraphIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem[]> {
        public getProblemsByGraphIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// The count operations, plain and with "Mobile" in their names, all use T int and follow the
    /// unboxing rule on Result.
    /// </summary>
    public class getProblemsCountByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getProblemsCountByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getMobileProblemsCountByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getMobileProblemsCountByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getProblemsCountByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getProblemsCountByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getMobileProblemsCountByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getMobileProblemsCountByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// As with the other saves, Result is the record in element 0 of the reply.
    /// </summary>
    public class saveProblemCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinProblem> {
        public saveProblemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Each delete below is typed bool, so its Result cannot come back null.
    /// </summary>
    public class deleteProblemCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public deleteProblemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// SyvilinGraph declares no data members in this assembly, so a graph Result is an object with
    /// nothing to read beyond its type.
    /// </summary>
    public class getGraphCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinGraph> {
        public getGraphCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getGraphsByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinGraph[]> {
        public getGraphsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getGraphsByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinGraph[]> {
        public getGraphsByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getGraphsCountByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getGraphsCountByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getGraphsCountByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getGraphsCountByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class saveGraphCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinGraph> {
        public saveGraphCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class deleteGraphCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public deleteGraphCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// The worksheet operations mirror the graph ones: single record, array, int counts, save and
    /// bool delete.
    /// </summary>
    public class getWorksheetCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinWorksheet> {
        public getWorksheetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getWorksheetsByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinWorksheet[]> {
        public getWorksheetsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getWorksheetsByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinWorksheet[]> {
        public getWorksheetsByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getWorksheetsCountByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getWorksheetsCountByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getWorksheetsCountByFolderIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getWorksheetsCountByFolderIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class saveWorksheetCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinWorksheet> {
        public saveWorksheetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class deleteWorksheetCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public deleteWorksheetCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is one SyvilinSolution. The solution lists and counts follow, with no delete
    /// operation among them.
    /// </summary>
    public class getSolutionCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinSolution> {
        public getSolutionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getSolutionsByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinSolution[]> {
        public getSolutionsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getMobileSolutionsByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinSolution[]> {
        public getMobileSolutionsByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getSolutionsCountByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getSolutionsCountByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getMobileSolutionsCountByUserIDCompletedEventArgs : DataSvcCompletedEventArgs<int> {
        public getMobileSolutionsCountByUserIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class saveSolutionCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinSolution> {
        public saveSolutionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Same single-record shape as getSolution. Element 0 may be null when there is nothing to
    /// return.
    /// </summary>
    public class getLatestSolutionCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinSolution> {
        public getLatestSolutionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is the single SyvilinOrder record, the order type here that carries data members.
    /// </summary>
    public class getOrderByOrderNumberCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinOrder> {
        public getOrderByOrderNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is an array of SyvilinOrders, the plural record type, not of SyvilinOrder.
    /// </summary>
    public class getOrdersByAffiliateIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinOrders[]> {
        public getOrdersByAffiliateIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is a single SyvilinOrders, not an array and not the int that the user total uses.
    /// </summary>
    public class getTotalOrdersByAffiliateIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinOrders> {
        public getTotalOrdersByAffiliateIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// The classroom operations all use SyvilinClassroomStudent, single or as an array, with the
    /// usual save and bool delete.
    /// </summary>
    public class getClassroomStudentCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinClassroomStudent> {
        public getClassroomStudentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getClassroomStudentsByAdminIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinClassroomStudent[]> {
        public getClassroomStudentsByAdminIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getStudentsByAdminIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinClassroomStudent[]> {
        public getStudentsByAdminIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class getClassroomStudentsByStudentIDCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinClassroomStudent[]> {
        public getClassroomStudentsByStudentIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class saveClassroomStudentCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinClassroomStudent> {
        public saveClassroomStudentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    public class deleteClassroomStudentCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public deleteClassroomStudentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is one SyvilinPromo.
    /// </summary>
    public class getPromoCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinPromo> {
        public getPromoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is bool. A false Result is a reply value, while a failed call throws on Result instead, so
    /// the two outcomes stay apart.
    /// </summary>
    public class authenticateCompletedEventArgs : DataSvcCompletedEventArgs<bool> {
        public authenticateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// T is string, so a null element 0 returns null rather than throwing.
    /// </summary>
    public class createHashCompletedEventArgs : DataSvcCompletedEventArgs<string> {
        public createHashCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Also typed string, with the same null behaviour as createHash.
    /// </summary>
    public class forgotPasswordCompletedEventArgs : DataSvcCompletedEventArgs<string> {
        public forgotPasswordCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is typed as a SyvilinUser, like the user lookups, so handlers read the returned
    /// user's fields from it.
    /// </summary>
    public class refreshSubscriptionCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.SyvilinUser> {
        public refreshSubscriptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is a GooglePlaySubscription instance, which declares no data members here.
    /// </summary>
    public class getGooglePlaySubscriptionCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.GooglePlaySubscription> {
        public getGooglePlaySubscriptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// Result is an AmazonReceiptPayload, which also declares no data members here.
    /// </summary>
    public class getAmazonReceiptCompletedEventArgs : DataSvcCompletedEventArgs<RefDataSvc.AmazonReceiptPayload> {
        public getAmazonReceiptCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    /// <summary>
    /// The iOS receipt operation is typed as a plain string, unlike the store records above it.
    /// </summary>
    public class validateIOSReceiptCompletedEventArgs : DataSvcCompletedEventArgs<string> {
        public validateIOSReceiptCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
