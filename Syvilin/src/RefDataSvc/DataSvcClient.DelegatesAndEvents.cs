#pragma warning disable 1591

namespace RefDataSvc {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetUserByIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetUserByIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetUserByIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetUserByEmailDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetUserByEmailDelegate;
        
        private System.Threading.SendOrPostCallback ongetUserByEmailCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetUserByEmailPasswordDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetUserByEmailPasswordDelegate;
        
        private System.Threading.SendOrPostCallback ongetUserByEmailPasswordCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetUserByAffiliateCodeDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetUserByAffiliateCodeDelegate;
        
        private System.Threading.SendOrPostCallback ongetUserByAffiliateCodeCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetUserByFBIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetUserByFBIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetUserByFBIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetNonPremiumUsersDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetNonPremiumUsersDelegate;
        
        private System.Threading.SendOrPostCallback ongetNonPremiumUsersCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetTotalUsersByAffiliateIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetTotalUsersByAffiliateIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetTotalUsersByAffiliateIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveUserDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveUserDelegate;
        
        private System.Threading.SendOrPostCallback onsaveUserCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegindeleteUserDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEnddeleteUserDelegate;
        
        private System.Threading.SendOrPostCallback ondeleteUserCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetFolderDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetFolderDelegate;
        
        private System.Threading.SendOrPostCallback ongetFolderCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetAllFoldersByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetAllFoldersByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetAllFoldersByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetAllFoldersByStudentIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetAllFoldersByStudentIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetAllFoldersByStudentIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetFoldersByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetFoldersByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetFoldersByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetFoldersByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetFoldersByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetFoldersByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetClassesByStudentIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetClassesByStudentIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetClassesByStudentIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveFolderDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveFolderDelegate;
        
        private System.Threading.SendOrPostCallback onsaveFolderCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegindeleteFolderDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEnddeleteFolderDelegate;
        
        private System.Threading.SendOrPostCallback ondeleteFolderCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemsByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemsByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemsByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetMobileProblemsByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetMobileProblemsByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetMobileProblemsByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemsByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemsByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemsByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetMobileProblemsByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetMobileProblemsByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetMobileProblemsByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemsByWorksheetIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemsByWorksheetIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemsByWorksheetIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemsByGraphIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemsByGraphIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemsByGraphIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemsCountByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemsCountByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemsCountByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetMobileProblemsCountByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetMobileProblemsCountByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetMobileProblemsCountByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetProblemsCountByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetProblemsCountByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetProblemsCountByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetMobileProblemsCountByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetMobileProblemsCountByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetMobileProblemsCountByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveProblemDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveProblemDelegate;
        
        private System.Threading.SendOrPostCallback onsaveProblemCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegindeleteProblemDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEnddeleteProblemDelegate;
        
        private System.Threading.SendOrPostCallback ondeleteProblemCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetGraphDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetGraphDelegate;
        
        private System.Threading.SendOrPostCallback ongetGraphCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetGraphsByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetGraphsByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetGraphsByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetGraphsByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetGraphsByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetGraphsByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetGraphsCountByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetGraphsCountByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetGraphsCountByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetGraphsCountByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetGraphsCountByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetGraphsCountByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveGraphDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveGraphDelegate;
        
        private System.Threading.SendOrPostCallback onsaveGraphCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegindeleteGraphDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEnddeleteGraphDelegate;
        
        private System.Threading.SendOrPostCallback ondeleteGraphCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetWorksheetDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetWorksheetDelegate;
        
        private System.Threading.SendOrPostCallback ongetWorksheetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetWorksheetsByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetWorksheetsByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetWorksheetsByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetWorksheetsByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetWorksheetsByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetWorksheetsByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetWorksheetsCountByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetWorksheetsCountByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetWorksheetsCountByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetWorksheetsCountByFolderIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetWorksheetsCountByFolderIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetWorksheetsCountByFolderIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveWorksheetDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveWorksheetDelegate;
        
        private System.Threading.SendOrPostCallback onsaveWorksheetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegindeleteWorksheetDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEnddeleteWorksheetDelegate;
        
