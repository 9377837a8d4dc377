/*
 * Public static placeholder values stand for database NULL, one per type: false, zero, an empty
 * string, and a DateTime parsed from the year-one text shown.
 */
using System;
using Android.Util;

namespace Syvilin {
    public class DataHelper {
	    #region Constants for DataBase NULL values
	    public static Boolean BooleanNull = false;
	    public static DateTime DateTimeNull = Convert.ToDateTime("1/1/0001 12:00:00 AM");
	    public static decimal DecimalNull = 0;
	    public static double DoubleNull = 0;
	    public static Int16 Int16Null = 0;
	    public static Int32 Int32Null = 0;
	    public static Int64 Int64Null = 0;
	    public static string StringNull = "";

	    #endregion
    }
}
