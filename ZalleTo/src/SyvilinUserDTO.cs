/*
 * Keeps one user account in memory and syncs it with a single-row local SQLite table and a remote
 * JSON API. Static getLocal reads the stored row, while getUserByID, getUserByEmail and
 * getUserByEmailPassword fetch from the server; save posts this object, merges the server's reply
 * back into it and then always rewrites the local row. Three populate overloads copy each field
 * between a server copy, this object and the SyvilinUserLocal row type, where enums are stored as
 * shorts. hasSubscription combines an end-of-day date test with a refresh that runs at most once a
 * day, timed by the LastSubscriptionCheck setting. Network calls run only when
 * DataSvcHelper.IsConnected is true, and they log failures instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ZalleTo
{
    /// <summary>
    /// SyvilinUser
    /// </summary>
    public class SyvilinUserDTO
    {
        public String MWemail { get; set; }
        public String MWpassword { get; set; }
        public String MWfirstName { get; set; }
        public String MWlastName { get; set; }
        /// <summary>
        /// UserID
        /// </summary>
        public int MWuserID { get; set; }
        public SubscriptionTypes MWSubscriptionType { get; set; }     // monthly or annual
        public SubscriptionSources MWSubscriptionSource { get; set; }  //Syvilin, GooglePlay, or iTunes
        public String MWSubscriptionID { get; set; }      // Google: itemId, iTunes: transaction ID
        /// <summary>
        /// Only the calendar day is used by beforeEndOfSubscriptionDate, which treats the
        /// subscription as active through 23:59:59 of that day; wasSubscribed treats any value up
        /// to one day after DateTime.MinValue as never subscribed.
        /// </summary>
        public DateTime MWSubscriptionEndDate { get; set; }
        public DateTime MWlastLogin { get; set; }
        public int MWtodayLogins { get; set; }
        public AdminTypes MWadmin { get; set; }

        public Int16 MWadminMonthly { get; set; }
        public Int16 MWadminAnnual { get; set; }
        public bool MWstudent { get; set; }
        public int MWadminID { get; set; }
        public String MWusedPromo { get; set; }
        public bool MWstudentStepAccess { get; set; }
        public DateTime MWsignupDate { get; set; }
        public String MWsignupDevice { get; set; }
        public String MWaffiliateCode { get; set; }
        public int MWtotalMobileLogins { get; set; }
        /// <summary>
        /// Class-wide defaults that the constructor copies into MWstepDetail, MWexampleDifficulty
        /// and MWroundVar; they are not serialized or stored, only the instance properties are.
        /// </summary>
        static Int16 stepDetail = 1;
        static Int16 exampleDifficulty= 1;
        static Int16 roundVar = 4;
        public Int16 MWstepDetail { get; set; }
        public Int16 MWexampleDifficulty { get; set; }
        public Int16 MWroundVar { get; set; }
        public Int64 FBID { get; set; }
        /// <summary>
        /// Each new instance gets a fresh GUID here, but every populate overload overwrites it, so
        /// a GUID lasts only once it has been written to the local table or sent to the server.
        /// </summary>
        public String MWAnonUserID { get; set; }
        public int MWtestID { get; set; }
        /// <summary>
        /// Sent verbatim as the Authorization header by save; it is replaced from a server reply
        /// only when the caller passes generateToken and the reply's token is non-empty.
        /// </summary>
        public String Token { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SyvilinUserDTO()
        {
            // Unknown fields start at DataHelper's per-type Null constants and enums at NotSet;
            // getLocal stores exactly such a default instance when the local table is empty.
            this.MWemail = DataHelper.StringNull;
            this.MWpassword = DataHelper.StringNull;
            this.MWfirstName = DataHelper.StringNull;
            this.MWlastName = DataHelper.StringNull;
            this.MWuserID = DataHelper.Int32Null;
            this.MWSubscriptionType= SubscriptionTypes.NotSet;
            this.MWSubscriptionSource= SubscriptionSources.NotSet;
            this.MWSubscriptionID = DataHelper.StringNull;
            this.MWSubscriptionEndDate = DataHelper.DateTimeNull;
            this.MWlastLogin = DataHelper.DateTimeNull;
            this.MWtodayLogins = DataHelper.Int32Null;
            this.MWadmin = AdminTypes.NotSet;
            this.MWadminMonthly = DataHelper.Int16Null;
            this.MWadminAnnual = DataHelper.Int16Null;
            this.MWstudent = DataHelper.BooleanNull;
            this.MWadminID = DataHelper.Int32Null;
            this.MWusedPromo = DataHelper.StringNull;
            this.MWstudentStepAccess = DataHelper.BooleanNull;
            this.MWsignupDate = DataHelper.DateTimeNull;
            this.MWsignupDevice = DataHelper.StringNull;
            this.MWaffiliateCode = DataHelper.StringNull;
            this.MWtotalMobileLogins = DataHelper.Int32Null;

            // Unlike the other fields, these three start at the static defaults 1, 1 and 4 rather
            // than at a Null constant.
            this.MWstepDetail = stepDetail;
            this.MWexampleDifficulty = exampleDifficulty;
            this.MWroundVar = roundVar;
            this.FBID = DataHelper.Int64Null;
            // A new GUID string per construction, so two default instances never share an
            // anonymous ID.
            this.MWAnonUserID = Guid.NewGuid().ToString();
            this.MWtestID = DataHelper.Int32Null;
            this.Token = DataHelper.StringNull;
        }

        /// <summary>
        /// Signed in means a nonzero user ID; whether a default instance counts as signed in
        /// depends on the value of DataHelper.Int32Null, which the constructor assigns.
        /// </summary>
        public bool isSignedIn()
        {
            return MWuserID != 0;
        }

        /// <summary>
        /// Answers true straight away if the date test passes, false if there was never a
        /// subscription, and otherwise may ask the server for a newer end date, at most once per
        /// day and only when online.
        /// </summary>
        public bool hasSubscription()
        {
            if (beforeEndOfSubscriptionDate())
                return true;

            // An end date at or near DateTime.MinValue means no subscription ever existed, so
            // there is nothing to refresh.
            if (!wasSubscribed())
                return false;

            try
            {
                //the accounts subscription date has passed
                
                //only try to refresh once a day
                if (DataSvcHelper.IsConnected())
                {
                    // A refresh is due when the setting is missing or empty or its stored time has
                    // passed; the stored text is parsed with Convert.ToDateTime, and a value that
                    // cannot be parsed throws into the catch, which answers false.
                    if (Config.Get("LastSubscriptionCheck") == null || Config.Get("LastSubscriptionCheck") == "" || Convert.ToDateTime(Config.Get("LastSubscriptionCheck")) < DateTime.Now)
                    {
                        // refreshSubscription repeats its own guards and calls the server only
                        // when the raw end date is not later than now and a connection exists.
                        refreshSubscription();
                        // The next check is set to 23:59:59 of today: a call at 10:00 stores today
                        // 23:59:59, so every later call that day finds the stored time not yet
                        // passed and takes the return false below.
                        Config.Set("LastSubscriptionCheck", (new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59)).ToString()); //set the next check to the end of today.

                        return beforeEndOfSubscriptionDate();
                    }

                    // Already checked today, so an expired date stays expired until tomorrow's
                    // check without contacting the server again.
                    return false;
                }
                else
                {
                    //no connection to refresh the subscription
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure, including a bad stored check time, reports no subscription.
                return false;
            }
        }

        /// <summary>
        /// Compares the last second of the end date's day with the current time: an end date of day
        /// D at 08:00 gives D 23:59:59, so at D 22:00 this returns true and at D+1 00:00:01 it
        /// returns false.
        /// </summary>
        public bool beforeEndOfSubscriptionDate()
        {
            DateTime now = DateTime.Now;  //default to local time

            // In sandbox mode the comparison uses UTC instead of local time, which moves the
            // cut-off by the device's UTC offset.
            if (Globals.SandboxMode) now = DateTime.UtcNow;

            DateTime endOfSubscriptionDate = new DateTime(MWSubscriptionEndDate.Year, MWSubscriptionEndDate.Month, MWSubscriptionEndDate.Day, 23, 59, 59);   //set to end of the day (end of the day is set as the end date to avoid timezone issues)
            return endOfSubscriptionDate.CompareTo(now) >= 0;
        }
        /// <summary>
        /// True only for an end date later than one day after DateTime.MinValue; a default
        /// DateTime.MinValue, for example, returns false.
        /// </summary>
        public bool wasSubscribed()
        {
            return (this.MWSubscriptionEndDate > (DateTime.MinValue.AddDays(1)));
        }

        /// <summary>
        /// Save user - save into database
        /// </summary>
        public async Task save(bool generateToken=false)
        {
            // Offline, the server call is skipped entirely and only the local copy at the end is
            // written.
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    // Removing first leaves a single Authorization value even if the client
                    // already carries one, because TryAddWithoutValidation adds to an existing
                    // header instead of replacing it.
                    client.DefaultRequestHeaders.Remove("Authorization");
                    client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", this.Token);

                    var settings = new JsonSerializerSettings();
                    // DateTime values go out in the \/Date(...)\/ form rather than ISO 8601, the
                    // form the saveUser endpoint is sent.
                    settings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;

                    // The whole object, with all its public properties, is posted as the request
                    // body to the configured endpoint plus saveUser.
                    HttpResponseMessage response = await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "saveUser", new StringContent(JsonConvert.SerializeObject(this, settings), Encoding.UTF8, "application/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        userResponseData data = JsonConvert.DeserializeObject<userResponseData>(content);
                        if (data.status == ResponseStatuses.Success)
                        {
                            // Overwrites every field, Token included, with the server's copy, so
                            // any server-side changes such as a new user ID come back into this
                            // instance.
                            this.populate(data.user);
                            // Only here can the separate reply token replace the Token just copied
                            // from the server's user object.
                            if (generateToken && data.token != null && data.token != "")
                                this.Token = data.token;
                        }
                        else if (data.status == ResponseStatuses.Failure)
                        {
                            // On a Failure status this object keeps its own values and the
                            // server's exception is logged.
                            Globals.LogException("ZalleTo.SyvilinUser.save", data.exception);
                        }
                    }
                    else
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        // A non-success HTTP status logs the reason phrase and response body; no
                        // fields change.
                        Globals.LogMessage("ZalleTo.SyvilinUser.save", "Error:" + Environment.NewLine + response.ReasonPhrase + Environment.NewLine + Environment.NewLine + "Response:" + Environment.NewLine + content);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.SyvilinUser.save", ex);
                }
            }
 
            // Runs whether or not the server call happened or succeeded, so the local row always
            // matches this object's state after any merge.
            this.saveLocal();
        }

        /// <summary>
        /// Returns the single stored user, building and storing a default one when the table is
        /// empty; on any error it returns an unsaved default instance.
        /// </summary>
        public static SyvilinUserDTO getLocal()
        {
            SyvilinUserDTO user = new SyvilinUserDTO();

            try
            {
                var users = DataLocalHelper.GetConnection().Query<SyvilinUserLocal>("SELECT * FROM SyvilinUserLocal");
                // Exactly one row is the normal case; with more than one row the method falls
                // through and returns the fresh default without touching the table.
                if (users.Count == 1)
                    user = populate(users[0]);
                else if (users.Count == 0)
                {
                    user.saveLocal();
                    // The recursive call reads back the row just inserted, so the returned user
                    // has the saved GUID, not the different one its own constructor makes.
                    return getLocal();
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.getLocal", ex);
            }
            
            return user;

        }

        public static void deleteLocal()
        {
            try
            {
                // Removes at most one row, which empties the table as long as saveLocal's
                // single-row rule has held.
                SQLite.SQLiteConnection syvilinDB = DataLocalHelper.GetConnection();
                List<SyvilinUserLocal> users = syvilinDB.Query<SyvilinUserLocal>("SELECT * FROM SyvilinUserLocal LIMIT 1");

                if (users.Count == 1)
                    syvilinDB.Delete(users[0]);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.deleteLocal", ex);
            }
        }

        public void saveLocal()
        {
            try
            {
                SQLite.SQLiteConnection syvilinDB = DataLocalHelper.GetConnection();
                // Clearing the table before inserting keeps at most one row, which getLocal
                // depends on; if the insert throws, the table is left empty and the next getLocal
                // stores a default.
                syvilinDB.DeleteAll<SyvilinUserLocal>();
                syvilinDB.Insert(populate());
            }
            catch (Exception ex)
            {
                Globals.LogException("SyvilinMobile.SyvilinUser.saveLocal", ex);
            }
        }

        /// <summary>
        /// Asks the server to delete this user by ID; the local row is never touched, and offline
        /// nothing happens.
        /// </summary>
        public async Task delete()
        {
            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();

                    var response = await client.DeleteAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "deleteUser/" + System.Net.WebUtility.UrlEncode(MWuserID.ToString()));
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        ResponseData data = JsonConvert.DeserializeObject<ResponseData>(content);
                        // Only a Failure status is logged; Success or any other status ends
                        // without action.
                        if (data.status == ResponseStatuses.Failure)
                        {
                            Globals.LogException("ZalleTo.SyvilinUser.delete", data.exception);
                            return;
                        }
                    }
                    else
                    {
                        // A DELETE request usually has no body, so an empty string is logged in
                        // its place.
                        var request = response.RequestMessage.Content != null ? await response.RequestMessage.Content.ReadAsStringAsync() : "";
                        var content = await response.Content.ReadAsStringAsync();
                        Globals.LogMessage("ZalleTo.SyvilinUser.delete", "Error:" + Environment.NewLine + response.ReasonPhrase + Environment.NewLine + Environment.NewLine + "Request:" + Environment.NewLine + request + Environment.NewLine + Environment.NewLine + "Response:" + Environment.NewLine + content);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.SyvilinUser.delete", ex);
                }
            }
        }

        /// <summary>
        /// Returns a default instance when offline, when the reply status is not Success, or on any
        /// error, including the exception GetStringAsync throws for a non-success HTTP status.
        /// </summary>
        public static async Task<SyvilinUserDTO> getUserByID(int id, bool generateToken=false)
        {
            SyvilinUserDTO user = new SyvilinUserDTO();

            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();
                    String body = await client.GetStringAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "getUserByID/" + System.Net.WebUtility.UrlEncode(id.ToString()));
                    userResponseData data = JsonConvert.DeserializeObject<userResponseData>(body);
                    if (data.status == ResponseStatuses.Success)
                    {
                        // The server's object is returned as is, so its Token comes from the user
                        // JSON unless generateToken replaces it with the reply's token.
                        user = data.user;
                        if (generateToken && data.token!=null && data.token!="")
                            user.Token = data.token;
                    }
                    else if (data.status == ResponseStatuses.Failure)
                    {
                        Globals.LogException("ZalleTo.SyvilinUser.getUserByID", data.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.SyvilinUser.getUserByID", ex);
                }
            }

            return user;
        }

        /// <summary>
        /// Same flow as getUserByID, with the email URL-encoded into the path.
        /// </summary>
        public static async Task<SyvilinUserDTO> getUserByEmail(String email, bool generateToken = false)
        {
            SyvilinUserDTO user = new SyvilinUserDTO();

            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();
                    String body = await client.GetStringAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "getUserByEmail/" + System.Net.WebUtility.UrlEncode(email));
                    userResponseData data = JsonConvert.DeserializeObject<userResponseData>(body);
                    if (data.status == ResponseStatuses.Success)
                    {
                        user = data.user;
                        if (generateToken && data.token != null && data.token!="")
                            user.Token = data.token;
                    }
                    else if (data.status == ResponseStatuses.Failure)
                    {
                        Globals.LogException("ZalleTo.SyvilinUser.getUserByEmail", data.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.SyvilinUser.getUserByEmail", ex);
                }
            }

            return user;
        }

        /// <summary>
        /// Same flow again, with email and password each URL-encoded as separate path segments.
        /// </summary>
        public static async Task<SyvilinUserDTO> getUserByEmailPassword(String email, String password, bool generateToken = false)
        {
            SyvilinUserDTO user = new SyvilinUserDTO();

            if (DataSvcHelper.IsConnected())
            {
                try
                {
                    HttpClient client = DataSvcHelper.createClient();
                    String body = await client.GetStringAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "getUserByEmailPassword/" + System.Net.WebUtility.UrlEncode(email) + "/" + System.Net.WebUtility.UrlEncode(password));
                    userResponseData data = JsonConvert.DeserializeObject<userResponseData>(body);
                    if (data.status == ResponseStatuses.Success)
                    {
                        user = data.user;
                        if (generateToken && data.token != null && data.token != "")
                            user.Token = data.token;
                    }
                    else if (data.status == ResponseStatuses.Failure)
                    {
                        Globals.LogException("ZalleTo.SyvilinUser.getUserByEmailPassword", data.exception);
                    }
                }
                catch (Exception ex)
                {
                    Globals.LogException("ZalleTo.SyvilinUser.getUserByEmailPassword", ex);
                }
            }

            return user;
        }


        /// <summary>
        /// Builds a fixed user and saves it locally; because saveLocal clears the table first, this
        /// replaces whatever user was stored.
        /// </summary>
        public static void MockEric()
        {
            SyvilinUserDTO eric = new SyvilinUserDTO();
            eric.MWemail = "jane.doe@sample.example";
            eric.MWpassword = "<PASSWORD_HASH_PLACEHOLDER>";
            eric.MWfirstName = "Jane";
            eric.MWlastName = "Doe";
            eric.MWuserID = 3114;
            eric.MWSubscriptionType = SubscriptionTypes.NotSet;
            eric.MWSubscriptionSource = SubscriptionSources.NotSet;
            eric.MWSubscriptionID = DataHelper.StringNull;
            eric.MWSubscriptionEndDate = new DateTime(2016, 8, 4);
            eric.Token = "<TOKEN_PLACEHOLDER>";
            eric.saveLocal();
        }

        /// <summary>
        /// Copies every property, Token and MWAnonUserID included, from a server copy into this
        /// instance; errors are logged and rethrown to the caller.
        /// </summary>
        private void populate(SyvilinUserDTO user)
        {

            try
            {
                this.MWemail = user.MWemail;
                this.MWpassword = user.MWpassword;
                this.MWfirstName = user.MWfirstName;
                this.MWlastName = user.MWlastName;
                this.MWuserID = user.MWuserID;
                this.MWSubscriptionType = user.MWSubscriptionType;
                this.MWSubscriptionSource = user.MWSubscriptionSource;
                this.MWSubscriptionID = user.MWSubscriptionID;
                this.MWSubscriptionEndDate = user.MWSubscriptionEndDate;
                this.MWlastLogin = user.MWlastLogin;
                this.MWtodayLogins = user.MWtodayLogins;
                this.MWadmin = user.MWadmin;
                this.MWadminMonthly = user.MWadminMonthly;
                this.MWadminAnnual = user.MWadminAnnual;
                this.MWstudent = user.MWstudent;
                this.MWadminID = user.MWadminID;
                this.MWusedPromo = user.MWusedPromo;
                this.MWstudentStepAccess = user.MWstudentStepAccess;
                this.MWsignupDate = user.MWsignupDate;
                this.MWsignupDevice = user.MWsignupDevice;
                this.MWaffiliateCode = user.MWaffiliateCode;
                this.MWtotalMobileLogins = user.MWtotalMobileLogins;
                this.MWstepDetail = user.MWstepDetail;
                this.MWexampleDifficulty = user.MWexampleDifficulty;
                this.MWroundVar = user.MWroundVar;
                this.FBID = user.FBID;
                this.MWAnonUserID = user.MWAnonUserID;
                this.MWtestID = user.MWtestID;
                this.Token = user.Token;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.populate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a new instance from the stored row and casts the short columns back to enums; a
        /// number with no matching enum name still casts, giving an unnamed enum value rather than
        /// an error.
        /// </summary>
        private static SyvilinUserDTO populate(SyvilinUserLocal _user)
        {
            SyvilinUserDTO user = new SyvilinUserDTO();
            try
            {
                user.MWemail = _user.MWemail;
                user.MWpassword = _user.MWpassword;
                user.MWfirstName = _user.MWfirstName;
                user.MWlastName = _user.MWlastName;
                user.MWuserID = _user.MWuserID;
                user.MWSubscriptionType = (SubscriptionTypes)_user.MWSubscriptionType;
                user.MWSubscriptionSource = (SubscriptionSources)_user.MWSubscriptionSource;
                user.MWSubscriptionID = _user.MWSubscriptionID;
                user.MWSubscriptionEndDate = _user.MWSubscriptionEndDate;
                user.MWlastLogin = _user.MWlastLogin;
                user.MWtodayLogins = _user.MWtodayLogins;
                user.MWadmin = (AdminTypes)_user.MWadmin;
                user.MWadminMonthly = _user.MWadminMonthly;
                user.MWadminAnnual = _user.MWadminAnnual;
                user.MWstudent = _user.MWstudent;
                user.MWadminID = _user.MWadminID;
                user.MWusedPromo = _user.MWusedPromo;
                user.MWstudentStepAccess = _user.MWstudentStepAccess;
                user.MWsignupDate = _user.MWsignupDate;
                user.MWsignupDevice = _user.MWsignupDevice;
                user.MWaffiliateCode = _user.MWaffiliateCode;
                user.MWtotalMobileLogins = _user.MWtotalMobileLogins;
                user.MWstepDetail = _user.MWstepDetail;
                user.MWexampleDifficulty = _user.MWexampleDifficulty;
                user.MWroundVar = _user.MWroundVar;
                user.FBID = _user.FBID;
                user.MWAnonUserID = _user.MWAnonUserID;
                user.MWtestID = _user.MWtestID;
                user.Token = _user.Token;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.populate", ex);
                throw ex;
            }
            return user;
        }
        /// <summary>
        /// The reverse of the static overload: enums become shorts for storage. All three overloads
        /// list the same fields, so a new property must be added to each of them and to
        /// SyvilinUserLocal, or it is lost on a round trip.
        /// </summary>
        private SyvilinUserLocal populate()
        {

            SyvilinUserLocal user = new SyvilinUserLocal();
            try
            {
                user.MWemail = this.MWemail;
                user.MWpassword = this.MWpassword;
                user.MWfirstName = this.MWfirstName;
                user.MWlastName = this.MWlastName;
                user.MWuserID = this.MWuserID;
                user.MWSubscriptionType = (short)this.MWSubscriptionType;
                user.MWSubscriptionSource = (short)this.MWSubscriptionSource;
                user.MWSubscriptionID = this.MWSubscriptionID;
                user.MWSubscriptionEndDate = this.MWSubscriptionEndDate;
                user.MWlastLogin = this.MWlastLogin;
                user.MWtodayLogins = this.MWtodayLogins;
                user.MWadmin = (short)this.MWadmin;
                user.MWadminMonthly = this.MWadminMonthly;
                user.MWadminAnnual = this.MWadminAnnual;
                user.MWstudent = this.MWstudent;
                user.MWadminID = this.MWadminID;
                user.MWusedPromo = this.MWusedPromo;
                user.MWstudentStepAccess = this.MWstudentStepAccess;
                user.MWsignupDate = this.MWsignupDate;
                user.MWsignupDevice = this.MWsignupDevice;
                user.MWaffiliateCode = this.MWaffiliateCode;
                user.MWtotalMobileLogins = this.MWtotalMobileLogins;
                user.MWstepDetail = this.MWstepDetail;
                user.MWexampleDifficulty = this.MWexampleDifficulty;
                user.MWroundVar = this.MWroundVar;
                user.FBID = this.FBID;
                user.MWAnonUserID = this.MWAnonUserID;
                user.MWtestID = this.MWtestID;
                user.Token = this.Token;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.populate", ex);
                throw ex;
            }
            return user;
        }
        /// <summary>
        /// Declared async void, so callers cannot await it; it returns at its first await, and any
        /// later update is applied and saved by this method itself.
        /// </summary>
        public async void refreshSubscription()
        {
            if (!this.wasSubscribed()) return;
            // This guard uses the raw end date, not the end of its day: an end date of day D at
            // 00:00 checked at D 10:00 is not later than now, so the refresh goes ahead.
            if (this.MWSubscriptionEndDate.CompareTo(DateTime.Now) > 0) return;

            //make sure there is a connection to refresh. If no connection wait until it can refresh.
            if (!DataSvcHelper.IsConnected()) return;

            try
            {
                var refreshSubscriptionData = new RefreshSubscriptionData();
                refreshSubscriptionData.userId = this.MWuserID;
                refreshSubscriptionData.subscriptionId = this.MWSubscriptionID;
                refreshSubscriptionData.subscriptionSource = this.MWSubscriptionSource;
                refreshSubscriptionData.subscriptionType = this.MWSubscriptionType;
                refreshSubscriptionData.subscriptionEndDate = this.MWSubscriptionEndDate;

                HttpClient client = DataSvcHelper.createClient();
                var stringContent = new StringContent(JsonConvert.SerializeObject(refreshSubscriptionData), Encoding.UTF8, "application/json");
                // Posts the current subscription details to the refreshSubscription/ endpoint;
                // unlike the other calls, this path ends with a slash.
                HttpResponseMessage responseTask = await client.PostAsync(Settings.GetStringResourceValue("APISvcEndpoint") + "refreshSubscription/", stringContent);

                var response = responseTask;
                // The body is parsed without checking the HTTP status, so a non-JSON error body
                // throws into the catch and is logged.
                var content = await response.Content.ReadAsStringAsync();
                refreshSubscriptionResponseData data = JsonConvert.DeserializeObject<refreshSubscriptionResponseData>(content);
                if (data.status == ResponseStatuses.Success)
                {
                    // Only the end date and type are taken from the reply, and the result is saved
                    // to the local row at once.
                    this.MWSubscriptionEndDate = data.SubscriptionEndDate;
                    this.MWSubscriptionType = data.SubscriptionType;
                    this.saveLocal();
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinUser.refreshSubscription", ex);
            }
        }

        /// <summary>
        /// Returns a multi-line text of the email and the subscription fields, with enums shown by
        /// name and the date in the current culture's default format.
        /// </summary>
        public String SubInfo()
        {
            //just something I don't want to type repeatedly
            StringBuilder result = new StringBuilder();

            result.Append("SubscriptionInfo");
            result.Append(Environment.NewLine + "MWemail: " + this.MWemail);
            result.Append(Environment.NewLine + "MWSubscriptionSource: " + this.MWSubscriptionSource);
            result.Append(Environment.NewLine + "MWSubscriptionType: " + this.MWSubscriptionType);
            result.Append(Environment.NewLine + "MWSubscriptionEndDate: " + this.MWSubscriptionEndDate);
            result.Append(Environment.NewLine + "MWSubscriptionID: " + this.MWSubscriptionID);

            return result.ToString();
        }
    }
}
