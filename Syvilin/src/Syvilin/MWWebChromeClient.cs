/*
 * Replaces the WebView's JavaScript alert and confirm dialogs with Android dialogs built on the
 * activity's UI thread. Returning true tells the WebView the app has handled the dialog itself.
 */
using Android.Graphics;
using Android.Webkit;
using Android.Content;
using Android.Util;

namespace Syvilin {
    public class MWWebChromeClient : WebChromeClient {
        MainActivity activity;

		public MWWebChromeClient( MainActivity _activity ) {
            activity = _activity;
        }
       
		public override bool OnJsAlert(Android.Webkit.WebView view, string url, string message, Android.Webkit.JsResult result){
            activity.RunOnUiThread(() => { Globals.AlertDialog(activity, message); });
            // The alert is confirmed at once, so page script resumes while the dialog is still
            // showing.
            result.Confirm();
            return true;
        }

		/// <summary>
		/// Page script waits for this answer. The dialog cannot be dismissed, so either Yes calls
		/// Confirm or No calls Cancel.
		/// </summary>
		public override bool OnJsConfirm(Android.Webkit.WebView view, string url, string message, Android.Webkit.JsResult result){
			activity.RunOnUiThread(() => {
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(activity);
				builder.SetTitle("");
				builder.SetMessage(message);
				builder.SetPositiveButton("Yes", (senderAlert, args) => { result.Confirm(); });
				builder.SetNegativeButton("No", (senderAlert, args) => { result.Cancel(); });
				builder.SetCancelable(false);
				builder.Show();
			});
			return true;
		}
    }
}
