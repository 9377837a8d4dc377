#pragma warning disable 1591

namespace RefDataSvc {
    public partial class DataSvcClient : System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>, RefDataSvc.IDataSvc {
        
#if DUPLICATE_EVENTS // the same events stand in DataSvcClient.DelegatesAndEvents.cs
        /// <summary>
        /// Each operation reports through its own event. Handlers run on the context captured when
        /// the call was started.
        /// </summary>
        public event System.EventHandler<forgotPasswordCompletedEventArgs> forgotPasswordCompleted;
        
        public event System.EventHandler<refreshSubscriptionCompletedEventArgs> refreshSubscriptionCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> cancelSubscriptionCompleted;
        
        public event System.EventHandler<getGooglePlaySubscriptionCompletedEventArgs> getGooglePlaySubscriptionCompleted;
        
        public event System.EventHandler<getAmazonReceiptCompletedEventArgs> getAmazonReceiptCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> cancelGooglePlaySubscriptionCompleted;
        
        public event System.EventHandler<validateIOSReceiptCompletedEventArgs> validateIOSReceiptCompleted;
        
        /// <summary>
        /// OpenCompleted and CloseCompleted report the channel opening and closing, not any service
        /// operation.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
#endif
        
        /// <summary>
        /// EditorBrowsable Advanced hides this from IntelliSense, steering callers to the
        /// event-based getUserByIDAsync pair.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetUserByID(int id, System.AsyncCallback callback, object asyncState) {
            // The pairing of Begin and End with the same IAsyncResult is handled by the channel.
            // End must receive the result that this Begin returned.
            return base.Channel.BegingetUserByID(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser RefDataSvc.IDataSvc.EndgetUserByID(System.IAsyncResult result) {
            // If the service faulted, the exception surfaces here. Under InvokeAsync it is caught
            // and delivered as e.Error, not thrown to the caller.
            return base.Channel.EndgetUserByID(result);
        }
        
        private System.IAsyncResult OnBegingetUserByID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Unboxing needs the exact boxed type. The value here must be a boxed int, which the
            // int parameter of getUserByIDAsync guarantees.
            int id = ((int)(inValues[0]));
            // The Begin/End members are explicit interface implementations, so they can only be
            // reached through a cast to IDataSvc. Calling them on the class type would not
            // compile.
            return ((RefDataSvc.IDataSvc)(this)).BegingetUserByID(id, callback, asyncState);
        }
        
