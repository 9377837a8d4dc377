// Stand-in for Android.Content (Mono.Android): the app's context, whose resources and assets are
// the files Syvilin.csproj copies beside the program (Resources/values/*.xml and Assets/).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.Net;

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";

        public Resources Resources
        {
            get { return new Resources(); }
        }

        public AssetManager Assets
        {
            get { return new AssetManager(); }
        }

        public object GetSystemService(string name)
        {
            return name == ConnectivityService ? new ConnectivityManager() : null;
        }

        /// <summary>Creates the activity and runs its OnCreate on the UI thread.</summary>
        public void StartActivity(Type type)
        {
            UiThread.Post(() => ((Activity)Activator.CreateInstance(type)).Create(null));
        }

        /// <summary>An intent for another app (a browser link): printed.</summary>
        public void StartActivity(Intent intent)
        {
            Console.WriteLine("[intent] " + intent.Action + " " + intent.Data);
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>
        /// Looks the id up in the app's generated Resource.String class and reads that name's value
        /// from Resources/values/*.xml.
        /// </summary>
        public string GetString(int id)
        {
            string name = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(a.GetName().Name + ".Resource+String"))
                .Where(t => t != null)
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)
                .Select(f => f.Name)
                .FirstOrDefault();
            string values = Path.Combine(AppContext.BaseDirectory, "Resources", "values");
            foreach (string file in Directory.GetFiles(values, "*.xml"))
            {
                XElement element = XDocument.Load(file).Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (element != null)
                {
                    return element.Value;
                }
            }
            throw new InvalidOperationException("String resource ID #0x" + id.ToString("x"));
        }
    }

    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}
