/*
 * Shared application state and helpers. Constants hold service endpoints and flags, and static
 * properties carry state that other classes fill, such as the current problem and solution, the
 * HttpClient cached by DataSvcHelper.createClient and the SQLite connection cached by
 * DataLocalHelper.GetConnection. Most methods forward to the platform's IGlobals implementation
 * through DependencyService. The rest convert subject names between display strings, the Subjects
 * enum and Solver.ProductName flags, turn a DateTime into Unix milliseconds, rewrite shorthand in
 * example strings and patch chat HTML for older devices.
 */
using System;
using System.Collections.Generic;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SQLite;

using Xamarin.Forms;
using Solver;

namespace ZalleTo
{
    public static class Globals
    {
        public const string ApplicationName = "Syvilin";
        
        public const string ApiSvcEndpoint = "http://api.test.example/APIService.svc/rest/";
        public const string DataSvcEndpoint = "http://data.test.example/BlobService.svc/rest/";
        public const string SolverSvcEndpoint = "http://solver.test.example/SolverService.svc/rest/";
        public const string FBID = "YOUR_FACEBOOK_APP_ID";
        public const string HTTPProxy = "";
        public const string HelpURL = "https://help.example";
        public const string MobileBillingURL = "https://web.test.example/settings";
        public const string DefaultSubject = "Algebra";
        public const bool LicenseTesting = false;
        public const bool TestUpgradeUser = false;

        /// <summary>
        /// Unlike the constants above, SandboxMode and AndroidCameraActive are mutable statics that
        /// any code can change at run time.
        /// </summary>
        public static bool SandboxMode = true;
        public static bool AndroidCameraActive = false;
        
        /// <summary>
        /// Static and unsynchronized: every page and thread sees one current problem and solution,
        /// so each assignment replaces it for all readers.
        /// </summary>
        public static SyvilinProblem problem { get; set; }
        public static SyvilinSolution solution { get; set; }
        public static bool viewStepsPath { get; set; }
        public static bool isNewSubscriber { get; set; }

        public static string capturetext { get; set; }
        public static string cameradetails { get; set; }

        /// <summary>
        /// Null until DataSvcHelper.createClient builds it; after that, the same client serves
        /// every request.
        /// </summary>
        public static System.Net.Http.HttpClient datasvcclient { get; set; }

        /// <summary>
        /// Owned by DataLocalHelper: set on the first GetConnection and cleared by DeleteDB.
        /// </summary>
        public static SQLiteConnection localconn { get; set; }

        /// <summary>
        /// Null until ResetHistoryPages runs.
        /// </summary>
        public static Dictionary<Subjects, DateTime> HistoryDateStatus { get; set; }

        /// <summary>
        /// Each IGlobals wrapper looks up the implementation through DependencyService on every
        /// call, so an implementation must be registered before any of them run.
        /// </summary>
        public static string GetVersion()
        {
            return DependencyService.Get<IGlobals>().GetVersion();
        }

        public static string GetCulture()
        {
            return DependencyService.Get<IGlobals>().GetCulture();
        }

        public static string GetDeviceName()
        {
            return DependencyService.Get<IGlobals>().GetDeviceName();
        }

        /// <summary>
        /// Lowercases the name and deletes every run of characters outside A–Z and a–z, so
        /// "Pre-Algebra" gives "prealgebra" and "Linear Algebra" gives "linearalgebra"; a null
        /// subject throws.
        /// </summary>
        public static string StripSubject(string subject)
        {
            return System.Text.RegularExpressions.Regex.Replace(subject.ToLower(), "[^A-Za-z]+", "");
        }

        public static string GetLocalizedString(string key)
        {
            return DependencyService.Get<IGlobals>().GetLocalizedString(key);
        }

        public static void InjectJS(string js, WebViewType type)
        {
            DependencyService.Get<IGlobals>().InjectJS(js, type);
        }

        public static void LogMessage(string tag, string msg)
        {
            DependencyService.Get<IGlobals>().LogMessage(tag, msg);
        }

        public static void LogException(string tag, Exception ex)
        {
            DependencyService.Get<IGlobals>().LogException(tag, ex);
        }

        public static void AddUserToKeychain(string username)
        {
            DependencyService.Get<IGlobals>().AddUserToKeychain(username);
        }

        public static bool FindUserOnKeychain(string username)
        {
            return DependencyService.Get<IGlobals>().FindUserOnKeychain(username);
        }

        public static void SolvingStart()
        {
            DependencyService.Get<IGlobals>().SolvingStart();
        }

