// Stand-in for the apps' web service: the account rules both sides share (sign-up, sign-in,
// saving a user, passwords, subscriptions). Billing is outside: nothing here sells or renews a
// subscription; a user keeps the subscription the store already holds.
using System;
using System.Text.RegularExpressions;

namespace DataService
{
    public class Accounts
    {
        // The MessageId values the ZalleTo client knows.
        public const int ErrorEmailEmpty = 20, ErrorEmailInvalid = 21, ErrorEmailTaken = 22, ErrorPasswordEmpty = 30, ErrorPasswordIncorrect = 32,
            ErrorPasswordMismatch = 34, ErrorUserNotFound = 40, ErrorFacebookEmailNotProvided = 41, ErrorEmailIsFacebookUser = 61;

        readonly Store store;

        public Accounts(Store store)
        {
            this.store = store;
        }

        /// <summary>Whether the address is of the form name@domain.</summary>
        public static bool IsEmail(string email) => Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+$");

        public SyvilinUser ByID(int id) => store.User("MWuserID = @id", ("@id", id));

        public SyvilinUser ByEmail(string email) => store.User("MWemail = @email COLLATE NOCASE", ("@email", email ?? ""));

        public SyvilinUser ByFBID(long fbid) => store.User("FBID = @fbid AND FBID <> 0", ("@fbid", fbid));

        /// <summary>The user if the password is theirs; otherwise an empty user and the message id.</summary>
        public (SyvilinUser, int) SignIn(string email, string password)
        {
            if (string.IsNullOrEmpty(email)) return (new SyvilinUser(), ErrorEmailEmpty);
            if (string.IsNullOrEmpty(password)) return (new SyvilinUser(), ErrorPasswordEmpty);
            SyvilinUser user = ByEmail(email);
            if (user.MWuserID == 0) return (user, ErrorUserNotFound);
            if (user.MWpassword == "" && user.FBID != 0) return (new SyvilinUser(), ErrorEmailIsFacebookUser);
            if (user.MWpassword != store.CreateHash(password)) return (new SyvilinUser(), ErrorPasswordIncorrect);
            return (user, 0);
        }

        public (SyvilinUser, int) SignUp(string email, string password, string device, string anonUserId)
        {
            if (string.IsNullOrEmpty(email)) return (new SyvilinUser(), ErrorEmailEmpty);
            if (!IsEmail(email)) return (new SyvilinUser(), ErrorEmailInvalid);
            if (string.IsNullOrEmpty(password)) return (new SyvilinUser(), ErrorPasswordEmpty);
            if (ByEmail(email).MWuserID != 0) return (new SyvilinUser(), ErrorEmailTaken);
            SyvilinUser user = new SyvilinUser { MWemail = email, MWpassword = store.CreateHash(password), MWsignupDevice = device ?? "", MWAnonUserID = anonUserId ?? "" };
            return (Save(user, false), 0);
        }

        /// <summary>
        /// Saves a user sent by an app. The subscription fields stay as the store holds them
        /// (a new user has none); with keepPassword the stored password hash stays too.
        /// </summary>
        public SyvilinUser Save(SyvilinUser user, bool keepPassword)
        {
            SyvilinUser stored = ByID(user.MWuserID);
            user.MWuserID = stored.MWuserID;
            user.MWSubscriptionType = stored.MWSubscriptionType;
            user.MWSubscriptionSource = stored.MWSubscriptionSource;
            user.MWSubscriptionID = stored.MWSubscriptionID;
            user.MWSubscriptionEndDate = stored.MWSubscriptionEndDate;
            if (keepPassword) user.MWpassword = stored.MWpassword;
            if (stored.MWuserID == 0) user.MWsignupDate = DateTime.Now;
            return store.Save("SyvilinUsers", "MWuserID", user);
        }

        public string SetPassword(SyvilinUser user, string password)
        {
            store.Execute("UPDATE SyvilinUsers SET MWpassword = @hash WHERE MWuserID = @id", ("@hash", store.CreateHash(password)), ("@id", user.MWuserID));
            return password;
        }

        /// <summary>
        /// A new password for the user of this email. The outgoing mail is stood in for by the
        /// server's console.
        /// </summary>
        public bool ForgotPassword(string email)
        {
            SyvilinUser user = ByEmail(email);
            if (user.MWuserID == 0) return false;
            Console.WriteLine("forgotPassword: mail to " + user.MWemail + ": your new password is " + SetPassword(user, Guid.NewGuid().ToString("N").Substring(0, 10)));
            return true;
        }

        /// <summary>Stops the renewal: the type goes, the paid-up end date stays.</summary>
        public SyvilinUser CancelSubscription(int id)
        {
            store.Execute("UPDATE SyvilinUsers SET MWSubscriptionType = @none WHERE MWuserID = @id", ("@none", SubscriptionTypes.NotSet), ("@id", id));
            return ByID(id);
        }

        /// <summary>A mobile sign-in of the user: login time and counts.</summary>
        public void Register(int id)
        {
            SyvilinUser user = ByID(id);
            if (user.MWuserID == 0) return;
            user.MWtodayLogins = user.MWlastLogin.Date == DateTime.Now.Date ? user.MWtodayLogins + 1 : 1;
            user.MWtotalMobileLogins++;
            user.MWlastLogin = DateTime.Now;
            store.Save("SyvilinUsers", "MWuserID", user);
        }
    }
}
