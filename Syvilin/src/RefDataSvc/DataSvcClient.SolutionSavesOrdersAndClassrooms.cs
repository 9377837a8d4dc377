/*
 * Wraps each IDataSvc service operation so callers can use the WCF channel either through the
 * Begin/End pattern or through the event-based Async pattern. The explicit Begin/End members
 * forward straight to base.Channel. The private OnBegin, OnEnd and OnCompleted helpers adapt those
 * calls to the object-array and delegate shapes that ClientBase.InvokeAsync expects. A public
 * xxxAsync call caches its three helper delegates in instance fields on first use, packs its
 * arguments into an object array and hands it to InvokeAsync. InvokeAsync runs Begin, then End
 * when the reply arrives, then posts the Completed helper back to the synchronization context
 * captured at the call, and that helper raises the matching Completed event with typed args. The
 * argument order packed by each Async method must match the indexes its OnBegin helper reads.
 */
namespace RefDataSvc {
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        /// <summary>
        /// Being an explicit interface implementation, this is reachable only through an IDataSvc
        /// reference; the attribute only hides it from editor completion lists in the default view.
        /// It hands solution, callback and asyncState unchanged to the channel proxy, which starts
        /// the remote call and returns the IAsyncResult that must later be passed to
        /// EndsaveSolution.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginsaveSolution(RefDataSvc.SyvilinSolution solution, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginsaveSolution(solution, callback, asyncState);
        }
        
        /// <summary>
        /// Must receive the IAsyncResult returned by BeginsaveSolution on this same channel. A
        /// fault or communication error from the remote call surfaces as an exception here, not at
        /// Begin. The returned SyvilinSolution is whatever the service replied with.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinSolution IDataSvc.EndsaveSolution(System.IAsyncResult result) {
            return base.Channel.EndsaveSolution(result);
        }
        
        /// <summary>
        /// Serves as InvokeAsync's begin delegate. inValues is the array built in
        /// saveSolutionAsync, so index 0 holds the solution. The call goes through an IDataSvc cast
        /// because BeginsaveSolution is implemented explicitly and cannot be called on this
        /// directly.
        /// </summary>
        private System.IAsyncResult OnBeginsaveSolution(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RefDataSvc.SyvilinSolution solution = ((RefDataSvc.SyvilinSolution)(inValues[0]));
            return ((IDataSvc)(this)).BeginsaveSolution(solution, callback, asyncState);
        }
        
        /// <summary>
        /// InvokeAsync calls this once the remote call completes. Wrapping the single return value
        /// in a one-element array is what places it at e.Results[0] for OnsaveSolutionCompleted. If
        /// EndsaveSolution throws, InvokeAsync records the exception as the completion error
        /// instead of a result.
        /// </summary>
        private object[] OnEndsaveSolution(System.IAsyncResult result) {
            RefDataSvc.SyvilinSolution retVal = ((IDataSvc)(this)).EndsaveSolution(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// InvokeAsync posts this to the synchronization context that was current when
        /// saveSolutionAsync ran, so under a UI context the handlers run on the UI thread. When
        /// nothing is subscribed to saveSolutionCompleted, both the result and any error are
        /// dropped without notice.
        /// </summary>
        private void OnsaveSolutionCompleted(object state) {
            if ((this.saveSolutionCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                // Results, Error, Cancelled and UserState are copied unchanged into the typed
                // args. When Error is set, InvokeAsync leaves Results null, so handlers should
                // check Error before reading a result.
                this.saveSolutionCompleted(this, new saveSolutionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passing null as userState means handlers cannot use UserState to tell overlapping
        /// saveSolution calls apart.
        /// </summary>
        public void saveSolutionAsync(RefDataSvc.SyvilinSolution solution) {
            this.saveSolutionAsync(solution, null);
        }
        
        /// <summary>
        /// Returns as soon as the call is started, and the outcome arrives only through
        /// saveSolutionCompleted. userState passes through InvokeAsync untouched and comes back as
        /// e.UserState, which lets a handler match a reply to its request.
        /// </summary>
        public void saveSolutionAsync(RefDataSvc.SyvilinSolution solution, object userState) {
            // Each of the three delegates is created on the first call and kept in a field, so
            // later calls reuse it instead of allocating a new one.
            if ((this.onBeginsaveSolutionDelegate == null)) {
                this.onBeginsaveSolutionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginsaveSolution);
            }
            if ((this.onEndsaveSolutionDelegate == null)) {
                this.onEndsaveSolutionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndsaveSolution);
            }
            if ((this.onsaveSolutionCompletedDelegate == null)) {
                this.onsaveSolutionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveSolutionCompleted);
            }
            // This one-element array is the inValues that OnBeginsaveSolution reads, and its order
            // defines which index holds which argument.
            base.InvokeAsync(this.onBeginsaveSolutionDelegate, new object[] {
                        solution}, this.onEndsaveSolutionDelegate, this.onsaveSolutionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes no operation arguments, only the callback and state the Begin/End pattern needs.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetLatestSolution(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetLatestSolution(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinSolution IDataSvc.EndgetLatestSolution(System.IAsyncResult result) {
            return base.Channel.EndgetLatestSolution(result);
        }
        
        /// <summary>
        /// inValues is never read here because getLatestSolutionAsync passes null instead of an
        /// argument array.
        /// </summary>
        private System.IAsyncResult OnBegingetLatestSolution(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IDataSvc)(this)).BegingetLatestSolution(callback, asyncState);
        }
        
        /// <summary>
        /// The reply is the single element of the results array, so the completion handler finds it
        /// at e.Results[0].
        /// </summary>
        private object[] OnEndgetLatestSolution(System.IAsyncResult result) {
            RefDataSvc.SyvilinSolution retVal = ((IDataSvc)(this)).EndgetLatestSolution(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs on the context captured by getLatestSolutionAsync; with no subscriber the fetched
        /// solution is discarded.
        /// </summary>
        private void OngetLatestSolutionCompleted(object state) {
            if ((this.getLatestSolutionCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getLatestSolutionCompleted(this, new getLatestSolutionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getLatestSolutionAsync() {
            this.getLatestSolutionAsync(null);
        }
        
        /// <summary>
        /// userState is the only value that distinguishes one pending getLatestSolution call from
        /// another in the completion handler.
        /// </summary>
        public void getLatestSolutionAsync(object userState) {
            if ((this.onBegingetLatestSolutionDelegate == null)) {
                this.onBegingetLatestSolutionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetLatestSolution);
            }
            if ((this.onEndgetLatestSolutionDelegate == null)) {
                this.onEndgetLatestSolutionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetLatestSolution);
            }
            if ((this.ongetLatestSolutionCompletedDelegate == null)) {
                this.ongetLatestSolutionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetLatestSolutionCompleted);
            }
            // A null input array is passed because the operation has no parameters;
            // OnBegingetLatestSolution never indexes it, so the null is never dereferenced.
            base.InvokeAsync(this.onBegingetLatestSolutionDelegate, null, this.onEndgetLatestSolutionDelegate, this.ongetLatestSolutionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// shareSolution takes only an int id and returns no value, so its End member is void.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginshareSolution(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginshareSolution(id, callback, asyncState);
        }
        
        /// <summary>
        /// Even with no return value, End still has to be called: it completes the call and throws
        /// any fault the service reported.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IDataSvc.EndshareSolution(System.IAsyncResult result) {
            base.Channel.EndshareSolution(result);
        }
        
        private System.IAsyncResult OnBeginshareSolution(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Unboxes index 0 back to int; anything other than a boxed int in that slot would
            // throw InvalidCastException.
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BeginshareSolution(id, callback, asyncState);
        }
        
        /// <summary>
        /// There is no return value, so null is returned; e.Results is then null, which is why
        /// OnshareSolutionCompleted builds a plain AsyncCompletedEventArgs without results.
        /// </summary>
        private object[] OnEndshareSolution(System.IAsyncResult result) {
            ((IDataSvc)(this)).EndshareSolution(result);
            return null;
        }
        
        /// <summary>
        /// Handlers of shareSolutionCompleted learn success or failure only from Error and
        /// Cancelled.
        /// </summary>
        private void OnshareSolutionCompleted(object state) {
            if ((this.shareSolutionCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.shareSolutionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void shareSolutionAsync(int id) {
            this.shareSolutionAsync(id, null);
        }
        
        /// <summary>
        /// The same lazy delegate caching as the other operations; the id is boxed into the object
        /// array handed to InvokeAsync.
        /// </summary>
        public void shareSolutionAsync(int id, object userState) {
            if ((this.onBeginshareSolutionDelegate == null)) {
                this.onBeginshareSolutionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginshareSolution);
            }
            if ((this.onEndshareSolutionDelegate == null)) {
                this.onEndshareSolutionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndshareSolution);
            }
            if ((this.onshareSolutionCompletedDelegate == null)) {
                this.onshareSolutionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnshareSolutionCompleted);
            }
            base.InvokeAsync(this.onBeginshareSolutionDelegate, new object[] {
                        id}, this.onEndshareSolutionDelegate, this.onshareSolutionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// ordernumber is forwarded as given, including null or an empty string; any check on its
        /// form happens on the service side, if at all.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetOrderByOrderNumber(string ordernumber, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetOrderByOrderNumber(ordernumber, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinOrder IDataSvc.EndgetOrderByOrderNumber(System.IAsyncResult result) {
            return base.Channel.EndgetOrderByOrderNumber(result);
        }
        
        private System.IAsyncResult OnBegingetOrderByOrderNumber(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // A null element casts to a null string without error, so a null ordernumber reaches
            // the service unchanged.
            string ordernumber = ((string)(inValues[0]));
            return ((IDataSvc)(this)).BegingetOrderByOrderNumber(ordernumber, callback, asyncState);
        }
        
        /// <summary>
        /// The single SyvilinOrder reply becomes e.Results[0] for OngetOrderByOrderNumberCompleted.
        /// </summary>
        private object[] OnEndgetOrderByOrderNumber(System.IAsyncResult result) {
            RefDataSvc.SyvilinOrder retVal = ((IDataSvc)(this)).EndgetOrderByOrderNumber(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Typed args are built only when a handler is attached; otherwise the order and any error
        /// are discarded.
        /// </summary>
        private void OngetOrderByOrderNumberCompleted(object state) {
            if ((this.getOrderByOrderNumberCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getOrderByOrderNumberCompleted(this, new getOrderByOrderNumberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getOrderByOrderNumberAsync(string ordernumber) {
            this.getOrderByOrderNumberAsync(ordernumber, null);
        }
        
        /// <summary>
        /// Delegates are cached on first use; the order number is packed as the only element of the
        /// argument array.
        /// </summary>
        public void getOrderByOrderNumberAsync(string ordernumber, object userState) {
            if ((this.onBegingetOrderByOrderNumberDelegate == null)) {
                this.onBegingetOrderByOrderNumberDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetOrderByOrderNumber);
            }
            if ((this.onEndgetOrderByOrderNumberDelegate == null)) {
                this.onEndgetOrderByOrderNumberDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetOrderByOrderNumber);
            }
            if ((this.ongetOrderByOrderNumberCompletedDelegate == null)) {
                this.ongetOrderByOrderNumberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetOrderByOrderNumberCompleted);
            }
            base.InvokeAsync(this.onBegingetOrderByOrderNumberDelegate, new object[] {
                        ordernumber}, this.onEndgetOrderByOrderNumberDelegate, this.ongetOrderByOrderNumberCompletedDelegate, userState);
        }
        
        /// <summary>
        /// saveOrder sends a SyvilinOrder and, like shareSolution, has no return value.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginsaveOrder(RefDataSvc.SyvilinOrder order, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginsaveOrder(order, callback, asyncState);
        }
        
        /// <summary>
        /// Calling End is still required so that a fault from the save is thrown to the caller.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IDataSvc.EndsaveOrder(System.IAsyncResult result) {
            base.Channel.EndsaveOrder(result);
        }
        
        /// <summary>
        /// Index 0 must hold the SyvilinOrder packed by saveOrderAsync.
        /// </summary>
        private System.IAsyncResult OnBeginsaveOrder(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RefDataSvc.SyvilinOrder order = ((RefDataSvc.SyvilinOrder)(inValues[0]));
            return ((IDataSvc)(this)).BeginsaveOrder(order, callback, asyncState);
        }
        
        /// <summary>
        /// Returning null leaves e.Results empty, matching the results-free args raised in
        /// OnsaveOrderCompleted.
        /// </summary>
        private object[] OnEndsaveOrder(System.IAsyncResult result) {
            ((IDataSvc)(this)).EndsaveOrder(result);
            return null;
        }
        
        /// <summary>
        /// Success or failure of the save is reported only through Error and Cancelled, since no
        /// data comes back.
        /// </summary>
        private void OnsaveOrderCompleted(object state) {
            if ((this.saveOrderCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.saveOrderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void saveOrderAsync(RefDataSvc.SyvilinOrder order) {
            this.saveOrderAsync(order, null);
        }
        
        /// <summary>
        /// Returns immediately; whether the order was stored is known only when saveOrderCompleted
        /// fires and Error is null.
        /// </summary>
        public void saveOrderAsync(RefDataSvc.SyvilinOrder order, object userState) {
            if ((this.onBeginsaveOrderDelegate == null)) {
                this.onBeginsaveOrderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginsaveOrder);
            }
            if ((this.onEndsaveOrderDelegate == null)) {
                this.onEndsaveOrderDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndsaveOrder);
            }
            if ((this.onsaveOrderCompletedDelegate == null)) {
                this.onsaveOrderCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveOrderCompleted);
            }
            base.InvokeAsync(this.onBeginsaveOrderDelegate, new object[] {
                        order}, this.onEndsaveOrderDelegate, this.onsaveOrderCompletedDelegate, userState);
        }
        
        /// <summary>
        /// getOrdersByAffiliateID takes an affiliate id and two DateTime values, forwarded
        /// unchanged to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetOrdersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetOrdersByAffiliateID(affiliateid, startdate, enddate, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinOrders[] IDataSvc.EndgetOrdersByAffiliateID(System.IAsyncResult result) {
            return base.Channel.EndgetOrdersByAffiliateID(result);
        }
        
        /// <summary>
        /// Example: getOrdersByAffiliateIDAsync("A1", d1, d2) packs {"A1", d1, d2}; index 0 is cast
        /// to string and indexes 1 and 2 are unboxed to DateTime. Reordering the array in only one
        /// of the two places would make the unboxing throw.
        /// </summary>
        private System.IAsyncResult OnBegingetOrdersByAffiliateID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string affiliateid = ((string)(inValues[0]));
            System.DateTime startdate = ((System.DateTime)(inValues[1]));
            System.DateTime enddate = ((System.DateTime)(inValues[2]));
            return ((IDataSvc)(this)).BegingetOrdersByAffiliateID(affiliateid, startdate, enddate, callback, asyncState);
        }
        
        /// <summary>
        /// The whole SyvilinOrders array is itself the single element of the results array, so
        /// e.Results[0] is the full array, not its first entry.
        /// </summary>
        private object[] OnEndgetOrdersByAffiliateID(System.IAsyncResult result) {
            RefDataSvc.SyvilinOrders[] retVal = ((IDataSvc)(this)).EndgetOrdersByAffiliateID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// With no subscriber the returned array and any error are dropped.
        /// </summary>
        private void OngetOrdersByAffiliateIDCompleted(object state) {
            if ((this.getOrdersByAffiliateIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getOrdersByAffiliateIDCompleted(this, new getOrdersByAffiliateIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getOrdersByAffiliateIDAsync(string affiliateid, System.DateTime startdate, System.DateTime enddate) {
            this.getOrdersByAffiliateIDAsync(affiliateid, startdate, enddate, null);
        }
        
        /// <summary>
        /// affiliateid, startdate and enddate are packed in that order, and the order must stay in
        /// step with OnBegingetOrdersByAffiliateID.
        /// </summary>
        public void getOrdersByAffiliateIDAsync(string affiliateid, System.DateTime startdate, System.DateTime enddate, object userState) {
            if ((this.onBegingetOrdersByAffiliateIDDelegate == null)) {
                this.onBegingetOrdersByAffiliateIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetOrdersByAffiliateID);
            }
            if ((this.onEndgetOrdersByAffiliateIDDelegate == null)) {
                this.onEndgetOrdersByAffiliateIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetOrdersByAffiliateID);
            }
            if ((this.ongetOrdersByAffiliateIDCompletedDelegate == null)) {
                this.ongetOrdersByAffiliateIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetOrdersByAffiliateIDCompleted);
            }
            base.InvokeAsync(this.onBegingetOrdersByAffiliateIDDelegate, new object[] {
                        affiliateid,
                        startdate,
                        enddate}, this.onEndgetOrdersByAffiliateIDDelegate, this.ongetOrdersByAffiliateIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes the same three arguments as getOrdersByAffiliateID and forwards them unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetTotalOrdersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetTotalOrdersByAffiliateID(affiliateid, startdate, enddate, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinOrders IDataSvc.EndgetTotalOrdersByAffiliateID(System.IAsyncResult result) {
            return base.Channel.EndgetTotalOrdersByAffiliateID(result);
        }
        
        /// <summary>
        /// Reads the same index layout as OnBegingetOrdersByAffiliateID: string at 0, DateTime at 1
        /// and 2.
        /// </summary>
        private System.IAsyncResult OnBegingetTotalOrdersByAffiliateID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string affiliateid = ((string)(inValues[0]));
            System.DateTime startdate = ((System.DateTime)(inValues[1]));
            System.DateTime enddate = ((System.DateTime)(inValues[2]));
            return ((IDataSvc)(this)).BegingetTotalOrdersByAffiliateID(affiliateid, startdate, enddate, callback, asyncState);
        }
        
        /// <summary>
        /// This operation returns one SyvilinOrders value, not an array, even though it takes the
        /// same arguments as getOrdersByAffiliateID.
        /// </summary>
        private object[] OnEndgetTotalOrdersByAffiliateID(System.IAsyncResult result) {
            RefDataSvc.SyvilinOrders retVal = ((IDataSvc)(this)).EndgetTotalOrdersByAffiliateID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// The typed args receive e.Results, whose first element is the single SyvilinOrders value.
        /// </summary>
        private void OngetTotalOrdersByAffiliateIDCompleted(object state) {
            if ((this.getTotalOrdersByAffiliateIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getTotalOrdersByAffiliateIDCompleted(this, new getTotalOrdersByAffiliateIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getTotalOrdersByAffiliateIDAsync(string affiliateid, System.DateTime startdate, System.DateTime enddate) {
            this.getTotalOrdersByAffiliateIDAsync(affiliateid, startdate, enddate, null);
        }
        
        /// <summary>
        /// Packs affiliateid, startdate and enddate in the same order that
        /// OnBegingetTotalOrdersByAffiliateID unpacks them.
        /// </summary>
        public void getTotalOrdersByAffiliateIDAsync(string affiliateid, System.DateTime startdate, System.DateTime enddate, object userState) {
            if ((this.onBegingetTotalOrdersByAffiliateIDDelegate == null)) {
                this.onBegingetTotalOrdersByAffiliateIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetTotalOrdersByAffiliateID);
            }
            if ((this.onEndgetTotalOrdersByAffiliateIDDelegate == null)) {
                this.onEndgetTotalOrdersByAffiliateIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetTotalOrdersByAffiliateID);
            }
            if ((this.ongetTotalOrdersByAffiliateIDCompletedDelegate == null)) {
                this.ongetTotalOrdersByAffiliateIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetTotalOrdersByAffiliateIDCompleted);
            }
            base.InvokeAsync(this.onBegingetTotalOrdersByAffiliateIDDelegate, new object[] {
                        affiliateid,
                        startdate,
                        enddate}, this.onEndgetTotalOrdersByAffiliateIDDelegate, this.ongetTotalOrdersByAffiliateIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes two int arguments, studentid first and classroomid second.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetClassroomStudent(int studentid, int classroomid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetClassroomStudent(studentid, classroomid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinClassroomStudent IDataSvc.EndgetClassroomStudent(System.IAsyncResult result) {
            return base.Channel.EndgetClassroomStudent(result);
        }
        
        /// <summary>
        /// Both values are int, so swapping the indexes here or in getClassroomStudentAsync would
        /// not throw; the service would just receive the two ids reversed.
        /// </summary>
        private System.IAsyncResult OnBegingetClassroomStudent(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int studentid = ((int)(inValues[0]));
            int classroomid = ((int)(inValues[1]));
            return ((IDataSvc)(this)).BegingetClassroomStudent(studentid, classroomid, callback, asyncState);
        }
        
        /// <summary>
        /// One SyvilinClassroomStudent comes back and becomes e.Results[0].
        /// </summary>
        private object[] OnEndgetClassroomStudent(System.IAsyncResult result) {
            RefDataSvc.SyvilinClassroomStudent retVal = ((IDataSvc)(this)).EndgetClassroomStudent(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Typed args are built only when a handler is attached to getClassroomStudentCompleted.
        /// </summary>
        private void OngetClassroomStudentCompleted(object state) {
            if ((this.getClassroomStudentCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getClassroomStudentCompleted(this, new getClassroomStudentCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getClassroomStudentAsync(int studentid, int classroomid) {
            this.getClassroomStudentAsync(studentid, classroomid, null);
        }
        
        /// <summary>
        /// studentid goes to index 0 and classroomid to index 1, matching the reads in
        /// OnBegingetClassroomStudent.
        /// </summary>
        public void getClassroomStudentAsync(int studentid, int classroomid, object userState) {
            if ((this.onBegingetClassroomStudentDelegate == null)) {
                this.onBegingetClassroomStudentDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetClassroomStudent);
            }
            if ((this.onEndgetClassroomStudentDelegate == null)) {
                this.onEndgetClassroomStudentDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetClassroomStudent);
            }
            if ((this.ongetClassroomStudentCompletedDelegate == null)) {
                this.ongetClassroomStudentCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetClassroomStudentCompleted);
            }
            base.InvokeAsync(this.onBegingetClassroomStudentDelegate, new object[] {
                        studentid,
                        classroomid}, this.onEndgetClassroomStudentDelegate, this.ongetClassroomStudentCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes a single admin id and returns an array of SyvilinClassroomStudent.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetClassroomStudentsByAdminID(int adminid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetClassroomStudentsByAdminID(adminid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinClassroomStudent[] IDataSvc.EndgetClassroomStudentsByAdminID(System.IAsyncResult result) {
            return base.Channel.EndgetClassroomStudentsByAdminID(result);
        }
        
        /// <summary>
        /// Index 0 must hold the boxed int packed by getClassroomStudentsByAdminIDAsync.
        /// </summary>
        private System.IAsyncResult OnBegingetClassroomStudentsByAdminID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int adminid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetClassroomStudentsByAdminID(adminid, callback, asyncState);
        }
        
        /// <summary>
        /// The array is wrapped whole as the single element of the results.
        /// </summary>
        private object[] OnEndgetClassroomStudentsByAdminID(System.IAsyncResult result) {
            RefDataSvc.SyvilinClassroomStudent[] retVal = ((IDataSvc)(this)).EndgetClassroomStudentsByAdminID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// With no subscriber, the returned array and any error are discarded.
        /// </summary>
        private void OngetClassroomStudentsByAdminIDCompleted(object state) {
            if ((this.getClassroomStudentsByAdminIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getClassroomStudentsByAdminIDCompleted(this, new getClassroomStudentsByAdminIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getClassroomStudentsByAdminIDAsync(int adminid) {
            this.getClassroomStudentsByAdminIDAsync(adminid, null);
        }
        
        /// <summary>
        /// The admin id is boxed into a one-element array for InvokeAsync.
        /// </summary>
        public void getClassroomStudentsByAdminIDAsync(int adminid, object userState) {
            if ((this.onBegingetClassroomStudentsByAdminIDDelegate == null)) {
                this.onBegingetClassroomStudentsByAdminIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetClassroomStudentsByAdminID);
            }
            if ((this.onEndgetClassroomStudentsByAdminIDDelegate == null)) {
                this.onEndgetClassroomStudentsByAdminIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetClassroomStudentsByAdminID);
            }
            if ((this.ongetClassroomStudentsByAdminIDCompletedDelegate == null)) {
                this.ongetClassroomStudentsByAdminIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetClassroomStudentsByAdminIDCompleted);
            }
            base.InvokeAsync(this.onBegingetClassroomStudentsByAdminIDDelegate, new object[] {
                        adminid}, this.onEndgetClassroomStudentsByAdminIDDelegate, this.ongetClassroomStudentsByAdminIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// getStudentsByAdminID has the same parameter and return types as
        /// getClassroomStudentsByAdminID but is a separate service operation with its own delegates
        /// and event.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetStudentsByAdminID(int adminid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetStudentsByAdminID(adminid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinClassroomStudent[] IDataSvc.EndgetStudentsByAdminID(System.IAsyncResult result) {
            return base.Channel.EndgetStudentsByAdminID(result);
        }
        
        /// <summary>
        /// Reads the admin id from index 0, as packed by getStudentsByAdminIDAsync.
        /// </summary>
        private System.IAsyncResult OnBegingetStudentsByAdminID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int adminid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetStudentsByAdminID(adminid, callback, asyncState);
        }
        
        /// <summary>
        /// The SyvilinClassroomStudent array becomes e.Results[0] for the completion handler.
        /// </summary>
        private object[] OnEndgetStudentsByAdminID(System.IAsyncResult result) {
            RefDataSvc.SyvilinClassroomStudent[] retVal = ((IDataSvc)(this)).EndgetStudentsByAdminID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raised on the context captured when getStudentsByAdminIDAsync was called, and only if a
        /// handler is attached.
        /// </summary>
        private void OngetStudentsByAdminIDCompleted(object state) {
            if ((this.getStudentsByAdminIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getStudentsByAdminIDCompleted(this, new getStudentsByAdminIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getStudentsByAdminIDAsync(int adminid) {
            this.getStudentsByAdminIDAsync(adminid, null);
        }
        
        /// <summary>
        /// The delegates are cached separately from the getClassroomStudentsByAdminID ones, so the
        /// two operations never share completion handlers.
        /// </summary>
        public void getStudentsByAdminIDAsync(int adminid, object userState) {
            if ((this.onBegingetStudentsByAdminIDDelegate == null)) {
                this.onBegingetStudentsByAdminIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetStudentsByAdminID);
            }
            if ((this.onEndgetStudentsByAdminIDDelegate == null)) {
                this.onEndgetStudentsByAdminIDDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetStudentsByAdminID);
            }
            if ((this.ongetStudentsByAdminIDCompletedDelegate == null)) {
                this.ongetStudentsByAdminIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetStudentsByAdminIDCompleted);
            }
            base.InvokeAsync(this.onBegingetStudentsByAdminIDDelegate, new object[] {
                        adminid}, this.onEndgetStudentsByAdminIDDelegate, this.ongetStudentsByAdminIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes a student id and returns an array of SyvilinClassroomStudent.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetClassroomStudentsByStudentID(int studentid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetClassroomStudentsByStudentID(studentid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinClassroomStudent[] IDataSvc.EndgetClassroomStudentsByStudentID(System.IAsyncResult result) {
            return base.Channel.EndgetClassroomStudentsByStudentID(result);
        }
        
        /// <summary>
        /// Expects a boxed int at index 0 of the argument array.
        /// </summary>
        private System.IAsyncResult OnBegingetClassroomStudentsByStudentID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int studentid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetClassroomStudentsByStudentID(studentid, callback, asyncState);
        }
        
        /// <summary>
        /// The returned array is wrapped as the single element of the results array.
        /// </summary>
        private object[] OnEndgetClassroomStudentsByStudentID(System.IAsyncResult result) {
            RefDataSvc.SyvilinClassroomStudent[] retVal = ((IDataSvc)(this)).EndgetClassroomStudentsByStudentID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Copies results, error, cancellation flag and user state into the typed args, and does so
        /// only when getClassroomStudentsByStudentIDCompleted has subscribers.
        /// </summary>
        private void OngetClassroomStudentsByStudentIDCompleted(object state) {
            if ((this.getClassroomStudentsByStudentIDCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getClassroomStudentsByStudentIDCompleted(this, new getClassroomStudentsByStudentIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
    }
}
