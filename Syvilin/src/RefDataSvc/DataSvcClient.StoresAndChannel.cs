/*
 * Exposes the remote IDataSvc operations over WCF in two forms: an event-based XxxAsync method
 * with a matching Completed event, and the explicit Begin/End pair that does the work. XxxAsync
 * caches three delegates and hands them, with the packed arguments, to ClientBase.InvokeAsync.
 * InvokeAsync calls OnBeginXxx to unpack the object[] and start the Begin call, then OnEndXxx to
 * finish it and box the result. Last it posts OnXxxCompleted, which raises the event. Begin/End
 * forward to base.Channel, which the CreateChannel override supplies as the nested
 * DataSvcClientChannel, where each operation is named by string.
 */
namespace RefDataSvc;

public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
    
    /// <summary>
    /// This is the End delegate that InvokeAsync calls once the call finishes. It completes the
    /// call through the explicit interface member and wraps the single GooglePlaySubscription
    /// result in a one-element array. The completion callback later hands that array on as
    /// e.Results.
    /// </summary>
    private object[] OnEndgetGooglePlaySubscription(System.IAsyncResult result) {
        RefDataSvc.GooglePlaySubscription retVal = ((IDataSvc)(this)).EndgetGooglePlaySubscription(result);
        return new object[] {
                retVal};
    }
    
    /// <summary>
    /// InvokeAsync posts this SendOrPostCallback when the operation ends, and ClientBase passes an
    /// InvokeAsyncCompletedEventArgs as state, so the cast matches. If nothing is subscribed to the
    /// event, the call finishes without notice to the caller.
    /// </summary>
    private void OngetGooglePlaySubscriptionCompleted(object state) {
        if ((this.getGooglePlaySubscriptionCompleted != null)) {
            System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
            // Copies Results, Error, Cancelled and UserState into the operation-specific args
            // type, so subscribers get a typed view of the one-element array built in
            // OnEndgetGooglePlaySubscription.
            this.getGooglePlaySubscriptionCompleted(this, new getGooglePlaySubscriptionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    /// <summary>
    /// Convenience overload that passes a null userState. With several calls in flight, subscribers
    /// then cannot tell their completions apart by UserState.
    /// </summary>
    public void getGooglePlaySubscriptionAsync(string subscriptionID, string purchaseToken) {
        this.getGooglePlaySubscriptionAsync(subscriptionID, purchaseToken, null);
    }
    
    public void getGooglePlaySubscriptionAsync(string subscriptionID, string purchaseToken, object userState) {
        // Each of the three delegate fields is created on first use and then kept. Later calls
        // reuse the same Begin, End and completion delegates instead of allocating new ones.
        if ((this.onBegingetGooglePlaySubscriptionDelegate == null)) {
            this.onBegingetGooglePlaySubscriptionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetGooglePlaySubscription);
        }
        if ((this.onEndgetGooglePlaySubscriptionDelegate == null)) {
            this.onEndgetGooglePlaySubscriptionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetGooglePlaySubscription);
        }
        if ((this.ongetGooglePlaySubscriptionCompletedDelegate == null)) {
            // The completion delegate is a SendOrPostCallback because InvokeAsync posts it through
            // the operation context it creates, not by a direct call.
            this.ongetGooglePlaySubscriptionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetGooglePlaySubscriptionCompleted);
        }
        // The array order, subscriptionID then purchaseToken, must match what
        // OnBegingetGooglePlaySubscription reads from inValues[0] and inValues[1]. InvokeAsync
        // returns at once, and the result arrives only through getGooglePlaySubscriptionCompleted.
        base.InvokeAsync(this.onBegingetGooglePlaySubscriptionDelegate, new object[] {
                    subscriptionID,
                    purchaseToken}, this.onEndgetGooglePlaySubscriptionDelegate, this.ongetGooglePlaySubscriptionCompletedDelegate, userState);
    }
    
    /// <summary>
    /// EditorBrowsable Advanced hides this member from default editor listings, and the event-based
    /// getAmazonReceiptAsync wraps it. The call goes to base.Channel, which ClientBase builds
    /// through the CreateChannel override on first access.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IDataSvc.BegingetAmazonReceipt(string userID, string purchaseToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BegingetAmazonReceipt(userID, purchaseToken, callback, asyncState);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    RefDataSvc.AmazonReceiptPayload IDataSvc.EndgetAmazonReceipt(System.IAsyncResult result) {
        return base.Channel.EndgetAmazonReceipt(result);
    }
    
    /// <summary>
    /// Unpacks the array built by getAmazonReceiptAsync. The cast to IDataSvc is required because
    /// the Begin member is an explicit interface implementation and can't be called on this
    /// directly. An array shorter than two elements would throw IndexOutOfRangeException at
    /// inValues[1].
    /// </summary>
    private System.IAsyncResult OnBegingetAmazonReceipt(object[] inValues, System.AsyncCallback callback, object asyncState) {
        string userID = ((string)(inValues[0]));
        string purchaseToken = ((string)(inValues[1]));
        return ((IDataSvc)(this)).BegingetAmazonReceipt(userID, purchaseToken, callback, asyncState);
    }
    
    /// <summary>
    /// The channel's reply is boxed into a one-element array. A null payload still yields one
    /// element, holding null, so e.Results is never null for this operation.
    /// </summary>
    private object[] OnEndgetAmazonReceipt(System.IAsyncResult result) {
        RefDataSvc.AmazonReceiptPayload retVal = ((IDataSvc)(this)).EndgetAmazonReceipt(result);
        return new object[] {
                retVal};
    }
    
    /// <summary>
    /// Unlike the cancel operation, this builds a typed args object from e.Results, so the
    /// AmazonReceiptPayload reaches subscribers.
    /// </summary>
    private void OngetAmazonReceiptCompleted(object state) {
        if ((this.getAmazonReceiptCompleted != null)) {
            System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
            this.getAmazonReceiptCompleted(this, new getAmazonReceiptCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void getAmazonReceiptAsync(string userID, string purchaseToken) {
        this.getAmazonReceiptAsync(userID, purchaseToken, null);
    }
    
    /// <summary>
    /// Follows the same flow as getGooglePlaySubscriptionAsync. InvokeAsync captures the caller's
    /// synchronization context through an async operation, so getAmazonReceiptCompleted runs on
    /// that context, for example the UI thread, rather than on the I/O thread.
    /// </summary>
    public void getAmazonReceiptAsync(string userID, string purchaseToken, object userState) {
        if ((this.onBegingetAmazonReceiptDelegate == null)) {
            this.onBegingetAmazonReceiptDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegingetAmazonReceipt);
        }
        if ((this.onEndgetAmazonReceiptDelegate == null)) {
            this.onEndgetAmazonReceiptDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndgetAmazonReceipt);
        }
        if ((this.ongetAmazonReceiptCompletedDelegate == null)) {
            this.ongetAmazonReceiptCompletedDelegate = new System.Threading.SendOrPostCallback(this.OngetAmazonReceiptCompleted);
        }
        // userID goes in slot 0 and purchaseToken in slot 1. Swapping them here would silently
        // swap them on the wire, since OnBegingetAmazonReceipt reads by position.
        base.InvokeAsync(this.onBegingetAmazonReceiptDelegate, new object[] {
                    userID,
                    purchaseToken}, this.onEndgetAmazonReceiptDelegate, this.ongetAmazonReceiptCompletedDelegate, userState);
    }
    
    /// <summary>
    /// This is the Begin half of an operation with no return value. The End side returns void, and
    /// the event-based wrapper has no result to hand on.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IDataSvc.BegincancelGooglePlaySubscription(string subscriptionID, string purchaseToken, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BegincancelGooglePlaySubscription(subscriptionID, purchaseToken, callback, asyncState);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    void IDataSvc.EndcancelGooglePlaySubscription(System.IAsyncResult result) {
        // EndcancelGooglePlaySubscription still has to be called to finish the call and surface
        // any fault, even though nothing is returned.
        base.Channel.EndcancelGooglePlaySubscription(result);
    }
    
    private System.IAsyncResult OnBegincancelGooglePlaySubscription(object[] inValues, System.AsyncCallback callback, object asyncState) {
        string subscriptionID = ((string)(inValues[0]));
        string purchaseToken = ((string)(inValues[1]));
        return ((IDataSvc)(this)).BegincancelGooglePlaySubscription(subscriptionID, purchaseToken, callback, asyncState);
    }
    
    /// <summary>
    /// Returns null rather than an array because the operation yields nothing. InvokeAsync then
    /// reports null Results, which is why the completion handler below builds a plain
    /// AsyncCompletedEventArgs.
    /// </summary>
    private object[] OnEndcancelGooglePlaySubscription(System.IAsyncResult result) {
        ((IDataSvc)(this)).EndcancelGooglePlaySubscription(result);
        return null;
    }
    
    private void OncancelGooglePlaySubscriptionCompleted(object state) {
        if ((this.cancelGooglePlaySubscriptionCompleted != null)) {
            System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
            this.cancelGooglePlaySubscriptionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void cancelGooglePlaySubscriptionAsync(string subscriptionID, string purchaseToken) {
        this.cancelGooglePlaySubscriptionAsync(subscriptionID, purchaseToken, null);
    }
    
    /// <summary>
    /// Completion is reported only through cancelGooglePlaySubscriptionCompleted. Because there is
    /// no result value, a null e.Error is the only sign of success.
    /// </summary>
    public void cancelGooglePlaySubscriptionAsync(string subscriptionID, string purchaseToken, object userState) {
        if ((this.onBegincancelGooglePlaySubscriptionDelegate == null)) {
            this.onBegincancelGooglePlaySubscriptionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBegincancelGooglePlaySubscription);
        }
        if ((this.onEndcancelGooglePlaySubscriptionDelegate == null)) {
            this.onEndcancelGooglePlaySubscriptionDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndcancelGooglePlaySubscription);
        }
        if ((this.oncancelGooglePlaySubscriptionCompletedDelegate == null)) {
            this.oncancelGooglePlaySubscriptionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OncancelGooglePlaySubscriptionCompleted);
        }
        base.InvokeAsync(this.onBegincancelGooglePlaySubscriptionDelegate, new object[] {
                    subscriptionID,
                    purchaseToken}, this.onEndcancelGooglePlaySubscriptionDelegate, this.oncancelGooglePlaySubscriptionCompletedDelegate, userState);
    }
    
    /// <summary>
    /// Takes one string, receiptdata, which is the only value that validateIOSReceiptAsync packs.
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    System.IAsyncResult IDataSvc.BeginvalidateIOSReceipt(string receiptdata, System.AsyncCallback callback, object asyncState) {
        return base.Channel.BeginvalidateIOSReceipt(receiptdata, callback, asyncState);
    }
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    string IDataSvc.EndvalidateIOSReceipt(System.IAsyncResult result) {
        return base.Channel.EndvalidateIOSReceipt(result);
    }
    
    /// <summary>
    /// Reads just inValues[0], matching the one-element array built in validateIOSReceiptAsync.
    /// </summary>
    private System.IAsyncResult OnBeginvalidateIOSReceipt(object[] inValues, System.AsyncCallback callback, object asyncState) {
        string receiptdata = ((string)(inValues[0]));
        return ((IDataSvc)(this)).BeginvalidateIOSReceipt(receiptdata, callback, asyncState);
    }
    
    /// <summary>
    /// The string result is wrapped like the other results, and
    /// validateIOSReceiptCompletedEventArgs receives it through e.Results.
    /// </summary>
    private object[] OnEndvalidateIOSReceipt(System.IAsyncResult result) {
        string retVal = ((IDataSvc)(this)).EndvalidateIOSReceipt(result);
        return new object[] {
                retVal};
    }
    
    private void OnvalidateIOSReceiptCompleted(object state) {
        if ((this.validateIOSReceiptCompleted != null)) {
            System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
            this.validateIOSReceiptCompleted(this, new validateIOSReceiptCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void validateIOSReceiptAsync(string receiptdata) {
        this.validateIOSReceiptAsync(receiptdata, null);
    }
    
    /// <summary>
    /// Same lazy-delegate and InvokeAsync sequence as the other operations, with a single-argument
    /// array.
    /// </summary>
    public void validateIOSReceiptAsync(string receiptdata, object userState) {
        if ((this.onBeginvalidateIOSReceiptDelegate == null)) {
            this.onBeginvalidateIOSReceiptDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginvalidateIOSReceipt);
        }
        if ((this.onEndvalidateIOSReceiptDelegate == null)) {
            this.onEndvalidateIOSReceiptDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndvalidateIOSReceipt);
        }
        if ((this.onvalidateIOSReceiptCompletedDelegate == null)) {
            this.onvalidateIOSReceiptCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnvalidateIOSReceiptCompleted);
        }
        base.InvokeAsync(this.onBeginvalidateIOSReceiptDelegate, new object[] {
                    receiptdata}, this.onEndvalidateIOSReceiptDelegate, this.onvalidateIOSReceiptCompletedDelegate, userState);
    }
    
    /// <summary>
    /// Open and Close reuse the operation pipeline. inValues arrives null because OpenAsync passes
    /// no arguments, and it is ignored here. BeginOpen is reached through ICommunicationObject, the
    /// interface through which ClientBase exposes it.
    /// </summary>
    private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
        return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
    }
    
    /// <summary>
    /// Returns null since opening yields no value. A failure thrown by EndOpen reaches
    /// OpenCompleted through e.Error.
    /// </summary>
    private object[] OnEndOpen(System.IAsyncResult result) {
        ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
        return null;
    }
    
    private void OnOpenCompleted(object state) {
        if ((this.OpenCompleted != null)) {
            System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
            this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void OpenAsync() {
        this.OpenAsync(null);
    }
    
    /// <summary>
    /// Lets the client be opened ahead of the first operation without blocking the caller. The null
    /// argument array reflects that opening takes no input.
    /// </summary>
    public void OpenAsync(object userState) {
        if ((this.onBeginOpenDelegate == null)) {
            this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginOpen);
        }
        if ((this.onEndOpenDelegate == null)) {
            this.onEndOpenDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndOpen);
        }
        if ((this.onOpenCompletedDelegate == null)) {
            this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
        }
        // Passing null for the arguments relies on OnBeginOpen never touching inValues.
        base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
    }
    
    /// <summary>
    /// Mirrors OnBeginOpen for shutdown. inValues is null and unused, and BeginClose is reached
    /// through ICommunicationObject.
    /// </summary>
    private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
        return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
    }
    
    /// <summary>
    /// Returns null because closing yields no value. A failure from EndClose is reported through
    /// CloseCompleted as e.Error.
    /// </summary>
    private object[] OnEndClose(System.IAsyncResult result) {
        ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
        return null;
    }
    
    private void OnCloseCompleted(object state) {
        if ((this.CloseCompleted != null)) {
            System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
            this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
        }
    }
    
    public void CloseAsync() {
        this.CloseAsync(null);
    }
    
    /// <summary>
    /// Starts an asynchronous close through the same three cached delegates. CloseCompleted fires
    /// once the channel has finished closing or has failed.
    /// </summary>
    public void CloseAsync(object userState) {
        if ((this.onBeginCloseDelegate == null)) {
            this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<IDataSvc>.BeginOperationDelegate(this.OnBeginClose);
        }
        if ((this.onEndCloseDelegate == null)) {
            this.onEndCloseDelegate = new System.ServiceModel.ClientBase<IDataSvc>.EndOperationDelegate(this.OnEndClose);
        }
        if ((this.onCloseCompletedDelegate == null)) {
            this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
        }
        base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
    }
    
    /// <summary>
    /// ClientBase calls this when it needs a channel. As a result, every base.Channel call in this
    /// class lands in DataSvcClientChannel, which is given this client to build on.
    /// </summary>
    protected override IDataSvc CreateChannel() {
        return new DataSvcClientChannel(this);
    }
    
    private partial class DataSvcClientChannel : System.ServiceModel.ClientBase<IDataSvc>.ChannelBase<IDataSvc>, IDataSvc {
        
        /// <summary>
        /// Binds the channel to its owning client. ChannelBase builds the underlying channel from
        /// that client, so the constructor needs no further setup.
        /// </summary>
        public DataSvcClientChannel(System.ServiceModel.ClientBase<IDataSvc> client) : 
                base(client) {
        }
        
        /// <summary>
        /// Each Begin method packs its parameters into _args in contract order and names the
        /// operation by string. ChannelBase.BeginInvoke looks the operation up by that name, so the
        /// string must stay in step with the contract's operation name. The int id is boxed here.
        /// </summary>
        public System.IAsyncResult BegingetUserByID(int id, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = id;
            System.IAsyncResult _result = base.BeginInvoke("getUserByID", _args, callback, asyncState);
            return _result;
        }
        
        /// <summary>
        /// End methods pass an empty _args because the operation has no out or ref parameters for
        /// EndInvoke to fill. The returned object is cast to the declared reference type, and that
        /// cast lets a null reply through as null.
        /// </summary>
        public RefDataSvc.SyvilinUser EndgetUserByID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("getUserByID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetUserByEmail(string email, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = email;
            System.IAsyncResult _result = base.BeginInvoke("getUserByEmail", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinUser EndgetUserByEmail(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("getUserByEmail", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// email and password take positions 0 and 1, and the service receives them in that order.
        /// </summary>
        public System.IAsyncResult BegingetUserByEmailPassword(string email, string password, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = email;
            _args[1] = password;
            System.IAsyncResult _result = base.BeginInvoke("getUserByEmailPassword", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinUser EndgetUserByEmailPassword(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("getUserByEmailPassword", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetUserByAffiliateCode(string affiliatecode, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = affiliatecode;
            System.IAsyncResult _result = base.BeginInvoke("getUserByAffiliateCode", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinUser EndgetUserByAffiliateCode(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("getUserByAffiliateCode", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// The long fbid is boxed into _args without conversion.
        /// </summary>
        public System.IAsyncResult BegingetUserByFBID(long fbid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = fbid;
            System.IAsyncResult _result = base.BeginInvoke("getUserByFBID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinUser EndgetUserByFBID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("getUserByFBID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// signupdate is the only argument, and the reply is an array of users.
        /// </summary>
        public System.IAsyncResult BegingetNonPremiumUsers(System.DateTime signupdate, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = signupdate;
            System.IAsyncResult _result = base.BeginInvoke("getNonPremiumUsers", _args, callback, asyncState);
            return _result;
        }
        
        /// <summary>
        /// Casts to an array type. The cast accepts null, so a caller has to handle a null array as
        /// well as an empty one.
        /// </summary>
        public RefDataSvc.SyvilinUser[] EndgetNonPremiumUsers(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser[] _result = ((RefDataSvc.SyvilinUser[])(base.EndInvoke("getNonPremiumUsers", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// Three arguments go in order: affiliateid, startdate, enddate. The date window is passed
        /// unchanged, with no check that startdate precedes enddate.
        /// </summary>
        public System.IAsyncResult BegingetTotalUsersByAffiliateID(string affiliateid, System.DateTime startdate, System.DateTime enddate, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = affiliateid;
            _args[1] = startdate;
            _args[2] = enddate;
            System.IAsyncResult _result = base.BeginInvoke("getTotalUsersByAffiliateID", _args, callback, asyncState);
            return _result;
        }
        
        /// <summary>
        /// Unboxes to int. Unlike the reference-typed End methods, a null result object would throw
        /// NullReferenceException here instead of passing through.
        /// </summary>
        public int EndgetTotalUsersByAffiliateID(System.IAsyncResult result) {
            object[] _args = new object[0];
            int _result = ((int)(base.EndInvoke("getTotalUsersByAffiliateID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// The whole user object is the single argument. EndsaveUser returns a SyvilinUser
        /// deserialized from the reply, which is a separate instance from the one passed in.
        /// </summary>
        public System.IAsyncResult BeginsaveUser(RefDataSvc.SyvilinUser user, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = user;
            System.IAsyncResult _result = base.BeginInvoke("saveUser", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinUser EndsaveUser(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinUser _result = ((RefDataSvc.SyvilinUser)(base.EndInvoke("saveUser", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegindeleteUser(int id, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = id;
            System.IAsyncResult _result = base.BeginInvoke("deleteUser", _args, callback, asyncState);
            return _result;
        }
        
        /// <summary>
        /// Unboxes a bool result, so the null rule of the int-returning End methods applies here
        /// too.
        /// </summary>
        public bool EnddeleteUser(System.IAsyncResult result) {
            object[] _args = new object[0];
            bool _result = ((bool)(base.EndInvoke("deleteUser", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetFolder(int id, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = id;
            System.IAsyncResult _result = base.BeginInvoke("getFolder", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder EndgetFolder(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder _result = ((RefDataSvc.SyvilinFolder)(base.EndInvoke("getFolder", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// The FolderTypes value is boxed alongside userid and sent as given.
        /// </summary>
        public System.IAsyncResult BegingetAllFoldersByUserID(int userid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = userid;
            _args[1] = type;
            System.IAsyncResult _result = base.BeginInvoke("getAllFoldersByUserID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder[] EndgetAllFoldersByUserID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder[] _result = ((RefDataSvc.SyvilinFolder[])(base.EndInvoke("getAllFoldersByUserID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// Same two-argument layout as getAllFoldersByUserID, but with studentid in slot 0 and a
        /// different operation name.
        /// </summary>
        public System.IAsyncResult BegingetAllFoldersByStudentID(int studentid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = studentid;
            _args[1] = type;
            System.IAsyncResult _result = base.BeginInvoke("getAllFoldersByStudentID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder[] EndgetAllFoldersByStudentID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder[] _result = ((RefDataSvc.SyvilinFolder[])(base.EndInvoke("getAllFoldersByStudentID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetFoldersByUserID(int userid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = userid;
            _args[1] = type;
            System.IAsyncResult _result = base.BeginInvoke("getFoldersByUserID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder[] EndgetFoldersByUserID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder[] _result = ((RefDataSvc.SyvilinFolder[])(base.EndInvoke("getFoldersByUserID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetFoldersByFolderID(int folderid, RefDataSvc.FolderTypes type, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[2];
            _args[0] = folderid;
            _args[1] = type;
            System.IAsyncResult _result = base.BeginInvoke("getFoldersByFolderID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder[] EndgetFoldersByFolderID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder[] _result = ((RefDataSvc.SyvilinFolder[])(base.EndInvoke("getFoldersByFolderID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetClassesByStudentID(int studentid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = studentid;
            System.IAsyncResult _result = base.BeginInvoke("getClassesByStudentID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder[] EndgetClassesByStudentID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder[] _result = ((RefDataSvc.SyvilinFolder[])(base.EndInvoke("getClassesByStudentID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// saveFolder mirrors saveUser: one SyvilinFolder goes in, and a freshly deserialized
        /// SyvilinFolder comes back.
        /// </summary>
        public System.IAsyncResult BeginsaveFolder(RefDataSvc.SyvilinFolder folder, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = folder;
            System.IAsyncResult _result = base.BeginInvoke("saveFolder", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinFolder EndsaveFolder(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinFolder _result = ((RefDataSvc.SyvilinFolder)(base.EndInvoke("saveFolder", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// Sends a single int id, and EnddeleteFolder unboxes the bool reply.
        /// </summary>
        public System.IAsyncResult BegindeleteFolder(int id, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = id;
            System.IAsyncResult _result = base.BeginInvoke("deleteFolder", _args, callback, asyncState);
            return _result;
        }
        
        public bool EnddeleteFolder(System.IAsyncResult result) {
            object[] _args = new object[0];
            bool _result = ((bool)(base.EndInvoke("deleteFolder", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// Single boxed id, and the reply is one SyvilinProblem or null.
        /// </summary>
        public System.IAsyncResult BegingetProblem(int id, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = id;
            System.IAsyncResult _result = base.BeginInvoke("getProblem", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem EndgetProblem(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem _result = ((RefDataSvc.SyvilinProblem)(base.EndInvoke("getProblem", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// startrow and endrow follow userid in positions 1 and 2. Nothing on this side checks the
        /// bounds, so a reversed or negative range is sent as is.
        /// </summary>
        public System.IAsyncResult BegingetProblemsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = userid;
            _args[1] = startrow;
            _args[2] = endrow;
            System.IAsyncResult _result = base.BeginInvoke("getProblemsByUserID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem[] EndgetProblemsByUserID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem[] _result = ((RefDataSvc.SyvilinProblem[])(base.EndInvoke("getProblemsByUserID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// Same three-argument layout as getProblemsByUserID. Only the operation name string
        /// differs, and that name alone selects the service operation.
        /// </summary>
        public System.IAsyncResult BegingetMobileProblemsByUserID(int userid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = userid;
            _args[1] = startrow;
            _args[2] = endrow;
            System.IAsyncResult _result = base.BeginInvoke("getMobileProblemsByUserID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem[] EndgetMobileProblemsByUserID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem[] _result = ((RefDataSvc.SyvilinProblem[])(base.EndInvoke("getMobileProblemsByUserID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// The folder-based paging call keeps the same slot order: id first, then startrow, then
        /// endrow.
        /// </summary>
        public System.IAsyncResult BegingetProblemsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = folderid;
            _args[1] = startrow;
            _args[2] = endrow;
            System.IAsyncResult _result = base.BeginInvoke("getProblemsByFolderID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem[] EndgetProblemsByFolderID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem[] _result = ((RefDataSvc.SyvilinProblem[])(base.EndInvoke("getProblemsByFolderID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetMobileProblemsByFolderID(int folderid, int startrow, int endrow, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[3];
            _args[0] = folderid;
            _args[1] = startrow;
            _args[2] = endrow;
            System.IAsyncResult _result = base.BeginInvoke("getMobileProblemsByFolderID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem[] EndgetMobileProblemsByFolderID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem[] _result = ((RefDataSvc.SyvilinProblem[])(base.EndInvoke("getMobileProblemsByFolderID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// Single worksheetid argument, and the reply is an array of problems.
        /// </summary>
        public System.IAsyncResult BegingetProblemsByWorksheetID(int worksheetid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = worksheetid;
            System.IAsyncResult _result = base.BeginInvoke("getProblemsByWorksheetID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem[] EndgetProblemsByWorksheetID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem[] _result = ((RefDataSvc.SyvilinProblem[])(base.EndInvoke("getProblemsByWorksheetID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetProblemsByGraphID(int graphid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = graphid;
            System.IAsyncResult _result = base.BeginInvoke("getProblemsByGraphID", _args, callback, asyncState);
            return _result;
        }
        
        public RefDataSvc.SyvilinProblem[] EndgetProblemsByGraphID(System.IAsyncResult result) {
            object[] _args = new object[0];
            RefDataSvc.SyvilinProblem[] _result = ((RefDataSvc.SyvilinProblem[])(base.EndInvoke("getProblemsByGraphID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// The count operations send one boxed id and unbox an int reply, so a null result would
        /// throw in their End methods.
        /// </summary>
        public System.IAsyncResult BegingetProblemsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = userid;
            System.IAsyncResult _result = base.BeginInvoke("getProblemsCountByUserID", _args, callback, asyncState);
            return _result;
        }
        
        public int EndgetProblemsCountByUserID(System.IAsyncResult result) {
            object[] _args = new object[0];
            int _result = ((int)(base.EndInvoke("getProblemsCountByUserID", _args, result)));
            return _result;
        }
        
        public System.IAsyncResult BegingetMobileProblemsCountByUserID(int userid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = userid;
            System.IAsyncResult _result = base.BeginInvoke("getMobileProblemsCountByUserID", _args, callback, asyncState);
            return _result;
        }
        
        public int EndgetMobileProblemsCountByUserID(System.IAsyncResult result) {
            object[] _args = new object[0];
            int _result = ((int)(base.EndInvoke("getMobileProblemsCountByUserID", _args, result)));
            return _result;
        }
        
        /// <summary>
        /// folderid is boxed into position 0, and EndgetProblemsCountByFolderID unboxes the reply
        /// to int.
        /// </summary>
        public System.IAsyncResult BegingetProblemsCountByFolderID(int folderid, System.AsyncCallback callback, object asyncState) {
            object[] _args = new object[1];
            _args[0] = folderid;
            System.IAsyncResult _result = base.BeginInvoke("getProblemsCountByFolderID", _args, callback, asyncState);
            return _result;
        }
        
        public int EndgetProblemsCountByFolderID(System.IAsyncResult result) {
            object[] _args = new object[0];
            int _result = ((int)(base.EndInvoke("getProblemsCountByFolderID", _args, result)));
            return _result;
        }
    }
}
