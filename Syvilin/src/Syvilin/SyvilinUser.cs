/*
 * Keeps one application user in step between the remote data service and a local SQLite table,
 * extending the service's own user type so the same fields travel both ways. Every remote
 * operation follows one pattern: create a client, attach a completion handler that closes the
 * client, copies any result and sets a shared completed flag, start the async call, block in
 * DataSvcHelper.WaitForCompletion on that flag, then detach the handler. The two populate
 * overloads convert between the service type and this type, and a third rebuilds a user from a
 * local row by matching column names. The local table is treated as holding a single user:
 * saveLocal and both delete methods clear every row. When there is no connection, the server
 * lookups return a user left at the constructor defaults, while save still writes locally and the
 * deletes still clear local rows.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using RefDataSvc;

namespace Syvilin
{
    /// <summary>
    /// Derives from the service proxy type so an instance can carry every server field, and adds
    /// the server and local persistence on top of it.
    /// </summary>
    public class SyvilinUser : RefDataSvc.SyvilinUser
    {
        /// <summary>
        /// These three static values are the starting values the constructor gives MWstepDetail,
        /// MWexampleDifficulty and MWroundVar; they are shared and not readonly, so changing one
        /// affects every user constructed afterwards.
        /// </summary>
        private static short stepDetail = 1;
        private static short exampleDifficulty = 1;
        private static short roundVar = 4;

        /// <summary>
        /// Constructor
        /// </summary>
        public SyvilinUser()
        {
            // Every field starts at a DataHelper null sentinel or an enum NotSet value, so a user
            // that was never filled in can be told apart from a real one. populate(SqliteCommand)
            // relies on this: a column that is NULL or absent leaves the field at the value set
            // here.
            MWemail = DataHelper.StringNull;
            MWpassword = DataHelper.StringNull;
            MWfirstName = DataHelper.StringNull;
            MWlastName = DataHelper.StringNull;
            MWuserID = DataHelper.Int32Null;
            // Enum fields use their NotSet member rather than a sentinel, and saveLocal later
            // stores them as their short value.
            MWSubscriptionType = SubscriptionTypes.NotSet;
            MWSubscriptionSource = SubscriptionSources.NotSet;
            MWSubscriptionID = DataHelper.StringNull;
            MWSubscriptionEndDate = DataHelper.DateTimeNull;
            MWlastLogin = DataHelper.DateTimeNull;
            MWtodayLogins = DataHelper.Int32Null;
            MWadmin = AdminTypes.NotSet;
            MWadminMonthly = DataHelper.Int16Null;
            MWadminAnnual = DataHelper.Int16Null;
            MWstudent = DataHelper.BooleanNull;
            MWadminID = DataHelper.Int32Null;
            MWusedPromo = DataHelper.StringNull;
            MWstudentStepAccess = DataHelper.BooleanNull;
            MWsignupDate = DataHelper.DateTimeNull;
            MWsignupDevice = DataHelper.StringNull;
            MWaffiliateCode = DataHelper.StringNull;
            MWtotalMobileLogins = DataHelper.Int32Null;
            // Unlike the other fields these three get real defaults (1, 1 and 4) from the static
            // fields above instead of null sentinels.
            MWstepDetail = stepDetail;
            MWexampleDifficulty = exampleDifficulty;
            MWroundVar = roundVar;
            FBID = DataHelper.Int64Null;

            MWAnonUserID = DataHelper.StringNull;
        }

        /// <summary>
        /// Save the user
        /// </summary>
        public void save()
        {
            // The server step is skipped when the email is the empty string or there is no
            // connection, but saveLocal below still runs in every case, so the local row is always
            // rewritten.
            if (MWemail != "" && DataSvcHelper.IsConnected())
            {
                // fetch the user from the server
                DataSvcClient svc = DataSvcHelper.CreateClient();

                // Shared between this thread and the completion handler; WaitForCompletion
                // receives it by ref and returns once the handler has set it or the helper stops
                // waiting.
                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<saveUserCompletedEventArgs> handler = delegate(object sender, saveUserCompletedEventArgs e)
                {
                    // The client is closed first, before the result is examined, so it is closed
                    // on both the success and the error path.
                    DataSvcHelper.CloseClient(svc);
                    if (e.Error == null)
                    {
                        // Only the user ID is copied back from the server's reply; every other
                        // field of this object keeps the value the caller set. A caller can
                        // compare MWuserID with its earlier value to see whether the server
                        // assigned or confirmed an ID.
                        SyvilinUser user = populate(e.Result);

                        // update the userID in this object, so that the caller has the latest
                        // the caller may need to verify that the user has been saved to the server
                        this.MWuserID = user.MWuserID;
                    }
                    else
                    {
                        // On failure the error is only logged; MWuserID is left unchanged and the
                        // local save below still happens.
                        Globals.logException("saveUser", e.Error);
                    }
                    // Volatile.Write makes the flag change visible to the code reading it through
                    // the ref passed to WaitForCompletion. It is the handler's last step, so the
                    // user ID is already updated when the wait ends.
                    System.Threading.Volatile.Write(ref completed, true);
                };
                // The handler is attached before the async call starts so the completion cannot
                // fire before anything is listening, and it is detached after the wait so this
                // client does not keep the closure.
                svc.saveUserCompleted += handler;

                //3)  Invoke the service operation
                svc.saveUserAsync(populate());

                // 4) wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                //5)  Clear the event handler
                svc.saveUserCompleted -= handler;
            }

            //local storage
            this.saveLocal();
        }

        /// <summary>
        /// Save the user locally
        /// </summary>
        public void saveLocal()
        {
            //remove other users from local storage
            SyvilinUser.deleteLocal();

            //add user to local storage
            SqliteConnection dbcon;
            // Each local operation opens its own connection from DataLocal and closes it before
            // returning.
            dbcon = DataLocal.getConnection();
            dbcon.Open();

            SqliteCommand dbcmd = dbcon.CreateCommand();
            dbcmd.CommandType = CommandType.Text;
            // Text fields go in as parameters, but numbers, enums, booleans and dates are joined
            // into the SQL text. Enums are cast to short, booleans become 1 or 0, and the three
            // dates are wrapped in quotes as DateTime.ToString text, which populate(SqliteCommand)
            // later parses back with Convert.ToDateTime. For example, a user with MWstudent true
            // and MWadminMonthly 12 contributes "1, " and "12, " to the value list. MWsignupDevice
            // is not among the columns, so it does not survive a local round trip.
            String strSql = "INSERT INTO SyvilinUsers (MWemail, MWpassword, MWfirstName, MWlastName, MWuserID, MWSubscriptionType, MWSubscriptionSource, MWSubscriptionID, MWSubscriptionEndDate, MWlastLogin, MWtodayLogins, MWadmin, MWadminMonthly, MWadminAnnual, MWstudent, MWadminID, MWusedPromo, MWstudentStepAccess, MWsignupDate, MWaffiliateCode, MWtotalMobileLogins, MWstepDetail, MWexampleDifficulty, MWroundVar, FBID, MWAnonUserID) " +
                                "VALUES (" + //values
                                "@MWemail, " +
                                "@MWpassword, " +
                                "@MWfirstName, " +
                                "@MWlastName, " +
                                this.MWuserID + ", " +
                                (short)this.MWSubscriptionType + ", " +
                                (short)this.MWSubscriptionSource + ", " +
                                "@MWSubscriptionID, '" +
                                this.MWSubscriptionEndDate + "', '" +
                                this.MWlastLogin + "', " +
                                this.MWtodayLogins + ", " +
                                (short)this.MWadmin + ", " +
                                this.MWadminMonthly + ", " +
                                this.MWadminAnnual + ", " +
                                (this.MWstudent ? 1 : 0) + ", " +
                                this.MWadminID + ", " +
                                "@MWusedPromo, " +
                                (this.MWstudentStepAccess ? 1 : 0) + ", '" +
                                this.MWsignupDate + "', " +
                                "@MWaffiliateCode, " +
                                this.MWtotalMobileLogins + ", " +
                                this.MWstepDetail + ", " +
                                this.MWexampleDifficulty + ", " +
                                this.MWroundVar + ", " +
                                this.FBID + ", " +
                                "@MWAnonUserID" +
                                ")";
            // The eight parameter names here must match the @ placeholders in the SQL text
            // exactly; a placeholder with no matching parameter makes the insert fail.
            dbcmd.CommandText = strSql;
            // A null string is stored as an empty string, so after a reload these fields come back
            // as "" rather than the constructor's sentinel.
            dbcmd.Parameters.AddWithValue("@MWemail", this.MWemail ?? "");
            dbcmd.Parameters.AddWithValue("@MWpassword", this.MWpassword ?? "");
            dbcmd.Parameters.AddWithValue("@MWfirstName", this.MWfirstName ?? "");
            dbcmd.Parameters.AddWithValue("@MWlastName", this.MWlastName ?? "");
            dbcmd.Parameters.AddWithValue("@MWSubscriptionID", this.MWSubscriptionID ?? "");
            dbcmd.Parameters.AddWithValue("@MWusedPromo", this.MWusedPromo ?? "");
            dbcmd.Parameters.AddWithValue("@MWaffiliateCode", this.MWaffiliateCode ?? "");
            dbcmd.Parameters.AddWithValue("@MWAnonUserID", this.MWAnonUserID ?? "");
            // The insert is run with ExecuteScalar, and whatever it returns is ignored.
            dbcmd.ExecuteScalar();

            // Any exception from Open or the insert propagates before this Close is reached.
            dbcon.Close();
        }

        /// <summary>
        /// Deletes this user's server record by MWuserID when a connection is available, then
        /// clears the local table whether or not the server call ran or succeeded.
        /// </summary>
        public void delete()
        {
            // remove the user from the server
            if (DataSvcHelper.IsConnected())
            {
                // Same create, subscribe, call, wait, unsubscribe sequence as save, with no result
                // to copy back.
                DataSvcClient svc = DataSvcHelper.CreateClient();

                // Flag shared with the handler and read through the ref passed to
                // WaitForCompletion.
                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<deleteUserCompletedEventArgs> handler = delegate(object sender, deleteUserCompletedEventArgs e)
                {
                    // Here the flag is set with a plain assignment before the client is closed,
                    // and the handler does not look at e.Error, so a failed server delete goes
                    // unreported.
                    completed = true;
                    DataSvcHelper.CloseClient(svc);
                };
                // Attached before the call starts and detached after the wait.
                svc.deleteUserCompleted += handler;

                //3)  Invoke the service operation
                svc.deleteUserAsync(this.MWuserID);

                // 4) wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                //5)  Clear the event handler
                svc.deleteUserCompleted -= handler;
            }

            //remove local data
            deleteLocal();
        }

        /// <summary>
        /// Delete the user by id
        /// </summary>
        /// <param name="plngMWuserID"></param>
        public static void delete(int plngMWuserID)
        {
            // remove the user from the server
            if (DataSvcHelper.IsConnected())
            {
                // Same flow as the instance delete, but the server record is chosen by the given
                // ID rather than this object's MWuserID.
                DataSvcClient svc = DataSvcHelper.CreateClient();

                // Flag shared with the handler below and read through the ref passed to
                // WaitForCompletion.
                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<deleteUserCompletedEventArgs> handler = delegate(object sender, deleteUserCompletedEventArgs e)
                {
                    // Set before the client is closed; e.Error is not examined.
                    completed = true;
                    DataSvcHelper.CloseClient(svc);
                };
                // Attached before the call starts and detached after the wait.
                svc.deleteUserCompleted += handler;

                //3)  Invoke the service operation
                svc.deleteUserAsync(plngMWuserID);

                // 4) wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                //5)  Clear the event handler
                svc.deleteUserCompleted -= handler;
            }

            //remove the user locally
            deleteLocal();
        }

        /// <summary>
        /// Delete the user locally
        /// </summary>
        public static void deleteLocal()
        {
            // Removes every row from the local users table, not just one user's row; saveLocal
            // calls this first so that the table ends up holding at most the one user it inserts.
            SqliteConnection dbcon;
            dbcon = DataLocal.getConnection();
            dbcon.Open();

            SqliteCommand dbcmd = dbcon.CreateCommand();
            dbcmd.CommandType = CommandType.Text;
            // No WHERE clause, so all rows are deleted, and an empty table is not an error.
            String strSql = "DELETE FROM SyvilinUsers";
            dbcmd.CommandText = strSql;
            dbcmd.ExecuteScalar();

            dbcon.Close();
        }

        /// <summary>
        /// Get the user stored locally
        /// </summary>
        /// <param name="verifydb"></param>
        /// <returns></returns>
        public static SyvilinUser getLocalUser(bool verifydb = true)
        {
            // This first instance is replaced by the result of populate, which creates its own
            // user with the same constructor defaults.
            SyvilinUser user = new SyvilinUser();

            SqliteConnection dbcon;
            // verifydb is passed straight to DataLocal.getConnection, which decides what checking
            // it does.
            dbcon = DataLocal.getConnection(verifydb);
            dbcon.Open();

            SqliteCommand dbcmd = dbcon.CreateCommand();
            dbcmd.CommandType = CommandType.Text;
            String strSql = "SELECT * FROM SyvilinUsers";
            dbcmd.CommandText = strSql;
            // Only the first row returned is used; if the table is empty the result is a user
            // still holding the constructor defaults, which callers can detect through MWuserID
            // remaining at its sentinel.
            user = populate(dbcmd);

            dbcon.Close();

            // The returned user reflects only columns present in the table; MWsignupDevice is
            // never stored locally and so keeps its constructor default.
            return user;
        }

        /// <summary>
        /// Get the user by id
        /// </summary>
        /// <param name="plngID"></param>
        /// <returns></returns>
        public static SyvilinUser getUserByID(int plngID)
        {
            // Starts as a default user so that the method still returns a non-null object when
            // offline or when the server reports an error.
            SyvilinUser user = new SyvilinUser();
            // When not connected the server is not asked at all and the default user is returned
            // unchanged.
            if (DataSvcHelper.IsConnected())
            {
                // fetch the user from the server
                DataSvcClient svc = DataSvcHelper.CreateClient();

                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<getUserByIDCompletedEventArgs> handler = delegate(object sender, getUserByIDCompletedEventArgs e)
                {
                    // The client is closed before the result is read, on both paths.
                    DataSvcHelper.CloseClient(svc);
                    if (e.Error == null)
                    {
                        // The handler replaces the captured local variable, so the object returned
                        // below is whatever the handler assigned by the time WaitForCompletion
                        // returns.
                        user = populate(e.Result);
                    }
                    else
                    {
                        // On error only a log entry is made, tagged with the operation name, and
                        // the default user is returned.
                        Globals.logException("getUserByID", e.Error);
                    }
                    // Written last and with Volatile.Write, so the assignment to user above is
                    // done before the wait can see the flag set.
                    System.Threading.Volatile.Write(ref completed, true);
                };
                svc.getUserByIDCompleted += handler;

                //3)  Invoke the service operation
                svc.getUserByIDAsync(plngID);

                // 4) wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                //5)  Clear the event handler
                svc.getUserByIDCompleted -= handler;
            }

            // Callers cannot tell "not found", "offline" and "server error" apart except by
            // inspecting fields such as MWuserID for the constructor sentinel.
            return user;
        }

        /// <summary>
        /// Get the user by email
        /// </summary>
        /// <param name="pstrEmail"></param>
        /// <returns></returns>
        public static SyvilinUser getUserByEmail(String pstrEmail)
        {
            // Same fallback as getUserByID: a default user is returned if offline or if the call
            // fails.
            SyvilinUser user = new SyvilinUser();
            // No connection means no server call and the default user is returned.
            if (DataSvcHelper.IsConnected())
            {
                // fetch the user from the server
                DataSvcClient svc = DataSvcHelper.CreateClient();

                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<getUserByEmailCompletedEventArgs> handler = delegate(object sender, getUserByEmailCompletedEventArgs e)
                {
                    // Closed before the outcome is checked, so both paths release the client.
                    DataSvcHelper.CloseClient(svc);
                    if (e.Error == null)
                    {
                        // The captured variable is replaced, so the caller receives the server's
                        // copy converted to this type.
                        user = populate(e.Result);
                    }
                    else
                    {
                        // Errors are logged under the operation name and otherwise swallowed.
                        Globals.logException("getUserByEmail", e.Error);
                    }
                    // Set last so that the result assignment is in place when the wait ends.
                    System.Threading.Volatile.Write(ref completed, true);
                };
                svc.getUserByEmailCompleted += handler;

                //3)  Invoke the service operation
                svc.getUserByEmailAsync(pstrEmail);

                // wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);
                //5)  Clear the event handler
                svc.getUserByEmailCompleted -= handler;
            }

            return user;
        }

        /// <summary>
        /// Get the user by email and password
        /// </summary>
        /// <param name="pstrEmail"></param>
        /// <param name="pstrPassword"></param>
        /// <returns></returns>
        public static SyvilinUser getUserByEmailPassword(String pstrEmail, String pstrPassword)
        {
            // The password is sent to the service as given; the server decides the match, and a
            // failed match or an error both come back as the default user.
            SyvilinUser user = new SyvilinUser();
            // No connection means no server call and the default user is returned.
            if (DataSvcHelper.IsConnected())
            {
                // fetch the user from the server
                DataSvcClient svc = DataSvcHelper.CreateClient();

                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<getUserByEmailPasswordCompletedEventArgs> handler = delegate(object sender, getUserByEmailPasswordCompletedEventArgs e)
                {
                    // The client is closed first, before the result is read, on both paths.
                    DataSvcHelper.CloseClient(svc);
                    if (e.Error == null)
                    {
                        // Replaces the default only when the service reports no error.
                        user = populate(e.Result);
                    }
                    else
                    {
                        // Logged under the operation name; the caller still gets the default user.
                        Globals.logException("getUserByEmailPassword", e.Error);
                    }
                    // Set last so the assigned user is visible once the wait returns.
                    System.Threading.Volatile.Write(ref completed, true);
                };
                svc.getUserByEmailPasswordCompleted += handler;

                //3)  Invoke the service operation
                svc.getUserByEmailPasswordAsync(pstrEmail, pstrPassword);

                // wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);
                //5)  Clear the event handler
                svc.getUserByEmailPasswordCompleted -= handler;
            }

            return user;
        }

        /// <summary>
        /// Get the user by facebook id
        /// </summary>
        /// <param name="plngFBID"></param>
        /// <returns></returns>
        public static SyvilinUser getUserByFBID(Int64 plngFBID)
        {
            // Looks up by the 64-bit FBID value, with the same default-user fallback as the other
            // lookups.
            SyvilinUser user = new SyvilinUser();
            // No connection means no server call and the default user is returned.
            if (DataSvcHelper.IsConnected())
            {
                // fetch the user from the server
                DataSvcClient svc = DataSvcHelper.CreateClient();

                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<getUserByFBIDCompletedEventArgs> handler = delegate(object sender, getUserByFBIDCompletedEventArgs e)
                {
                    // The client is closed first, before the result is read, on both paths.
                    DataSvcHelper.CloseClient(svc);
                    if (e.Error == null)
                    {
                        // The captured variable is replaced by the server's copy converted to this
                        // type.
                        user = populate(e.Result);
                    }
                    else
                    {
                        // Logged under the operation name; the default user is returned.
                        Globals.logException("getUserByFBID", e.Error);
                    }
                    // Set last, after the assignment above, so the wait ends only once the result
                    // is in place.
                    System.Threading.Volatile.Write(ref completed, true);
                };
                svc.getUserByFBIDCompleted += handler;

                //3)  Invoke the service operation
                svc.getUserByFBIDAsync(plngFBID);

                // 4) wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                // Detached after the wait so the closure over user is not kept by the client.
                svc.getUserByFBIDCompleted -= handler;
            }

            return user;
        }

        /// <summary>
        /// Given a RefDataSvc.SyvilinUser, return a populated SyvilinUser object
        /// </summary>
        /// <param name="pobjUser"></param>
        /// <returns></returns>
        private static SyvilinUser populate(RefDataSvc.SyvilinUser pobjUser)
        {
            // This instance is discarded when the initializer below builds the one that is
            // returned.
            SyvilinUser user = new SyvilinUser();
            // Copies every field, MWsignupDevice included, from the service object into a new
            // instance of this type. pobjUser must not be null, since every member is read from
            // it.
            user = new SyvilinUser()
            {
                MWemail = pobjUser.MWemail,
                MWpassword = pobjUser.MWpassword,
                MWfirstName = pobjUser.MWfirstName,
                MWlastName = pobjUser.MWlastName,
                MWuserID = pobjUser.MWuserID,
                MWSubscriptionType = pobjUser.MWSubscriptionType,
                MWSubscriptionSource = pobjUser.MWSubscriptionSource,
                MWSubscriptionID = pobjUser.MWSubscriptionID,
                MWSubscriptionEndDate = pobjUser.MWSubscriptionEndDate,
                MWlastLogin = pobjUser.MWlastLogin,
                MWtodayLogins = pobjUser.MWtodayLogins,
                MWadmin = pobjUser.MWadmin,
                MWadminMonthly = pobjUser.MWadminMonthly,
                MWadminAnnual = pobjUser.MWadminAnnual,
                MWstudent = pobjUser.MWstudent,
                MWadminID = pobjUser.MWadminID,
                MWusedPromo = pobjUser.MWusedPromo,
                MWstudentStepAccess = pobjUser.MWstudentStepAccess,
                MWsignupDate = pobjUser.MWsignupDate,
                MWsignupDevice = pobjUser.MWsignupDevice,
                MWaffiliateCode = pobjUser.MWaffiliateCode,
                MWtotalMobileLogins = pobjUser.MWtotalMobileLogins,
                MWstepDetail = pobjUser.MWstepDetail,
                MWexampleDifficulty = pobjUser.MWexampleDifficulty,
                MWroundVar = pobjUser.MWroundVar,
                FBID = pobjUser.FBID,
                MWAnonUserID = pobjUser.MWAnonUserID
            };
            return user;
        }

        /// <summary>
        /// Return a RefDataSvc.SyvilinUser object populated from this user
        /// </summary>
        /// <returns></returns>
        private RefDataSvc.SyvilinUser populate()
        {
            // This instance is replaced on the next line by the fully initialised copy.
            RefDataSvc.SyvilinUser user = new RefDataSvc.SyvilinUser();
            // The reverse of the overload above: builds a plain service object from this user's
            // fields, since the save call sends the service type rather than this derived one.
            user = new RefDataSvc.SyvilinUser()
            {
                MWemail = this.MWemail,
                MWpassword = this.MWpassword,
                MWfirstName = this.MWfirstName,
                MWlastName = this.MWlastName,
                MWuserID = this.MWuserID,
                MWSubscriptionType = this.MWSubscriptionType,
                MWSubscriptionSource = this.MWSubscriptionSource,
                MWSubscriptionID = this.MWSubscriptionID,
                MWSubscriptionEndDate = this.MWSubscriptionEndDate,
                MWlastLogin = this.MWlastLogin,
                MWtodayLogins = this.MWtodayLogins,
                MWadmin = this.MWadmin,
                MWadminMonthly = this.MWadminMonthly,
                MWadminAnnual = this.MWadminAnnual,
                MWstudent = this.MWstudent,
                MWadminID = this.MWadminID,
                MWusedPromo = this.MWusedPromo,
                MWstudentStepAccess = this.MWstudentStepAccess,
                MWsignupDate = this.MWsignupDate,
                MWsignupDevice = this.MWsignupDevice,
                MWaffiliateCode = this.MWaffiliateCode,
                MWtotalMobileLogins = this.MWtotalMobileLogins,
                MWstepDetail = this.MWstepDetail,
                MWexampleDifficulty = this.MWexampleDifficulty,
                MWroundVar = this.MWroundVar,
                FBID = this.FBID,
                MWAnonUserID = this.MWAnonUserID
            };
            // The returned object is a separate instance, so later changes to this user do not
            // alter what was handed to the service.
            return user;
        }

        /// <summary>
        /// Populate user with local storage db
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private static SyvilinUser populate(SqliteCommand cmd)
        {
            // Every field starts at the constructor default; only non-NULL columns overwrite it.
            SyvilinUser user = new SyvilinUser();
            // Runs the query from the caller's command; the caller keeps ownership of the
            // connection, and the reader is closed here before returning.
            SqliteDataReader reader = cmd.ExecuteReader();

            // Only the first row is read; any further rows are ignored, which is consistent with
            // the table holding a single user.
            if (reader.Read())
            {
                // Columns are matched by name rather than position, so column order does not
                // matter and a column with an unknown name is skipped by the switch.
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Names are compared exactly, case included, against the column names written
                    // by saveLocal.
                    switch (reader.GetName(i))
                    {
                        case "MWemail":
                            // A NULL column leaves the field at its constructor default.
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWemail = (string)reader[i];
                            }
                            break;
                        case "MWpassword":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWpassword = (string)reader[i];
                            }
                            break;
                        case "MWfirstName":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWfirstName = (string)reader[i];
                            }
                            break;
                        case "MWlastName":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWlastName = (string)reader[i];
                            }
                            break;
                        case "MWuserID":
                            if (reader[i] != (DBNull.Value))
                            {
                                // SQLite integer columns are read back as Int64, so each one is
                                // unboxed to Int64 first and then narrowed; Convert.ToInt32 throws
                                // OverflowException if the stored value does not fit.
                                user.MWuserID = Convert.ToInt32((Int64)reader[i]);
                            }
                            break;
                        case "MWSubscriptionType":
                            if (reader[i] != (DBNull.Value))
                            {
                                // The stored short is turned back into the enum by a direct cast,
                                // so a number with no named member still becomes an enum value.
                                user.MWSubscriptionType = (SubscriptionTypes)((Int64)reader[i]);
                            }
                            break;
                        case "MWSubscriptionSource":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWSubscriptionSource = (SubscriptionSources)((Int64)reader[i]);
                            }
                            break;
                        case "MWSubscriptionID":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWSubscriptionID = (string)reader[i];
                            }
                            break;
                        case "MWSubscriptionEndDate":
                            if (reader[i] != (DBNull.Value))
                            {
                                // Dates were written as quoted DateTime text, so they are parsed
                                // back from a string; text that Convert.ToDateTime cannot parse
                                // throws FormatException.
                                user.MWSubscriptionEndDate = Convert.ToDateTime((string)reader[i]);
                            }
                            break;
                        case "MWlastLogin":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWlastLogin = Convert.ToDateTime((string)reader[i]);
                            }
                            break;
                        case "MWtodayLogins":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWtodayLogins = Convert.ToInt32((Int64)reader[i]);
                            }
                            break;
                        case "MWadmin":
                            if (reader[i] != (DBNull.Value))
                            {
                                // Narrowed to Int32 first, which is the shape the enum cast here
                                // uses.
                                user.MWadmin = (AdminTypes)Convert.ToInt32((Int64)reader[i]);
                            }
                            break;
                        case "MWadminMonthly":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWadminMonthly = Convert.ToInt16((Int64)reader[i]);
                            }
                            break;
                        case "MWadminAnnual":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWadminAnnual = Convert.ToInt16((Int64)reader[i]);
                            }
                            break;
                        case "MWstudent":
                            if (reader[i] != (DBNull.Value))
                            {
                                // saveLocal writes 1 or 0, and Convert.ToBoolean turns any nonzero
                                // value into true, so a stored 1 gives true and a stored 0 gives
                                // false.
                                user.MWstudent = Convert.ToBoolean((Int64)reader[i]);
                            }
                            break;
                        case "MWadminID":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWadminID = Convert.ToInt32((Int64)reader[i]);
                            }
                            break;
                        case "MWusedPromo":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWusedPromo = (string)reader[i];
                            }
                            break;
                        case "MWstudentStepAccess":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWstudentStepAccess = Convert.ToBoolean((Int64)reader[i]);
                            }
                            break;
                        case "MWsignupDate":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWsignupDate = Convert.ToDateTime((string)reader[i]);
                            }
                            break;
                        case "MWaffiliateCode":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWaffiliateCode = (string)reader[i];
                            }
                            break;
                        case "MWtotalMobileLogins":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWtotalMobileLogins = Convert.ToInt32((Int64)reader[i]);
                            }
                            break;

                        case "MWstepDetail":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWstepDetail = Convert.ToInt16((Int64)reader[i]);
                            }
                            break;

                        case "MWexampleDifficulty":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWexampleDifficulty = Convert.ToInt16((Int64)reader[i]);
                            }
                            break;

                        case "MWroundVar":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWroundVar = Convert.ToInt16((Int64)reader[i]);
                            }
                            break;

                        case "FBID":
                            if (reader[i] != (DBNull.Value))
                            {
                                // FBID is already 64-bit, so it is unboxed without narrowing.
                                user.FBID = (Int64)reader[i];
                            }
                            break;

                        case "MWAnonUserID":
                            if (reader[i] != (DBNull.Value))
                            {
                                user.MWAnonUserID = (string)reader[i];
                            }
                            break;

                    }
                }
            }

            // Closing the reader here lets the caller close the connection right after this
            // returns.
            reader.Close();

            return user;
        }

        /// <summary>
        /// Update the subscription enddate
        /// </summary>
        /// <param name="user"></param>
        /// <param name="enddate"></param>
        private static void updateSubscription(SyvilinUser user, DateTime enddate)
        {
            // Only moves the end date later: with a stored end 10 days from now, an enddate 30
            // days from now replaces it, while one 5 days from now leaves it unchanged.
            if (user.MWSubscriptionEndDate.CompareTo(enddate) < 0)
            {
                user.MWSubscriptionEndDate = enddate;
            }
        }

        /// <summary>
        /// Refresh the subscription withn the server
        /// </summary>
        /// <returns></returns>
        public bool hasSubscription()
        {
            // A subscription still in the future is accepted without contacting the server; an end
            // date equal to or before now counts as expired and triggers a refresh.
            if (this.MWSubscriptionEndDate.CompareTo(DateTime.Now) <= 0)
            {
                // refresh the user from the server
                SyvilinUser user = new SyvilinUser();
                // When offline no refresh happens, and the check at the end returns false because
                // the end date is not in the future.
                if (DataSvcHelper.IsConnected())
                {
                    // fetch the user from the server
                    DataSvcClient svc = DataSvcHelper.CreateClient();

                    bool completed = false;
                    //2)  Add the provided event handler to be executed when the service operation
                    EventHandler<refreshSubscriptionCompletedEventArgs> handler = delegate(object sender, refreshSubscriptionCompletedEventArgs e)
                    {
                        // The client is closed before the reply is handled, on both paths.
                        DataSvcHelper.CloseClient(svc);
                        if (e.Error == null)
                        {
                            // Converts the reply only to read its subscription fields; nothing
                            // else from the server copy is applied to this user.
                            user = populate(e.Result);
                            // Only these four subscription fields are taken, so local edits to
                            // other fields of this user are kept.
                            this.MWSubscriptionEndDate = user.MWSubscriptionEndDate;
                            this.MWSubscriptionType = user.MWSubscriptionType;
                            this.MWSubscriptionSource = user.MWSubscriptionSource;
                            this.MWSubscriptionID = user.MWSubscriptionID;
                            // The refreshed values are written to the local table at once, which
                            // replaces any other local rows as well.
                            this.saveLocal();
                        }
                        else
                        {
                            Globals.logException("refreshSubscription", e.Error);
                        }
                        // The flag is set after the local save, so the end date read below is
                        // already the refreshed one when the wait ends.
                        completed = true;
                    };
                    svc.refreshSubscriptionCompleted += handler;

                    //3)  Invoke the service operation
                    svc.refreshSubscriptionAsync(this.MWuserID);

                    // wait till the async call completes
                    bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                    //5)  Clear the event handler
                    svc.refreshSubscriptionCompleted -= handler;
                }
                // The final answer comes from the end date after any refresh: a refreshed end date
                // still in the past or equal to now gives false.
                return (this.MWSubscriptionEndDate.CompareTo(DateTime.Now) > 0);

            }
            // Reached only when the stored end date was already later than now.
            return true;
        }

        /// <summary>
        /// Cancel the subscription
        /// </summary>
        public void cancelSubscription()
        {
            // Nothing is done when offline, neither the server call nor the local update.
            if (DataSvcHelper.IsConnected())
            {
                DataSvcClient svc = DataSvcHelper.CreateClient();

                bool completed = false;
                //2)  Add the provided event handler to be executed when the service operation
                EventHandler<AsyncCompletedEventArgs> handler = delegate(object sender, AsyncCompletedEventArgs e)
                {
                    // e.Error is not examined, so the method continues the same way whether the
                    // server call succeeded or failed.
                    completed = true;
                    DataSvcHelper.CloseClient(svc);
                };
                svc.cancelSubscriptionCompleted += handler;

                //3)  Invoke the service operation
                svc.cancelSubscriptionAsync(this.MWuserID);

                // wait till the async call completes
                bool result = DataSvcHelper.WaitForCompletion(svc, ref completed);

                //5)  Clear the event handler
                svc.cancelSubscriptionCompleted -= handler;

                // Only the type is reset; MWSubscriptionEndDate is left as is, so hasSubscription
                // keeps returning true until that date passes. saveLocal then writes this state to
                // the local table.
                this.MWSubscriptionType = SubscriptionTypes.NotSet;
                //Sync subscription with sqllite
                this.saveLocal();
            }
        }
    }
}
