// Stand-in for Android.Webkit (Mono.Android): a WebView with no page engine. What the app sends
// to the page is printed; loading a page (not a javascript: URL) reports OnPageFinished to the
// WebViewClient; the JavaScript interface objects are kept for the launcher, which plays the
// page script.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        WebViewClient client = new WebViewClient();

        internal static WebView Current { get; private set; }
        internal Dictionary<string, object> JavascriptInterfaces { get; } = new Dictionary<string, object>();
        internal WebViewClient Client { get { return client; } }

        public WebView(Context context)
        {
            Current = this;
        }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client;
        }

        public void SetWebChromeClient(WebChromeClient client)
        {
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName)
        {
            JavascriptInterfaces[interfaceName] = obj;
        }

        public void LoadUrl(string url)
        {
            Console.WriteLine("[LoadUrl] " + url);
            if (!url.StartsWith("javascript:"))
            {
                client.OnPageFinished(this, url);
            }
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Console.WriteLine("[LoadDataWithBaseURL] " + baseUrl + " (" + data.Length + " chars of " + mimeType + ")");
            client.OnPageFinished(this, baseUrl);
        }
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient
    {
        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result)
        {
            return false;
        }

        public virtual bool OnJsConfirm(WebView view, string url, string message, JsResult result)
        {
            return false;
        }
    }

    /// <summary>The page's answer to an alert or confirm: printed.</summary>
    public class JsResult
    {
        public void Confirm()
        {
            Console.WriteLine("[JsResult] confirm");
        }

        public void Cancel()
        {
            Console.WriteLine("[JsResult] cancel");
        }
    }
}
