/*
 * Groups the helpers used around DataSvcClient service calls. A caller checks IsConnected, builds
 * a client with CreateClient, and subscribes a completed handler that sets a bool flag. It then
 * starts the async call and blocks in WaitForCompletion, which polls that flag until the handler
 * runs or the time limit passes. Close failures in CloseClient and on timeout are logged rather
 * than rethrown.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Util;
using RefDataSvc;

namespace Syvilin {
    public static class DataSvcHelper {
        /// <summary>
        /// Milliseconds WaitForCompletion waits before it aborts the client.
        /// </summary>
        const int MaxWaitTime = 59000;

        /// <summary>
        /// Only Wi-Fi and mobile networks are checked; any other connection type, or none at all,
        /// gives false.
        /// </summary>
        public static bool IsConnected() {
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService( Context.ConnectivityService );
            var _networkInfo = connectivityManager.GetNetworkInfo( ConnectivityType.Wifi );
            if ( _networkInfo != null && _networkInfo.IsConnected ) {
                return true;
            }
            NetworkInfo Mobile = connectivityManager.GetNetworkInfo( ConnectivityType.Mobile );
            if ( Mobile != null && Mobile.IsConnected ) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The endpoint address comes from the DataSvcUrl string resource, so each client uses
        /// whatever that resource holds.
        /// </summary>
        public static DataSvcClient CreateClient() {
            return new DataSvcClient( CreateBasicHttp(), new EndpointAddress( Application.Context.Resources.GetString( Resource.String.DataSvcUrl ) ) );
        }

        public static void CloseClient( DataSvcClient svc ) {
            try {
                svc.Close();
            } catch ( Exception ex ) {
                Globals.logException( "CloseClient", ex );
            }
        }

		/// <summary>
		/// The buffer, message and reader quotas are raised to almost int.MaxValue so large replies
		/// are not rejected for size. Send, open and receive each get a one-minute timeout.
		/// </summary>
		private static BasicHttpBinding CreateBasicHttp() {
			BasicHttpBinding binding = new BasicHttpBinding {
				Name = "basicHttpBinding",
				MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = 2147483647,
				ReaderQuotas = new XmlDictionaryReaderQuotas {
					MaxArrayLength = 2147483646,
					MaxStringContentLength = 2147483646
				}
			};
			TimeSpan timeout = new TimeSpan(0, 1, 0);
			binding.SendTimeout = timeout;
			binding.OpenTimeout = timeout;
			binding.ReceiveTimeout = timeout;
			return binding;
		}

        /// <summary>
        /// Polls every 100 ms until the completed handler sets the flag and returns true; after about
        /// 59 s it aborts the client and returns false, leaving the caller's default result in place.
        /// </summary>
        public static bool WaitForCompletion( DataSvcClient svc, ref bool completed ) {
            var slept = 0;
            // Volatile.Read makes the write that the completed handler makes on another thread
            // visible to this loop.
            while ( !Volatile.Read( ref completed ) ) {
                Thread.Sleep( 10 * 10 );
                // The counter grows by 100 per pass until it reaches 59000 after 590 passes; the
                // next pass aborts, so the wait is about 59.1 seconds.
                if ( slept < MaxWaitTime ) {
                    slept += ( 10 * 10 );
                } else {
                    try {
                        svc.Abort();
                        svc.Close();
                    } catch ( Exception ex ) {
                        Globals.logException( "WaitForCompletion", ex );
                    }
                    return false;
                }
            }
            return true;
        }
    }
}
