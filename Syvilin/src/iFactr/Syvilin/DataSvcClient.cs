#pragma warning disable 1591

namespace iFactr.Syvilin {
    
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        
        /// <remarks/>
        public event System.EventHandler<getSolutionsByUserIDCompletedEventArgs> getSolutionsByUserIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getMobileSolutionsByUserIDCompletedEventArgs> getMobileSolutionsByUserIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getSolutionsCountByUserIDCompletedEventArgs> getSolutionsCountByUserIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getMobileSolutionsCountByUserIDCompletedEventArgs> getMobileSolutionsCountByUserIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<saveSolutionCompletedEventArgs> saveSolutionCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getLatestSolutionCompletedEventArgs> getLatestSolutionCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> shareSolutionCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getOrderByOrderNumberCompletedEventArgs> getOrderByOrderNumberCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> saveOrderCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getOrdersByAffiliateIDCompletedEventArgs> getOrdersByAffiliateIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getTotalOrdersByAffiliateIDCompletedEventArgs> getTotalOrdersByAffiliateIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getClassroomStudentCompletedEventArgs> getClassroomStudentCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getClassroomStudentsByAdminIDCompletedEventArgs> getClassroomStudentsByAdminIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getStudentsByAdminIDCompletedEventArgs> getStudentsByAdminIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getClassroomStudentsByStudentIDCompletedEventArgs> getClassroomStudentsByStudentIDCompleted;
        
        /// <remarks/>
        public event System.EventHandler<saveClassroomStudentCompletedEventArgs> saveClassroomStudentCompleted;
        
        /// <remarks/>
        public event System.EventHandler<deleteClassroomStudentCompletedEventArgs> deleteClassroomStudentCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> savePromoCompleted;
        
        /// <remarks/>
        public event System.EventHandler<getPromoCompletedEventArgs> getPromoCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> saveSurveyCompleted;
        
        /// <remarks/>
        public event System.EventHandler<authenticateCompletedEventArgs> authenticateCompleted;
        
        /// <remarks/>
        public event System.EventHandler<createHashCompletedEventArgs> createHashCompleted;
        
        /// <remarks/>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> registerCompleted;
    }
}

#pragma warning restore 1591