        public static void SolvingDone()
        {
            DependencyService.Get<IGlobals>().SolvingDone();
        }

        public static byte[] GetOCRImage()
        {
            return DependencyService.Get<IGlobals>().GetOCRImage();
        }
        
        /// <summary>
        /// An extension method on DateTime, allowed because Globals is a static class. The value is
        /// converted to UTC and the epoch's ticks are subtracted, so a UTC time one second after
        /// the epoch returns 1000 and earlier times give negative results.
        /// </summary>
        public static double UnixTicks(this DateTime dt)
        {
            DateTime utc = dt.ToUniversalTime();
            return new TimeSpan(utc.Ticks - DataHelper.DateTimeUnixTimestamp.Ticks).TotalMilliseconds;
        }

        /// <summary>
        /// Replaces the dictionary rather than clearing it, giving ten subjects the DateTimeNull
        /// sentinel, which DataHelper.IsNull reports as null; Geometry and NotSet get no entry, so
        /// indexing with them throws KeyNotFoundException.
        /// </summary>
        public static void ResetHistoryPages()
        {
            HistoryDateStatus = new Dictionary<Subjects, DateTime>();
            HistoryDateStatus.Add(Subjects.Algebra, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.BasicMath, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.Calculus, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.Chemistry, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.FiniteMath, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.LinearAlgebra, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.PreAlgebra, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.Precalculus, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.Statistics, DataHelper.DateTimeNull);
            HistoryDateStatus.Add(Subjects.Trigonometry, DataHelper.DateTimeNull);
        }

        /// <summary>
        /// Sets one flag on a new ProductName for a recognized subject, matching both display and
        /// compact spellings such as "Basic Math" and "BasicMath". Matching is exact and
        /// case-sensitive, and an unknown or null string returns the ProductName with no flag set.
        /// </summary>
        public static Solver.ProductName getProduct(string subject)
        {
            ProductName pn = new ProductName();
            switch (subject)
            {
                case "Basic Math":
                case "BasicMath":
                    pn.isBasicMath = true;
                    break;
                case "Pre-Algebra":
                case "PreAlgebra":
                    pn.isPreAlgebra = true;
                    break;
                case "Algebra":
                    pn.isAlgebra = true;
                    break;
                case "Geometry":
                    pn.isGeometry = true;
                    break;
                case "Trigonometry":
                    pn.isTrigonometry = true;
                    break;
                case "Precalculus":
                    pn.isPreCalculus = true;
                    break;
                case "Calculus":
                    pn.isCalculus = true;
                    break;
                case "Statistics":
                    pn.isStatistics = true;
                    break;
                case "Finite Math":
                case "FiniteMath":
                    pn.isFiniteMath = true;
                    break;
                case "Linear Algebra":
                case "LinearAlgebra":
                    pn.isLinearAlgebra = true;
                    break;
                case "Chemistry":
                    pn.isChemistry = true;
                    break;
                // Graphing is accepted here but not by getSubject, which returns Subjects.NotSet
                // for it.
                case "Graphing":
                    pn.isGraphing = true;
                    break;
            }
            return pn;
        }

        /// <summary>
        /// Accepts the same spellings as getProduct except Graphing, and any unmatched string
        /// yields Subjects.NotSet.
        /// </summary>
        public static Subjects getSubject(string _subject)
        {
            Subjects subject = Subjects.NotSet;
            switch (_subject)
            {
                case "Basic Math":
                case "BasicMath":
                    subject = Subjects.BasicMath;
                    break;
                case "Pre-Algebra":
                case "PreAlgebra":
                    subject = Subjects.PreAlgebra;
                    break;
                case "Algebra":
                    subject = Subjects.Algebra;
                    break;
                case "Geometry":
                    subject = Subjects.Geometry;
                    break;
                case "Trigonometry":
                    subject = Subjects.Trigonometry;
                    break;
                case "Precalculus":
                    subject = Subjects.Precalculus;
                    break;
                case "Calculus":
                    subject = Subjects.Calculus;
                    break;
                case "Statistics":
                    subject = Subjects.Statistics;
                    break;
                case "Finite Math":
                case "FiniteMath":
                    subject = Subjects.FiniteMath;
                    break;
                case "Linear Algebra":
                case "LinearAlgebra":
                    subject = Subjects.LinearAlgebra;
                    break;
                case "Chemistry":
                    subject = Subjects.Chemistry;
                    break;
            }
            return subject;
        }

