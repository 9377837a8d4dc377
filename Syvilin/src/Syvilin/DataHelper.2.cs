/*
 * Holds one zero or empty default per data type in public static fields that any code may
 * reassign.
 */
using System;
using System.Json;
using Syvilin;

namespace Syvilin
{
	static class DataHelper
	{
		public static string StringNull = "";
		public static int Int32Null = 0;
		public static long Int64Null = 0;
		public static short Int16Null = 0;
		public static bool BooleanNull = false;
		/// <summary>
		/// Zero ticks, equal to DateTime.MinValue.
		/// </summary>
		public static DateTime DateTimeNull = new DateTime(0);
	}
}
