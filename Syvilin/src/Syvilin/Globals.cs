/*
 * Holds app-wide static state (the signed-in user, the current subject and problem, a page history
 * and a reference to the main activity) and a set of helper methods that read and change it or
 * stand alone. Subject names travel as strings and are converted to service enum values by
 * getSubject and to product flags by getProduct; getSubject on the enum converts back to the
 * spaced display form. AddToPageStack keeps a history of URLs in which revisiting a page cuts off
 * everything after it. The remaining helpers log exceptions, store account names, register a user
 * with the data service, read bundled asset files, show simple dialogs, and rewrite problem text
 * into display symbols.
 */
using System;
using System.Linq;
using System.Collections;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Net;
using Android.Graphics;
using Android.Util;
using Java.Net;
using Android.Test;
using Android.Runtime;
using System.IO;
using RefDataSvc;

namespace Syvilin
{
    public static class Globals
    {
        /// <summary>
        /// Static properties like these are shared by every caller in the process, so a change made
        /// by one screen is seen by all others.
        /// </summary>
        public static SyvilinUser user { get; set; }
        public static String subject { get; set; }
        public static SyvilinProblem problem { get; set; }
        /// <summary>
        /// Stays null until the first AddToPageStack call creates it, so other readers must allow
        /// for null.
        /// </summary>
        public static ArrayList pagestack { get; set; }
        public static clsFormatting formatting { get; set; }
        public static bool hasSubscription { get; set; }
        public static MainActivity mainactivity { get; set; }
        public static bool viewStepsPath { get; set; }

        /// <summary>
        /// The entry is written at debug level and tagged with the app name from resources, with
        /// the caller's tag, message and stack trace framed between asterisk lines. Inner
        /// exceptions are not written out.
        /// </summary>
        public static void logException(String tag, Exception ex)
        {
            String message = System.Environment.NewLine +
                "*********************************************" + System.Environment.NewLine + 
                tag + System.Environment.NewLine + 
                ex.Message + System.Environment.NewLine +
                ex.StackTrace + System.Environment.NewLine +
                "*********************************************" + System.Environment.NewLine;

            Android.Util.Log.Debug(Android.App.Application.Context.Resources.GetString(Resource.String.app_name), message);
        }

        /// <summary>
        /// Saves the username under the "Syvilin" service only if no account with that exact
        /// username is already stored, so repeated sign-ins add no duplicates. The comparison is
        /// case-sensitive.
        /// </summary>
        public static void AddToKeychain(Context context, string username)
        {
            bool exists = false;
            // Only accounts saved under the same "Syvilin" service name are searched, and that is
            // the name used when saving below.
            var accounts = Xamarin.Auth.AccountStore.Create(context).FindAccountsForService("Syvilin");
            foreach (Xamarin.Auth.Account a in accounts)
            {
                if (username == a.Username)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                Xamarin.Auth.AccountStore.Create(context).Save(new Xamarin.Auth.Account(username), "Syvilin");
            }
        }

        /// <summary>
        /// Makes the asynchronous register call behave as a blocking one. When the device is not
        /// connected, the method returns at once without calling the service or telling the user.
        /// </summary>
        public static void register(int userid)
        {
            if (DataSvcHelper.IsConnected())
            {
                //Kick off the client and call the async function
                DataSvcClient svc = DataSvcHelper.CreateClient();

                // The lambda captures this local, and the same variable is passed by ref below.
                // That way WaitForCompletion sees the handler's write, and the handler closes the
                // client once the call finishes.
                bool completed = false;

                EventHandler<System.ComponentModel.AsyncCompletedEventArgs> registerHandler =
                    (sender, e) =>
                    {
                        completed = true;
                        DataSvcHelper.CloseClient(svc);
                    };

                svc.registerCompleted += registerHandler;

                svc.registerAsync(userid);

                DataSvcHelper.WaitForCompletion(svc, ref completed);

                // Unhooking the handler after the wait stops it from staying attached to the
                // client's event.
                svc.registerCompleted -= registerHandler;
            }
        }

        /// <summary>
        /// Reads a whole file from the app's assets folder as one string, using StreamReader's
        /// default UTF-8 decoding with byte-order-mark detection. Closing the reader and then the
        /// stream frees the asset handle.
        /// </summary>
        public static String ReadAssetFile(String filename)
        {
            var stream = Android.App.Application.Context.Assets.Open(filename);
            var reader = new StreamReader(stream);
            var text = reader.ReadToEnd();
            reader.Close();
            stream.Close();
            return text;
        }