        /// <summary>
        /// Returns the display spelling with its space or hyphen, so
        /// getSubject(getSubject("BasicMath")) gives "Basic Math"; NotSet and any value without a
        /// case give an empty string.
        /// </summary>
        public static string getSubject(Subjects _subject)
        {
            string subject = "";
            switch (_subject)
            {
                case Subjects.BasicMath:
                    subject = "Basic Math";
                    break;
                case Subjects.PreAlgebra:
                    subject = "Pre-Algebra";
                    break;
                case Subjects.Algebra:
                    subject = "Algebra";
                    break;
                case Subjects.Geometry:
                    subject = "Geometry";
                    break;
                case Subjects.Trigonometry:
                    subject = "Trigonometry";
                    break;
                case Subjects.Precalculus:
                    subject = "Precalculus";
                    break;
                case Subjects.Calculus:
                    subject = "Calculus";
                    break;
                case Subjects.Statistics:
                    subject = "Statistics";
                    break;
                case Subjects.FiniteMath:
                    subject = "Finite Math";
                    break;
                case Subjects.LinearAlgebra:
                    subject = "Linear Algebra";
                    break;
                case Subjects.Chemistry:
                    subject = "Chemistry";
                    break;
            }
            return subject;
        }

        public static string exampleFormat(string getStr)
        {
            string returnStr = getStr;
            returnStr = returnStr.Replace("V[B,", "box[");
            returnStr = returnStr.Replace("V[C,", "cylinder[");
            returnStr = returnStr.Replace("V[O,", "cone[");
            returnStr = returnStr.Replace("V[P,", "pyramid[");
            returnStr = returnStr.Replace("V[S,", "sphere[");
            returnStr = returnStr.Replace("A[R,", "rectangle[");
            returnStr = returnStr.Replace("A[C,", "circle[");
            returnStr = returnStr.Replace("A[T,", "triangle[");
            returnStr = returnStr.Replace("A[P,", "parallelogram[");
            returnStr = returnStr.Replace("A[Z,", "trapezoid[");
            returnStr = returnStr.Replace("M[", "matrix[");
            returnStr = returnStr.Replace("P[", "piecewise[");
            returnStr = returnStr.Replace("L[", "lim[");
            returnStr = returnStr.Replace("S[", "∑[");
            returnStr = returnStr.Replace("I[", "∫[");
            returnStr = returnStr.Replace("integral[", "∫[");
            returnStr = returnStr.Replace("T[", "tri[");
            returnStr = returnStr.Replace("N[", "sci[");
            returnStr = returnStr.Replace("C[", "iset[");
            returnStr = returnStr.Replace("B[", "set[");
            returnStr = returnStr.Replace("alpha", "α");
            returnStr = returnStr.Replace("mu", "μ");
            returnStr = returnStr.Replace("sigma", "σ");
            returnStr = returnStr.Replace("xbar", "x¯");
            returnStr = returnStr.Replace("G[", "table[");
            returnStr = returnStr.Replace("^o", "°");
            returnStr = returnStr.Replace("`", "π");
            returnStr = returnStr.Replace("O", "∩");
            // ">=" and "<=" are replaced only as pairs, so a lone > or < is kept.
            returnStr = returnStr.Replace(">=", "≥");
            returnStr = returnStr.Replace("<=", "≤");
            returnStr = returnStr.Replace("T", "θ");
            returnStr = returnStr.Replace("I", "∞");
            // Both "~" and "sqrt" end up as √.
            returnStr = returnStr.Replace("~", "√");
            returnStr = returnStr.Replace("sqrt", "√");
            return returnStr;
        }

        /// <summary>
        /// Puts a script that removes the browser-modern class, and a style that forces chat
        /// bubbles and icons to full opacity, just before the first "&lt;/body&gt;"; content is
        /// passed by ref, so the caller's string is replaced.
        /// </summary>
        public static void SupportLegacyDeviceInChat(ref string content)
        {
            const string endTag = "</body>";
            const string script = "<script type='text/javascript'> $('body').removeClass('browser-modern'); </script> ";
            const string style = " <style type='text/css'> .chat-bubble, .chat-syvilin-icon, .chat-ad-icon { opacity: 1 !important; } </style>";
            int index = content.IndexOf(endTag);
            // Only a tag found after position 0 triggers the insert, so content without the tag,
            // or starting with it, comes back unchanged.
            if (index > 0)
            {
                string head = content.Substring(0, index);
                string tail = content.Substring(index);
                content = head + script + style + tail;
            }
        }
    }
}
