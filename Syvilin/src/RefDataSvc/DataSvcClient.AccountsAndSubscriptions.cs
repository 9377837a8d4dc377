// The generated code of the client operations that no piece kept (createHash, register,
// forgotPassword, refreshSubscription, cancelSubscription, and the begin of
// getGooglePlaySubscription), in the form of the other pieces.
namespace RefDataSvc {
    public partial class DataSvcClient : System.ServiceModel.ClientBase<IDataSvc>, IDataSvc {
        
        /// <summary>
        /// Explicit implementation of IDataSvc.BegincreateHash. It can be reached only through an
        /// IDataSvc reference, which is why the private helpers below cast this to IDataSvc. It
        /// passes the argument, callback and state unchanged to the channel, which sends the
        /// request and returns the IAsyncResult that must later be handed to EndcreateHash. The
        /// EditorBrowsable attribute only hides the member from editor completion lists and does
        /// not change how it runs.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegincreateHash(string value, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegincreateHash(value, callback, asyncState);
        }
        
        /// <summary>
        /// Finishes the call started by BegincreateHash and returns the reply string. It needs the
        /// same IAsyncResult that Begin returned. Any fault or communication error that ended the
        /// call is thrown here, so this is where failures on the Begin/End path surface.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IDataSvc.EndcreateHash(System.IAsyncResult result) {
            return base.Channel.EndcreateHash(result);
        }
        
        /// <summary>
        /// Adapter with the BeginOperationDelegate signature that InvokeAsync calls. inValues is
        /// the array built in createHashAsync, so index 0 must hold the string value. Reordering or
        /// resizing that array without changing this method would make the cast fail or pick the
        /// wrong argument.
        /// </summary>
        private System.IAsyncResult OnBegincreateHash(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string value = ((string)(inValues[0]));
            return ((IDataSvc)(this)).BegincreateHash(value, callback, asyncState);
        }
        
        /// <summary>
        /// Adapter with the EndOperationDelegate signature. InvokeAsync passes the finished
        /// IAsyncResult here, and the returned array becomes Results of the completion arguments,
        /// with the hash string at index 0. If EndcreateHash throws, InvokeAsync keeps the
        /// exception and reports it as Error instead of a result.
        /// </summary>
        private object[] OnEndcreateHash(System.IAsyncResult result) {
            string retVal = ((IDataSvc)(this)).EndcreateHash(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// SendOrPostCallback that InvokeAsync posts through the synchronization context captured
        /// when the call started, so in a UI application the handlers run on that thread. state is
        /// the InvokeAsyncCompletedEventArgs made by InvokeAsync. When no handler is subscribed,
        /// the result, error or cancel flag is dropped with no other trace.
        /// </summary>
        private void OncreateHashCompleted(object state) {
            if ((this.createHashCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                // Results, Error, Cancelled and UserState are copied into
                // createHashCompletedEventArgs, so handlers should check Error before reading the
                // result.
                this.createHashCompleted(this, new createHashCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Shortcut that passes a null userState. A caller who starts two overlapping calls this
        /// way cannot tell their completions apart by UserState.
        /// </summary>
        public void createHashAsync(string value) {
            this.createHashAsync(value, null);
        }
        
        /// <summary>
        /// Event-based entry point: it starts the call and returns at once, and the outcome arrives
        /// only through createHashCompleted. The three delegates are created on first use and kept
        /// in fields, so later calls reuse the same instances. userState comes back unchanged in
        /// the event arguments so a caller can match a completion to its request.
        /// </summary>
        public void createHashAsync(string value, object userState) {
            if ((this.onBegincreateHashDelegate == null)) {
                this.onBegincreateHashDelegate = new BeginOperationDelegate(this.OnBegincreateHash);
            }
            if ((this.onEndcreateHashDelegate == null)) {
                this.onEndcreateHashDelegate = new EndOperationDelegate(this.OnEndcreateHash);
            }
            if ((this.oncreateHashCompletedDelegate == null)) {
                this.oncreateHashCompletedDelegate = new System.Threading.SendOrPostCallback(this.OncreateHashCompleted);
            }
            // The argument is packed into an object array in parameter order, and
            // OnBegincreateHash unpacks it by the same index.
            base.InvokeAsync(this.onBegincreateHashDelegate, new object[] {
                        value}, this.onEndcreateHashDelegate, this.oncreateHashCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Forwards to the channel like BegincreateHash; this operation takes a user id and has no
        /// return value.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.Beginregister(int userid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.Beginregister(userid, callback, asyncState);
        }
        
        /// <summary>
        /// Returns nothing, but must still be called with the IAsyncResult from Beginregister,
        /// because this is where a service fault or a transport error is thrown.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IDataSvc.Endregister(System.IAsyncResult result) {
            base.Channel.Endregister(result);
        }
        
        /// <summary>
        /// registerAsync boxed an int into the object array. The unboxing cast succeeds only while
        /// index 0 holds a boxed int; a boxed long or short would throw InvalidCastException.
        /// </summary>
        private System.IAsyncResult OnBeginregister(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int userid = ((int)(inValues[0]));
            return ((IDataSvc)(this)).Beginregister(userid, callback, asyncState);
        }
        
        /// <summary>
        /// The operation has no result, so after Endregister returns, this method reports an empty
        /// outcome by returning null. Only Error, Cancelled and UserState reach the completion
        /// handler.
        /// </summary>
        private object[] OnEndregister(System.IAsyncResult result) {
            ((IDataSvc)(this)).Endregister(result);
            return null;
        }
        
        private void OnregisterCompleted(object state) {
            if ((this.registerCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                // A plain AsyncCompletedEventArgs is enough because there is no result to carry,
                // and e.Results is not read.
                this.registerCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void registerAsync(int userid) {
            this.registerAsync(userid, null);
        }
        
        /// <summary>
        /// Uses the same lazy delegate setup and InvokeAsync call as createHashAsync, with the user
        /// id as the only argument.
        /// </summary>
        public void registerAsync(int userid, object userState) {
            if ((this.onBeginregisterDelegate == null)) {
                this.onBeginregisterDelegate = new BeginOperationDelegate(this.OnBeginregister);
            }
            if ((this.onEndregisterDelegate == null)) {
                this.onEndregisterDelegate = new EndOperationDelegate(this.OnEndregister);
            }
            if ((this.onregisterCompletedDelegate == null)) {
                this.onregisterCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnregisterCompleted);
            }
            base.InvokeAsync(this.onBeginregisterDelegate, new object[] {
                        userid}, this.onEndregisterDelegate, this.onregisterCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Same shape as createHash: one string argument, email, and a string reply read in
        /// EndforgotPassword.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginforgotPassword(string email, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginforgotPassword(email, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IDataSvc.EndforgotPassword(System.IAsyncResult result) {
            return base.Channel.EndforgotPassword(result);
        }
        
        private System.IAsyncResult OnBeginforgotPassword(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string email = ((string)(inValues[0]));
            return ((IDataSvc)(this)).BeginforgotPassword(email, callback, asyncState);
        }
        
        /// <summary>
        /// The reply string goes at index 0 of Results, where forgotPasswordCompletedEventArgs
        /// receives it.
        /// </summary>
        private object[] OnEndforgotPassword(System.IAsyncResult result) {
            string retVal = ((IDataSvc)(this)).EndforgotPassword(result);
            return new object[] {
                    retVal};
        }
        
        private void OnforgotPasswordCompleted(object state) {
            if ((this.forgotPasswordCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.forgotPasswordCompleted(this, new forgotPasswordCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void forgotPasswordAsync(string email) {
            this.forgotPasswordAsync(email, null);
        }
        
        /// <summary>
        /// Starts the call without blocking. Its outcome, including any error or cancellation, is
        /// reported only through forgotPasswordCompleted.
        /// </summary>
        public void forgotPasswordAsync(string email, object userState) {
            if ((this.onBeginforgotPasswordDelegate == null)) {
                this.onBeginforgotPasswordDelegate = new BeginOperationDelegate(this.OnBeginforgotPassword);
            }
            if ((this.onEndforgotPasswordDelegate == null)) {
                this.onEndforgotPasswordDelegate = new EndOperationDelegate(this.OnEndforgotPassword);
            }
            if ((this.onforgotPasswordCompletedDelegate == null)) {
                this.onforgotPasswordCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnforgotPasswordCompleted);
            }
            base.InvokeAsync(this.onBeginforgotPasswordDelegate, new object[] {
                        email}, this.onEndforgotPasswordDelegate, this.onforgotPasswordCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes an int id and, unlike createHash and forgotPassword, returns a whole SyvilinUser
        /// object from EndrefreshSubscription.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BeginrefreshSubscription(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginrefreshSubscription(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.SyvilinUser IDataSvc.EndrefreshSubscription(System.IAsyncResult result) {
            return base.Channel.EndrefreshSubscription(result);
        }
        
        private System.IAsyncResult OnBeginrefreshSubscription(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BeginrefreshSubscription(id, callback, asyncState);
        }
        
        /// <summary>
        /// The SyvilinUser reply is boxed as element 0 of Results. It is the object the channel
        /// produced, and no copy is made here.
        /// </summary>
        private object[] OnEndrefreshSubscription(System.IAsyncResult result) {
            RefDataSvc.SyvilinUser retVal = ((IDataSvc)(this)).EndrefreshSubscription(result);
            return new object[] {
                    retVal};
        }
        
        private void OnrefreshSubscriptionCompleted(object state) {
            if ((this.refreshSubscriptionCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.refreshSubscriptionCompleted(this, new refreshSubscriptionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void refreshSubscriptionAsync(int id) {
            this.refreshSubscriptionAsync(id, null);
        }
        
        public void refreshSubscriptionAsync(int id, object userState) {
            if ((this.onBeginrefreshSubscriptionDelegate == null)) {
                this.onBeginrefreshSubscriptionDelegate = new BeginOperationDelegate(this.OnBeginrefreshSubscription);
            }
            if ((this.onEndrefreshSubscriptionDelegate == null)) {
                this.onEndrefreshSubscriptionDelegate = new EndOperationDelegate(this.OnEndrefreshSubscription);
            }
            if ((this.onrefreshSubscriptionCompletedDelegate == null)) {
                this.onrefreshSubscriptionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnrefreshSubscriptionCompleted);
            }
            base.InvokeAsync(this.onBeginrefreshSubscriptionDelegate, new object[] {
                        id}, this.onEndrefreshSubscriptionDelegate, this.onrefreshSubscriptionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Takes an int id and returns nothing, like register. The void pattern follows:
        /// OnEndcancelSubscription returns null and the completion event uses
        /// AsyncCompletedEventArgs.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegincancelSubscription(int id, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegincancelSubscription(id, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        void IDataSvc.EndcancelSubscription(System.IAsyncResult result) {
            base.Channel.EndcancelSubscription(result);
        }
        
        private System.IAsyncResult OnBegincancelSubscription(object[] inValues, System.AsyncCallback callback, object asyncState) {
            int id = ((int)(inValues[0]));
            return ((IDataSvc)(this)).BegincancelSubscription(id, callback, asyncState);
        }
        
        private object[] OnEndcancelSubscription(System.IAsyncResult result) {
            ((IDataSvc)(this)).EndcancelSubscription(result);
            return null;
        }
        
        private void OncancelSubscriptionCompleted(object state) {
            if ((this.cancelSubscriptionCompleted != null)) {
                System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IDataSvc>.InvokeAsyncCompletedEventArgs)(state));
                this.cancelSubscriptionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void cancelSubscriptionAsync(int id) {
            this.cancelSubscriptionAsync(id, null);
        }
        
        public void cancelSubscriptionAsync(int id, object userState) {
            if ((this.onBegincancelSubscriptionDelegate == null)) {
                this.onBegincancelSubscriptionDelegate = new BeginOperationDelegate(this.OnBegincancelSubscription);
            }
            if ((this.onEndcancelSubscriptionDelegate == null)) {
                this.onEndcancelSubscriptionDelegate = new EndOperationDelegate(this.OnEndcancelSubscription);
            }
            if ((this.oncancelSubscriptionCompletedDelegate == null)) {
                this.oncancelSubscriptionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OncancelSubscriptionCompleted);
            }
            base.InvokeAsync(this.onBegincancelSubscriptionDelegate, new object[] {
                        id}, this.onEndcancelSubscriptionDelegate, this.oncancelSubscriptionCompletedDelegate, userState);
        }
        
        /// <summary>
        /// The one operation here with two arguments. Both strings are passed to the channel in the
        /// order subscriptionID, purchaseToken.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IDataSvc.BegingetGooglePlaySubscription(string subscriptionID, string purchaseToken, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BegingetGooglePlaySubscription(subscriptionID, purchaseToken, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RefDataSvc.GooglePlaySubscription IDataSvc.EndgetGooglePlaySubscription(System.IAsyncResult result) {
            return base.Channel.EndgetGooglePlaySubscription(result);
        }
        
        /// <summary>
        /// Reads the two strings by position: index 0 is subscriptionID and index 1 is
        /// purchaseToken, so whatever builds the inValues array must use that order. Swapping them
        /// would send each value under the other's name without any error, since both are strings.
        /// </summary>
        private System.IAsyncResult OnBegingetGooglePlaySubscription(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string subscriptionID = ((string)(inValues[0]));
            string purchaseToken = ((string)(inValues[1]));
            return ((IDataSvc)(this)).BegingetGooglePlaySubscription(subscriptionID, purchaseToken, callback, asyncState);
        }
    }
}
