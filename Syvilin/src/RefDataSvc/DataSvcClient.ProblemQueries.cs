#pragma warning disable 1591

namespace RefDataSvc {

    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        
        /// <summary>
        /// Starts the call with a null userState, so completed events from overlapping calls cannot
        /// be told apart by UserState.
        /// </summary>
        public void getProblemAsync(int id) {
            this.getProblemAsync(id, null);
        }
        
        /// <summary>
        /// Follows the same pattern as the paged queries below with a single id argument. The id is
        /// packed at index 0, and the begin delegate for this operation reads it from that
        /// position.
        /// </summary>
        public void getProblemAsync(int id, object userState) {
            // Each delegate is created on the first call and then reused by every later call on
            // this client instance, so repeated calls allocate no new delegates.
            if ((this.onBegingetProblemDelegate == null)) {
                this.onBegingetProblemDelegate = new BeginOperationDelegate(this.OnBegingetProblem);
            }
            if ((this.onEndgetProblemDelegate == null)) {
                this.onEndgetProblemDelegate = new EndOperationDelegate(this.OnEndgetProblem);
            }
            if ((this.ongetProblemCompletedDelegate == null)) {
                this.ongetProblemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemCompleted);
            }
            // ClientBase.InvokeAsync runs the begin delegate with the packed arguments and hands
            // the resulting IAsyncResult to the end delegate. It then posts the completed callback
            // through the synchronization context captured when this method was called. Completed
            // event handlers therefore run on the caller's context, for example a UI thread, not
            // on the I/O thread that received the reply.
            base.InvokeAsync(this.onBegingetProblemDelegate, new object[] {
                        id}, this.onEndgetProblemDelegate, this.ongetProblemCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Hidden from IntelliSense by EditorBrowsable Advanced, and forwards straight to the
        /// channel proxy. Pass the IAsyncResult returned here to the matching End method.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetProblemsByUserID(int userid, int startrow, int endrow, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblemsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        /// <summary>
        /// Standard Begin/End pairing: this waits for the reply if it has not yet arrived and
        /// rethrows any fault raised by the call.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::RefDataSvc.SyvilinProblem[] IDataSvc.EndgetProblemsByUserID(global::System.IAsyncResult result) {
            return base.Channel.EndgetProblemsByUserID(result);
        }
        
