// Stand-in for Android.App (Mono.Android): activities started on one UI thread, the application
// context, and dialogs printed to standard output.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        /// <summary>The layout id last set; the stand-in draws no views.</summary>
        internal int ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void SetContentView(int layoutResID)
        {
            ContentView = layoutResID;
        }

        /// <summary>A view made in code (the web view); the stand-in draws no views.</summary>
        public void SetContentView(Android.Views.View view)
        {
        }

        public void RunOnUiThread(Action action)
        {
            UiThread.Post(action);
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    public class Application : Context
    {
        static readonly Context context = new Application();

        public static Context Context
        {
            get { return context; }
        }
    }

    /// <summary>The one UI thread: actions posted from other threads run there in order.</summary>
    internal static class UiThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;

        internal static void Post(Action action)
        {
            lock (queue)
            {
                if (thread == null)
                {
                    thread = new Thread(() => { foreach (Action a in queue.GetConsumingEnumerable()) a(); });
                    thread.IsBackground = true;
                    thread.Name = "UI";
                    thread.Start();
                }
            }
            if (Thread.CurrentThread == thread) action();
            else queue.Add(action);
        }
    }

    public class AlertDialog
    {
        readonly string text;

        AlertDialog(string text)
        {
            this.text = text;
        }

        public void Show()
        {
            Console.WriteLine("[dialog] " + text);
        }

        public class Builder : IDisposable
        {
            string title = "", message = "", buttons = "";

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            /// <summary>
            /// Each button's handler is ignored and never called, unlike Android, where tapping the
            /// button runs it; the stub only adds the button text to the printed line.
            /// </summary>
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons += " [" + text + "]"; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons += " [" + text + "]"; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { buttons += " [" + text + "]"; return this; }
            /// <summary>
            /// The flag is ignored here, whereas Android uses it to decide whether back or a tap
            /// outside dismisses the dialog.
            /// </summary>
            public Builder SetCancelable(bool cancelable) { return this; }

            public AlertDialog Show()
            {
                AlertDialog dialog = new AlertDialog((title == "" ? "" : title + ": ") + message + buttons);
                dialog.Show();
                return dialog;
            }

            public void Dispose()
            {
            }
        }
    }
}

namespace Android.Content
{
    public class DialogClickEventArgs : EventArgs
    {
    }
}
