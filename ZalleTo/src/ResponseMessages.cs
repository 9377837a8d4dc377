/*
 * Four public static strings that give fixed status texts: unauthorized, failure, success and not
 * found.
 */
using System;

namespace ZalleTo
{
    public static class ResponseMessages
    {
        public static String Unathorized = "Unauthorized";
        public static String Failure = "Failure";
        public static String Success = "Success";
        public static String NotFound ="Not Found";

    }
}
