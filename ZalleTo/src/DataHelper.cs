/*
 * Defines the sentinel values that stand for "no value" in each basic type, plus IsNull overloads
 * that test against them, so zero numbers, null or empty strings and early dates all count as
 * unset.
 */
using System;

namespace ZalleTo
{
    public static class DataHelper
    {
        /// <summary>
        /// These are mutable statics, not constants, so reassigning one changes what the matching
        /// IsNull overload reports.
        /// </summary>
        public static bool BooleanNull = false;
        public static DateTime DateTimeNull = new DateTime(1, 1, 1, 0, 0, 0);
        public static DateTime DateTimeUnixTimestamp = new DateTime(1970, 1, 1, 0, 0, 0);
        public static decimal DecimalNull = 0;
        public static double DoubleNull = 0.0;
        public static short Int16Null = 0;
        public static int Int32Null = 0;
        public static long Int64Null = 0;
        public static String StringNull = "";

        /// <summary>
        /// Any date on or before the Unix epoch counts as null, so DateTimeNull (year 1) and the
        /// epoch itself both return true.
        /// </summary>
        public static bool IsNull(DateTime dateTime)
        {
            return dateTime <= DateTimeUnixTimestamp;
        }

        public static bool IsNull(decimal val)
        {
            return val == DecimalNull;
        }

        public static bool IsNull(double val)
        {
            return val == DoubleNull;
        }

        public static bool IsNull(short val)
        {
            return val == Int16Null;
        }

        public static bool IsNull(int val)
        {
            return val == Int32Null;
        }

        public static bool IsNull(long val)
        {
            return val == Int64Null;
        }

        public static bool IsNull(string val)
        {
            return String.IsNullOrEmpty(val);
        }
    }
}
