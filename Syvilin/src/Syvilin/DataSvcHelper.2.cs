using System;
using System.ServiceModel;
using Android.Content;
using Android.Net;
using Android.Util;


namespace Syvilin
{
	public class DataSvcHelper
	{
		//This function returns a defaultly timed out service client. The service client is a single
		//use client.  The function can be called multiple times if the client is reused

		// NOTE: CONVENTION: the caller needs to close the client once that Async call completes
		public static DataSvcClient CreateClient ()
		{

			BasicHttpBinding bind = new BasicHttpBinding ();
			bind.Name = "basicHttpBinding";
			bind.CloseTimeout = new TimeSpan (0, 10, 0); // 10 mins for close
			bind.OpenTimeout = new TimeSpan (0, 10, 0); // 10 mins for open
			bind.ReceiveTimeout = new TimeSpan (0, 10, 0); // 10 mins for response to be received
			bind.SendTimeout = new TimeSpan (0, 10, 0); // 10 mins for send to complete
			DataSvcClient client = new DataSvcClient (bind, new EndpointAddress ("http://dataservice.example:81/syvilin/mobile/syvilin/svc/bin/DataSvc.svc"));
			return client;
		}

		/// <summary>
		/// Returns false when the connectivity service or an active network is unavailable, and
		/// true only if the active network reports connected.
		/// </summary>
		public static bool IsConnected() {
			bool connected = false;
			ConnectivityManager connectivityManager = (ConnectivityManager)
				Globals.getContext().GetSystemService(Context.ConnectivityService);
			if (connectivityManager != null)
			{
				NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
				if (activeNetworkInfo != null)
				{
					connected = activeNetworkInfo.IsConnected;
				}
			}
			return connected;
		}

		//This is used to make multiple calls to async.
		//Use below with mutex lock
		private static object locker=new object();
		public static bool WaitForCompletion(DataSvcClient service, ref bool completed){
			return DataSvcHelper.WaitForCompletion (service, ref completed,  false);
		}

		public static bool WaitForCompletion(DataSvcClient service, ref bool completed, bool lockFlag){
			// Holding locker for the whole wait lets only one caller wait at a time; others block
			// until it returns.
			lock (locker) {
				// Spins until completed is set to true elsewhere, reopening the client on each
				// pass; the result is always true.
				while (!completed) {
					try {
						// Matches the binding's ten-minute timeouts.
						service.InnerChannel.OperationTimeout = new TimeSpan (0, 10, 0);
						service.Open();
					} catch (Exception ex) {
						// another client has opened the inner channel.
					}
				}
				return true;
			}
		}

		public static void CloseClient(DataSvcClient svc) {
			svc.Close();
		}
	}
}
