// Stand-in for the Android device that runs Syvilin: it starts the activity marked MainLauncher
// (SplashActivity) and then plays the page script. Each line read from standard input is
//   <bridgeMethod> [argument]   a call of that [Export] method of the JavaScript interface the
//                               app registered, as page script makes it (the argument as is);
//   syvilin://<route>           a tap on a link of the page;
//   facebook <profile json>     the account Facebook's sign-in hands out next (id, email,
//                               first_name, last_name), for signInFB.
// What the app sends to the page (LoadUrl, LoadDataWithBaseURL) and to the device (dialogs,
// intents) is printed by the Android stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Webkit;
using Java.Interop;
using Xamarin.Auth;

static class Program
{
    static int Main()
    {
        // The app keeps its database and accounts in the personal folder, which must exist.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));

        Type launcher = Assembly.Load("Syvilin").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Application.Context.StartActivity(launcher);

        object bridge = null;
        while (bridge == null)
        {
            Thread.Sleep(100);
            bridge = WebView.Current?.JavascriptInterfaces.Values.FirstOrDefault();
        }
        WaitForUiThread();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "")
                continue;
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? null : line.Substring(space + 1);
            if (name.StartsWith("syvilin://"))
            {
                UiThread.Post(() => WebView.Current.Client.ShouldOverrideUrlLoading(WebView.Current, name));
            }
            else if (name == "facebook")
            {
                Dictionary<string, string> profile = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(argument);
                SignInService.NextAccount = new Account(profile["id"], new Dictionary<string, string> { { "profile", argument } });
            }
            else
            {
                MethodInfo method = bridge.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetCustomAttribute<ExportAttribute>() != null);
                if (method == null)
                {
                    Console.WriteLine("[launcher] no bridge method " + name);
                    continue;
                }
                try
                {
                    method.Invoke(bridge, method.GetParameters().Length == 0 ? new object[0] : new object[] { argument });
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine("[launcher] " + name + " threw " + e.InnerException);
                }
            }
            WaitForUiThread();
        }
        // Work the app left running in the background (a sign-in completing) ends before the
        // device does: until no work has finished for a second.
        long finished;
        do
        {
            finished = ThreadPool.CompletedWorkItemCount;
            Thread.Sleep(1000);
            WaitForUiThread();
        }
        while (ThreadPool.PendingWorkItemCount > 0 || ThreadPool.CompletedWorkItemCount != finished);
        return 0;
    }

    /// <summary>Waits until what the app has posted to the UI thread so far has run.</summary>
    static void WaitForUiThread()
    {
        ManualResetEventSlim done = new ManualResetEventSlim();
        UiThread.Post(done.Set);
        done.Wait();
    }
}
