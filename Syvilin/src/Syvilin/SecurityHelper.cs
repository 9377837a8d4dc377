/*
 * Gets a hash of a value from the remote data service and compares values against a stored hash.
 * createHash makes a blocking round trip: it opens a client, starts the async call, and waits in
 * DataSvcHelper.WaitForCompletion until the completed handler stores the result and sets the flag.
 * isMatchingHash asks for a fresh hash and compares it to the given one as a string.
 */
using System;
using Android.Util;
using RefDataSvc;

namespace Syvilin
{
	public static class SecurityHelper
	{
		public static string createHash( String _value )
		{
			// If offline, on service error or on timeout, there is no hash and null is returned.
			String value = null;
            if (DataSvcHelper.IsConnected())
            {
                DataSvcClient svc = DataSvcHelper.CreateClient();
                bool completed = false;
                // The handler closes the client and keeps the result only when the call had no
                // error. It sets the flag last, with a volatile write, so the waiting thread sees
                // the result first.
                EventHandler<createHashCompletedEventArgs> completedHandler = delegate (object sender, createHashCompletedEventArgs e) {
                    DataSvcHelper.CloseClient(svc);
                    if (e.Error == null)
                    {
                        value = e.Result;
                    }
                    else
                    {
                        Globals.logException("createHash", e.Error);
                    }
                    System.Threading.Volatile.Write(ref completed, true);
                };
                svc.createHashCompleted += completedHandler;
                svc.createHashAsync(_value);
                // The bool result is ignored; after a timeout, value is still null.
                DataSvcHelper.WaitForCompletion(svc, ref completed);
                // Unsubscribing keeps the handler from running against this call after the method
                // has returned.
                svc.createHashCompleted -= completedHandler;
            }
			return value;
		}

		public static bool isMatchingHash( String _value, String _hash )
		{
			// Needs the service too; when offline no value matches.
			return createHash(_value) == _hash;
		}
	}
}
