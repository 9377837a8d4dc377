// Stand-in for ZalleTo's Xamarin.Forms platform head, which can't run here: it sets the Forms
// platform stand-ins, registers the platform services the app asks DependencyService for, creates
// App, calls API.init, and, standing in for the editor and chat web views, passes each typed line
// to CommandParser and prints every script the app injects.
// Start: dotnet run --project stubs/FormsLauncher [-- http://127.0.0.1:5080/APIService.svc/rest/]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZalleTo;

namespace FormsLauncher
{
    public static class Launcher
    {
        public static string ApiEndpoint = "http://127.0.0.1:5080/APIService.svc/rest/";
        public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zalleto");
        public static TextWriter Out = Console.Out;

        public static void Main(string[] args)
        {
            if (args.Length > 0)
                ApiEndpoint = args[0];
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
                Type(line, Console.In);
        }

        /// <summary>What the platform head does at start: Forms, services, App, API.init.</summary>
        public static void Start()
        {
            Directory.CreateDirectory(DataFolder);
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IGlobals, HostGlobals>();
            DependencyService.Register<ISettings, HostSettings>();
            DependencyService.Register<IDataSvcHelper, HostDataSvcHelper>();
            Application.Current = new App();
            API.init("Android");
        }

        /// <summary>
        /// The editor's path for one typed line: the line goes to CommandParser.Parse; with several
        /// topics the next line read picks one (its number, or the first), and it is solved.
        /// </summary>
        public static CommandParser Type(string line, TextReader choices)
        {
            var parser = new CommandParser(new getTopicsData
            {
                subject = Config.Get("subject"),
                mathML = line.TrimStart().StartsWith("<") ? line : EditorMathML(line),
                asciiText = line
            });
            parser.Parse();
            if (parser.Type == CommandType.Solve)
            {
                var topics = parser.Topics.ToList();
                for (int i = 0; i < topics.Count; i++)
                    Out.WriteLine((i + 1) + ") " + topics[i].Key);
                int pick;
                var chosen = topics[int.TryParse(choices.ReadLine(), out pick) && pick >= 1 && pick <= topics.Count ? pick - 1 : 0];
                parser.SelectedTopicId = chosen.Value;
                parser.SelectedTopicText = chosen.Key;
                parser.BeginSolve();
            }
            if (parser.Type == CommandType.Solve || parser.Type == CommandType.SingleTopic)
                parser.Solve();
            return parser;
        }

        /// <summary>The function names the editor writes as one identifier.</summary>
        static readonly string[] FunctionNames = { "sin", "cos", "tan", "sec", "csc", "cot", "log", "ln" };

        /// <summary>
        /// The editor's markup of what was typed (an empty editor is its bare div): numbers, letters (a
        /// function name as one identifier) and operators in a row of MathML, with a^b as a superscript of
        /// the element before and after the caret.
        /// </summary>
        static string EditorMathML(string line)
        {
            if (line.Trim() == "")
                return "<div id=\"elem1\"></div>";
            var elements = new List<string>();
            for (int i = 0, j; i < line.Length; i = j)
            {
                string name = char.IsDigit(line[i]) || line[i] == '.' ? "mn" : char.IsLetter(line[i]) ? "mi" : "mo";
                for (j = i + 1; name == "mn" && j < line.Length && (char.IsDigit(line[j]) || line[j] == '.'); j++) { }
                string function = name == "mi" ? FunctionNames.FirstOrDefault(f => string.CompareOrdinal(line, i, f, 0, f.Length) == 0) : null;
                if (function != null)
                    j = i + function.Length;
                if (!char.IsWhiteSpace(line[i]))
                    elements.Add("<" + name + ">" + System.Security.SecurityElement.Escape(line.Substring(i, j - i)) + "</" + name + ">");
            }
            for (int k = elements.IndexOf("<mo>^</mo>"); k > 0 && k + 1 < elements.Count; k = elements.IndexOf("<mo>^</mo>"))
            {
                elements[k - 1] = "<msup>" + elements[k - 1] + elements[k + 1] + "</msup>";
                elements.RemoveRange(k, 2);
            }
            return "<div id=\"elem1\"><script type=\"math/mml\"><math>" + string.Concat(elements) + "</math></script></div>";
        }
    }

    class HostGlobals : IGlobals
    {
        public string GetVersion() { return "1.0"; }
        public string GetCulture() { return CultureInfo.CurrentCulture.Name == "" ? "en-US" : CultureInfo.CurrentCulture.Name; }
        public string GetDeviceName() { return Environment.MachineName; }
        public void InjectJS(string js, WebViewType type) { Launcher.Out.WriteLine(type + ": " + js); }
        public void LogMessage(string tag, string msg) { Console.Error.WriteLine(tag + ": " + msg); }
        public void LogException(string tag, Exception ex) { Console.Error.WriteLine(tag + ": " + ex); }
        public void AddUserToKeychain(string username) { }
        public bool FindUserOnKeychain(string username) { return false; }
        public void SolvingStart() { }
        public void SolvingDone() { }
        public string GetLocalizedString(string key) { return key; }
        public byte[] GetOCRImage() { return null; }
    }

    class HostSettings : ISettings
    {
        public string GetStringResourceValue(string key) { return key == "APISvcEndpoint" ? Launcher.ApiEndpoint : ""; }
        public bool GetBooleanResourceValue(string key) { return false; }
        public string GetDBPath() { return Path.Combine(Launcher.DataFolder, "ZalleTo.db3"); }
        public string GetOriginalDBPath() { return GetDBPath(); }
        public string GetOCRDirectory() { return Launcher.DataFolder; }
    }

    class HostDataSvcHelper : IDataSvcHelper
    {
        public bool IsConnected() { return Plugin.Connectivity.CrossConnectivity.Current.IsConnected; }
        public bool IsWiFiConnected() { return IsConnected(); }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
    }

    /// <summary>Forms' platform services: one thread, no screen.</summary>
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public string RuntimePlatform => Device.Android;
        public void BeginInvokeOnMainThread(Action action) { action(); }
        public Ticker CreateTicker() { return null; }
        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
        public string GetHash(string input) { return GetMD5Hash(input); }
        public string GetMD5Hash(string input) { return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input))); }
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) { return 14; }
        public Color GetNamedColor(string name) { return Color.Default; }
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) { return new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken); }
        public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException(); }
        public void OpenUriAction(Uri uri) { Launcher.Out.WriteLine("open: " + uri); }
        public void StartTimer(TimeSpan interval, Func<bool> callback) { new Timer(_ => callback(), null, interval, Timeout.InfiniteTimeSpan); }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(); }
    }
}