        /// <summary>
        /// Builds and shows a fixed-text notice with a single OK button. Pressing OK disposes the
        /// builder, and Android dismisses the dialog on a neutral-button press.
        /// </summary>
        public static void NoConnectivityDialog(Android.Content.Context context)
        {
            var alert = new Android.App.AlertDialog.Builder(context);

            alert.SetMessage("Your device has limited or no connectivity.  Please try again later.");
            alert.SetNeutralButton("OK", delegate
            {
                alert.Dispose();
            });

            alert.Show();
        }

        /// <summary>
        /// Works the same way as NoConnectivityDialog, except that the caller supplies the message.
        /// </summary>
        public static void AlertDialog(Android.Content.Context context, String message)
        {
            var alert = new Android.App.AlertDialog.Builder(context);

            alert.SetMessage(message);
            alert.SetNeutralButton("OK", delegate
            {
                alert.Dispose();
            });

            alert.Show();
        }

        /// <summary>
        /// Adds a URL to the history; if the URL is already there, the history is first cut back to
        /// just before its first occurrence. For example, with [a, b, c] and url b, IndexOf gives 1
        /// and RemoveRange drops 2 entries, leaving [a]. Adding b then gives [a, b], so each URL
        /// appears at most once.
        /// </summary>
        public static void AddToPageStack(String url)
        {
            if (pagestack == null)
            {
                pagestack = new ArrayList();
            }

            if (pagestack.Contains(url))
            {
                int index = pagestack.IndexOf(url);
                pagestack.RemoveRange(index, pagestack.Count - index);
            }
            pagestack.Add(url);
        }

        /// <summary>
        /// Turns a subject name into a ProductName with at most one flag set by this method. Spaced
        /// and unspaced spellings are both accepted where they differ. Unlike getSubject,
        /// "Graphing" is recognised here. Any unmatched name, including an unknown casing, returns
        /// the object with no flag set here.
        /// </summary>
        public static Solver.ProductName getProduct(String subject)
        {
            Solver.ProductName productname = new Solver.ProductName();

            switch (subject)
            {
                case "Basic Math":
                case "BasicMath":
                    productname.isBasicMath = true;
                    break;
                case "Pre-Algebra":
                case "PreAlgebra":
                    productname.isPreAlgebra = true;
                    break;
                case "Algebra":
                    productname.isAlgebra = true;
                    break;
                case "Geometry":
                    productname.isGeometry = true;
                    break;
                case "Trigonometry":
                    productname.isTrigonometry = true;
                    break;
                case "Precalculus":
                    productname.isPreCalculus = true;
                    break;
                case "Calculus":
                    productname.isCalculus = true;
                    break;
                case "Statistics":
                    productname.isStatistics = true;
                    break;
                case "Finite Math":
                case "FiniteMath":
                    productname.isFiniteMath = true;
                    break;
                case "Linear Algebra":
                case "LinearAlgebra":
                    productname.isLinearAlgebra = true;
                    break;
                case "Chemistry":
                    productname.isChemistry = true;
                    break;
                case "Graphing":
                    productname.isGraphing = true;
                    break;
                default:
                    break;
            }
            return (productname);
        }

        /// <summary>
        /// Turns a subject name into the service enum, accepting both "Basic Math" and "BasicMath"
        /// style spellings. Unmatched names, including "Graphing", return Subjects.NotSet. Matching
        /// is case-sensitive.
        /// </summary>
        public static RefDataSvc.Subjects getSubject(String _subject)
        {
            RefDataSvc.Subjects subject = RefDataSvc.Subjects.NotSet;
            switch (_subject)
            {
                case "Basic Math":
                case "BasicMath":
                    subject = RefDataSvc.Subjects.BasicMath;
                    break;
                case "Pre-Algebra":
                case "PreAlgebra":
                    subject = RefDataSvc.Subjects.PreAlgebra;
                    break;
                case "Algebra":
                    subject = RefDataSvc.Subjects.Algebra;
                    break;
                case "Geometry":
                    subject = RefDataSvc.Subjects.Geometry;
                    break;
                case "Trigonometry":
                    subject = RefDataSvc.Subjects.Trigonometry;
                    break;
                case "Precalculus":
                    subject = RefDataSvc.Subjects.Precalculus;
                    break;
                case "Calculus":
                    subject = RefDataSvc.Subjects.Calculus;
                    break;
                case "Statistics":
                    subject = RefDataSvc.Subjects.Statistics;
                    break;
                case "Finite Math":
                case "FiniteMath":
                    subject = RefDataSvc.Subjects.FiniteMath;
                    break;
                case "Linear Algebra":
                case "LinearAlgebra":
                    subject = RefDataSvc.Subjects.LinearAlgebra;
                    break;
                case "Chemistry":
                    subject = RefDataSvc.Subjects.Chemistry;
                    break;
                default:
                    break;
            }
            return (subject);
        }

