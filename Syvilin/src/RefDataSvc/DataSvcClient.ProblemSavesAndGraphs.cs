/*
 * Exposes the remote data service's problem, graph and worksheet calls in the event-based
 * asynchronous pattern on top of WCF's ClientBase. A public XAsync method packs its arguments into
 * an object array, makes sure three cached delegates exist, and hands everything to InvokeAsync.
 * ClientBase then calls OnBeginX, which unpacks the array and calls the explicit IDataSvc.BeginX,
 * which forwards to the channel. When the reply arrives, OnEndX calls EndX and wraps the result in
 * an array. ClientBase then posts OnXCompleted, which raises the XCompleted event with typed args.
 * Packing order in XAsync must match the unpacking order in OnBeginX.
 */
namespace RefDataSvc {
    using System;
    
    
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        
        /// <summary>
        /// Starts the per-folder mobile problem count call and returns at once. Like the other
        /// XAsync methods here, it boxes folderid into slot 0 of the argument array and passes
        /// userState through, so the value comes back unchanged as e.UserState on the completed
        /// args.
        /// </summary>
        public void getMobileProblemsCountByFolderIDAsync(int folderid, object userState) {
            // Each of the three delegate fields is built only when it is still null, so the first
            // call on a client instance allocates them and every later call reuses the same
            // delegates.
            if ((this.onBegingetMobileProblemsCountByFolderIDDelegate == null)) {
                this.onBegingetMobileProblemsCountByFolderIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetMobileProblemsCountByFolderID);
            }
            if ((this.onEndgetMobileProblemsCountByFolderIDDelegate == null)) {
                this.onEndgetMobileProblemsCountByFolderIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetMobileProblemsCountByFolderID);
            }
            if ((this.ongetMobileProblemsCountByFolderIDCompletedDelegate == null)) {
                this.ongetMobileProblemsCountByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetMobileProblemsCountByFolderIDCompleted);
            }
            // InvokeAsync does not wait for the reply. It captures the current synchronization
            // context, for example a UI thread, and later posts the completed callback back to
            // that context with an InvokeAsyncCompletedEventArgs.
            base.InvokeAsync(this.onBegingetMobileProblemsCountByFolderIDDelegate, new object[] {
                        folderid}, this.onEndgetMobileProblemsCountByFolderIDDelegate, this.ongetMobileProblemsCountByFolderIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The Advanced EditorBrowsable setting can hide this member from IntelliSense. Because the
        /// Begin/End pair is an explicit interface implementation, it is reachable only through an
        /// IDataSvc reference, and it just forwards to the channel proxy that does the messaging.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BeginsaveProblem(RefDataSvc.SyvilinProblem problem, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginsaveProblem(problem, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinProblem RefDataSvc.IDataSvc.EndsaveProblem(System.IAsyncResult result) {
            // The IAsyncResult given here must be the one returned by BeginsaveProblem for the
            // same call. The channel raises any service or transport fault from this End call.
            return base.Channel.EndsaveProblem(result);
        }
        
        private System.IAsyncResult OnBeginsaveProblem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Casting the array slot back to SyvilinProblem relies on saveProblemAsync having
            // placed the problem at index 0. A null problem passes this cast and is sent as-is.
            RefDataSvc.SyvilinProblem problem = ((RefDataSvc.SyvilinProblem)(inValues[0]));
            // The cast of this to IDataSvc is needed because BeginsaveProblem is implemented
            // explicitly and is not visible on the class type itself.
            return ((RefDataSvc.IDataSvc)(this)).BeginsaveProblem(problem, callback, asyncState);
        }
        
        /// <summary>
        /// InvokeAsync's end delegate has to return object[], so the single return value is wrapped
        /// in a one-element array. ClientBase passes that array on as e.Results.
        /// </summary>
        private object[] OnEndsaveProblem(System.IAsyncResult result) {
            // ClientBase catches an exception thrown by this End call and reports it through
            // e.Error on the completed args, rather than letting it reach the code that called
            // saveProblemAsync.
            RefDataSvc.SyvilinProblem retVal = ((RefDataSvc.IDataSvc)(this)).EndsaveProblem(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs on the context captured by saveProblemAsync, with state holding the
        /// InvokeAsyncCompletedEventArgs that ClientBase built. If no handler is attached to
        /// saveProblemCompleted, the result and any error are dropped without notice.
        /// </summary>
        private void OnsaveProblemCompleted(object state) {
            if ((this.saveProblemCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                // The typed args copy all four parts of e: the results array, the error, the
                // cancelled flag and the caller's userState.
                this.saveProblemCompleted(this, new saveProblemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Convenience overload: it passes a null userState, so handlers see null in e.UserState
        /// and cannot tell overlapping saves apart by state.
        /// </summary>
        public void saveProblemAsync(RefDataSvc.SyvilinProblem problem) {
            this.saveProblemAsync(problem, null);
        }
        
        /// <summary>
        /// Several saves may be in flight at once on one client. Passing a distinct userState for
        /// each call is how a completed handler matches a reply to its request.
        /// </summary>
        public void saveProblemAsync(RefDataSvc.SyvilinProblem problem, object userState) {
            if ((this.onBeginsaveProblemDelegate == null)) {
                this.onBeginsaveProblemDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBeginsaveProblem);
            }
            if ((this.onEndsaveProblemDelegate == null)) {
                this.onEndsaveProblemDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndsaveProblem);
            }
            if ((this.onsaveProblemCompletedDelegate == null)) {
                this.onsaveProblemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveProblemCompleted);
            }
            // The problem reference must stay in slot 0, because OnBeginsaveProblem reads it from
            // there.
            base.InvokeAsync(this.onBeginsaveProblemDelegate, new object[] {
                        problem}, this.onEndsaveProblemDelegate, this.onsaveProblemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Despite its name, the problem parameter is an integer key, not a SyvilinProblem object;
        /// it is passed to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegindeleteProblem(int problem, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegindeleteProblem(problem, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        bool RefDataSvc.IDataSvc.EnddeleteProblem(System.IAsyncResult result) {
            // Returns the boolean produced by the service call; this client does not interpret it.
            return base.Channel.EnddeleteProblem(result);
        }
        
        private System.IAsyncResult OnBegindeleteProblem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Unboxing with (int) works only when the slot holds a boxed int; any other boxed type
            // throws InvalidCastException. deleteProblemAsync must therefore keep putting an int
            // at index 0.
            int problem = ((int)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegindeleteProblem(problem, callback, asyncState);
        }
        
        private object[] OnEnddeleteProblem(System.IAsyncResult result) {
            // If EnddeleteProblem throws, ClientBase reports the exception through e.Error, and no
            // retVal array is produced.
            bool retVal = ((RefDataSvc.IDataSvc)(this)).EnddeleteProblem(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises deleteProblemCompleted on the captured context; without a subscriber, the boolean
        /// outcome is discarded.
        /// </summary>
        private void OndeleteProblemCompleted(object state) {
            if ((this.deleteProblemCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.deleteProblemCompleted(this, new deleteProblemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void deleteProblemAsync(int problem) {
            // Forwards with a null userState to the full overload.
            this.deleteProblemAsync(problem, null);
        }
        
        /// <summary>
        /// Works the same way as saveProblemAsync, but the single argument is a boxed int instead
        /// of an object reference.
        /// </summary>
        public void deleteProblemAsync(int problem, object userState) {
            if ((this.onBegindeleteProblemDelegate == null)) {
                this.onBegindeleteProblemDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegindeleteProblem);
            }
            if ((this.onEnddeleteProblemDelegate == null)) {
                this.onEnddeleteProblemDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEnddeleteProblem);
            }
            if ((this.ondeleteProblemCompletedDelegate == null)) {
                this.ondeleteProblemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OndeleteProblemCompleted);
            }
            // Example: deleteProblemAsync(42, tag) builds inValues {42}; OnBegindeleteProblem
            // unboxes 42, and later the completed args carry tag as UserState.
            base.InvokeAsync(this.onBegindeleteProblemDelegate, new object[] {
                        problem}, this.onEnddeleteProblemDelegate, this.ondeleteProblemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Fetches one graph by its integer id through the channel; the Begin/End pair has the same
        /// shape as the problem operations.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetGraph(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetGraph(id, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinGraph RefDataSvc.IDataSvc.EndgetGraph(System.IAsyncResult result) {
            return base.Channel.EndgetGraph(result);
        }
        
        private System.IAsyncResult OnBegingetGraph(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The id comes from slot 0, where getGraphAsync placed it.
            int id = ((int)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetGraph(id, callback, asyncState);
        }
        
        private object[] OnEndgetGraph(System.IAsyncResult result) {
            // The SyvilinGraph returned by the service, which may be null, becomes the only
            // element of the results array.
            RefDataSvc.SyvilinGraph retVal = ((RefDataSvc.IDataSvc)(this)).EndgetGraph(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Without a getGraphCompleted subscriber, the fetched graph is not delivered anywhere.
        /// </summary>
        private void OngetGraphCompleted(object state) {
            if ((this.getGraphCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getGraphCompleted(this, new getGraphCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getGraphAsync(int id) {
            // Passes a null userState to the full overload.
            this.getGraphAsync(id, null);
        }
        
        /// <summary>
        /// The cached delegates belong to this client instance, so separate DataSvcClient objects
        /// each build their own set on first use.
        /// </summary>
        public void getGraphAsync(int id, object userState) {
            if ((this.onBegingetGraphDelegate == null)) {
                this.onBegingetGraphDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetGraph);
            }
            if ((this.onEndgetGraphDelegate == null)) {
                this.onEndgetGraphDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetGraph);
            }
            if ((this.ongetGraphCompletedDelegate == null)) {
                this.ongetGraphCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetGraphCompleted);
            }
            // A single boxed id is the whole argument list for this operation.
            base.InvokeAsync(this.onBegingetGraphDelegate, new object[] {
                        id}, this.onEndgetGraphDelegate, this.ongetGraphCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Paged query by user: userid, startrow and endrow go to the channel unchanged. The client
        /// does no range check, so a startrow greater than endrow is still sent.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetGraphsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetGraphsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinGraph[] RefDataSvc.IDataSvc.EndgetGraphsByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetGraphsByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetGraphsByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The three slots are read in the same order getGraphsByUserIDAsync wrote them.
            // Swapping two writes would quietly send, for example, startrow as userid, with no
            // error, because all three are ints.
            int userid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetGraphsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetGraphsByUserID(System.IAsyncResult result) {
            // The whole SyvilinGraph array, possibly empty or null, is wrapped as a single
            // element. So e.Results has length 1, not one entry per graph.
            RefDataSvc.SyvilinGraph[] retVal = ((RefDataSvc.IDataSvc)(this)).EndgetGraphsByUserID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises getGraphsByUserIDCompleted with the array result, the error, the cancelled flag
        /// and userState.
        /// </summary>
        private void OngetGraphsByUserIDCompleted(object state) {
            if ((this.getGraphsByUserIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getGraphsByUserIDCompleted(this, new getGraphsByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getGraphsByUserIDAsync(int userid, int startrow, int endrow) {
            // Passes a null userState to the four-argument overload.
            this.getGraphsByUserIDAsync(userid, startrow, endrow, null);
        }
        
        /// <summary>
        /// Example: getGraphsByUserIDAsync(7, 0, 19, tag) builds inValues {7, 0, 19};
        /// OnBegingetGraphsByUserID unboxes userid=7, startrow=0, endrow=19 and forwards them with
        /// the ClientBase callback.
        /// </summary>
        public void getGraphsByUserIDAsync(int userid, int startrow, int endrow, object userState) {
            if ((this.onBegingetGraphsByUserIDDelegate == null)) {
                this.onBegingetGraphsByUserIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetGraphsByUserID);
            }
            if ((this.onEndgetGraphsByUserIDDelegate == null)) {
                this.onEndgetGraphsByUserIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetGraphsByUserID);
            }
            if ((this.ongetGraphsByUserIDCompletedDelegate == null)) {
                this.ongetGraphsByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetGraphsByUserIDCompleted);
            }
            base.InvokeAsync(this.onBegingetGraphsByUserIDDelegate, new object[] {
                        userid,
                        startrow,
                        endrow}, this.onEndgetGraphsByUserIDDelegate, this.ongetGraphsByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Same paged layout as the by-user query, keyed by folderid in the first position.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetGraphsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetGraphsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinGraph[] RefDataSvc.IDataSvc.EndgetGraphsByFolderID(System.IAsyncResult result) {
            return base.Channel.EndgetGraphsByFolderID(result);
        }
        
        private System.IAsyncResult OnBegingetGraphsByFolderID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Slot order folderid, startrow, endrow must match the array built in
            // getGraphsByFolderIDAsync.
            int folderid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetGraphsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetGraphsByFolderID(System.IAsyncResult result) {
            // As with the by-user query, the graph array is carried as one element of the results.
            RefDataSvc.SyvilinGraph[] retVal = ((RefDataSvc.IDataSvc)(this)).EndgetGraphsByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Without a subscriber, the page of graphs is dropped.
        /// </summary>
        private void OngetGraphsByFolderIDCompleted(object state) {
            if ((this.getGraphsByFolderIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getGraphsByFolderIDCompleted(this, new getGraphsByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getGraphsByFolderIDAsync(int folderid, int startrow, int endrow) {
            // Passes a null userState to the four-argument overload.
            this.getGraphsByFolderIDAsync(folderid, startrow, endrow, null);
        }
        
        public void getGraphsByFolderIDAsync(int folderid, int startrow, int endrow, object userState) {
            if ((this.onBegingetGraphsByFolderIDDelegate == null)) {
                this.onBegingetGraphsByFolderIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetGraphsByFolderID);
            }
            if ((this.onEndgetGraphsByFolderIDDelegate == null)) {
                this.onEndgetGraphsByFolderIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetGraphsByFolderID);
            }
            if ((this.ongetGraphsByFolderIDCompletedDelegate == null)) {
                this.ongetGraphsByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetGraphsByFolderIDCompleted);
            }
            // Example: folder 3, rows 20 to 39 gives inValues {3, 20, 39}; the values are sent as
            // given, with nothing computed from them.
            base.InvokeAsync(this.onBegingetGraphsByFolderIDDelegate, new object[] {
                        folderid,
                        startrow,
                        endrow}, this.onEndgetGraphsByFolderIDDelegate, this.ongetGraphsByFolderIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Returns a count of graphs for a user as an int. Together with the paged query, it lets a
        /// caller work out how many pages to request.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetGraphsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetGraphsCountByUserID(userid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        int RefDataSvc.IDataSvc.EndgetGraphsCountByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetGraphsCountByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetGraphsCountByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Reads the single boxed userid placed by getGraphsCountByUserIDAsync.
            int userid = ((int)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetGraphsCountByUserID(userid, callback, asyncState);
        }
        
        private object[] OnEndgetGraphsCountByUserID(System.IAsyncResult result) {
            // The int count is boxed into the one-element results array.
            int retVal = ((RefDataSvc.IDataSvc)(this)).EndgetGraphsCountByUserID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises getGraphsCountByUserIDCompleted; without a subscriber, the count is lost.
        /// </summary>
        private void OngetGraphsCountByUserIDCompleted(object state) {
            if ((this.getGraphsCountByUserIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getGraphsCountByUserIDCompleted(this, new getGraphsCountByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getGraphsCountByUserIDAsync(int userid) {
            this.getGraphsCountByUserIDAsync(userid, null);
        }
        
        /// <summary>
        /// Starts the user graph count call; userState passes through to the completed args
        /// untouched.
        /// </summary>
        public void getGraphsCountByUserIDAsync(int userid, object userState) {
            if ((this.onBegingetGraphsCountByUserIDDelegate == null)) {
                this.onBegingetGraphsCountByUserIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetGraphsCountByUserID);
            }
            if ((this.onEndgetGraphsCountByUserIDDelegate == null)) {
                this.onEndgetGraphsCountByUserIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetGraphsCountByUserID);
            }
            if ((this.ongetGraphsCountByUserIDCompletedDelegate == null)) {
                this.ongetGraphsCountByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetGraphsCountByUserIDCompleted);
            }
            base.InvokeAsync(this.onBegingetGraphsCountByUserIDDelegate, new object[] {
                        userid}, this.onEndgetGraphsCountByUserIDDelegate, this.ongetGraphsCountByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Folder counterpart of the user count; it returns an int from the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetGraphsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetGraphsCountByFolderID(folderid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        int RefDataSvc.IDataSvc.EndgetGraphsCountByFolderID(System.IAsyncResult result) {
            return base.Channel.EndgetGraphsCountByFolderID(result);
        }
        
        private System.IAsyncResult OnBegingetGraphsCountByFolderID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The folderid comes from slot 0.
            int folderid = ((int)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetGraphsCountByFolderID(folderid, callback, asyncState);
        }
        
        private object[] OnEndgetGraphsCountByFolderID(System.IAsyncResult result) {
            // A failure here appears as e.Error on the completed args, not as an exception at the
            // original call.
            int retVal = ((RefDataSvc.IDataSvc)(this)).EndgetGraphsCountByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises getGraphsCountByFolderIDCompleted only when a handler is attached.
        /// </summary>
        private void OngetGraphsCountByFolderIDCompleted(object state) {
            if ((this.getGraphsCountByFolderIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getGraphsCountByFolderIDCompleted(this, new getGraphsCountByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getGraphsCountByFolderIDAsync(int folderid) {
            this.getGraphsCountByFolderIDAsync(folderid, null);
        }
        
        /// <summary>
        /// Starts the folder graph count call with one boxed argument.
        /// </summary>
        public void getGraphsCountByFolderIDAsync(int folderid, object userState) {
            if ((this.onBegingetGraphsCountByFolderIDDelegate == null)) {
                this.onBegingetGraphsCountByFolderIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetGraphsCountByFolderID);
            }
            if ((this.onEndgetGraphsCountByFolderIDDelegate == null)) {
                this.onEndgetGraphsCountByFolderIDDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetGraphsCountByFolderID);
            }
            if ((this.ongetGraphsCountByFolderIDCompletedDelegate == null)) {
                this.ongetGraphsCountByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetGraphsCountByFolderIDCompleted);
            }
            base.InvokeAsync(this.onBegingetGraphsCountByFolderIDDelegate, new object[] {
                        folderid}, this.onEndgetGraphsCountByFolderIDDelegate, this.ongetGraphsCountByFolderIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Sends a SyvilinGraph to the service and receives a SyvilinGraph back through
        /// EndsaveGraph.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BeginsaveGraph(RefDataSvc.SyvilinGraph graph, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginsaveGraph(graph, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinGraph RefDataSvc.IDataSvc.EndsaveGraph(System.IAsyncResult result) {
            return base.Channel.EndsaveGraph(result);
        }
        
        private System.IAsyncResult OnBeginsaveGraph(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Reads the graph reference from slot 0. A null reference passes this cast and is
            // forwarded to the channel as null.
            RefDataSvc.SyvilinGraph graph = ((RefDataSvc.SyvilinGraph)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BeginsaveGraph(graph, callback, asyncState);
        }
        
        private object[] OnEndsaveGraph(System.IAsyncResult result) {
            // The save returns a SyvilinGraph, which may differ from the one sent. Use the
            // returned instance when the service fills in values.
            RefDataSvc.SyvilinGraph retVal = ((RefDataSvc.IDataSvc)(this)).EndsaveGraph(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Hands the saved graph from e.Results to saveGraphCompleted handlers.
        /// </summary>
        private void OnsaveGraphCompleted(object state) {
            if ((this.saveGraphCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.saveGraphCompleted(this, new saveGraphCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void saveGraphAsync(RefDataSvc.SyvilinGraph graph) {
            // Passes a null userState to the full overload.
            this.saveGraphAsync(graph, null);
        }
        
        /// <summary>
        /// Saves are not serialized by this client: two calls started back to back both go out, and
        /// their completions may arrive in either order.
        /// </summary>
        public void saveGraphAsync(RefDataSvc.SyvilinGraph graph, object userState) {
            if ((this.onBeginsaveGraphDelegate == null)) {
                this.onBeginsaveGraphDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBeginsaveGraph);
            }
            if ((this.onEndsaveGraphDelegate == null)) {
                this.onEndsaveGraphDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndsaveGraph);
            }
            if ((this.onsaveGraphCompletedDelegate == null)) {
                this.onsaveGraphCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveGraphCompleted);
            }
            // The graph object reference itself is placed in the argument array, not a copy made
            // here.
            base.InvokeAsync(this.onBeginsaveGraphDelegate, new object[] {
                        graph}, this.onEndsaveGraphDelegate, this.onsaveGraphCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Deletes a graph by integer id and returns the service's boolean result.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegindeleteGraph(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegindeleteGraph(id, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        bool RefDataSvc.IDataSvc.EnddeleteGraph(System.IAsyncResult result) {
            return base.Channel.EnddeleteGraph(result);
        }
        
        private System.IAsyncResult OnBegindeleteGraph(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Unboxes the id that deleteGraphAsync stored at index 0.
            int id = ((int)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegindeleteGraph(id, callback, asyncState);
        }
        
        private object[] OnEnddeleteGraph(System.IAsyncResult result) {
            // The boolean becomes the only element of the results array.
            bool retVal = ((RefDataSvc.IDataSvc)(this)).EnddeleteGraph(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises deleteGraphCompleted when subscribed; otherwise the outcome and any error are
        /// dropped.
        /// </summary>
        private void OndeleteGraphCompleted(object state) {
            if ((this.deleteGraphCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.deleteGraphCompleted(this, new deleteGraphCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void deleteGraphAsync(int id) {
            // Passes a null userState to the full overload.
            this.deleteGraphAsync(id, null);
        }
        
        /// <summary>
        /// Follows the same lazy delegate setup and single-int packing as deleteProblemAsync.
        /// </summary>
        public void deleteGraphAsync(int id, object userState) {
            if ((this.onBegindeleteGraphDelegate == null)) {
                this.onBegindeleteGraphDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegindeleteGraph);
            }
            if ((this.onEnddeleteGraphDelegate == null)) {
                this.onEnddeleteGraphDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEnddeleteGraph);
            }
            if ((this.ondeleteGraphCompletedDelegate == null)) {
                this.ondeleteGraphCompletedDelegate = new System.Threading.SendOrPostCallback(this.OndeleteGraphCompleted);
            }
            base.InvokeAsync(this.onBegindeleteGraphDelegate, new object[] {
                        id}, this.onEnddeleteGraphDelegate, this.ondeleteGraphCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Fetches one worksheet by integer id through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetWorksheet(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetWorksheet(id, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinWorksheet RefDataSvc.IDataSvc.EndgetWorksheet(System.IAsyncResult result) {
            return base.Channel.EndgetWorksheet(result);
        }
        
        private System.IAsyncResult OnBegingetWorksheet(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Reads the id from slot 0 of the array built by getWorksheetAsync.
            int id = ((int)(inValues[0]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetWorksheet(id, callback, asyncState);
        }
        
        private object[] OnEndgetWorksheet(System.IAsyncResult result) {
            // The SyvilinWorksheet reply, or an exception recorded by ClientBase, flows on to
            // OngetWorksheetCompleted.
            RefDataSvc.SyvilinWorksheet retVal = ((RefDataSvc.IDataSvc)(this)).EndgetWorksheet(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises getWorksheetCompleted with the worksheet result on the captured context.
        /// </summary>
        private void OngetWorksheetCompleted(object state) {
            if ((this.getWorksheetCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getWorksheetCompleted(this, new getWorksheetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getWorksheetAsync(int id) {
            this.getWorksheetAsync(id, null);
        }
        
        /// <summary>
        /// Starts the worksheet fetch; the result arrives only through getWorksheetCompleted.
        /// </summary>
        public void getWorksheetAsync(int id, object userState) {
            if ((this.onBegingetWorksheetDelegate == null)) {
                this.onBegingetWorksheetDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.BeginOperationDelegate(this.OnBegingetWorksheet);
            }
            if ((this.onEndgetWorksheetDelegate == null)) {
                this.onEndgetWorksheetDelegate = new System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.EndOperationDelegate(this.OnEndgetWorksheet);
            }
            if ((this.ongetWorksheetCompletedDelegate == null)) {
                this.ongetWorksheetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetWorksheetCompleted);
            }
            base.InvokeAsync(this.onBegingetWorksheetDelegate, new object[] {
                        id}, this.onEndgetWorksheetDelegate, this.ongetWorksheetCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Paged worksheet query by user. It takes the same userid, startrow, endrow triple as the
        /// graph query and passes it through unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult RefDataSvc.IDataSvc.BegingetWorksheetsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetWorksheetsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinWorksheet[] RefDataSvc.IDataSvc.EndgetWorksheetsByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetWorksheetsByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetWorksheetsByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The slot order userid, startrow, endrow must match the packing done by the
            // four-argument getWorksheetsByUserIDAsync.
            int userid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((RefDataSvc.IDataSvc)(this)).BegingetWorksheetsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetWorksheetsByUserID(System.IAsyncResult result) {
            // The worksheet array is wrapped as a single results element, so e.Results has length
            // 1 no matter how many worksheets came back.
            RefDataSvc.SyvilinWorksheet[] retVal = ((RefDataSvc.IDataSvc)(this)).EndgetWorksheetsByUserID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises getWorksheetsByUserIDCompleted only when a handler is attached.
        /// </summary>
        private void OngetWorksheetsByUserIDCompleted(object state) {
            if ((this.getWorksheetsByUserIDCompleted != null)) {
                System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.getWorksheetsByUserIDCompleted(this, new getWorksheetsByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Forwards to the four-argument overload with a null userState, so e.UserState is null for
        /// calls made through this overload.
        /// </summary>
        public void getWorksheetsByUserIDAsync(int userid, int startrow, int endrow) {
            this.getWorksheetsByUserIDAsync(userid, startrow, endrow, null);
        }
    }
}