        private System.Threading.SendOrPostCallback ondeleteWorksheetCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetSolutionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetSolutionDelegate;
        
        private System.Threading.SendOrPostCallback ongetSolutionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetSolutionsByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetSolutionsByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetSolutionsByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetMobileSolutionsByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetMobileSolutionsByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetMobileSolutionsByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetSolutionsCountByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetSolutionsCountByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetSolutionsCountByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetMobileSolutionsCountByUserIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetMobileSolutionsCountByUserIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetMobileSolutionsCountByUserIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveSolutionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveSolutionDelegate;
        
        private System.Threading.SendOrPostCallback onsaveSolutionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetLatestSolutionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetLatestSolutionDelegate;
        
        private System.Threading.SendOrPostCallback ongetLatestSolutionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginshareSolutionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndshareSolutionDelegate;
        
        private System.Threading.SendOrPostCallback onshareSolutionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetOrderByOrderNumberDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetOrderByOrderNumberDelegate;
        
        private System.Threading.SendOrPostCallback ongetOrderByOrderNumberCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveOrderDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveOrderDelegate;
        
        private System.Threading.SendOrPostCallback onsaveOrderCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetOrdersByAffiliateIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetOrdersByAffiliateIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetOrdersByAffiliateIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetTotalOrdersByAffiliateIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetTotalOrdersByAffiliateIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetTotalOrdersByAffiliateIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetClassroomStudentDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetClassroomStudentDelegate;
        
        private System.Threading.SendOrPostCallback ongetClassroomStudentCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetClassroomStudentsByAdminIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetClassroomStudentsByAdminIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetClassroomStudentsByAdminIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetStudentsByAdminIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetStudentsByAdminIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetStudentsByAdminIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetClassroomStudentsByStudentIDDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetClassroomStudentsByStudentIDDelegate;
        
        private System.Threading.SendOrPostCallback ongetClassroomStudentsByStudentIDCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveClassroomStudentDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveClassroomStudentDelegate;
        
        private System.Threading.SendOrPostCallback onsaveClassroomStudentCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegindeleteClassroomStudentDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEnddeleteClassroomStudentDelegate;
        
        private System.Threading.SendOrPostCallback ondeleteClassroomStudentCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsavePromoDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsavePromoDelegate;
        
        private System.Threading.SendOrPostCallback onsavePromoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetPromoDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetPromoDelegate;
        
        private System.Threading.SendOrPostCallback ongetPromoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginsaveSurveyDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndsaveSurveyDelegate;
        
        private System.Threading.SendOrPostCallback onsaveSurveyCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginauthenticateDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndauthenticateDelegate;
        
        private System.Threading.SendOrPostCallback onauthenticateCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegincreateHashDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndcreateHashDelegate;
        
        private System.Threading.SendOrPostCallback oncreateHashCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginregisterDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndregisterDelegate;
        
        private System.Threading.SendOrPostCallback onregisterCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginforgotPasswordDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndforgotPasswordDelegate;
        
        private System.Threading.SendOrPostCallback onforgotPasswordCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginrefreshSubscriptionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndrefreshSubscriptionDelegate;
        
        private System.Threading.SendOrPostCallback onrefreshSubscriptionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegincancelSubscriptionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndcancelSubscriptionDelegate;
        
        private System.Threading.SendOrPostCallback oncancelSubscriptionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetGooglePlaySubscriptionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetGooglePlaySubscriptionDelegate;
        
        private System.Threading.SendOrPostCallback ongetGooglePlaySubscriptionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegingetAmazonReceiptDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndgetAmazonReceiptDelegate;
        
        private System.Threading.SendOrPostCallback ongetAmazonReceiptCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBegincancelGooglePlaySubscriptionDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndcancelGooglePlaySubscriptionDelegate;
        
        private System.Threading.SendOrPostCallback oncancelGooglePlaySubscriptionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginvalidateIOSReceiptDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndvalidateIOSReceiptDelegate;
        
        private System.Threading.SendOrPostCallback onvalidateIOSReceiptCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public event System.EventHandler<getUserByIDCompletedEventArgs> getUserByIDCompleted;
        
