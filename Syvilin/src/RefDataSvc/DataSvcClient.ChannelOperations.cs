/*
 * Each service operation is exposed to the client as a pair of asynchronous calls on the WCF
 * channel. The Begin method packs its arguments, in declared order, into an object array and
 * passes that array with the operation name to ChannelBase.BeginInvoke, returning the IAsyncResult
 * at once. The matching End method hands that IAsyncResult and an empty argument array to
 * EndInvoke and casts the returned object to the operation's reply type. Nothing is kept between
 * the two halves except the IAsyncResult, so each End must receive the result of its own Begin,
 * usually from inside the callback. Both halves must use the same operation name string; changing
 * one without the other breaks the pair.
 */
#pragma warning disable 1591

namespace RefDataSvc {
    public partial class DataSvcClient : System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>, RefDataSvc.IDataSvc {
        private partial class DataSvcClientChannel : System.ServiceModel.ClientBase<RefDataSvc.IDataSvc>.ChannelBase<RefDataSvc.IDataSvc>, RefDataSvc.IDataSvc {
            
            /// <summary>
            /// The folder id becomes element 0 of the argument array. BeginInvoke returns without
            /// waiting for the reply. The callback runs when the call completes, and asyncState is
            /// handed back unchanged through the IAsyncResult for the caller's own use.
            /// </summary>
            public System.IAsyncResult BegingetMobileProblemsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = folderid;
                System.IAsyncResult _result = base.BeginInvoke("getMobileProblemsCountByFolderID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetMobileProblemsCountByFolderID(System.IAsyncResult result) {
                // The array is empty because the operation has no out or ref parameters for
                // EndInvoke to fill. Every End method in this class follows this pattern.
                object[] _args = new object[0];
                // EndInvoke rethrows any fault or communication error raised during the call, so
                // failures surface here rather than in the Begin method. The reply comes back
                // boxed as object and is unboxed to int, so a null reply would throw instead of
                // giving zero.
                int _result = ((int)(base.EndInvoke("getMobileProblemsCountByFolderID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The whole SyvilinProblem object is sent as the single argument.
            /// </summary>
            public System.IAsyncResult BeginsaveProblem(RefDataSvc.SyvilinProblem problem, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = problem;
                System.IAsyncResult _result = base.BeginInvoke("saveProblem", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinProblem EndsaveProblem(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is deserialized into a separate SyvilinProblem, not the instance
                // passed to Begin, so callers should use the returned object to see any values the
                // service filled in. A null reply passes the reference cast and stays null.
                RefDataSvc.SyvilinProblem _result = ((RefDataSvc.SyvilinProblem)(base.EndInvoke("saveProblem", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The int parameter named problem is sent as element 0, the only argument of
            /// deleteProblem.
            /// </summary>
            public System.IAsyncResult BegindeleteProblem(int problem, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = problem;
                System.IAsyncResult _result = base.BeginInvoke("deleteProblem", _args, callback, asyncState);
                return _result;
            }
            
            public bool EnddeleteProblem(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is unboxed to bool, so it must come back as a boxed bool. This End
                // must get the IAsyncResult from BegindeleteProblem and not from some other Begin
                // call on the channel.
                bool _result = ((bool)(base.EndInvoke("deleteProblem", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The graph id is the only argument and goes in element 0.
            /// </summary>
            public System.IAsyncResult BegingetGraph(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("getGraph", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinGraph EndgetGraph(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to SyvilinGraph. A reply of any other type throws
                // InvalidCastException here, after the network call has already finished.
                RefDataSvc.SyvilinGraph _result = ((RefDataSvc.SyvilinGraph)(base.EndInvoke("getGraph", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The arguments are matched to the operation by position, not by name, so userid,
            /// startrow and endrow must stay at indexes 0, 1 and 2. All three are ints, so swapping
            /// two of them still compiles but sends a request with different values.
            /// </summary>
            public System.IAsyncResult BegingetGraphsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = userid;
                _args[1] = startrow;
                _args[2] = endrow;
                System.IAsyncResult _result = base.BeginInvoke("getGraphsByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinGraph[] EndgetGraphsByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast as a whole to a SyvilinGraph array. Both an empty array and a
                // null reply pass the cast, so callers need to handle both.
                RefDataSvc.SyvilinGraph[] _result = ((RefDataSvc.SyvilinGraph[])(base.EndInvoke("getGraphsByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The argument layout is the same as the user query, with folderid in element 0 and
            /// the row bounds in elements 1 and 2.
            /// </summary>
            public System.IAsyncResult BegingetGraphsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = folderid;
                _args[1] = startrow;
                _args[2] = endrow;
                System.IAsyncResult _result = base.BeginInvoke("getGraphsByFolderID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinGraph[] EndgetGraphsByFolderID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The cast and the handling of an empty or null reply are the same as for the
                // per-user graph list.
                RefDataSvc.SyvilinGraph[] _result = ((RefDataSvc.SyvilinGraph[])(base.EndInvoke("getGraphsByFolderID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// A caller can pair this count with the paged query to work out how many row ranges to
            /// request. For example, a count of 45 read in ranges of 20 needs three calls.
            /// </summary>
            public System.IAsyncResult BegingetGraphsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = userid;
                System.IAsyncResult _result = base.BeginInvoke("getGraphsCountByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetGraphsCountByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The count is unboxed from the reply object. Any exception raised during the call
                // surfaces here, not in the Begin method.
                int _result = ((int)(base.EndInvoke("getGraphsCountByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The folder id is the only argument. It counts the same set that getGraphsByFolderID
            /// pages through.
            /// </summary>
            public System.IAsyncResult BegingetGraphsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = folderid;
                System.IAsyncResult _result = base.BeginInvoke("getGraphsCountByFolderID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetGraphsCountByFolderID(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("getGraphsCountByFolderID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The graph object is placed in element 0 and serialized by the channel when the
            /// message is sent.
            /// </summary>
            public System.IAsyncResult BeginsaveGraph(RefDataSvc.SyvilinGraph graph, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = graph;
                System.IAsyncResult _result = base.BeginInvoke("saveGraph", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinGraph EndsaveGraph(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The returned SyvilinGraph is a new object deserialized from the reply and is
                // separate from the argument passed to BeginsaveGraph.
                RefDataSvc.SyvilinGraph _result = ((RefDataSvc.SyvilinGraph)(base.EndInvoke("saveGraph", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// Only the int id is sent. The graph object itself is not needed to delete it.
            /// </summary>
            public System.IAsyncResult BegindeleteGraph(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("deleteGraph", _args, callback, asyncState);
                return _result;
            }
            
            public bool EnddeleteGraph(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The bool reply is unboxed directly. A null reply would throw at the unboxing
                // rather than be read as false.
                bool _result = ((bool)(base.EndInvoke("deleteGraph", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The pattern matches getGraph: one int id in element 0.
            /// </summary>
            public System.IAsyncResult BegingetWorksheet(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("getWorksheet", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinWorksheet EndgetWorksheet(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to SyvilinWorksheet, and a null reply stays null.
                RefDataSvc.SyvilinWorksheet _result = ((RefDataSvc.SyvilinWorksheet)(base.EndInvoke("getWorksheet", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The three paging arguments are matched by position; userid, startrow and endrow must
            /// keep this order.
            /// </summary>
            public System.IAsyncResult BegingetWorksheetsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = userid;
                _args[1] = startrow;
                _args[2] = endrow;
                System.IAsyncResult _result = base.BeginInvoke("getWorksheetsByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinWorksheet[] EndgetWorksheetsByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to a SyvilinWorksheet array, which may be empty or null.
                RefDataSvc.SyvilinWorksheet[] _result = ((RefDataSvc.SyvilinWorksheet[])(base.EndInvoke("getWorksheetsByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The layout is identical to the per-user worksheet query, except that a folder id
            /// fills element 0.
            /// </summary>
            public System.IAsyncResult BegingetWorksheetsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = folderid;
                _args[1] = startrow;
                _args[2] = endrow;
                System.IAsyncResult _result = base.BeginInvoke("getWorksheetsByFolderID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinWorksheet[] EndgetWorksheetsByFolderID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The array cast is the same as for the per-user worksheet list.
                RefDataSvc.SyvilinWorksheet[] _result = ((RefDataSvc.SyvilinWorksheet[])(base.EndInvoke("getWorksheetsByFolderID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// This is the single-argument count companion of getWorksheetsByUserID.
            /// </summary>
            public System.IAsyncResult BegingetWorksheetsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = userid;
                System.IAsyncResult _result = base.BeginInvoke("getWorksheetsCountByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetWorksheetsCountByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The int result is unboxed, and errors from the call are rethrown here.
                int _result = ((int)(base.EndInvoke("getWorksheetsCountByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The folder id is the only argument for this count.
            /// </summary>
            public System.IAsyncResult BegingetWorksheetsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = folderid;
                System.IAsyncResult _result = base.BeginInvoke("getWorksheetsCountByFolderID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetWorksheetsCountByFolderID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // This has the same unboxing and error behaviour as the other count operations.
                int _result = ((int)(base.EndInvoke("getWorksheetsCountByFolderID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The worksheet object is the single argument.
            /// </summary>
            public System.IAsyncResult BeginsaveWorksheet(RefDataSvc.SyvilinWorksheet worksheet, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = worksheet;
                System.IAsyncResult _result = base.BeginInvoke("saveWorksheet", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinWorksheet EndsaveWorksheet(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The saved worksheet returned here is a separate deserialized object. Callers
                // should keep it rather than the one they sent if they need values the service
                // set.
                RefDataSvc.SyvilinWorksheet _result = ((RefDataSvc.SyvilinWorksheet)(base.EndInvoke("saveWorksheet", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// Only the id travels; it is placed in element 0.
            /// </summary>
            public System.IAsyncResult BegindeleteWorksheet(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("deleteWorksheet", _args, callback, asyncState);
                return _result;
            }
            
            public bool EnddeleteWorksheet(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The service's bool reply is unboxed and returned unchanged.
                bool _result = ((bool)(base.EndInvoke("deleteWorksheet", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// One int id in element 0 selects the solution.
            /// </summary>
            public System.IAsyncResult BegingetSolution(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("getSolution", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinSolution EndgetSolution(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to SyvilinSolution, and a null reply passes through as null.
                RefDataSvc.SyvilinSolution _result = ((RefDataSvc.SyvilinSolution)(base.EndInvoke("getSolution", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The argument order is userid, startrow, endrow, and it must match the operation's
            /// parameter positions.
            /// </summary>
            public System.IAsyncResult BegingetSolutionsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = userid;
                _args[1] = startrow;
                _args[2] = endrow;
                System.IAsyncResult _result = base.BeginInvoke("getSolutionsByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinSolution[] EndgetSolutionsByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The array reply may be empty or null; both pass the cast.
                RefDataSvc.SyvilinSolution[] _result = ((RefDataSvc.SyvilinSolution[])(base.EndInvoke("getSolutionsByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// This is a separate operation name from getSolutionsByUserID, but it uses the same
            /// three-argument layout. Calling the wrong Begin sends the request to the other
            /// operation.
            /// </summary>
            public System.IAsyncResult BegingetMobileSolutionsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = userid;
                _args[1] = startrow;
                _args[2] = endrow;
                System.IAsyncResult _result = base.BeginInvoke("getMobileSolutionsByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinSolution[] EndgetMobileSolutionsByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The End half must name getMobileSolutionsByUserID as well. Pairing it with the
                // non-mobile Begin result would mismatch the operation.
                RefDataSvc.SyvilinSolution[] _result = ((RefDataSvc.SyvilinSolution[])(base.EndInvoke("getMobileSolutionsByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// This is the count companion of the paged solution query; only userid is sent.
            /// </summary>
            public System.IAsyncResult BegingetSolutionsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = userid;
                System.IAsyncResult _result = base.BeginInvoke("getSolutionsCountByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetSolutionsCountByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The count is unboxed to int here.
                int _result = ((int)(base.EndInvoke("getSolutionsCountByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// This is the count for the mobile solution list; it is a distinct operation from
            /// getSolutionsCountByUserID.
            /// </summary>
            public System.IAsyncResult BegingetMobileSolutionsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = userid;
                System.IAsyncResult _result = base.BeginInvoke("getMobileSolutionsCountByUserID", _args, callback, asyncState);
                return _result;
            }
            
            public int EndgetMobileSolutionsCountByUserID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The unboxing and error surfacing are the same as for the other counts.
                int _result = ((int)(base.EndInvoke("getMobileSolutionsCountByUserID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The solution object is the single argument.
            /// </summary>
            public System.IAsyncResult BeginsaveSolution(RefDataSvc.SyvilinSolution solution, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = solution;
                System.IAsyncResult _result = base.BeginInvoke("saveSolution", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinSolution EndsaveSolution(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The returned SyvilinSolution is a separate object from the one passed to
                // BeginsaveSolution.
                RefDataSvc.SyvilinSolution _result = ((RefDataSvc.SyvilinSolution)(base.EndInvoke("saveSolution", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The operation takes no parameters, so even the Begin half sends an empty argument
            /// array.
            /// </summary>
            public System.IAsyncResult BegingetLatestSolution(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("getLatestSolution", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinSolution EndgetLatestSolution(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The cast allows a null reply, for example when the service has no solution to
                // return.
                RefDataSvc.SyvilinSolution _result = ((RefDataSvc.SyvilinSolution)(base.EndInvoke("getLatestSolution", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// Only the solution id is sent.
            /// </summary>
            public System.IAsyncResult BeginshareSolution(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("shareSolution", _args, callback, asyncState);
                return _result;
            }
            
            /// <summary>
            /// The operation returns nothing, but this End must still be called: it completes the
            /// call and is the only place where a fault from the service is rethrown.
            /// </summary>
            public void EndshareSolution(System.IAsyncResult result) {
                object[] _args = new object[0];
                base.EndInvoke("shareSolution", _args, result);
            }
            
            /// <summary>
            /// The order number is a string and is placed in the array as given, including null.
            /// </summary>
            public System.IAsyncResult BegingetOrderByOrderNumber(string ordernumber, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = ordernumber;
                System.IAsyncResult _result = base.BeginInvoke("getOrderByOrderNumber", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinOrder EndgetOrderByOrderNumber(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to SyvilinOrder.
                RefDataSvc.SyvilinOrder _result = ((RefDataSvc.SyvilinOrder)(base.EndInvoke("getOrderByOrderNumber", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The order object is the single argument; the operation has no reply value.
            /// </summary>
            public System.IAsyncResult BeginsaveOrder(RefDataSvc.SyvilinOrder order, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = order;
                System.IAsyncResult _result = base.BeginInvoke("saveOrder", _args, callback, asyncState);
                return _result;
            }
            
            public void EndsaveOrder(System.IAsyncResult result) {
                object[] _args = new object[0];
                // EndInvoke's return value is ignored because the operation is void. Calling it
                // still surfaces any failure.
                base.EndInvoke("saveOrder", _args, result);
            }
            
            /// <summary>
            /// The affiliate id and both DateTime values are boxed into slots 0 to 2 unchanged;
            /// this method does not adjust any time zone or range. Swapping startdate and enddate
            /// compiles but sends the bounds reversed.
            /// </summary>
            public System.IAsyncResult BegingetOrdersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = affiliateid;
                _args[1] = startdate;
                _args[2] = enddate;
                System.IAsyncResult _result = base.BeginInvoke("getOrdersByAffiliateID", _args, callback, asyncState);
                return _result;
            }
            
            /// <summary>
            /// This returns an array of SyvilinOrders, while the total query below returns a
            /// single SyvilinOrders.
            /// </summary>
            public RefDataSvc.SyvilinOrders[] EndgetOrdersByAffiliateID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The whole reply is cast to an array of SyvilinOrders. If the reply is of another
                // shape, InvalidCastException is thrown here.
                RefDataSvc.SyvilinOrders[] _result = ((RefDataSvc.SyvilinOrders[])(base.EndInvoke("getOrdersByAffiliateID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// This sends the same three arguments in the same order as getOrdersByAffiliateID but
            /// names a different operation.
            /// </summary>
            public System.IAsyncResult BegingetTotalOrdersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = affiliateid;
                _args[1] = startdate;
                _args[2] = enddate;
                System.IAsyncResult _result = base.BeginInvoke("getTotalOrdersByAffiliateID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinOrders EndgetTotalOrdersByAffiliateID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The single SyvilinOrders is cast from the reply, and a null reply stays null.
                RefDataSvc.SyvilinOrders _result = ((RefDataSvc.SyvilinOrders)(base.EndInvoke("getTotalOrdersByAffiliateID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// studentid goes in element 0 and classroomid in element 1. Both are ints, so swapping
            /// them at a call site compiles but asks for a different pair.
            /// </summary>
            public System.IAsyncResult BegingetClassroomStudent(int studentid, int classroomid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = studentid;
                _args[1] = classroomid;
                System.IAsyncResult _result = base.BeginInvoke("getClassroomStudent", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinClassroomStudent EndgetClassroomStudent(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to one SyvilinClassroomStudent.
                RefDataSvc.SyvilinClassroomStudent _result = ((RefDataSvc.SyvilinClassroomStudent)(base.EndInvoke("getClassroomStudent", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// One admin id is sent in element 0.
            /// </summary>
            public System.IAsyncResult BegingetClassroomStudentsByAdminID(int adminid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = adminid;
                System.IAsyncResult _result = base.BeginInvoke("getClassroomStudentsByAdminID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinClassroomStudent[] EndgetClassroomStudentsByAdminID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The array reply may be empty or null.
                RefDataSvc.SyvilinClassroomStudent[] _result = ((RefDataSvc.SyvilinClassroomStudent[])(base.EndInvoke("getClassroomStudentsByAdminID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// This is a different operation from getClassroomStudentsByAdminID, but it has the
            /// same argument and reply types.
            /// </summary>
            public System.IAsyncResult BegingetStudentsByAdminID(int adminid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = adminid;
                System.IAsyncResult _result = base.BeginInvoke("getStudentsByAdminID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinClassroomStudent[] EndgetStudentsByAdminID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply type is the same SyvilinClassroomStudent array as the classroom query.
                RefDataSvc.SyvilinClassroomStudent[] _result = ((RefDataSvc.SyvilinClassroomStudent[])(base.EndInvoke("getStudentsByAdminID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The student id is the only argument.
            /// </summary>
            public System.IAsyncResult BegingetClassroomStudentsByStudentID(int studentid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = studentid;
                System.IAsyncResult _result = base.BeginInvoke("getClassroomStudentsByStudentID", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinClassroomStudent[] EndgetClassroomStudentsByStudentID(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The cast and the handling of an empty or null reply match the other
                // classroom-student lists.
                RefDataSvc.SyvilinClassroomStudent[] _result = ((RefDataSvc.SyvilinClassroomStudent[])(base.EndInvoke("getClassroomStudentsByStudentID", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The classroom-student object is sent whole as element 0.
            /// </summary>
            public System.IAsyncResult BeginsaveClassroomStudent(RefDataSvc.SyvilinClassroomStudent classroomstudent, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = classroomstudent;
                System.IAsyncResult _result = base.BeginInvoke("saveClassroomStudent", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinClassroomStudent EndsaveClassroomStudent(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The returned object is the service's deserialized copy and is separate from the
                // argument.
                RefDataSvc.SyvilinClassroomStudent _result = ((RefDataSvc.SyvilinClassroomStudent)(base.EndInvoke("saveClassroomStudent", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// Deleting needs both ids, in the same order as getClassroomStudent: student first,
            /// then classroom.
            /// </summary>
            public System.IAsyncResult BegindeleteClassroomStudent(int studentid, int classroomid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = studentid;
                _args[1] = classroomid;
                System.IAsyncResult _result = base.BeginInvoke("deleteClassroomStudent", _args, callback, asyncState);
                return _result;
            }
            
            public bool EnddeleteClassroomStudent(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The bool reply is unboxed and returned.
                bool _result = ((bool)(base.EndInvoke("deleteClassroomStudent", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The promo object is the single argument; the operation has no reply value.
            /// </summary>
            public System.IAsyncResult BeginsavePromo(RefDataSvc.SyvilinPromo promo, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = promo;
                System.IAsyncResult _result = base.BeginInvoke("savePromo", _args, callback, asyncState);
                return _result;
            }
            
            public void EndsavePromo(System.IAsyncResult result) {
                object[] _args = new object[0];
                // This must still be called so that any fault from savePromo is rethrown to the
                // caller.
                base.EndInvoke("savePromo", _args, result);
            }
            
            /// <summary>
            /// The promo parameter is a string that identifies the promo. The reply is a
            /// SyvilinPromo object.
            /// </summary>
            public System.IAsyncResult BegingetPromo(string promo, System.AsyncCallback callback, object asyncState) {
                // The string goes in element 0 unchanged.
                object[] _args = new object[1];
                _args[0] = promo;
                System.IAsyncResult _result = base.BeginInvoke("getPromo", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinPromo EndgetPromo(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to SyvilinPromo, and a null reply stays null.
                RefDataSvc.SyvilinPromo _result = ((RefDataSvc.SyvilinPromo)(base.EndInvoke("getPromo", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The survey object is the single argument of a void operation.
            /// </summary>
            public System.IAsyncResult BeginsaveSurvey(RefDataSvc.SyvilinSurvey survey, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = survey;
                System.IAsyncResult _result = base.BeginInvoke("saveSurvey", _args, callback, asyncState);
                return _result;
            }
            
            public void EndsaveSurvey(System.IAsyncResult result) {
                object[] _args = new object[0];
                // Only completion and errors come back here.
                base.EndInvoke("saveSurvey", _args, result);
            }
            
            /// <summary>
            /// email goes in element 0 and password in element 1. Both are strings, so the compiler
            /// cannot catch a swapped order.
            /// </summary>
            public System.IAsyncResult Beginauthenticate(string email, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = email;
                _args[1] = password;
                System.IAsyncResult _result = base.BeginInvoke("authenticate", _args, callback, asyncState);
                return _result;
            }
            
            public bool Endauthenticate(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is a boxed bool. A failed call throws here rather than returning
                // false.
                bool _result = ((bool)(base.EndInvoke("authenticate", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// A single string is sent, and the End half returns the service's string reply.
            /// </summary>
            public System.IAsyncResult BegincreateHash(string value, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = value;
                System.IAsyncResult _result = base.BeginInvoke("createHash", _args, callback, asyncState);
                return _result;
            }
            
            public string EndcreateHash(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to string, and a null reply passes through.
                string _result = ((string)(base.EndInvoke("createHash", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The user id is the only argument; the operation returns nothing.
            /// </summary>
            public System.IAsyncResult Beginregister(int userid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = userid;
                System.IAsyncResult _result = base.BeginInvoke("register", _args, callback, asyncState);
                return _result;
            }
            
            public void Endregister(System.IAsyncResult result) {
                object[] _args = new object[0];
                // Calling this completes the register call and surfaces any fault.
                base.EndInvoke("register", _args, result);
            }
            
            /// <summary>
            /// Only the email string is sent.
            /// </summary>
            public System.IAsyncResult BeginforgotPassword(string email, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = email;
                System.IAsyncResult _result = base.BeginInvoke("forgotPassword", _args, callback, asyncState);
                return _result;
            }
            
            public string EndforgotPassword(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The string reply is returned exactly as the service produced it.
                string _result = ((string)(base.EndInvoke("forgotPassword", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The reply is a full SyvilinUser, not a flag. Callers get the user record as the
            /// service returns it.
            /// </summary>
            public System.IAsyncResult BeginrefreshSubscription(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                // The id goes in element 0.
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("refreshSubscription", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.SyvilinUser EndrefreshSubscription(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to SyvilinUser; a null reply stays null.
                RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("refreshSubscription", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The id is the single argument of a void operation.
            /// </summary>
            public System.IAsyncResult BegincancelSubscription(int id, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = id;
                System.IAsyncResult _result = base.BeginInvoke("cancelSubscription", _args, callback, asyncState);
                return _result;
            }
            
            public void EndcancelSubscription(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The result of EndInvoke is ignored, but calling this still completes the call
                // and rethrows any error.
                base.EndInvoke("cancelSubscription", _args, result);
            }
            
            /// <summary>
            /// subscriptionID goes in slot 0 and purchaseToken in slot 1. Both are strings, so the
            /// order has to be kept by hand.
            /// </summary>
            public System.IAsyncResult BegingetGooglePlaySubscription(string subscriptionID, string purchaseToken, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = subscriptionID;
                _args[1] = purchaseToken;
                System.IAsyncResult _result = base.BeginInvoke("getGooglePlaySubscription", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.GooglePlaySubscription EndgetGooglePlaySubscription(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to GooglePlaySubscription.
                RefDataSvc.GooglePlaySubscription _result = ((RefDataSvc.GooglePlaySubscription)(base.EndInvoke("getGooglePlaySubscription", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The user id string and the purchase token go in slots 0 and 1.
            /// </summary>
            public System.IAsyncResult BegingetAmazonReceipt(string userID, string purchaseToken, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = userID;
                _args[1] = purchaseToken;
                System.IAsyncResult _result = base.BeginInvoke("getAmazonReceipt", _args, callback, asyncState);
                return _result;
            }
            
            public RefDataSvc.AmazonReceiptPayload EndgetAmazonReceipt(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The reply is cast to AmazonReceiptPayload.
                RefDataSvc.AmazonReceiptPayload _result = ((RefDataSvc.AmazonReceiptPayload)(base.EndInvoke("getAmazonReceipt", _args, result)));
                return _result;
            }
            
            /// <summary>
            /// The arguments are the same pair, in the same order, as getGooglePlaySubscription.
            /// </summary>
            public System.IAsyncResult BegincancelGooglePlaySubscription(string subscriptionID, string purchaseToken, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = subscriptionID;
                _args[1] = purchaseToken;
                System.IAsyncResult _result = base.BeginInvoke("cancelGooglePlaySubscription", _args, callback, asyncState);
                return _result;
            }
            
            public void EndcancelGooglePlaySubscription(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The operation is void, but calling this still rethrows any fault.
                base.EndInvoke("cancelGooglePlaySubscription", _args, result);
            }
            
            /// <summary>
            /// The receipt data string is the only argument.
            /// </summary>
            public System.IAsyncResult BeginvalidateIOSReceipt(string receiptdata, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = receiptdata;
                System.IAsyncResult _result = base.BeginInvoke("validateIOSReceipt", _args, callback, asyncState);
                return _result;
            }
            
            public string EndvalidateIOSReceipt(System.IAsyncResult result) {
                object[] _args = new object[0];
                // The string reply is returned unchanged to the caller.
                string _result = ((string)(base.EndInvoke("validateIOSReceipt", _args, result)));
                return _result;
            }
        }
    }
}
#pragma warning restore 1591