        /// <summary>
        /// Unpacks by position. The array built in getProblemsByUserIDAsync puts userid at 0,
        /// startrow at 1 and endrow at 2. All three are int, so the casts still succeed if either
        /// side is reordered alone, and the wrong values reach the service with no error raised.
        /// </summary>
        private global::System.IAsyncResult OnBegingetProblemsByUserID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            // Goes through the interface cast because the Begin method is an explicit interface
            // implementation and is not reachable through this directly.
            return ((IDataSvc)(this)).BegingetProblemsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the single return value in a one-element array. InvokeAsync carries this array as
        /// the Results of the completed state, which is passed unchanged to
        /// getProblemsByUserIDCompletedEventArgs.
        /// </summary>
        private object[] OnEndgetProblemsByUserID(global::System.IAsyncResult result) {
            // Any fault from the service or the channel surfaces here. InvokeAsync catches it and
            // delivers it as e.Error on the completed event rather than letting it escape to the
            // caller.
            global::RefDataSvc.SyvilinProblem[] retVal = ((IDataSvc)(this)).EndgetProblemsByUserID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Runs through the posted callback. With no subscriber, the results, any error and the
        /// cancelled flag are all dropped. A caller that needs to see failures must subscribe
        /// before the call completes.
        /// </summary>
        private void OngetProblemsByUserIDCompleted(object state) {
            if ((this.getProblemsByUserIDCompleted != null)) {
                // ClientBase posts an InvokeAsyncCompletedEventArgs as the state, so this cast
                // holds for every callback it delivers.
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getProblemsByUserIDCompleted(this, new getProblemsByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts the call with a null userState, so overlapping calls arrive at the handler with
        /// the same UserState.
        /// </summary>
        public void getProblemsByUserIDAsync(int userid, int startrow, int endrow) {
            this.getProblemsByUserIDAsync(userid, startrow, endrow, null);
        }
        
        /// <summary>
        /// userState comes back unchanged as UserState on the completed event. This lets one
        /// handler tell several overlapping calls apart.
        /// </summary>
        public void getProblemsByUserIDAsync(int userid, int startrow, int endrow, object userState) {
            if ((this.onBegingetProblemsByUserIDDelegate == null)) {
                this.onBegingetProblemsByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetProblemsByUserID);
            }
            if ((this.onEndgetProblemsByUserIDDelegate == null)) {
                this.onEndgetProblemsByUserIDDelegate = new EndOperationDelegate(this.OnEndgetProblemsByUserID);
            }
            if ((this.ongetProblemsByUserIDCompletedDelegate == null)) {
                this.ongetProblemsByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemsByUserIDCompleted);
            }
            // The order must match the indices read in OnBegingetProblemsByUserID. The values are
            // boxed, and unboxing there requires exactly int. Packing a long or short instead
            // would throw InvalidCastException on the begin side.
            base.InvokeAsync(this.onBegingetProblemsByUserIDDelegate, new object[] {
                        userid,
                        startrow,
                        endrow}, this.onEndgetProblemsByUserIDDelegate, this.ongetProblemsByUserIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetMobileProblemsByUserID(int userid, int startrow, int endrow, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetMobileProblemsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::RefDataSvc.SyvilinProblem[] IDataSvc.EndgetMobileProblemsByUserID(global::System.IAsyncResult result) {
            return base.Channel.EndgetMobileProblemsByUserID(result);
        }
        
        /// <summary>
        /// Reads folder-style arguments by the same positions as the user query: the id at 0,
        /// startrow at 1, endrow at 2.
        /// </summary>
        private global::System.IAsyncResult OnBegingetMobileProblemsByUserID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((IDataSvc)(this)).BegingetMobileProblemsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetMobileProblemsByUserID(global::System.IAsyncResult result) {
            // The mobile query returns the same SyvilinProblem[] type as the plain query, so both
            // share one result shape.
            global::RefDataSvc.SyvilinProblem[] retVal = ((IDataSvc)(this)).EndgetMobileProblemsByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetMobileProblemsByUserIDCompleted(object state) {
            if ((this.getMobileProblemsByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getMobileProblemsByUserIDCompleted(this, new getMobileProblemsByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getMobileProblemsByUserIDAsync(int userid, int startrow, int endrow) {
            this.getMobileProblemsByUserIDAsync(userid, startrow, endrow, null);
        }
        
        /// <summary>
        /// The packing order must match the indices read in OnBegingetMobileProblemsByUserID.
        /// </summary>
        public void getMobileProblemsByUserIDAsync(int userid, int startrow, int endrow, object userState) {
            if ((this.onBegingetMobileProblemsByUserIDDelegate == null)) {
                this.onBegingetMobileProblemsByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetMobileProblemsByUserID);
            }
            if ((this.onEndgetMobileProblemsByUserIDDelegate == null)) {
                this.onEndgetMobileProblemsByUserIDDelegate = new EndOperationDelegate(this.OnEndgetMobileProblemsByUserID);
            }
            if ((this.ongetMobileProblemsByUserIDCompletedDelegate == null)) {
                this.ongetMobileProblemsByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetMobileProblemsByUserIDCompleted);
            }
            base.InvokeAsync(this.onBegingetMobileProblemsByUserIDDelegate, new object[] {
                        userid,
                        startrow,
                        endrow}, this.onEndgetMobileProblemsByUserIDDelegate, this.ongetMobileProblemsByUserIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetProblemsByFolderID(int folderid, int startrow, int endrow, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblemsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::RefDataSvc.SyvilinProblem[] IDataSvc.EndgetProblemsByFolderID(global::System.IAsyncResult result) {
            return base.Channel.EndgetProblemsByFolderID(result);
        }
        
        /// <summary>
        /// folderid sits at index 0, followed by the row bounds, matching the array built in
        /// getProblemsByFolderIDAsync.
        /// </summary>
        private global::System.IAsyncResult OnBegingetProblemsByFolderID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int folderid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((IDataSvc)(this)).BegingetProblemsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetProblemsByFolderID(global::System.IAsyncResult result) {
            global::RefDataSvc.SyvilinProblem[] retVal = ((IDataSvc)(this)).EndgetProblemsByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetProblemsByFolderIDCompleted(object state) {
            if ((this.getProblemsByFolderIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getProblemsByFolderIDCompleted(this, new getProblemsByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getProblemsByFolderIDAsync(int folderid, int startrow, int endrow) {
            this.getProblemsByFolderIDAsync(folderid, startrow, endrow, null);
        }
        
        /// <summary>
        /// The packing order must match the indices read in OnBegingetProblemsByFolderID.
        /// </summary>
        public void getProblemsByFolderIDAsync(int folderid, int startrow, int endrow, object userState) {
            if ((this.onBegingetProblemsByFolderIDDelegate == null)) {
                this.onBegingetProblemsByFolderIDDelegate = new BeginOperationDelegate(this.OnBegingetProblemsByFolderID);
            }
            if ((this.onEndgetProblemsByFolderIDDelegate == null)) {
                this.onEndgetProblemsByFolderIDDelegate = new EndOperationDelegate(this.OnEndgetProblemsByFolderID);
            }
            if ((this.ongetProblemsByFolderIDCompletedDelegate == null)) {
                this.ongetProblemsByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemsByFolderIDCompleted);
            }
            base.InvokeAsync(this.onBegingetProblemsByFolderIDDelegate, new object[] {
                        folderid,
                        startrow,
                        endrow}, this.onEndgetProblemsByFolderIDDelegate, this.ongetProblemsByFolderIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetMobileProblemsByFolderID(int folderid, int startrow, int endrow, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetMobileProblemsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::RefDataSvc.SyvilinProblem[] IDataSvc.EndgetMobileProblemsByFolderID(global::System.IAsyncResult result) {
            return base.Channel.EndgetMobileProblemsByFolderID(result);
        }
        
        /// <summary>
        /// Index positions are shared with OnBegingetProblemsByFolderID, and the arrays in both
        /// async methods are built the same way.
        /// </summary>
        private global::System.IAsyncResult OnBegingetMobileProblemsByFolderID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int folderid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((IDataSvc)(this)).BegingetMobileProblemsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetMobileProblemsByFolderID(global::System.IAsyncResult result) {
            global::RefDataSvc.SyvilinProblem[] retVal = ((IDataSvc)(this)).EndgetMobileProblemsByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetMobileProblemsByFolderIDCompleted(object state) {
            if ((this.getMobileProblemsByFolderIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getMobileProblemsByFolderIDCompleted(this, new getMobileProblemsByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getMobileProblemsByFolderIDAsync(int folderid, int startrow, int endrow) {
            this.getMobileProblemsByFolderIDAsync(folderid, startrow, endrow, null);
        }
        
        /// <summary>
        /// The packing order must match the indices read in OnBegingetMobileProblemsByFolderID.
        /// </summary>
        public void getMobileProblemsByFolderIDAsync(int folderid, int startrow, int endrow, object userState) {
            if ((this.onBegingetMobileProblemsByFolderIDDelegate == null)) {
                this.onBegingetMobileProblemsByFolderIDDelegate = new BeginOperationDelegate(this.OnBegingetMobileProblemsByFolderID);
            }
            if ((this.onEndgetMobileProblemsByFolderIDDelegate == null)) {
                this.onEndgetMobileProblemsByFolderIDDelegate = new EndOperationDelegate(this.OnEndgetMobileProblemsByFolderID);
            }
            if ((this.ongetMobileProblemsByFolderIDCompletedDelegate == null)) {
                this.ongetMobileProblemsByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetMobileProblemsByFolderIDCompleted);
            }
            base.InvokeAsync(this.onBegingetMobileProblemsByFolderIDDelegate, new object[] {
                        folderid,
                        startrow,
                        endrow}, this.onEndgetMobileProblemsByFolderIDDelegate, this.ongetMobileProblemsByFolderIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Worksheet and graph queries take only an id and no row bounds, so their argument arrays
        /// have one element.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetProblemsByWorksheetID(int worksheetid, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblemsByWorksheetID(worksheetid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::RefDataSvc.SyvilinProblem[] IDataSvc.EndgetProblemsByWorksheetID(global::System.IAsyncResult result) {
            return base.Channel.EndgetProblemsByWorksheetID(result);
        }
        
        /// <summary>
        /// A one-element array, with worksheetid at index 0.
        /// </summary>
        private global::System.IAsyncResult OnBegingetProblemsByWorksheetID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int worksheetid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetProblemsByWorksheetID(worksheetid, callback, asyncState);
        }
        
        private object[] OnEndgetProblemsByWorksheetID(global::System.IAsyncResult result) {
            global::RefDataSvc.SyvilinProblem[] retVal = ((IDataSvc)(this)).EndgetProblemsByWorksheetID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetProblemsByWorksheetIDCompleted(object state) {
            if ((this.getProblemsByWorksheetIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getProblemsByWorksheetIDCompleted(this, new getProblemsByWorksheetIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getProblemsByWorksheetIDAsync(int worksheetid) {
            this.getProblemsByWorksheetIDAsync(worksheetid, null);
        }
        
        /// <summary>
        /// Packs only worksheetid, matching the single read in OnBegingetProblemsByWorksheetID.
        /// </summary>
        public void getProblemsByWorksheetIDAsync(int worksheetid, object userState) {
            if ((this.onBegingetProblemsByWorksheetIDDelegate == null)) {
                this.onBegingetProblemsByWorksheetIDDelegate = new BeginOperationDelegate(this.OnBegingetProblemsByWorksheetID);
            }
            if ((this.onEndgetProblemsByWorksheetIDDelegate == null)) {
                this.onEndgetProblemsByWorksheetIDDelegate = new EndOperationDelegate(this.OnEndgetProblemsByWorksheetID);
            }
            if ((this.ongetProblemsByWorksheetIDCompletedDelegate == null)) {
                this.ongetProblemsByWorksheetIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemsByWorksheetIDCompleted);
            }
            base.InvokeAsync(this.onBegingetProblemsByWorksheetIDDelegate, new object[] {
                        worksheetid}, this.onEndgetProblemsByWorksheetIDDelegate, this.ongetProblemsByWorksheetIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetProblemsByGraphID(int graphid, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblemsByGraphID(graphid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::RefDataSvc.SyvilinProblem[] IDataSvc.EndgetProblemsByGraphID(global::System.IAsyncResult result) {
            return base.Channel.EndgetProblemsByGraphID(result);
        }
        
        /// <summary>
        /// A one-element array, with graphid at index 0.
        /// </summary>
        private global::System.IAsyncResult OnBegingetProblemsByGraphID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int graphid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetProblemsByGraphID(graphid, callback, asyncState);
        }
        
        private object[] OnEndgetProblemsByGraphID(global::System.IAsyncResult result) {
            global::RefDataSvc.SyvilinProblem[] retVal = ((IDataSvc)(this)).EndgetProblemsByGraphID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetProblemsByGraphIDCompleted(object state) {
            if ((this.getProblemsByGraphIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getProblemsByGraphIDCompleted(this, new getProblemsByGraphIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getProblemsByGraphIDAsync(int graphid) {
            this.getProblemsByGraphIDAsync(graphid, null);
        }
        
        /// <summary>
        /// Packs only graphid, matching the single read in OnBegingetProblemsByGraphID.
        /// </summary>
        public void getProblemsByGraphIDAsync(int graphid, object userState) {
            if ((this.onBegingetProblemsByGraphIDDelegate == null)) {
                this.onBegingetProblemsByGraphIDDelegate = new BeginOperationDelegate(this.OnBegingetProblemsByGraphID);
            }
            if ((this.onEndgetProblemsByGraphIDDelegate == null)) {
                this.onEndgetProblemsByGraphIDDelegate = new EndOperationDelegate(this.OnEndgetProblemsByGraphID);
            }
            if ((this.ongetProblemsByGraphIDCompletedDelegate == null)) {
                this.ongetProblemsByGraphIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemsByGraphIDCompleted);
            }
            base.InvokeAsync(this.onBegingetProblemsByGraphIDDelegate, new object[] {
                        graphid}, this.onEndgetProblemsByGraphIDDelegate, this.ongetProblemsByGraphIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Count queries return a plain int instead of an array of problems.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetProblemsCountByUserID(int userid, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblemsCountByUserID(userid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetProblemsCountByUserID(global::System.IAsyncResult result) {
            return base.Channel.EndgetProblemsCountByUserID(result);
        }
        
        private global::System.IAsyncResult OnBegingetProblemsCountByUserID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetProblemsCountByUserID(userid, callback, asyncState);
        }
        
        private object[] OnEndgetProblemsCountByUserID(global::System.IAsyncResult result) {
            // The int count is boxed into the one-element results array. It reaches
            // getProblemsCountByUserIDCompletedEventArgs as an object.
            int retVal = ((IDataSvc)(this)).EndgetProblemsCountByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetProblemsCountByUserIDCompleted(object state) {
            if ((this.getProblemsCountByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getProblemsCountByUserIDCompleted(this, new getProblemsCountByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getProblemsCountByUserIDAsync(int userid) {
            this.getProblemsCountByUserIDAsync(userid, null);
        }
        
        /// <summary>
        /// Packs only userid, matching the single read in OnBegingetProblemsCountByUserID.
        /// </summary>
        public void getProblemsCountByUserIDAsync(int userid, object userState) {
            if ((this.onBegingetProblemsCountByUserIDDelegate == null)) {
                this.onBegingetProblemsCountByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetProblemsCountByUserID);
            }
            if ((this.onEndgetProblemsCountByUserIDDelegate == null)) {
                this.onEndgetProblemsCountByUserIDDelegate = new EndOperationDelegate(this.OnEndgetProblemsCountByUserID);
            }
            if ((this.ongetProblemsCountByUserIDCompletedDelegate == null)) {
                this.ongetProblemsCountByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemsCountByUserIDCompleted);
            }
            base.InvokeAsync(this.onBegingetProblemsCountByUserIDDelegate, new object[] {
                        userid}, this.onEndgetProblemsCountByUserIDDelegate, this.ongetProblemsCountByUserIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetMobileProblemsCountByUserID(int userid, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetMobileProblemsCountByUserID(userid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetMobileProblemsCountByUserID(global::System.IAsyncResult result) {
            return base.Channel.EndgetMobileProblemsCountByUserID(result);
        }
        
        private global::System.IAsyncResult OnBegingetMobileProblemsCountByUserID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetMobileProblemsCountByUserID(userid, callback, asyncState);
        }
        
        private object[] OnEndgetMobileProblemsCountByUserID(global::System.IAsyncResult result) {
            // The count is boxed the same way as in OnEndgetProblemsCountByUserID.
            int retVal = ((IDataSvc)(this)).EndgetMobileProblemsCountByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetMobileProblemsCountByUserIDCompleted(object state) {
            if ((this.getMobileProblemsCountByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getMobileProblemsCountByUserIDCompleted(this, new getMobileProblemsCountByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getMobileProblemsCountByUserIDAsync(int userid) {
            this.getMobileProblemsCountByUserIDAsync(userid, null);
        }
        
        /// <summary>
        /// Packs only userid, matching the single read in OnBegingetMobileProblemsCountByUserID.
        /// </summary>
        public void getMobileProblemsCountByUserIDAsync(int userid, object userState) {
            if ((this.onBegingetMobileProblemsCountByUserIDDelegate == null)) {
                this.onBegingetMobileProblemsCountByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetMobileProblemsCountByUserID);
            }
            if ((this.onEndgetMobileProblemsCountByUserIDDelegate == null)) {
                this.onEndgetMobileProblemsCountByUserIDDelegate = new EndOperationDelegate(this.OnEndgetMobileProblemsCountByUserID);
            }
            if ((this.ongetMobileProblemsCountByUserIDCompletedDelegate == null)) {
                this.ongetMobileProblemsCountByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetMobileProblemsCountByUserIDCompleted);
            }
            base.InvokeAsync(this.onBegingetMobileProblemsCountByUserIDDelegate, new object[] {
                        userid}, this.onEndgetMobileProblemsCountByUserIDDelegate, this.ongetMobileProblemsCountByUserIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetProblemsCountByFolderID(int folderid, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetProblemsCountByFolderID(folderid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetProblemsCountByFolderID(global::System.IAsyncResult result) {
            return base.Channel.EndgetProblemsCountByFolderID(result);
        }
        
        private global::System.IAsyncResult OnBegingetProblemsCountByFolderID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int folderid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetProblemsCountByFolderID(folderid, callback, asyncState);
        }
        
        private object[] OnEndgetProblemsCountByFolderID(global::System.IAsyncResult result) {
            // The count is boxed into the one-element results array like the other count queries.
            int retVal = ((IDataSvc)(this)).EndgetProblemsCountByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetProblemsCountByFolderIDCompleted(object state) {
            if ((this.getProblemsCountByFolderIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getProblemsCountByFolderIDCompleted(this, new getProblemsCountByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getProblemsCountByFolderIDAsync(int folderid) {
            this.getProblemsCountByFolderIDAsync(folderid, null);
        }
        
        /// <summary>
        /// Packs only folderid, matching the single read in OnBegingetProblemsCountByFolderID.
        /// </summary>
        public void getProblemsCountByFolderIDAsync(int folderid, object userState) {
            if ((this.onBegingetProblemsCountByFolderIDDelegate == null)) {
                this.onBegingetProblemsCountByFolderIDDelegate = new BeginOperationDelegate(this.OnBegingetProblemsCountByFolderID);
            }
            if ((this.onEndgetProblemsCountByFolderIDDelegate == null)) {
                this.onEndgetProblemsCountByFolderIDDelegate = new EndOperationDelegate(this.OnEndgetProblemsCountByFolderID);
            }
            if ((this.ongetProblemsCountByFolderIDCompletedDelegate == null)) {
                this.ongetProblemsCountByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetProblemsCountByFolderIDCompleted);
            }
            base.InvokeAsync(this.onBegingetProblemsCountByFolderIDDelegate, new object[] {
                        folderid}, this.onEndgetProblemsCountByFolderIDDelegate, this.ongetProblemsCountByFolderIDCompletedDelegate, userState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        global::System.IAsyncResult IDataSvc.BegingetMobileProblemsCountByFolderID(int folderid, global::System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetMobileProblemsCountByFolderID(folderid, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetMobileProblemsCountByFolderID(global::System.IAsyncResult result) {
            return base.Channel.EndgetMobileProblemsCountByFolderID(result);
        }
        
        private global::System.IAsyncResult OnBegingetMobileProblemsCountByFolderID(object[] inValues, global::System.AsyncCallback callback, object asyncState) {
            int folderid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetMobileProblemsCountByFolderID(folderid, callback, asyncState);
        }
        
        private object[] OnEndgetMobileProblemsCountByFolderID(global::System.IAsyncResult result) {
            // The count is boxed the same way as in OnEndgetProblemsCountByFolderID.
            int retVal = ((IDataSvc)(this)).EndgetMobileProblemsCountByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// As with the other handlers, the result and any error are dropped when no handler is
        /// attached.
        /// </summary>
        private void OngetMobileProblemsCountByFolderIDCompleted(object state) {
            if ((this.getMobileProblemsCountByFolderIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getMobileProblemsCountByFolderIDCompleted(this, new getMobileProblemsCountByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts the call with a null userState, so overlapping calls cannot be told apart by
        /// UserState.
        /// </summary>
        public void getMobileProblemsCountByFolderIDAsync(int folderid) {
            this.getMobileProblemsCountByFolderIDAsync(folderid, null);
        }
    }
}

#pragma warning restore 1591