        public event System.EventHandler<getUserByEmailCompletedEventArgs> getUserByEmailCompleted;
        
        public event System.EventHandler<getUserByEmailPasswordCompletedEventArgs> getUserByEmailPasswordCompleted;
        
        public event System.EventHandler<getUserByAffiliateCodeCompletedEventArgs> getUserByAffiliateCodeCompleted;
        
        public event System.EventHandler<getUserByFBIDCompletedEventArgs> getUserByFBIDCompleted;
        
        public event System.EventHandler<getNonPremiumUsersCompletedEventArgs> getNonPremiumUsersCompleted;
        
        public event System.EventHandler<getTotalUsersByAffiliateIDCompletedEventArgs> getTotalUsersByAffiliateIDCompleted;
        
        public event System.EventHandler<saveUserCompletedEventArgs> saveUserCompleted;
        
        public event System.EventHandler<deleteUserCompletedEventArgs> deleteUserCompleted;
        
        public event System.EventHandler<getFolderCompletedEventArgs> getFolderCompleted;
        
        public event System.EventHandler<getAllFoldersByUserIDCompletedEventArgs> getAllFoldersByUserIDCompleted;
        
        public event System.EventHandler<getAllFoldersByStudentIDCompletedEventArgs> getAllFoldersByStudentIDCompleted;
        
        public event System.EventHandler<getFoldersByUserIDCompletedEventArgs> getFoldersByUserIDCompleted;
        
        public event System.EventHandler<getFoldersByFolderIDCompletedEventArgs> getFoldersByFolderIDCompleted;
        
        public event System.EventHandler<getClassesByStudentIDCompletedEventArgs> getClassesByStudentIDCompleted;
        
        public event System.EventHandler<saveFolderCompletedEventArgs> saveFolderCompleted;
        
        public event System.EventHandler<deleteFolderCompletedEventArgs> deleteFolderCompleted;
        
        public event System.EventHandler<getProblemCompletedEventArgs> getProblemCompleted;
        
        public event System.EventHandler<getProblemsByUserIDCompletedEventArgs> getProblemsByUserIDCompleted;
        
        public event System.EventHandler<getMobileProblemsByUserIDCompletedEventArgs> getMobileProblemsByUserIDCompleted;
        
        public event System.EventHandler<getProblemsByFolderIDCompletedEventArgs> getProblemsByFolderIDCompleted;
        
        public event System.EventHandler<getMobileProblemsByFolderIDCompletedEventArgs> getMobileProblemsByFolderIDCompleted;
        
        public event System.EventHandler<getProblemsByWorksheetIDCompletedEventArgs> getProblemsByWorksheetIDCompleted;
        
        public event System.EventHandler<getProblemsByGraphIDCompletedEventArgs> getProblemsByGraphIDCompleted;
        
        public event System.EventHandler<getProblemsCountByUserIDCompletedEventArgs> getProblemsCountByUserIDCompleted;
        
        public event System.EventHandler<getMobileProblemsCountByUserIDCompletedEventArgs> getMobileProblemsCountByUserIDCompleted;
        
        public event System.EventHandler<getProblemsCountByFolderIDCompletedEventArgs> getProblemsCountByFolderIDCompleted;
        
        public event System.EventHandler<getMobileProblemsCountByFolderIDCompletedEventArgs> getMobileProblemsCountByFolderIDCompleted;
        
        public event System.EventHandler<saveProblemCompletedEventArgs> saveProblemCompleted;
        
        public event System.EventHandler<deleteProblemCompletedEventArgs> deleteProblemCompleted;
        
        public event System.EventHandler<getGraphCompletedEventArgs> getGraphCompleted;
        
        public event System.EventHandler<getGraphsByUserIDCompletedEventArgs> getGraphsByUserIDCompleted;
        
        public event System.EventHandler<getGraphsByFolderIDCompletedEventArgs> getGraphsByFolderIDCompleted;
        
        public event System.EventHandler<getGraphsCountByUserIDCompletedEventArgs> getGraphsCountByUserIDCompleted;
        
        public event System.EventHandler<getGraphsCountByFolderIDCompletedEventArgs> getGraphsCountByFolderIDCompleted;
        
