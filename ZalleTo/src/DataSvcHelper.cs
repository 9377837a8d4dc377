/*
 * Checks reachability and hands out one shared HttpClient. IsConnected asks the connectivity
 * plugin first and calls API.isAlive only when the device reports a network. createClient builds
 * the client once, through the WebProxy below when Globals.HTTPProxy is non-empty, and caches it
 * in Globals.datasvcclient.
 */
using System;
using System.Net;
using System.Net.Http;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace ZalleTo
{
    public static class DataSvcHelper
    {
        public static bool IsConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
                return false;

            return API.isAlive();
        }

        public static bool IsWiFiConnected()
        {
            return DependencyService.Get<IDataSvcHelper>().IsWiFiConnected();
        }

        public static HttpClient createClient()
        {
            if (Globals.datasvcclient == null)
            {
                string proxyAddr = Globals.HTTPProxy;
                if (!string.IsNullOrEmpty(proxyAddr))
                {
                    // WebProxy resolves to ZalleTo.WebProxy, because a type in the enclosing
                    // namespace wins over one imported from System.Net; new Uri throws if
                    // HTTPProxy is not a valid absolute URI.
                    Globals.datasvcclient = new HttpClient(new HttpClientHandler
                    {
                        Proxy = new WebProxy(new Uri(proxyAddr)),
                        UseProxy = true,
                    });
                }
                else 
                    Globals.datasvcclient = new HttpClient();
            }
            return Globals.datasvcclient;
        }
    }

    public class WebProxy : IWebProxy
    {
        private readonly Uri _proxyUri;

        public ICredentials Credentials { get; set; }

        public WebProxy(Uri proxyUri)
        {
            _proxyUri = proxyUri;
        }

        /// <summary>
        /// Ignores the destination, so every request goes to the one proxy, and IsBypassed never
        /// exempts a host.
        /// </summary>
        public Uri GetProxy(Uri destination)
        {
            return _proxyUri;
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }
    }
}
