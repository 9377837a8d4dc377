namespace RefDataSvc {
    
    
    /// <remarks/>
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        


        /// <remarks/>
		public void getTotalUsersByAffiliateIDAsync(string affiliateid, System.DateTime startdate, System.DateTime enddate, object userState)
		{
			// Each of the three delegates is built on first use and kept in a field, so later
			// calls reuse it instead of allocating a new wrapper every time. The null checks are
			// not locked. Two first calls on different threads may each build one, and the field
			// keeps whichever assignment lands last. Both wrap the same method.
			if ((this.onBegingetTotalUsersByAffiliateIDDelegate == null))
			{
				this.onBegingetTotalUsersByAffiliateIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetTotalUsersByAffiliateID);
			}
			if ((this.onEndgetTotalUsersByAffiliateIDDelegate == null))
			{
				this.onEndgetTotalUsersByAffiliateIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetTotalUsersByAffiliateID);
			}
			if ((this.ongetTotalUsersByAffiliateIDCompletedDelegate == null))
			{
				this.ongetTotalUsersByAffiliateIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetTotalUsersByAffiliateIDCompleted);
			}
			// The array order (affiliateid, startdate, enddate) must match the positions
			// OnBegingetTotalUsersByAffiliateID reads back. The DateTime values are boxed here and
			// unboxed there, so swapping two of them still compiles but throws
			// InvalidCastException at run time.
			base.InvokeAsync(this.onBegingetTotalUsersByAffiliateIDDelegate, new object[] {
									affiliateid,
									startdate,
									enddate}, this.onEndgetTotalUsersByAffiliateIDDelegate, this.ongetTotalUsersByAffiliateIDCompletedDelegate, userState);
		}
		
        /// <summary>
        /// EditorBrowsable Advanced hides the raw Begin/End pair from IntelliSense, so callers are
        /// pointed to saveUserAsync and saveUserCompleted. The pair is still reachable through an
        /// IDataSvc reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginsaveUser(RefDataSvc.SyvilinUser user, System.AsyncCallback callback, object asyncState) {
            // The request goes out on the shared channel. callback fires once the reply or a fault
            // arrives, and asyncState comes back on the returned IAsyncResult.
            return base.Channel.BeginsaveUser(user, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser IDataSvc.EndsaveUser(System.IAsyncResult result) {
            // result must be the IAsyncResult returned by BeginsaveUser on this client. If the
            // reply has not arrived yet, the call waits for it.
            return base.Channel.EndsaveUser(result);
        }
        
        private System.IAsyncResult OnBeginsaveUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RefDataSvc.SyvilinUser user = ((RefDataSvc.SyvilinUser)(inValues[0]));
            // The cast to IDataSvc is required because BeginsaveUser is implemented explicitly and
            // is not callable as a plain member of this class.
            return ((IDataSvc)(this)).BeginsaveUser(user, callback, asyncState);
        }
        
        private object[] OnEndsaveUser(System.IAsyncResult result) {
            // A fault or communication exception from the service surfaces here. ClientBase
            // catches it and reports it as Error in the completed event instead of letting it
            // propagate.
            RefDataSvc.SyvilinUser retVal = ((IDataSvc)(this)).EndsaveUser(result);
            // This must be a one-element array holding the returned SyvilinUser. It reaches
            // saveUserCompletedEventArgs as Results, so an extra or reordered element changes what
            // subscribers read.
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// ClientBase runs this through the synchronization context captured when saveUserAsync was
        /// called. Handlers attached from a UI thread are therefore raised back on that thread.
        /// </summary>
        private void OnsaveUserCompleted(object state) {
            // The event field is read when the call finishes, not when it starts. With no
            // subscriber at that moment, both the returned user and any error are dropped without
            // notice.
            if ((this.saveUserCompleted != null)) {
                // state is the InvokeAsyncCompletedEventArgs that ClientBase posts for this call.
                // Results holds the array returned by OnEndsaveUser. Error holds any exception
                // thrown by EndsaveUser, which is not rethrown to the caller.
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.saveUserCompleted(this, new saveUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void saveUserAsync(RefDataSvc.SyvilinUser user) {
            // userState defaults to null and is handed back unchanged in the completed event args.
            // Callers starting several saves at once need a distinct value to tell the completions
            // apart.
            this.saveUserAsync(user, null);
        }
        
        /// <remarks/>
        public void saveUserAsync(RefDataSvc.SyvilinUser user, object userState) {
            // The delegates are created lazily here, as in every other operation, and then reused
            // on every later save.
            if ((this.onBeginsaveUserDelegate == null)) {
                this.onBeginsaveUserDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginsaveUser);
            }
            if ((this.onEndsaveUserDelegate == null)) {
                this.onEndsaveUserDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndsaveUser);
            }
            if ((this.onsaveUserCompletedDelegate == null)) {
                this.onsaveUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveUserCompleted);
            }
            // The user object is placed in the array as-is and read back by OnBeginsaveUser at
            // index 0.
            base.InvokeAsync(this.onBeginsaveUserDelegate, new object[] {
                        user}, this.onEndsaveUserDelegate, this.onsaveUserCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegindeleteUser(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegindeleteUser(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IDataSvc.EnddeleteUser(System.IAsyncResult result) {
            return base.Channel.EnddeleteUser(result);
        }
        
        private System.IAsyncResult OnBegindeleteUser(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // id must be a boxed int. deleteUserAsync is the only place that fills this array, and
            // it always puts an int at index 0.
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegindeleteUser(id, callback, asyncState);
        }
        
        private object[] OnEnddeleteUser(System.IAsyncResult result) {
            // The bool comes straight from the service reply and is boxed into the array for
            // deleteUserCompletedEventArgs.
            bool retVal = ((IDataSvc)(this)).EnddeleteUser(result);
            return new object[] {
                    retVal};
        }
        
        private void OndeleteUserCompleted(object state) {
            // If nothing is subscribed when the delete finishes, both the bool result and any
            // error are lost.
            if ((this.deleteUserCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.deleteUserCompleted(this, new deleteUserCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void deleteUserAsync(int id) {
            this.deleteUserAsync(id, null);
        }
        
        /// <remarks/>
        public void deleteUserAsync(int id, object userState) {
            if ((this.onBegindeleteUserDelegate == null)) {
                this.onBegindeleteUserDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegindeleteUser);
            }
            if ((this.onEnddeleteUserDelegate == null)) {
                this.onEnddeleteUserDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEnddeleteUser);
            }
            if ((this.ondeleteUserCompletedDelegate == null)) {
                this.ondeleteUserCompletedDelegate = new System.Threading.SendOrPostCallback(this.OndeleteUserCompleted);
            }
            // This passes a single int id, matching the single slot that OnBegindeleteUser reads.
            base.InvokeAsync(this.onBegindeleteUserDelegate, new object[] {
                        id}, this.onEnddeleteUserDelegate, this.ondeleteUserCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetFolder(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetFolder(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder IDataSvc.EndgetFolder(System.IAsyncResult result) {
            return base.Channel.EndgetFolder(result);
        }
        
        private System.IAsyncResult OnBegingetFolder(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // This expects the int placed at index 0 by getFolderAsync.
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetFolder(id, callback, asyncState);
        }
        
        private object[] OnEndgetFolder(System.IAsyncResult result) {
            // This is the folder instance built from the service reply. It reaches subscribers
            // through getFolderCompletedEventArgs.
            RefDataSvc.SyvilinFolder retVal = ((IDataSvc)(this)).EndgetFolder(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetFolderCompleted(object state) {
            if ((this.getFolderCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getFolderCompleted(this, new getFolderCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void getFolderAsync(int id) {
            this.getFolderAsync(id, null);
        }
        
        /// <remarks/>
        public void getFolderAsync(int id, object userState) {
            if ((this.onBegingetFolderDelegate == null)) {
                this.onBegingetFolderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetFolder);
            }
            if ((this.onEndgetFolderDelegate == null)) {
                this.onEndgetFolderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetFolder);
            }
            if ((this.ongetFolderCompletedDelegate == null)) {
                this.ongetFolderCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetFolderCompleted);
            }
            // This passes a single int id, matching OnBegingetFolder's read of index 0.
            base.InvokeAsync(this.onBegingetFolderDelegate, new object[] {
                        id}, this.onEndgetFolderDelegate, this.ongetFolderCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetAllFoldersByUserID(int userid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetAllFoldersByUserID(userid, type, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder[] IDataSvc.EndgetAllFoldersByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetAllFoldersByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetAllFoldersByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Unboxing to int needs a boxed int in this slot. A boxed long or short here throws
            // InvalidCastException. inValues only comes from getAllFoldersByUserIDAsync, which
            // always puts the int userid at index 0.
            int userid = ((int)(inValues[0]));
            RefDataSvc.FolderTypes type = ((RefDataSvc.FolderTypes)(inValues[1]));
            return ((IDataSvc)(this)).BegingetAllFoldersByUserID(userid, type, callback, asyncState);
        }
        
        private object[] OnEndgetAllFoldersByUserID(System.IAsyncResult result) {
            RefDataSvc.SyvilinFolder[] retVal = ((IDataSvc)(this)).EndgetAllFoldersByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetAllFoldersByUserIDCompleted(object state) {
            if ((this.getAllFoldersByUserIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getAllFoldersByUserIDCompleted(this, new getAllFoldersByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void getAllFoldersByUserIDAsync(int userid, RefDataSvc.FolderTypes type) {
            this.getAllFoldersByUserIDAsync(userid, type, null);
        }
        
        /// <remarks/>
        public void getAllFoldersByUserIDAsync(int userid, RefDataSvc.FolderTypes type, object userState) {
            if ((this.onBegingetAllFoldersByUserIDDelegate == null)) {
                this.onBegingetAllFoldersByUserIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetAllFoldersByUserID);
            }
            if ((this.onEndgetAllFoldersByUserIDDelegate == null)) {
                this.onEndgetAllFoldersByUserIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetAllFoldersByUserID);
            }
            if ((this.ongetAllFoldersByUserIDCompletedDelegate == null)) {
                this.ongetAllFoldersByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetAllFoldersByUserIDCompleted);
            }
            // userid goes first and type second, because OnBegingetAllFoldersByUserID unboxes
            // inValues[0] as int and inValues[1] as FolderTypes. Reordering the array is not
            // caught by the compiler and fails with InvalidCastException at run time.
            base.InvokeAsync(this.onBegingetAllFoldersByUserIDDelegate, new object[] {
                        userid,
                        type}, this.onEndgetAllFoldersByUserIDDelegate, this.ongetAllFoldersByUserIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetAllFoldersByStudentID(int studentid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetAllFoldersByStudentID(studentid, type, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder[] IDataSvc.EndgetAllFoldersByStudentID(System.IAsyncResult result) {
            return base.Channel.EndgetAllFoldersByStudentID(result);
        }
        
        private System.IAsyncResult OnBegingetAllFoldersByStudentID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The unboxing types and positions must match the array built in
            // getAllFoldersByStudentIDAsync: int at 0 and FolderTypes at 1.
            int studentid = ((int)(inValues[0]));
            RefDataSvc.FolderTypes type = ((RefDataSvc.FolderTypes)(inValues[1]));
            return ((IDataSvc)(this)).BegingetAllFoldersByStudentID(studentid, type, callback, asyncState);
        }
        
        private object[] OnEndgetAllFoldersByStudentID(System.IAsyncResult result) {
            RefDataSvc.SyvilinFolder[] retVal = ((IDataSvc)(this)).EndgetAllFoldersByStudentID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetAllFoldersByStudentIDCompleted(object state) {
            if ((this.getAllFoldersByStudentIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getAllFoldersByStudentIDCompleted(this, new getAllFoldersByStudentIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void getAllFoldersByStudentIDAsync(int studentid, RefDataSvc.FolderTypes type) {
            this.getAllFoldersByStudentIDAsync(studentid, type, null);
        }
        
        /// <remarks/>
        public void getAllFoldersByStudentIDAsync(int studentid, RefDataSvc.FolderTypes type, object userState) {
            if ((this.onBegingetAllFoldersByStudentIDDelegate == null)) {
                this.onBegingetAllFoldersByStudentIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetAllFoldersByStudentID);
            }
            if ((this.onEndgetAllFoldersByStudentIDDelegate == null)) {
                this.onEndgetAllFoldersByStudentIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetAllFoldersByStudentID);
            }
            if ((this.ongetAllFoldersByStudentIDCompletedDelegate == null)) {
                this.ongetAllFoldersByStudentIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetAllFoldersByStudentIDCompleted);
            }
            // studentid goes first and type second, in the positions
            // OnBegingetAllFoldersByStudentID unboxes.
            base.InvokeAsync(this.onBegingetAllFoldersByStudentIDDelegate, new object[] {
                        studentid,
                        type}, this.onEndgetAllFoldersByStudentIDDelegate, this.ongetAllFoldersByStudentIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetFoldersByUserID(int userid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetFoldersByUserID(userid, type, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder[] IDataSvc.EndgetFoldersByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetFoldersByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetFoldersByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The unboxing types and positions must match the array built in
            // getFoldersByUserIDAsync: int at 0 and FolderTypes at 1.
            int userid = ((int)(inValues[0]));
            RefDataSvc.FolderTypes type = ((RefDataSvc.FolderTypes)(inValues[1]));
            return ((IDataSvc)(this)).BegingetFoldersByUserID(userid, type, callback, asyncState);
        }
        
        private object[] OnEndgetFoldersByUserID(System.IAsyncResult result) {
            RefDataSvc.SyvilinFolder[] retVal = ((IDataSvc)(this)).EndgetFoldersByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetFoldersByUserIDCompleted(object state) {
            if ((this.getFoldersByUserIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getFoldersByUserIDCompleted(this, new getFoldersByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void getFoldersByUserIDAsync(int userid, RefDataSvc.FolderTypes type) {
            this.getFoldersByUserIDAsync(userid, type, null);
        }
        
        /// <remarks/>
        public void getFoldersByUserIDAsync(int userid, RefDataSvc.FolderTypes type, object userState) {
            if ((this.onBegingetFoldersByUserIDDelegate == null)) {
                this.onBegingetFoldersByUserIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetFoldersByUserID);
            }
            if ((this.onEndgetFoldersByUserIDDelegate == null)) {
                this.onEndgetFoldersByUserIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetFoldersByUserID);
            }
            if ((this.ongetFoldersByUserIDCompletedDelegate == null)) {
                this.ongetFoldersByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetFoldersByUserIDCompleted);
            }
            // userid goes first and type second, in the positions OnBegingetFoldersByUserID
            // unboxes.
            base.InvokeAsync(this.onBegingetFoldersByUserIDDelegate, new object[] {
                        userid,
                        type}, this.onEndgetFoldersByUserIDDelegate, this.ongetFoldersByUserIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetFoldersByFolderID(int folderid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetFoldersByFolderID(folderid, type, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder[] IDataSvc.EndgetFoldersByFolderID(System.IAsyncResult result) {
            return base.Channel.EndgetFoldersByFolderID(result);
        }
        
        private System.IAsyncResult OnBegingetFoldersByFolderID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The unboxing types and positions must match the array built in
            // getFoldersByFolderIDAsync: int at 0 and FolderTypes at 1.
            int folderid = ((int)(inValues[0]));
            RefDataSvc.FolderTypes type = ((RefDataSvc.FolderTypes)(inValues[1]));
            return ((IDataSvc)(this)).BegingetFoldersByFolderID(folderid, type, callback, asyncState);
        }
        
        private object[] OnEndgetFoldersByFolderID(System.IAsyncResult result) {
            RefDataSvc.SyvilinFolder[] retVal = ((IDataSvc)(this)).EndgetFoldersByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetFoldersByFolderIDCompleted(object state) {
            if ((this.getFoldersByFolderIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getFoldersByFolderIDCompleted(this, new getFoldersByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void getFoldersByFolderIDAsync(int folderid, RefDataSvc.FolderTypes type) {
            this.getFoldersByFolderIDAsync(folderid, type, null);
        }
        
        /// <remarks/>
        public void getFoldersByFolderIDAsync(int folderid, RefDataSvc.FolderTypes type, object userState) {
            if ((this.onBegingetFoldersByFolderIDDelegate == null)) {
                this.onBegingetFoldersByFolderIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetFoldersByFolderID);
            }
            if ((this.onEndgetFoldersByFolderIDDelegate == null)) {
                this.onEndgetFoldersByFolderIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetFoldersByFolderID);
            }
            if ((this.ongetFoldersByFolderIDCompletedDelegate == null)) {
                this.ongetFoldersByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetFoldersByFolderIDCompleted);
            }
            // folderid goes first and type second, in the positions OnBegingetFoldersByFolderID
            // unboxes.
            base.InvokeAsync(this.onBegingetFoldersByFolderIDDelegate, new object[] {
                        folderid,
                        type}, this.onEndgetFoldersByFolderIDDelegate, this.ongetFoldersByFolderIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetClassesByStudentID(int studentid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetClassesByStudentID(studentid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder[] IDataSvc.EndgetClassesByStudentID(System.IAsyncResult result) {
            return base.Channel.EndgetClassesByStudentID(result);
        }
        
        private System.IAsyncResult OnBegingetClassesByStudentID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int studentid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetClassesByStudentID(studentid, callback, asyncState);
        }
        
        private object[] OnEndgetClassesByStudentID(System.IAsyncResult result) {
            RefDataSvc.SyvilinFolder[] retVal = ((IDataSvc)(this)).EndgetClassesByStudentID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetClassesByStudentIDCompleted(object state) {
            if ((this.getClassesByStudentIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getClassesByStudentIDCompleted(this, new getClassesByStudentIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void getClassesByStudentIDAsync(int studentid) {
            this.getClassesByStudentIDAsync(studentid, null);
        }
        
        /// <remarks/>
        public void getClassesByStudentIDAsync(int studentid, object userState) {
            if ((this.onBegingetClassesByStudentIDDelegate == null)) {
                this.onBegingetClassesByStudentIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetClassesByStudentID);
            }
            if ((this.onEndgetClassesByStudentIDDelegate == null)) {
                this.onEndgetClassesByStudentIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetClassesByStudentID);
            }
            if ((this.ongetClassesByStudentIDCompletedDelegate == null)) {
                this.ongetClassesByStudentIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetClassesByStudentIDCompleted);
            }
            // Only studentid is passed. OnBegingetClassesByStudentID reads index 0 and nothing
            // else.
            base.InvokeAsync(this.onBegingetClassesByStudentIDDelegate, new object[] {
                        studentid}, this.onEndgetClassesByStudentIDDelegate, this.ongetClassesByStudentIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginsaveFolder(RefDataSvc.SyvilinFolder folder, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginsaveFolder(folder, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinFolder IDataSvc.EndsaveFolder(System.IAsyncResult result) {
            return base.Channel.EndsaveFolder(result);
        }
        
        private System.IAsyncResult OnBeginsaveFolder(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RefDataSvc.SyvilinFolder folder = ((RefDataSvc.SyvilinFolder)(inValues[0]));
            return ((IDataSvc)(this)).BeginsaveFolder(folder, callback, asyncState);
        }
        
        private object[] OnEndsaveFolder(System.IAsyncResult result) {
            // This is the folder deserialized from the reply, not the instance passed to
            // saveFolderAsync. Values assigned by the service are only visible on this object.
            RefDataSvc.SyvilinFolder retVal = ((IDataSvc)(this)).EndsaveFolder(result);
            return new object[] {
                    retVal};
        }
        
        private void OnsaveFolderCompleted(object state) {
            // If nothing is subscribed when the save finishes, the returned folder and any error
            // are dropped.
            if ((this.saveFolderCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.saveFolderCompleted(this, new saveFolderCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void saveFolderAsync(RefDataSvc.SyvilinFolder folder) {
            this.saveFolderAsync(folder, null);
        }
        
        /// <remarks/>
        public void saveFolderAsync(RefDataSvc.SyvilinFolder folder, object userState) {
            if ((this.onBeginsaveFolderDelegate == null)) {
                this.onBeginsaveFolderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginsaveFolder);
            }
            if ((this.onEndsaveFolderDelegate == null)) {
                this.onEndsaveFolderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndsaveFolder);
            }
            if ((this.onsaveFolderCompletedDelegate == null)) {
                this.onsaveFolderCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveFolderCompleted);
            }
            // folder is stored in the array as given and read back at index 0 by
            // OnBeginsaveFolder.
            base.InvokeAsync(this.onBeginsaveFolderDelegate, new object[] {
                        folder}, this.onEndsaveFolderDelegate, this.onsaveFolderCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegindeleteFolder(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegindeleteFolder(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IDataSvc.EnddeleteFolder(System.IAsyncResult result) {
            return base.Channel.EnddeleteFolder(result);
        }
        
        private System.IAsyncResult OnBegindeleteFolder(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegindeleteFolder(id, callback, asyncState);
        }
        
        private object[] OnEnddeleteFolder(System.IAsyncResult result) {
            // The bool from the service reply is boxed into the one-element array for
            // deleteFolderCompletedEventArgs.
            bool retVal = ((IDataSvc)(this)).EnddeleteFolder(result);
            return new object[] {
                    retVal};
        }
        
        private void OndeleteFolderCompleted(object state) {
            if ((this.deleteFolderCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.deleteFolderCompleted(this, new deleteFolderCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void deleteFolderAsync(int id) {
            this.deleteFolderAsync(id, null);
        }
        
        /// <remarks/>
        public void deleteFolderAsync(int id, object userState) {
            if ((this.onBegindeleteFolderDelegate == null)) {
                this.onBegindeleteFolderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegindeleteFolder);
            }
            if ((this.onEnddeleteFolderDelegate == null)) {
                this.onEnddeleteFolderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEnddeleteFolder);
            }
            if ((this.ondeleteFolderCompletedDelegate == null)) {
                this.ondeleteFolderCompletedDelegate = new System.Threading.SendOrPostCallback(this.OndeleteFolderCompleted);
            }
            // This passes a single int id, matching OnBegindeleteFolder's read of index 0.
            base.InvokeAsync(this.onBegindeleteFolderDelegate, new object[] {
                        id}, this.onEnddeleteFolderDelegate, this.ondeleteFolderCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetProblem(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblem(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinProblem IDataSvc.EndgetProblem(System.IAsyncResult result) {
            return base.Channel.EndgetProblem(result);
        }
        
        private System.IAsyncResult OnBegingetProblem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // This expects a boxed int at index 0. Any array passed here must follow that layout.
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetProblem(id, callback, asyncState);
        }
        
        private object[] OnEndgetProblem(System.IAsyncResult result) {
            RefDataSvc.SyvilinProblem retVal = ((IDataSvc)(this)).EndgetProblem(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetProblemCompleted(object state) {
            // If nothing is subscribed when the call finishes, the problem and any error are
            // dropped.
            if ((this.getProblemCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getProblemCompleted(this, new getProblemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
    }
}