        public event System.EventHandler<saveGraphCompletedEventArgs> saveGraphCompleted;
        
        public event System.EventHandler<deleteGraphCompletedEventArgs> deleteGraphCompleted;
        
        public event System.EventHandler<getWorksheetCompletedEventArgs> getWorksheetCompleted;
        
        public event System.EventHandler<getWorksheetsByUserIDCompletedEventArgs> getWorksheetsByUserIDCompleted;
        
        public event System.EventHandler<getWorksheetsByFolderIDCompletedEventArgs> getWorksheetsByFolderIDCompleted;
        
        public event System.EventHandler<getWorksheetsCountByUserIDCompletedEventArgs> getWorksheetsCountByUserIDCompleted;
        
        public event System.EventHandler<getWorksheetsCountByFolderIDCompletedEventArgs> getWorksheetsCountByFolderIDCompleted;
        
        public event System.EventHandler<saveWorksheetCompletedEventArgs> saveWorksheetCompleted;
        
        public event System.EventHandler<deleteWorksheetCompletedEventArgs> deleteWorksheetCompleted;
        
        public event System.EventHandler<getSolutionCompletedEventArgs> getSolutionCompleted;
        
        public event System.EventHandler<getSolutionsByUserIDCompletedEventArgs> getSolutionsByUserIDCompleted;
        
        public event System.EventHandler<getMobileSolutionsByUserIDCompletedEventArgs> getMobileSolutionsByUserIDCompleted;
        
        public event System.EventHandler<getSolutionsCountByUserIDCompletedEventArgs> getSolutionsCountByUserIDCompleted;
        
        public event System.EventHandler<getMobileSolutionsCountByUserIDCompletedEventArgs> getMobileSolutionsCountByUserIDCompleted;
        
        public event System.EventHandler<saveSolutionCompletedEventArgs> saveSolutionCompleted;
        
        public event System.EventHandler<getLatestSolutionCompletedEventArgs> getLatestSolutionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> shareSolutionCompleted;
        
        public event System.EventHandler<getOrderByOrderNumberCompletedEventArgs> getOrderByOrderNumberCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> saveOrderCompleted;
        
        public event System.EventHandler<getOrdersByAffiliateIDCompletedEventArgs> getOrdersByAffiliateIDCompleted;
        
        public event System.EventHandler<getTotalOrdersByAffiliateIDCompletedEventArgs> getTotalOrdersByAffiliateIDCompleted;
        
        public event System.EventHandler<getClassroomStudentCompletedEventArgs> getClassroomStudentCompleted;
        
        public event System.EventHandler<getClassroomStudentsByAdminIDCompletedEventArgs> getClassroomStudentsByAdminIDCompleted;
        
        public event System.EventHandler<getStudentsByAdminIDCompletedEventArgs> getStudentsByAdminIDCompleted;
        
        public event System.EventHandler<getClassroomStudentsByStudentIDCompletedEventArgs> getClassroomStudentsByStudentIDCompleted;
        
        public event System.EventHandler<saveClassroomStudentCompletedEventArgs> saveClassroomStudentCompleted;
        
        public event System.EventHandler<deleteClassroomStudentCompletedEventArgs> deleteClassroomStudentCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> savePromoCompleted;
        
        public event System.EventHandler<getPromoCompletedEventArgs> getPromoCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> saveSurveyCompleted;
        
        public event System.EventHandler<authenticateCompletedEventArgs> authenticateCompleted;
        
        public event System.EventHandler<createHashCompletedEventArgs> createHashCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> registerCompleted;
        
        public event System.EventHandler<forgotPasswordCompletedEventArgs> forgotPasswordCompleted;
        
        public event System.EventHandler<refreshSubscriptionCompletedEventArgs> refreshSubscriptionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> cancelSubscriptionCompleted;
        
        public event System.EventHandler<getGooglePlaySubscriptionCompletedEventArgs> getGooglePlaySubscriptionCompleted;
        
        public event System.EventHandler<getAmazonReceiptCompletedEventArgs> getAmazonReceiptCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> cancelGooglePlaySubscriptionCompleted;
        
        public event System.EventHandler<validateIOSReceiptCompletedEventArgs> validateIOSReceiptCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
    }
}

#pragma warning restore 1591
