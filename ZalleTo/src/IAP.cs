/*
 * Confirms in-app subscription purchases from three stores with the API service and then records
 * them locally. Each validator checks connectivity, sends the store's purchase data to an endpoint
 * built from the APISvcEndpoint resource, and reads back a receiptResponseData. On a Success
 * status it writes the source, id and end date onto the local user, plus the type for known
 * products. It then saves the user, saves an order, and only after that returns true. Being
 * offline, any other status, or an exception (which is logged) returns false.
 */
namespace ZalleTo
{
    using System;
    using System.Text;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Newtonsoft.Json;
    using Solver;
    using Plugin.Connectivity.Abstractions;

    /// <summary>
    /// Class GoogleReceiptData.
    /// </summary>
    public class GoogleReceiptData
    {
        /// <summary>
        /// Gets or sets the product identifier.
        /// </summary>
        /// <value>The product identifier.</value>
        public string productId { get; set; }
        /// <summary>
        /// Gets or sets the purchase token.
        /// </summary>
        /// <value>The purchase token.</value>
        public string purchaseToken { get; set; }
    }

    /// <summary>
    /// Class IOSReceiptData.
    /// </summary>
    public class IOSReceiptData
    {
        /// <summary>
        /// Gets or sets the receipt.
        /// </summary>
        /// <value>The receipt.</value>
        public string receipt { get; set; }
    }