        /// <summary>
        /// The single return value is wrapped at index 0. The completed-event args receive this
        /// array through e.Results, so the position must stay 0.
        /// </summary>
        private object[] OnEndgetUserByID(System.IAsyncResult result) {
            RefDataSvc.SyvilinUser retVal = ((RefDataSvc.IDataSvc)(this)).EndgetUserByID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetUserByIDCompleted(object state) {
            // With no subscriber the completion, including any Error, is dropped and nothing is
            // raised. Subscribe before calling getUserByIDAsync, or the result is lost.
            if ((this.getUserByIDCompleted != null)) {
                // InvokeAsync always hands this callback its InvokeAsyncCompletedEventArgs as the
                // state object, so the cast holds. Results is the array built in OnEndgetUserByID,
                // and Error carries any fault from the End call.
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getUserByIDCompleted(this, new getUserByIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getUserByIDAsync(int id) {
            // A null userState works, but handlers then cannot tell overlapping getUserByID calls
            // apart. Pass a distinct object when several may be in flight.
            this.getUserByIDAsync(id, null);
        }
        
        public void getUserByIDAsync(int id, object userState) {
            // The three delegates are built on the first call and reused by every later call on
            // this client instance, so repeated calls do not allocate new ones.
            if ((this.onBegingetUserByIDDelegate == null)) {
                this.onBegingetUserByIDDelegate = new BeginOperationDelegate(this.OnBegingetUserByID);
            }
            if ((this.onEndgetUserByIDDelegate == null)) {
                this.onEndgetUserByIDDelegate = new EndOperationDelegate(this.OnEndgetUserByID);
            }
            if ((this.ongetUserByIDCompletedDelegate == null)) {
                this.ongetUserByIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUserByIDCompleted);
            }
            // Arguments are boxed into this array in parameter order, and OnBegingetUserByID reads
            // them back by index, so the order here and there must change together. InvokeAsync
            // captures the current SynchronizationContext, so the completion callback runs on the
            // thread that made this call, such as the UI thread.
            base.InvokeAsync(this.onBegingetUserByIDDelegate, new object[] {
                        id}, this.onEndgetUserByIDDelegate, this.ongetUserByIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetUserByEmail(string email, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetUserByEmail(email, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser RefDataSvc.IDataSvc.EndgetUserByEmail(System.IAsyncResult result) {
            return base.Channel.EndgetUserByEmail(result);
        }
        
        private System.IAsyncResult OnBegingetUserByEmail(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // A null e-mail passes through this cast without error, and whatever it produces is
            // left to the service.
            string email = ((string)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetUserByEmail(email, callback, asyncState);
        }
        
        private object[] OnEndgetUserByEmail(System.IAsyncResult result) {
            RefDataSvc.SyvilinUser retVal = ((RefDataSvc.IDataSvc)(this)).EndgetUserByEmail(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetUserByEmailCompleted(object state) {
            // Nothing is raised without a subscriber, so a failed lookup by e-mail goes unreported
            // unless a handler is attached first.
            if ((this.getUserByEmailCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getUserByEmailCompleted(this, new getUserByEmailCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getUserByEmailAsync(string email) {
            this.getUserByEmailAsync(email, null);
        }
        
        public void getUserByEmailAsync(string email, object userState) {
            // These delegates are cached lazily per instance, the same as for every other
            // operation.
            if ((this.onBegingetUserByEmailDelegate == null)) {
                this.onBegingetUserByEmailDelegate = new BeginOperationDelegate(this.OnBegingetUserByEmail);
            }
            if ((this.onEndgetUserByEmailDelegate == null)) {
                this.onEndgetUserByEmailDelegate = new EndOperationDelegate(this.OnEndgetUserByEmail);
            }
            if ((this.ongetUserByEmailCompletedDelegate == null)) {
                this.ongetUserByEmailCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUserByEmailCompleted);
            }
            base.InvokeAsync(this.onBegingetUserByEmailDelegate, new object[] {
                        email}, this.onEndgetUserByEmailDelegate, this.ongetUserByEmailCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetUserByEmailPassword(string email, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetUserByEmailPassword(email, password, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser RefDataSvc.IDataSvc.EndgetUserByEmailPassword(System.IAsyncResult result) {
            return base.Channel.EndgetUserByEmailPassword(result);
        }
        
        private System.IAsyncResult OnBegingetUserByEmailPassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string email = ((string)(inValues[0]));
            // The password sits at index 1 because getUserByEmailPasswordAsync places it second in
            // the array. Swapping the order would send the e-mail as the password.
            string password = ((string)(inValues[1]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetUserByEmailPassword(email, password, callback, asyncState);
        }
        
        private object[] OnEndgetUserByEmailPassword(System.IAsyncResult result) {
            RefDataSvc.SyvilinUser retVal = ((RefDataSvc.IDataSvc)(this)).EndgetUserByEmailPassword(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetUserByEmailPasswordCompleted(object state) {
            if ((this.getUserByEmailPasswordCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getUserByEmailPasswordCompleted(this, new getUserByEmailPasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getUserByEmailPasswordAsync(string email, string password) {
            this.getUserByEmailPasswordAsync(email, password, null);
        }
        
        public void getUserByEmailPasswordAsync(string email, string password, object userState) {
            if ((this.onBegingetUserByEmailPasswordDelegate == null)) {
                this.onBegingetUserByEmailPasswordDelegate = new BeginOperationDelegate(this.OnBegingetUserByEmailPassword);
            }
            if ((this.onEndgetUserByEmailPasswordDelegate == null)) {
                this.onEndgetUserByEmailPasswordDelegate = new EndOperationDelegate(this.OnEndgetUserByEmailPassword);
            }
            if ((this.ongetUserByEmailPasswordCompletedDelegate == null)) {
                this.ongetUserByEmailPasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUserByEmailPasswordCompleted);
            }
            // Both values are passed in this order, e-mail then password, to match the index reads
            // in OnBegingetUserByEmailPassword.
            base.InvokeAsync(this.onBegingetUserByEmailPasswordDelegate, new object[] {
                        email,
                        password}, this.onEndgetUserByEmailPasswordDelegate, this.ongetUserByEmailPasswordCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetUserByAffiliateCode(string affiliatecode, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetUserByAffiliateCode(affiliatecode, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser RefDataSvc.IDataSvc.EndgetUserByAffiliateCode(System.IAsyncResult result) {
            return base.Channel.EndgetUserByAffiliateCode(result);
        }
        
        private System.IAsyncResult OnBegingetUserByAffiliateCode(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The code is read from index 0, the only slot that getUserByAffiliateCodeAsync fills.
            string affiliatecode = ((string)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetUserByAffiliateCode(affiliatecode, callback, asyncState);
        }
        
        private object[] OnEndgetUserByAffiliateCode(System.IAsyncResult result) {
            RefDataSvc.SyvilinUser retVal = ((RefDataSvc.IDataSvc)(this)).EndgetUserByAffiliateCode(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetUserByAffiliateCodeCompleted(object state) {
            // With no subscriber the lookup result and any error are dropped.
            if ((this.getUserByAffiliateCodeCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getUserByAffiliateCodeCompleted(this, new getUserByAffiliateCodeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getUserByAffiliateCodeAsync(string affiliatecode) {
            this.getUserByAffiliateCodeAsync(affiliatecode, null);
        }
        
        public void getUserByAffiliateCodeAsync(string affiliatecode, object userState) {
            if ((this.onBegingetUserByAffiliateCodeDelegate == null)) {
                this.onBegingetUserByAffiliateCodeDelegate = new BeginOperationDelegate(this.OnBegingetUserByAffiliateCode);
            }
            if ((this.onEndgetUserByAffiliateCodeDelegate == null)) {
                this.onEndgetUserByAffiliateCodeDelegate = new EndOperationDelegate(this.OnEndgetUserByAffiliateCode);
            }
            if ((this.ongetUserByAffiliateCodeCompletedDelegate == null)) {
                this.ongetUserByAffiliateCodeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUserByAffiliateCodeCompleted);
            }
            base.InvokeAsync(this.onBegingetUserByAffiliateCodeDelegate, new object[] {
                        affiliatecode}, this.onEndgetUserByAffiliateCodeDelegate, this.ongetUserByAffiliateCodeCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetUserByFBID(long fbid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetUserByFBID(fbid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser RefDataSvc.IDataSvc.EndgetUserByFBID(System.IAsyncResult result) {
            return base.Channel.EndgetUserByFBID(result);
        }
        
        private System.IAsyncResult OnBegingetUserByFBID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // This unbox needs a boxed long. Putting a boxed int into this slot would throw
            // InvalidCastException, even though int widens to long in normal code.
            long fbid = ((long)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetUserByFBID(fbid, callback, asyncState);
        }
        
        private object[] OnEndgetUserByFBID(System.IAsyncResult result) {
            RefDataSvc.SyvilinUser retVal = ((RefDataSvc.IDataSvc)(this)).EndgetUserByFBID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetUserByFBIDCompleted(object state) {
            // With no subscriber the lookup result and any error are dropped.
            if ((this.getUserByFBIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getUserByFBIDCompleted(this, new getUserByFBIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getUserByFBIDAsync(long fbid) {
            this.getUserByFBIDAsync(fbid, null);
        }
        
        public void getUserByFBIDAsync(long fbid, object userState) {
            if ((this.onBegingetUserByFBIDDelegate == null)) {
                this.onBegingetUserByFBIDDelegate = new BeginOperationDelegate(this.OnBegingetUserByFBID);
            }
            if ((this.onEndgetUserByFBIDDelegate == null)) {
                this.onEndgetUserByFBIDDelegate = new EndOperationDelegate(this.OnEndgetUserByFBID);
            }
            if ((this.ongetUserByFBIDCompletedDelegate == null)) {
                this.ongetUserByFBIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetUserByFBIDCompleted);
            }
            // fbid is boxed as long here because the parameter is long, which keeps the cast in
            // OnBegingetUserByFBID valid.
            base.InvokeAsync(this.onBegingetUserByFBIDDelegate, new object[] {
                        fbid}, this.onEndgetUserByFBIDDelegate, this.ongetUserByFBIDCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetNonPremiumUsers(System.DateTime signupdate, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetNonPremiumUsers(signupdate, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser[] RefDataSvc.IDataSvc.EndgetNonPremiumUsers(System.IAsyncResult result) {
            return base.Channel.EndgetNonPremiumUsers(result);
        }
        
        private System.IAsyncResult OnBegingetNonPremiumUsers(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The DateTime is passed to the channel unchanged. Whatever Kind the caller set
            // travels with it.
            System.DateTime signupdate = ((System.DateTime)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetNonPremiumUsers(signupdate, callback, asyncState);
        }
        
        private object[] OnEndgetNonPremiumUsers(System.IAsyncResult result) {
            // The result is an array of users. It is still wrapped as one element at index 0, so
            // handlers get the whole array from that position.
            RefDataSvc.SyvilinUser[] retVal = ((RefDataSvc.IDataSvc)(this)).EndgetNonPremiumUsers(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetNonPremiumUsersCompleted(object state) {
            // With no subscriber the user array and any error are dropped.
            if ((this.getNonPremiumUsersCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getNonPremiumUsersCompleted(this, new getNonPremiumUsersCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getNonPremiumUsersAsync(System.DateTime signupdate) {
            this.getNonPremiumUsersAsync(signupdate, null);
        }
        
        public void getNonPremiumUsersAsync(System.DateTime signupdate, object userState) {
            if ((this.onBegingetNonPremiumUsersDelegate == null)) {
                this.onBegingetNonPremiumUsersDelegate = new BeginOperationDelegate(this.OnBegingetNonPremiumUsers);
            }
            if ((this.onEndgetNonPremiumUsersDelegate == null)) {
                this.onEndgetNonPremiumUsersDelegate = new EndOperationDelegate(this.OnEndgetNonPremiumUsers);
            }
            if ((this.ongetNonPremiumUsersCompletedDelegate == null)) {
                this.ongetNonPremiumUsersCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetNonPremiumUsersCompleted);
            }
            // A single DateTime is boxed at index 0, which is where OnBegingetNonPremiumUsers
            // reads it back.
            base.InvokeAsync(this.onBegingetNonPremiumUsersDelegate, new object[] {
                        signupdate}, this.onEndgetNonPremiumUsersDelegate, this.ongetNonPremiumUsersCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetTotalUsersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetTotalUsersByAffiliateID(affiliateid, startdate, enddate, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int RefDataSvc.IDataSvc.EndgetTotalUsersByAffiliateID(System.IAsyncResult result) {
            return base.Channel.EndgetTotalUsersByAffiliateID(result);
        }
        
        private System.IAsyncResult OnBegingetTotalUsersByAffiliateID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The three slots are read as string, DateTime, DateTime at indexes 0 to 2. This must
            // match the array built by the four-argument getTotalUsersByAffiliateIDAsync.
            string affiliateid = ((string)(inValues[0]));
            System.DateTime startdate = ((System.DateTime)(inValues[1]));
            System.DateTime enddate = ((System.DateTime)(inValues[2]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetTotalUsersByAffiliateID(affiliateid, startdate, enddate, callback, asyncState);
        }
        
        private object[] OnEndgetTotalUsersByAffiliateID(System.IAsyncResult result) {
            // The count comes back as int and is boxed into the result array, so handlers unbox it
            // from index 0.
            int retVal = ((RefDataSvc.IDataSvc)(this)).EndgetTotalUsersByAffiliateID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetTotalUsersByAffiliateIDCompleted(object state) {
            // As with the other completions, no subscriber means the count or error is discarded.
            if ((this.getTotalUsersByAffiliateIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getTotalUsersByAffiliateIDCompleted(this, new getTotalUsersByAffiliateIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getTotalUsersByAffiliateIDAsync(string affiliateid, System.DateTime startdate, System.DateTime enddate) {
            // This passes a null userState, with the same limit on telling overlapping calls apart
            // as the other short overloads.
            this.getTotalUsersByAffiliateIDAsync(affiliateid, startdate, enddate, null);
        }
    }
}
#pragma warning restore 1591
