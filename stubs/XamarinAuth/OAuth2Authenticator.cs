// Stand-in for Xamarin.Auth's OAuth2Authenticator and OAuth2Request (the package is not served).
// The sign-in service's page can't be shown here: GetUI completes the sign-in at once with the
// account the launcher or a test has handed to SignInService, or cancels it when none was handed,
// and a request made with that account answers with the profile the account carries.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.Auth
{
    /// <summary>The account the sign-in service hands out next (set by the launcher or a test).</summary>
    public static class SignInService
    {
        public static Account NextAccount { get; set; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public Account Account { get; }

        public bool IsAuthenticated
        {
            get { return Account != null; }
        }
    }

    public class OAuth2Authenticator
    {
        readonly System.Uri authorizeUrl;

        public OAuth2Authenticator(string clientId, string scope, System.Uri authorizeUrl, System.Uri redirectUrl)
        {
            this.authorizeUrl = authorizeUrl;
        }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        /// <summary>The sign-in page's intent; the sign-in completes with the handed account.</summary>
        public Intent GetUI(Context context)
        {
            Account account = SignInService.NextAccount;
            SignInService.NextAccount = null;
            ((Activity)context).RunOnUiThread(() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account)));
            return new Intent(Intent.ActionView, Android.Net.Uri.Parse(authorizeUrl.ToString()));
        }
    }

    public class OAuth2Request
    {
        readonly Account account;

        public OAuth2Request(string method, System.Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.account = account;
        }

        /// <summary>The profile the signed-in account carries ("profile" property, JSON).</summary>
        public Task<Response> GetResponseAsync()
        {
            return Task.FromResult(new Response(account.Properties["profile"]));
        }
    }

    public class Response
    {
        readonly string text;

        public Response(string text)
        {
            this.text = text;
        }

        public string GetResponseText()
        {
            return text;
        }
    }
}
