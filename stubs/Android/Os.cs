// Stand-in for Android.OS and Android.Util (Mono.Android): the saved-state bundle and the debug
// log, written to standard error.
using System;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}
