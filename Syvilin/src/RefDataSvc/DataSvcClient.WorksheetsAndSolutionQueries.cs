#pragma warning disable 1591

namespace RefDataSvc {
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        
        /// <summary>
        /// Starts a paged worksheet query by user without blocking. The userid, startrow and endrow
        /// values are boxed in that order into the array that InvokeAsync later hands to the begin
        /// delegate. userState comes back unchanged in the completed event args, so callers can
        /// match several calls that are in flight at once.
        /// </summary>
        public void getWorksheetsByUserIDAsync(int userid, int startrow, int endrow, object userState) {
            // The three delegates are created on the first call only and kept in fields, so later
            // calls reuse the same instances instead of allocating new ones.
            if ((this.onBegingetWorksheetsByUserIDDelegate == null)) {
                this.onBegingetWorksheetsByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetWorksheetsByUserID);
            }
            if ((this.onEndgetWorksheetsByUserIDDelegate == null)) {
                this.onEndgetWorksheetsByUserIDDelegate = new EndOperationDelegate(this.OnEndgetWorksheetsByUserID);
            }
            // This callback is not run on the I/O thread. InvokeAsync posts it through the
            // asynchronous operation it captured when the call started, so with a UI
            // synchronization context the event is raised on the thread that made the call.
            if ((this.ongetWorksheetsByUserIDCompletedDelegate == null)) {
                this.ongetWorksheetsByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetWorksheetsByUserIDCompleted);
            }
            // The array order here must match the indexes the paired OnBegin method reads.
            // Swapping startrow and endrow would compile but send the wrong page bounds to the
            // service.
            this.InvokeAsync(this.onBegingetWorksheetsByUserIDDelegate, new object[] {
                        userid,
                        startrow,
                        endrow}, this.onEndgetWorksheetsByUserIDDelegate, this.ongetWorksheetsByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The explicit implementation keeps the Begin/End pair off the class's public surface, and
        /// EditorBrowsable Advanced hides it from basic IntelliSense. Callers reach it only through
        /// an IDataSvc reference, as the private OnBegin helpers do.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetWorksheetsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            // Forwards to the channel proxy held by ClientBase, which serializes the arguments and
            // sends the request. The returned IAsyncResult must later be passed to the matching
            // End method.
            return base.Channel.BegingetWorksheetsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SyvilinWorksheet[] IDataSvc.EndgetWorksheetsByFolderID(System.IAsyncResult result) {
            return base.Channel.EndgetWorksheetsByFolderID(result);
        }
        
        /// <summary>
        /// Adapts the generic BeginOperationDelegate shape to the typed call. For
        /// getWorksheetsByFolderIDAsync(7, 0, 19), inValues is {7, 0, 19}, so folderid is 7,
        /// startrow is 0 and endrow is 19.
        /// </summary>
        private System.IAsyncResult OnBegingetWorksheetsByFolderID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Unboxing needs the stored object to be exactly a boxed int. A long or short placed
            // in inValues would throw InvalidCastException here.
            int folderid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            // The cast to IDataSvc is required because the Begin method is implemented explicitly
            // and cannot be called through this alone.
            return ((IDataSvc)(this)).BegingetWorksheetsByFolderID(folderid, startrow, endrow, callback, asyncState);
        }
        
        /// <summary>
        /// Collects the reply once the channel call completes and packs the typed worksheet array
        /// into the object array shape that EndOperationDelegate must return.
        /// </summary>
        private object[] OnEndgetWorksheetsByFolderID(System.IAsyncResult result) {
            // If the call failed, End throws here. InvokeAsync catches that exception and reports
            // it through Error in the completed args instead of letting it reach the caller.
            SyvilinWorksheet[] retVal = ((IDataSvc)(this)).EndgetWorksheetsByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Receives the InvokeAsyncCompletedEventArgs that ClientBase posts after the end step. It
        /// rewraps its Results, Error, Cancelled and UserState into the operation-specific args
        /// type.
        /// </summary>
        private void OngetWorksheetsByFolderIDCompleted(object state) {
            // When nothing is subscribed, the result, and any error, is dropped silently.
            // Subscribe before calling the Async method.
            if ((this.getWorksheetsByFolderIDCompleted != null)) {
                // The state passed to this callback is always the args object built by
                // InvokeAsync, so the direct cast matches how ClientBase calls it.
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getWorksheetsByFolderIDCompleted(this, new getWorksheetsByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Convenience overload. A null userState means the completed event cannot tell this call
        /// apart from others by state.
        /// </summary>
        public void getWorksheetsByFolderIDAsync(int folderid, int startrow, int endrow) {
            this.getWorksheetsByFolderIDAsync(folderid, startrow, endrow, null);
        }
        
        /// <summary>
        /// The folder-scoped counterpart of the user query. The three boxed arguments go in the
        /// order folderid, startrow, endrow, and OnBegingetWorksheetsByFolderID unpacks them in
        /// that same order.
        /// </summary>
        public void getWorksheetsByFolderIDAsync(int folderid, int startrow, int endrow, object userState) {
            if ((this.onBegingetWorksheetsByFolderIDDelegate == null)) {
                this.onBegingetWorksheetsByFolderIDDelegate = new BeginOperationDelegate(this.OnBegingetWorksheetsByFolderID);
            }
            if ((this.onEndgetWorksheetsByFolderIDDelegate == null)) {
                this.onEndgetWorksheetsByFolderIDDelegate = new EndOperationDelegate(this.OnEndgetWorksheetsByFolderID);
            }
            // The completed delegate field is shared by every folder query on this client
            // instance, and each call's own userState is what tells the results apart.
            if ((this.ongetWorksheetsByFolderIDCompletedDelegate == null)) {
                this.ongetWorksheetsByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetWorksheetsByFolderIDCompleted);
            }
            // The client passes startrow and endrow to the service as given. No range or order
            // checks happen before the request is sent.
            this.InvokeAsync(this.onBegingetWorksheetsByFolderIDDelegate, new object[] {
                        folderid,
                        startrow,
                        endrow}, this.onEndgetWorksheetsByFolderIDDelegate, this.ongetWorksheetsByFolderIDCompletedDelegate, userState);
        }

        /// <summary>
        /// Count query for worksheets by user. It takes a single argument and produces a single
        /// int, so its inValues and result arrays each hold one element.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetWorksheetsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetWorksheetsCountByUserID(userid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetWorksheetsCountByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetWorksheetsCountByUserID(result);
        }
        
        /// <summary>
        /// Reads the only argument at index 0. It depends on getWorksheetsCountByUserIDAsync boxing
        /// exactly one int.
        /// </summary>
        private System.IAsyncResult OnBegingetWorksheetsCountByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetWorksheetsCountByUserID(userid, callback, asyncState);
        }
        
        /// <summary>
        /// The int count is boxed into a one-element array. The completed args are built from that
        /// array through e.Results.
        /// </summary>
        private object[] OnEndgetWorksheetsCountByUserID(System.IAsyncResult result) {
            int retVal = ((IDataSvc)(this)).EndgetWorksheetsCountByUserID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises getWorksheetsCountByUserIDCompleted only when a handler is attached. With no
        /// handler, the count is discarded.
        /// </summary>
        private void OngetWorksheetsCountByUserIDCompleted(object state) {
            if ((this.getWorksheetsCountByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getWorksheetsCountByUserIDCompleted(this, new getWorksheetsCountByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes null as userState and delegates to the full overload below.
        /// </summary>
        public void getWorksheetsCountByUserIDAsync(int userid) {
            this.getWorksheetsCountByUserIDAsync(userid, null);
        }
        
        /// <summary>
        /// Lazily builds the begin, end and completed delegates for the user count call, then
        /// starts it. Paging bounds are not needed because the service returns a total.
        /// </summary>
        public void getWorksheetsCountByUserIDAsync(int userid, object userState) {
            if ((this.onBegingetWorksheetsCountByUserIDDelegate == null)) {
                this.onBegingetWorksheetsCountByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetWorksheetsCountByUserID);
            }
            if ((this.onEndgetWorksheetsCountByUserIDDelegate == null)) {
                this.onEndgetWorksheetsCountByUserIDDelegate = new EndOperationDelegate(this.OnEndgetWorksheetsCountByUserID);
            }
            if ((this.ongetWorksheetsCountByUserIDCompletedDelegate == null)) {
                this.ongetWorksheetsCountByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetWorksheetsCountByUserIDCompleted);
            }
            // The one-element array {userid} lines up with index 0 read in
            // OnBegingetWorksheetsCountByUserID.
            this.InvokeAsync(this.onBegingetWorksheetsCountByUserIDDelegate, new object[] {
                        userid}, this.onEndgetWorksheetsCountByUserIDDelegate, this.ongetWorksheetsCountByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begin half of the folder count call, forwarded unchanged to the channel proxy.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetWorksheetsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetWorksheetsCountByFolderID(folderid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetWorksheetsCountByFolderID(System.IAsyncResult result) {
            return base.Channel.EndgetWorksheetsCountByFolderID(result);
        }
        
        /// <summary>
        /// Takes folderid from index 0 of the boxed arguments before calling the explicit Begin
        /// method through an IDataSvc reference.
        /// </summary>
        private System.IAsyncResult OnBegingetWorksheetsCountByFolderID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int folderid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetWorksheetsCountByFolderID(folderid, callback, asyncState);
        }
        
        /// <summary>
        /// Wraps the returned count so the generic end delegate can hand it to InvokeAsync.
        /// </summary>
        private object[] OnEndgetWorksheetsCountByFolderID(System.IAsyncResult result) {
            int retVal = ((IDataSvc)(this)).EndgetWorksheetsCountByFolderID(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Turns the posted completion state into getWorksheetsCountByFolderIDCompletedEventArgs
        /// for subscribers.
        /// </summary>
        private void OngetWorksheetsCountByFolderIDCompleted(object state) {
            if ((this.getWorksheetsCountByFolderIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.getWorksheetsCountByFolderIDCompleted(this, new getWorksheetsCountByFolderIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getWorksheetsCountByFolderIDAsync(int folderid) {
            this.getWorksheetsCountByFolderIDAsync(folderid, null);
        }
        
        /// <summary>
        /// Same lazy delegate setup as the other count methods. Each operation has its own fields,
        /// so starting one operation never replaces another operation's callbacks.
        /// </summary>
        public void getWorksheetsCountByFolderIDAsync(int folderid, object userState) {
            if ((this.onBegingetWorksheetsCountByFolderIDDelegate == null)) {
                this.onBegingetWorksheetsCountByFolderIDDelegate = new BeginOperationDelegate(this.OnBegingetWorksheetsCountByFolderID);
            }
            if ((this.onEndgetWorksheetsCountByFolderIDDelegate == null)) {
                this.onEndgetWorksheetsCountByFolderIDDelegate = new EndOperationDelegate(this.OnEndgetWorksheetsCountByFolderID);
            }
            if ((this.ongetWorksheetsCountByFolderIDCompletedDelegate == null)) {
                this.ongetWorksheetsCountByFolderIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetWorksheetsCountByFolderIDCompleted);
            }
            this.InvokeAsync(this.onBegingetWorksheetsCountByFolderIDDelegate, new object[] {
                        folderid}, this.onEndgetWorksheetsCountByFolderIDDelegate, this.ongetWorksheetsCountByFolderIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begin half of the save call. The worksheet object goes to the channel to be serialized,
        /// and its End counterpart returns a SyvilinWorksheet.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginsaveWorksheet(SyvilinWorksheet worksheet, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginsaveWorksheet(worksheet, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SyvilinWorksheet IDataSvc.EndsaveWorksheet(System.IAsyncResult result) {
            return base.Channel.EndsaveWorksheet(result);
        }
        
        private System.IAsyncResult OnBeginsaveWorksheet(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // A cast of a null reference to a class type succeeds, so a null worksheet passed to
            // saveWorksheetAsync reaches the channel as null rather than failing here.
            RefDataSvc.SyvilinWorksheet worksheet = ((RefDataSvc.SyvilinWorksheet)(inValues[0]));
            return ((IDataSvc)(this)).BeginsaveWorksheet(worksheet, callback, asyncState);
        }
        
        private object[] OnEndsaveWorksheet(System.IAsyncResult result) {
            // The service's returned worksheet, not the argument that was sent, is what goes into
            // the results array for the completed event.
            RefDataSvc.SyvilinWorksheet retVal = ((IDataSvc)(this)).EndsaveWorksheet(result);
            return new object[] {
                    retVal};
        }
        
        private void OnsaveWorksheetCompleted(object state) {
            if ((this.saveWorksheetCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Subscribers receive the saved worksheet through saveWorksheetCompletedEventArgs
                // built from e.Results. A failed save arrives with Error set instead.
                this.saveWorksheetCompleted(this, new saveWorksheetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Starts a save with no user state.
        /// </summary>
        public void saveWorksheetAsync(RefDataSvc.SyvilinWorksheet worksheet) {
            this.saveWorksheetAsync(worksheet, null);
        }
        
        /// <summary>
        /// Boxes the single worksheet reference into inValues. OnBeginsaveWorksheet expects it at
        /// index 0.
        /// </summary>
        public void saveWorksheetAsync(RefDataSvc.SyvilinWorksheet worksheet, object userState) {
            if ((this.onBeginsaveWorksheetDelegate == null)) {
                this.onBeginsaveWorksheetDelegate = new BeginOperationDelegate(this.OnBeginsaveWorksheet);
            }
            if ((this.onEndsaveWorksheetDelegate == null)) {
                this.onEndsaveWorksheetDelegate = new EndOperationDelegate(this.OnEndsaveWorksheet);
            }
            if ((this.onsaveWorksheetCompletedDelegate == null)) {
                this.onsaveWorksheetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnsaveWorksheetCompleted);
            }
            this.InvokeAsync(this.onBeginsaveWorksheetDelegate, new object[] {
                        worksheet}, this.onEndsaveWorksheetDelegate, this.onsaveWorksheetCompletedDelegate, userState);
        }

        /// <summary>
        /// Begin half of the delete call. It takes only the numeric id, and EnddeleteWorksheet
        /// yields the bool that the service returns.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegindeleteWorksheet(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegindeleteWorksheet(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IDataSvc.EnddeleteWorksheet(System.IAsyncResult result) {
            return base.Channel.EnddeleteWorksheet(result);
        }
        
        private System.IAsyncResult OnBegindeleteWorksheet(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // The id is unboxed from index 0, matching the one-element array built in
            // deleteWorksheetAsync.
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegindeleteWorksheet(id, callback, asyncState);
        }
        
        private object[] OnEnddeleteWorksheet(System.IAsyncResult result) {
            // The bool reply is boxed into the results array. A delete that throws on the service
            // side shows up as Error, not as false.
            bool retVal = ((IDataSvc)(this)).EnddeleteWorksheet(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Raises deleteWorksheetCompleted with the wrapped bool result, if any handler is
        /// attached.
        /// </summary>
        private void OndeleteWorksheetCompleted(object state) {
            if ((this.deleteWorksheetCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.deleteWorksheetCompleted(this, new deleteWorksheetCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void deleteWorksheetAsync(int id) {
            this.deleteWorksheetAsync(id, null);
        }

        /// <summary>
        /// Caches the three delete delegates on first use and starts the call. Several deletes can
        /// be outstanding at once and are told apart by userState.
        /// </summary>
        public void deleteWorksheetAsync(int id, object userState) {
            if ((this.onBegindeleteWorksheetDelegate == null)) {
                this.onBegindeleteWorksheetDelegate = new BeginOperationDelegate(this.OnBegindeleteWorksheet);
            }
            if ((this.onEnddeleteWorksheetDelegate == null)) {
                this.onEnddeleteWorksheetDelegate = new EndOperationDelegate(this.OnEnddeleteWorksheet);
            }
            if ((this.ondeleteWorksheetCompletedDelegate == null)) {
                this.ondeleteWorksheetCompletedDelegate = new System.Threading.SendOrPostCallback(this.OndeleteWorksheetCompleted);
            }
            this.InvokeAsync(this.onBegindeleteWorksheetDelegate, new object[] {
                        id}, this.onEnddeleteWorksheetDelegate, this.ondeleteWorksheetCompletedDelegate, userState);
        }

        
        /// <summary>
        /// Begin half of fetching one solution by id, forwarded directly to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetSolution(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetSolution(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SyvilinSolution IDataSvc.EndgetSolution(System.IAsyncResult result) {
            // Completes the single-solution fetch and returns the SyvilinSolution that was
            // deserialized from the reply.
            return base.Channel.EndgetSolution(result);
        }
        
        /// <summary>
        /// Unpacks the id boxed by getSolutionAsync and starts the typed call through the IDataSvc
        /// view of this client.
        /// </summary>
        private System.IAsyncResult OnBegingetSolution(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetSolution(id, callback, asyncState);
        }
        
        private object[] OnEndgetSolution(System.IAsyncResult result) {
            // The fetched solution is stored at index 0 of the results array that InvokeAsync
            // carries to the completed callback.
            RefDataSvc.SyvilinSolution retVal = ((IDataSvc)(this)).EndgetSolution(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetSolutionCompleted(object state) {
            if ((this.getSolutionCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Builds getSolutionCompletedEventArgs from the posted state and raises the event
                // on the captured context.
                this.getSolutionCompleted(this, new getSolutionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getSolutionAsync(int id) {
            this.getSolutionAsync(id, null);
        }
        
        /// <summary>
        /// Starts the single-solution fetch. The argument array holds just the id.
        /// </summary>
        public void getSolutionAsync(int id, object userState) {
            if ((this.onBegingetSolutionDelegate == null)) {
                this.onBegingetSolutionDelegate = new BeginOperationDelegate(this.OnBegingetSolution);
            }
            if ((this.onEndgetSolutionDelegate == null)) {
                this.onEndgetSolutionDelegate = new EndOperationDelegate(this.OnEndgetSolution);
            }
            if ((this.ongetSolutionCompletedDelegate == null)) {
                this.ongetSolutionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetSolutionCompleted);
            }
            this.InvokeAsync(this.onBegingetSolutionDelegate, new object[] {
                        id}, this.onEndgetSolutionDelegate, this.ongetSolutionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begin half of the paged solution query by user, with the same three-integer argument
        /// shape as the worksheet queries.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetSolutionsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetSolutionsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SyvilinSolution[] IDataSvc.EndgetSolutionsByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetSolutionsByUserID(result);
        }
        
        /// <summary>
        /// Index 0 holds userid, index 1 holds startrow and index 2 holds endrow. For
        /// getSolutionsByUserIDAsync(3, 20, 39) these read 3, 20 and 39.
        /// </summary>
        private System.IAsyncResult OnBegingetSolutionsByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((IDataSvc)(this)).BegingetSolutionsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetSolutionsByUserID(System.IAsyncResult result) {
            // The solution array from the service is stored unchanged as the single element of the
            // results array.
            RefDataSvc.SyvilinSolution[] retVal = ((IDataSvc)(this)).EndgetSolutionsByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetSolutionsByUserIDCompleted(object state) {
            if ((this.getSolutionsByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Handlers receive the page of solutions through
                // getSolutionsByUserIDCompletedEventArgs. Cancellation and error flags are copied
                // straight from the posted args.
                this.getSolutionsByUserIDCompleted(this, new getSolutionsByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getSolutionsByUserIDAsync(int userid, int startrow, int endrow) {
            this.getSolutionsByUserIDAsync(userid, startrow, endrow, null);
        }
        
        /// <summary>
        /// Lazily creates this operation's delegates and starts it with the boxed userid, startrow
        /// and endrow in the order OnBegingetSolutionsByUserID reads them.
        /// </summary>
        public void getSolutionsByUserIDAsync(int userid, int startrow, int endrow, object userState) {
            if ((this.onBegingetSolutionsByUserIDDelegate == null)) {
                this.onBegingetSolutionsByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetSolutionsByUserID);
            }
            if ((this.onEndgetSolutionsByUserIDDelegate == null)) {
                this.onEndgetSolutionsByUserIDDelegate = new EndOperationDelegate(this.OnEndgetSolutionsByUserID);
            }
            if ((this.ongetSolutionsByUserIDCompletedDelegate == null)) {
                this.ongetSolutionsByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetSolutionsByUserIDCompleted);
            }
            this.InvokeAsync(this.onBegingetSolutionsByUserIDDelegate, new object[] {
                        userid,
                        startrow,
                        endrow}, this.onEndgetSolutionsByUserIDDelegate, this.ongetSolutionsByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begin half of the mobile variant of the paged solution query. Its signature and result
        /// type match getSolutionsByUserID, but it calls a separate service operation.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetMobileSolutionsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetMobileSolutionsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SyvilinSolution[] IDataSvc.EndgetMobileSolutionsByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetMobileSolutionsByUserID(result);
        }
        
        /// <summary>
        /// Unboxes the three paging arguments in the same index order used by
        /// getMobileSolutionsByUserIDAsync.
        /// </summary>
        private System.IAsyncResult OnBegingetMobileSolutionsByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            int startrow = ((int)(inValues[1]));
            int endrow = ((int)(inValues[2]));
            return ((IDataSvc)(this)).BegingetMobileSolutionsByUserID(userid, startrow, endrow, callback, asyncState);
        }
        
        private object[] OnEndgetMobileSolutionsByUserID(System.IAsyncResult result) {
            // Wraps the mobile query's solution array for the generic end delegate.
            RefDataSvc.SyvilinSolution[] retVal = ((IDataSvc)(this)).EndgetMobileSolutionsByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetMobileSolutionsByUserIDCompleted(object state) {
            if ((this.getMobileSolutionsByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Raises getMobileSolutionsByUserIDCompleted, which is separate from
                // getSolutionsByUserIDCompleted, so handlers on one event never see results of the
                // other query.
                this.getMobileSolutionsByUserIDCompleted(this, new getMobileSolutionsByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getMobileSolutionsByUserIDAsync(int userid, int startrow, int endrow) {
            this.getMobileSolutionsByUserIDAsync(userid, startrow, endrow, null);
        }
        
        /// <summary>
        /// Uses its own set of cached delegate fields, separate from the non-mobile query, and
        /// passes userState through to the completed args.
        /// </summary>
        public void getMobileSolutionsByUserIDAsync(int userid, int startrow, int endrow, object userState) {
            if ((this.onBegingetMobileSolutionsByUserIDDelegate == null)) {
                this.onBegingetMobileSolutionsByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetMobileSolutionsByUserID);
            }
            if ((this.onEndgetMobileSolutionsByUserIDDelegate == null)) {
                this.onEndgetMobileSolutionsByUserIDDelegate = new EndOperationDelegate(this.OnEndgetMobileSolutionsByUserID);
            }
            if ((this.ongetMobileSolutionsByUserIDCompletedDelegate == null)) {
                this.ongetMobileSolutionsByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetMobileSolutionsByUserIDCompleted);
            }
            this.InvokeAsync(this.onBegingetMobileSolutionsByUserIDDelegate, new object[] {
                        userid,
                        startrow,
                        endrow}, this.onEndgetMobileSolutionsByUserIDDelegate, this.ongetMobileSolutionsByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begin half of the solution count by user. Together with the paged query, it lets a
        /// caller size its pages.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetSolutionsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetSolutionsCountByUserID(userid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetSolutionsCountByUserID(System.IAsyncResult result) {
            return base.Channel.EndgetSolutionsCountByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetSolutionsCountByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Reads the single userid argument from index 0.
            int userid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetSolutionsCountByUserID(userid, callback, asyncState);
        }
        
        private object[] OnEndgetSolutionsCountByUserID(System.IAsyncResult result) {
            // Boxes the returned total into a one-element array for the completed event.
            int retVal = ((IDataSvc)(this)).EndgetSolutionsCountByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetSolutionsCountByUserIDCompleted(object state) {
            if ((this.getSolutionsCountByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Converts the posted state to getSolutionsCountByUserIDCompletedEventArgs and
                // raises the event if anyone is listening.
                this.getSolutionsCountByUserIDCompleted(this, new getSolutionsCountByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getSolutionsCountByUserIDAsync(int userid) {
            this.getSolutionsCountByUserIDAsync(userid, null);
        }
        
        /// <summary>
        /// Prepares the count delegates once per client instance and then starts the request with
        /// the lone userid.
        /// </summary>
        public void getSolutionsCountByUserIDAsync(int userid, object userState) {
            if ((this.onBegingetSolutionsCountByUserIDDelegate == null)) {
                this.onBegingetSolutionsCountByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetSolutionsCountByUserID);
            }
            if ((this.onEndgetSolutionsCountByUserIDDelegate == null)) {
                this.onEndgetSolutionsCountByUserIDDelegate = new EndOperationDelegate(this.OnEndgetSolutionsCountByUserID);
            }
            if ((this.ongetSolutionsCountByUserIDCompletedDelegate == null)) {
                this.ongetSolutionsCountByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetSolutionsCountByUserIDCompleted);
            }
            this.InvokeAsync(this.onBegingetSolutionsCountByUserIDDelegate, new object[] {
                        userid}, this.onEndgetSolutionsCountByUserIDDelegate, this.ongetSolutionsCountByUserIDCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Begin half of the mobile solution count, forwarded to its own service operation on the
        /// channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetMobileSolutionsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetMobileSolutionsCountByUserID(userid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IDataSvc.EndgetMobileSolutionsCountByUserID(System.IAsyncResult result) {
            // Returns the mobile count, or rethrows a fault from the call. InvokeAsync turns that
            // fault into the Error of the completed args.
            return base.Channel.EndgetMobileSolutionsCountByUserID(result);
        }
        
        private System.IAsyncResult OnBegingetMobileSolutionsCountByUserID(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Takes userid from index 0, matching the one-element array built by
            // getMobileSolutionsCountByUserIDAsync.
            int userid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegingetMobileSolutionsCountByUserID(userid, callback, asyncState);
        }
        
        private object[] OnEndgetMobileSolutionsCountByUserID(System.IAsyncResult result) {
            // The int result is boxed into the results array that ends up in e.Results.
            int retVal = ((IDataSvc)(this)).EndgetMobileSolutionsCountByUserID(result);
            return new object[] {
                    retVal};
        }
        
        private void OngetMobileSolutionsCountByUserIDCompleted(object state) {
            if ((this.getMobileSolutionsCountByUserIDCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                // Delivers the mobile count through
                // getMobileSolutionsCountByUserIDCompletedEventArgs. Without a subscriber, the
                // value is lost.
                this.getMobileSolutionsCountByUserIDCompleted(this, new getMobileSolutionsCountByUserIDCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void getMobileSolutionsCountByUserIDAsync(int userid) {
            this.getMobileSolutionsCountByUserIDAsync(userid, null);
        }
        
        /// <summary>
        /// Same lazy setup and dispatch as the other count methods. Each of the three delegate
        /// fields is assigned only while it is still null.
        /// </summary>
        public void getMobileSolutionsCountByUserIDAsync(int userid, object userState) {
            if ((this.onBegingetMobileSolutionsCountByUserIDDelegate == null)) {
                this.onBegingetMobileSolutionsCountByUserIDDelegate = new BeginOperationDelegate(this.OnBegingetMobileSolutionsCountByUserID);
            }
            if ((this.onEndgetMobileSolutionsCountByUserIDDelegate == null)) {
                this.onEndgetMobileSolutionsCountByUserIDDelegate = new EndOperationDelegate(this.OnEndgetMobileSolutionsCountByUserID);
            }
            if ((this.ongetMobileSolutionsCountByUserIDCompletedDelegate == null)) {
                this.ongetMobileSolutionsCountByUserIDCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetMobileSolutionsCountByUserIDCompleted);
            }
            // Starts the mobile count call. The completion callback is posted back through the
            // asynchronous operation that InvokeAsync created for this call.
            this.InvokeAsync(this.onBegingetMobileSolutionsCountByUserIDDelegate, new object[] {
                        userid}, this.onEndgetMobileSolutionsCountByUserIDDelegate, this.ongetMobileSolutionsCountByUserIDCompletedDelegate, userState);
        }
    }
}

#pragma warning restore 1591
