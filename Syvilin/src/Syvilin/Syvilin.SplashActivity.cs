/*
 * On start-up, OnCreate shows the splash layout and moves the start-up work to a pool thread. That
 * work migrates local data and loads the stored user, keeping them only if a stored account
 * matches their email. It then sets the globals and the formatting, waits one second, and starts
 * MainActivity on the UI thread.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Graphics;
using Android.Widget;

using Xamarin.Auth;

namespace Syvilin {
    [Activity(MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/Theme.Splash", NoHistory = true, ConfigurationChanges=ConfigChanges.Orientation|ConfigChanges.ScreenSize)]
    public class SplashActivity : Activity {
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.splash);

            // create a new thread and start the work associated with this activity
            ThreadPool.QueueUserWorkItem(o => LoadActivity());
        }

        void LoadActivity() {
            DataLocal.migrateData();

            Globals.user = SyvilinUser.getLocalUser(true);
            // The subscription counts only if its end date is later than now. An end date equal to
            // now gives CompareTo 0, so there is no subscription.
            Globals.hasSubscription = Globals.user.MWSubscriptionEndDate.CompareTo(DateTime.Now) > 0;
            Globals.viewStepsPath = false;

            bool hasUserAccount = false;
            if (Globals.user.MWuserID != 0) {
                IEnumerable<Account> accounts = AccountStore.Create(this).FindAccountsForService("Syvilin");
                foreach(Account account in accounts) {
                    if (Globals.user.MWemail == account.Username) {
                        hasUserAccount = true;
                    }
                }
            }
            // When no stored account matches, including when the user id is 0, the user is
            // replaced with an empty SyvilinUser and the subscription flag is cleared.
            if (!hasUserAccount) {
                Globals.user = new SyvilinUser();
                Globals.hasSubscription = false;
            }

            // do not block starting app to download this
            // this will slow down due to the webservice but we want the Android UX
            if (hasUserAccount && DataSvcHelper.IsConnected()) {
                // This refresh runs alongside start-up. The globals are overwritten only when the
                // service returns a user with a nonzero id, so they may change after MainActivity
                // has started.
                ThreadPool.QueueUserWorkItem(o => {
                    SyvilinUser getUser = SyvilinUser.getUserByID(Globals.user.MWuserID);
                    if (getUser.MWuserID != 0) {
                        getUser.saveLocal();
                        Globals.user = SyvilinUser.getLocalUser(true);
                        Globals.hasSubscription = Globals.user.hasSubscription();
                        MainActivity.initUser();
                    }
                });
            }

            // An anonymous id is created and saved only when the user has none, which includes a
            // user just reset above.
            if (string.IsNullOrEmpty(Globals.user.MWAnonUserID)) {
                Globals.user.MWAnonUserID = Guid.NewGuid().ToString();
                Globals.user.save();
            }

            Globals.subject = "Algebra";

            Solver.SolverSetup.Initialize();
            Globals.formatting = new clsFormatting();
            Globals.formatting.isNewSyvilin = true;
            Globals.formatting.isAndroid = true;

            // simulate a delay
            Thread.Sleep(1000);

            // signal the view to start and insert a new UI task
            RunOnUiThread(() => StartActivity(typeof(MainActivity)));
        }
    }
}