    /// <summary>
    /// Class IAP.
    /// </summary>
    static public class IAP
    {
        /// <summary>
        /// Called when [subscribe].
        /// </summary>
        static public void OnSubscribe()
        {
            // Publishes 'app/subscribed' to the chat web view and changes nothing else.
            Globals.InjectJS("$.publish('app/subscribed')", WebViewType.Chat);
        }
        /// <summary>
        /// Validates the google receipt.
        /// </summary>
        /// <param name="packagename">The packagename.</param>
        /// <param name="productid">The productid.</param>
        /// <param name="purchasetoken">The purchasetoken.</param>
        /// <param name="orderid">The orderid.</param>
        /// <param name="amount">The amount.</param>
        /// <returns>Task{System.Boolean}.</returns>
        static public async Task<bool> validateGoogleReceipt(string packagename, string productid, string purchasetoken, string orderid, decimal amount)
        {
            // When offline, returns false without sending a request or writing a log entry.
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    // Only productId and purchaseToken go to the server; the package name, order
                    // id and amount are used just for the local order.
                    HttpClient client = DataSvcHelper.createClient();
                    var data = new GoogleReceiptData { productId = productid, purchaseToken = purchasetoken };
                    var json = JsonConvert.SerializeObject(data);
                    HttpResponseMessage response = await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "validateGoogleReceipt/", new StringContent(json, System.Text.Encoding.UTF8, "application/json"));
                    string sJSON = await response.Content.ReadAsStringAsync();
                    // A body that cannot be parsed, or one that deserializes to null, ends in the
                    // catch below and returns false.
                    var responsedata = JsonConvert.DeserializeObject<receiptResponseData>(sJSON);
                    if (responsedata.status == ResponseStatuses.Success)
                    {
                        SyvilinUserDTO _user = SyvilinUserDTO.getLocal();
                        // enddate is read as milliseconds since the Unix epoch in UTC; for
                        // example, 86400000 gives one day past the epoch.
                        DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        DateTime _end = _epoch.AddMilliseconds(Convert.ToDouble(responsedata.enddate));

                        _user.MWSubscriptionSource = SubscriptionSources.GooglePlay;
                        _user.MWSubscriptionID = purchasetoken;
                        _user.MWSubscriptionEndDate = _end;

                        // "monthly" maps to Monthly, and both "yearly" and "annual" map to Yearly.
                        // Any other product id leaves MWSubscriptionType as it was on the stored
                        // user.
                        switch (productid) {
                            case "monthly":
                                _user.MWSubscriptionType = SubscriptionTypes.Monthly;
                                break;
                            case "yearly":
                            case "annual":
                                _user.MWSubscriptionType = SubscriptionTypes.Yearly;
                                break;
                            default:
                                break;
                        }

                        Globals.LogMessage("ZalleTo.IAP.validateGoogleReceipt", _user.SubInfo());
                        // The user is saved before the order. If the order save then throws, the
                        // subscription stays recorded, yet the method returns false from the
                        // catch.
                        await _user.save(false);
                        Globals.LogMessage("ZalleTo.IAP.validateGoogleReceipt", "User saved.");
                        // A missing order id is replaced by a new GUID, so the order still gets a
                        // number.
                        if (string.IsNullOrEmpty(orderid))
                            orderid = Guid.NewGuid().ToString();

                        // OrderDetail joins the package name and the product id with a space;
                        // OrderDate is local time.
                        SyvilinOrderDTO _order = new SyvilinOrderDTO
                        {
                            MWemail = _user.MWemail,
                            OrderDate = DateTime.Now,
                            OrderDetail = packagename + " " + productid,
                            OrderNumber = orderid,
                            OrderAmount = amount
                        };
                        await _order.save();
                        Globals.LogMessage("ZalleTo.IAP.validateGoogleReceipt", "Order saved.");
                        return true;
                    }
                    else
                    {
                        // Among the non-success statuses, only Failure logs the exception the
                        // server sent; the others return false silently.
                        if (responsedata.status == ResponseStatuses.Failure)
                            Globals.LogException("ZalleTo.IAP.validateGoogleReceipt", responsedata.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.IAP.validateGoogleReceipt", ex);
                }
            }
            return false;
        }
        /// <summary>
        /// Validates the iOS receipt.
        /// </summary>
        /// <param name="subscriptionid">The subscriptionid.</param>
        /// <param name="productid">The productid.</param>
        /// <param name="transactionid">The transactionid.</param>
        /// <param name="amount">The amount.</param>
        /// <returns>Task{System.Boolean}.</returns>
        static public async Task<bool> validateIOSReceipt(string subscriptionid, string productid, string transactionid, decimal amount)
        {
            // Logs the incoming subscription id before the connectivity check.
            Globals.LogMessage("IAP.validateIOSReceipt", subscriptionid);
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();
                    // The subscription id is sent as the receipt field and is also stored as
                    // MWSubscriptionID.
                    var data = new IOSReceiptData { receipt = subscriptionid };
                    var json = JsonConvert.SerializeObject(data);
                    // Sixty seconds on this request only: the client is shared.
                    // Blocks on the post through Result instead of awaiting it, unlike the other
                    // two validators.
                    HttpResponseMessage response = client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "validateIOSReceipt/", new StringContent(json, System.Text.Encoding.UTF8, "application/json"), new System.Threading.CancellationTokenSource(new TimeSpan(0, 0, 60)).Token).Result;
                    // If the sixty-second token cancels the post, the exception thrown through
                    // Result is caught below and the method returns false.
                    string sJSON = await response.Content.ReadAsStringAsync();
                    var responsedata = JsonConvert.DeserializeObject<receiptResponseData>(sJSON);
                    if (responsedata.status == ResponseStatuses.Success)
                    {
                        SyvilinUserDTO _user = SyvilinUserDTO.getLocal();

                        DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        DateTime _end = _epoch.AddMilliseconds(Convert.ToDouble(responsedata.enddate));
                        _user.MWSubscriptionSource = SubscriptionSources.iTunes;
                        _user.MWSubscriptionID = subscriptionid;
                        _user.MWSubscriptionEndDate = _end;

                        // Only the two full store product ids map to a type; any other product
                        // leaves the stored type unchanged.
                        switch (productid)
                        {
                            case "com.galmevex.syvilin.monthly":
                                _user.MWSubscriptionType = SubscriptionTypes.Monthly;
                                break;
                            case "com.galmevex.syvilin.annual":
                                _user.MWSubscriptionType = SubscriptionTypes.Yearly;
                                break;
                            default:
                                break;
                        }

                        // The user is saved first and the order second, as in the Google path. A
                        // save that throws ends in the catch and returns false.
                        await _user.save(false);

                        // The order number is the transaction id as given, with no fallback when
                        // it is empty, and the detail is the product id alone.
                        SyvilinOrderDTO _order = new SyvilinOrderDTO
                        {
                            MWemail = _user.MWemail,
                            OrderDate = DateTime.Now,
                            OrderDetail = productid,
                            OrderNumber = transactionid,
                            OrderAmount = amount
                        };
                        await _order.save();
                        return true;
                    }
                    else
                    {
                        if (responsedata.status == ResponseStatuses.Failure)
                            Globals.LogException("ZalleTo.IAP.validateIOSReceipt", responsedata.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.IAP.validateIOSReceipt", ex);
                }
            }
            return false;
        }
        /// <summary>
        /// Validates the amazon receipt.
        /// </summary>
        /// <param name="userid">The userid.</param>
        /// <param name="sku">The sku.</param>
        /// <param name="purchasetoken">The purchasetoken.</param>
        /// <param name="requestid">The requestid.</param>
        /// <param name="amount">The amount.</param>
        /// <returns>Task{System.Boolean}.</returns>
        static public async Task<bool> validateAmazonReceipt(string userid, string sku, string purchasetoken, string requestid, decimal amount)
        {
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();
                    // A GET request with the URL-encoded user id and purchase token as path
                    // segments; no body is sent.
                    string sJSON = await client.GetStringAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "validateAmazonReceipt/" + System.Net.WebUtility.UrlEncode(userid) + "/" + System.Net.WebUtility.UrlEncode(purchasetoken));
                    var responsedata = JsonConvert.DeserializeObject<receiptResponseData>(sJSON);
                    if (responsedata.status == ResponseStatuses.Success)
                    {
                        SyvilinUserDTO _user = SyvilinUserDTO.getLocal();
                        _user.MWSubscriptionSource = SubscriptionSources.Amazon;
                        // Both values are kept in a single id, separated by "||".
                        _user.MWSubscriptionID = userid + "||" + purchasetoken;

                        // The returned end date is moved back one day before the forward steps
                        // below, and the day is added back afterwards.
                        DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                        DateTime _end = _epoch.AddMilliseconds(Convert.ToDouble(responsedata.enddate));
                        _end = _end.AddDays(-1);

                        // For the two known SKUs, the end moves forward by whole months or whole
                        // years until it is no earlier than now. For example, an end two and a
                        // half months in the past gets three months added by the monthly loop.
                        // Unknown SKUs keep the returned end.
                        switch (sku)
                        {
                            case "com.galmevex.syvilin.amazon.monthly":
                                _user.MWSubscriptionType = SubscriptionTypes.Monthly;
                                while (_end.CompareTo(DateTime.Now) < 0)
                                    _end = _end.AddMonths(1);
                                break;
                            case "com.galmevex.syvilin.amazon.annual":
                                _user.MWSubscriptionType = SubscriptionTypes.Yearly;
                                while (_end.CompareTo(DateTime.Now) < 0)
                                    _end = _end.AddYears(1);
                                break;
                            default:
                                break;
                        }
                        // Restores the day removed above. An end more than a day in the future
                        // therefore comes out unchanged, while one less than a day ahead is moved
                        // a full period forward.
                        _end = _end.AddDays(1);
                        _user.MWSubscriptionEndDate = _end;

                        await _user.save(false);

                        // The order number is the request id and the detail is the SKU.
                        SyvilinOrderDTO _order = new SyvilinOrderDTO
                        {
                            MWemail = _user.MWemail,
                            OrderDate = DateTime.Now,
                            OrderDetail = sku,
                            OrderNumber = requestid,
                            OrderAmount = amount
                        };
                        await _order.save();

                        return true;
                    }
                    else
                    {
                        if (responsedata.status == ResponseStatuses.Failure)
                            Globals.LogException("ZalleTo.IAP.validateAmazonReceipt", responsedata.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.IAP.validateAmazonReceipt", ex);
                }
            }
            return false;
        }

    }
}
