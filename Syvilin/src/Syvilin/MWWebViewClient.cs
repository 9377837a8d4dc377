using System;
using Android.Webkit;
using Android.Graphics;
using Android.Util;
using Android.Content;
using Uri = Android.Net.Uri;
using Newtonsoft.Json;

namespace Syvilin {
    public class MWWebViewClient : WebViewClient {
        MainActivity activity;

		public MWWebViewClient( MainActivity _activity ) {
            activity = _activity;
        }

		public override bool ShouldOverrideUrlLoading( WebView view, string url ) {
            switch (url) {
                case "syvilin://main":
                    // Loading the asset text with a file base URL lets relative links in the page
                    // resolve. It also gives OnPageFinished that URL to match on.
                    view.LoadDataWithBaseURL("file:///android_asset/htm/main.htm", Globals.ReadAssetFile("htm/main.htm"), "text/html", "utf-8", "");
                    Globals.AddToPageStack("file:///android_asset/htm/main.htm");
                    return true;
                case "syvilin://examples":
					view.LoadDataWithBaseURL("file:///android_asset/htm/examples.htm", Globals.ReadAssetFile("htm/examples.htm"), "text/html","utf-8", "");
					Globals.AddToPageStack("file:///android_asset/htm/examples.htm");
                    return true;
                case "syvilin://folders":
					// Folders, sign-in, forgot password, sign-up and store need the network. Main,
					// examples, settings, guarantee, privacy and terms load from assets offline.
					if (DataSvcHelper.IsConnected())
					{
						view.LoadDataWithBaseURL("file:///android_asset/htm/folders.htm", Globals.ReadAssetFile("htm/folders.htm"), "text/html", "utf-8","");
						Globals.AddToPageStack("file:///android_asset/htm/folders.htm");
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://settings":
                    view.LoadDataWithBaseURL("file:///android_asset/htm/settings.htm", Globals.ReadAssetFile("htm/settings.htm"), "text/html","utf-8", "");
                    Globals.AddToPageStack("file:///android_asset/htm/settings.htm");
                    return true;
                case "syvilin://signin":
					if (DataSvcHelper.IsConnected())
					{
						// The last stack entry is the page being left. The index Count - 1 expects
						// at least one page to have been pushed already.
						string data = System.Convert.ToString(Globals.pagestack[Globals.pagestack.Count - 1]);
						// viewStepsPath survives only a move from sign-up to sign-in; arriving
						// from any other page clears it.
						if (data != "file:///android_asset/htm/signup.htm"){
							Globals.viewStepsPath = false;
						}
						view.LoadDataWithBaseURL("file:///android_asset/htm/signin.htm", Globals.ReadAssetFile("htm/signin.htm"), "text/html","utf-8", "");
						Globals.AddToPageStack("file:///android_asset/htm/signin.htm");
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://forgotpassword":
					if (DataSvcHelper.IsConnected())
					{
						view.LoadDataWithBaseURL("file:///android_asset/htm/forgotpassword.htm", Globals.ReadAssetFile("htm/forgotpassword.htm"), "text/html","utf-8", "");
						Globals.AddToPageStack("file:///android_asset/htm/forgotpassword.htm");
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://signup":
					if (DataSvcHelper.IsConnected())
					{
						view.LoadDataWithBaseURL("file:///android_asset/htm/signup.htm", Globals.ReadAssetFile("htm/signup.htm"), "text/html","utf-8", "");
						Globals.AddToPageStack("file:///android_asset/htm/signup.htm");
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
				// Both names share one case and open the same store page.
				case "syvilin://store":
				case "syvilin://upgrade":
					if (DataSvcHelper.IsConnected())
					{
						view.LoadDataWithBaseURL("file:///android_asset/htm/store.htm", Globals.ReadAssetFile("htm/store.htm"), "text/html", "utf-8","");
						Globals.AddToPageStack("file:///android_asset/htm/store.htm");
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://guarantee":
                    view.LoadDataWithBaseURL("file:///android_asset/htm/guarantee.htm", Globals.ReadAssetFile("htm/guarantee.htm"), "text/html","utf-8", "");
                    Globals.AddToPageStack("file:///android_asset/htm/guarantee.htm");
                    return true;
                case "syvilin://privacy":
                    view.LoadDataWithBaseURL("file:///android_asset/htm/privacy.htm", Globals.ReadAssetFile("htm/privacy.htm"), "text/html", "utf-8","");
                    Globals.AddToPageStack("file:///android_asset/htm/privacy.htm");
                    return true;
                case "syvilin://terms":
                    view.LoadDataWithBaseURL("file:///android_asset/htm/terms.htm", Globals.ReadAssetFile("htm/terms.htm"), "text/html", "utf-8", "");
                    Globals.AddToPageStack("file:///android_asset/htm/terms.htm");
                    return true;
                case "syvilin://website":
					if (DataSvcHelper.IsConnected())
					{
						// External links hand the address to whatever app handles a view intent,
						// and only while a network is connected.
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("https://www.syvilin.example"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://support":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("https://syvilin.zendesk.com/hc"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://contact":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("https://syvilin.zendesk.com/hc/en-us/requests/new"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://facebook":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("https://www.facebook.com/Syvilin"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://twitter":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("https://twitter.com/Syvilin"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://googleplus":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("https://plus.google.com/109670888332862324445"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://youtube":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://www.youtube.com/Syvilin"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://googleplay":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://play.google.com/store/apps/details?id=com.galmevex.syvilin.android"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://amazon":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://www.amazon.com/gp/mas/dl/android?asin=B0087SDCPM"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
                case "syvilin://advertising":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://www.networkadvertising.org"));
						activity.StartActivity(browserIntent);
                    }
					else {Globals.NoConnectivityDialog(activity);}
					return true;
				case "syvilin://cancelios":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://support.apple.com/kb/ht4098"));
						activity.StartActivity(browserIntent);
					}
					else { Globals.NoConnectivityDialog(activity); }
					return true;
				case "syvilin://cancelamazon":
					if (DataSvcHelper.IsConnected())
					{
						var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://www.amazon.com/gp/help/customer/display.html?nodeId=201357590"));
						activity.StartActivity(browserIntent);
					}
					else { Globals.NoConnectivityDialog(activity); }
					return true;
                // Any other URL gets the base WebViewClient behaviour.
                default:
                    return base.ShouldOverrideUrlLoading(view, url);
            }
        }

		/// <summary>
		/// The switch compares the URL exactly, so only pages loaded with these base URLs get data
		/// injected.
		/// </summary>
		public override void OnPageFinished( WebView view, string url ) {
			string data;
			switch (url) {
				case "file:///android_asset/htm/main.htm":
					if (Globals.subject != null) {
						// Serializing makes the subject a valid JavaScript literal inside the
						// javascript: URL.
						view.LoadUrl("javascript:(function() {setSubject(" + JsonConvert.SerializeObject(Globals.subject) + ");})()");
					}
					if (Globals.problem != null) {
						string subject = Globals.getSubject(Globals.problem.SubjectID);
						string input = Globals.problem.InputText;
						// Single quotes in the problem text become double quotes before it is
						// serialized.
						input = input.Replace("'", "\"");
						int topicID = Globals.problem.TopicID;
						string topic = topicID.ToString();
						string[] indata = { subject, input, topic };
						// The array is serialized and then serialized again, so the page function
						// receives a string that holds JSON. For example, subject Algebra, input
						// x='1' and topic 12 become ["Algebra","x=\"1\"","12"], which is then
						// passed as one quoted JavaScript string.
						data = JsonConvert.SerializeObject( indata );
						view.LoadUrl("javascript:(function() {loadProblem(" + JsonConvert.SerializeObject( data ) + ");})()");
					}
					break;
				case "file:///android_asset/htm/examples.htm":
					// No null check here; a null subject serializes to the literal null.
					view.LoadUrl("javascript:(function() {selectExample(" + JsonConvert.SerializeObject(Globals.subject) + ");})()");
					break;
				case "file:///android_asset/htm/settings.htm":
					// The user object goes through the same double serialization, so
					// refreshSettings receives a JSON string.
					data = JsonConvert.SerializeObject( Globals.user );
					view.LoadUrl("javascript:(function() {refreshSettings(" + JsonConvert.SerializeObject( data ) + ");})()");
					break;
			}
			// The base handler runs after the page-specific calls.
			base.OnPageFinished(view, url);
		}
	}
}