        /// <summary>
        /// Turns the enum back into the spaced display name, so "BasicMath" passed through the
        /// other overload comes back as "Basic Math". NotSet and any other value not listed give an
        /// empty string.
        /// </summary>
        public static String getSubject(RefDataSvc.Subjects _subject)
        {
            string subject = "";
            switch (_subject)
            {
                case RefDataSvc.Subjects.BasicMath:
                    subject = "Basic Math";
                    break;
                case RefDataSvc.Subjects.PreAlgebra:
                    subject = "Pre-Algebra";
                    break;
                case RefDataSvc.Subjects.Algebra:
                    subject = "Algebra";
                    break;
                case RefDataSvc.Subjects.Geometry:
                    subject = "Geometry";
                    break;
                case RefDataSvc.Subjects.Trigonometry:
                    subject = "Trigonometry";
                    break;
                case RefDataSvc.Subjects.Precalculus:
                    subject = "Precalculus";
                    break;
                case RefDataSvc.Subjects.Calculus:
                    subject = "Calculus";
                    break;
                case RefDataSvc.Subjects.Statistics:
                    subject = "Statistics";
                    break;
                case RefDataSvc.Subjects.FiniteMath:
                    subject = "Finite Math";
                    break;
                case RefDataSvc.Subjects.LinearAlgebra:
                    subject = "Linear Algebra";
                    break;
                case RefDataSvc.Subjects.Chemistry:
                    subject = "Chemistry";
                    break;
                default:
                    break;
            }
            return (subject);
        }

        /// <summary>
        /// Rewrites compact problem notation into display words and symbols by applying
        /// replacements in a fixed order, and the order matters. Longer tokens such as "I[" and
        /// "T[" must be replaced before the single letters "I" and "T" become "∞" and "θ". For
        /// example, "I[x^2,x]" becomes "∫[x^2,x]" at the "I[" step, so no "I" is left for the "∞"
        /// step. If that order were reversed, the result would be "∞[x^2,x]" instead.
        /// </summary>
        public static String ExampleFormat(string getStr)
        {
            string convertStr = getStr;

            // The shape prefixes with a letter code run before the bare "M[", "P[", "S[" and other
            // single-letter forms. That way "V[S," becomes "sphere[" rather than matching "S["
            // later.
            convertStr = convertStr.Replace("V[B,", "box[");
            convertStr = convertStr.Replace("V[C,", "cylinder[");
            convertStr = convertStr.Replace("V[O,", "cone[");
            convertStr = convertStr.Replace("V[P,", "pyramid[");
            convertStr = convertStr.Replace("V[S,", "sphere[");
            convertStr = convertStr.Replace("A[R,", "rectangle[");
            convertStr = convertStr.Replace("A[C,", "circle[");
            convertStr = convertStr.Replace("A[T,", "triangle[");
            convertStr = convertStr.Replace("A[P,", "parallelogram[");
            convertStr = convertStr.Replace("A[Z,", "trapezoid[");
            convertStr = convertStr.Replace("M[", "matrix[");
            convertStr = convertStr.Replace("P[", "piecewise[");
            convertStr = convertStr.Replace("L[", "lim[");
            convertStr = convertStr.Replace("S[", "∑[");
            convertStr = convertStr.Replace("I[", "∫[");
            convertStr = convertStr.Replace("integral[", "∫[");
            convertStr = convertStr.Replace("T[", "tri[");
            convertStr = convertStr.Replace("N[", "sci[");
            convertStr = convertStr.Replace("C[", "iset[");
            convertStr = convertStr.Replace("B[", "set[");
            convertStr = convertStr.Replace("alpha", "α");
            convertStr = convertStr.Replace("mu", "μ");
            convertStr = convertStr.Replace("sigma", "σ");
            convertStr = convertStr.Replace("xbar", "x¯");
            convertStr = convertStr.Replace("G[", "table[");
            // From here on, single characters stand for symbols: for example, "x>=2" becomes "x≥2"
            // and "`r^2" becomes "πr^2". Every occurrence of a letter such as "O", "T" or "I" that
            // is still present at its step is replaced, wherever it appears in the text.
            convertStr = convertStr.Replace("{", "÷");
            convertStr = convertStr.Replace("^o", "°");
            convertStr = convertStr.Replace("`", "π");
            convertStr = convertStr.Replace("O", "∩");
            convertStr = convertStr.Replace(">=", "≥");
            convertStr = convertStr.Replace("<=", "≤");
            convertStr = convertStr.Replace("T", "θ");
            convertStr = convertStr.Replace("I", "∞");
            convertStr = convertStr.Replace("~", "√");
            convertStr = convertStr.Replace("sqrt", "√");

            return (convertStr);
        }

    }
}
