using System;
using System.Collections;

namespace Solver
{
	public class MyHashTable : Hashtable
	{
		/// <summary>
		/// Returns the first key whose value converts to v, or "" when none does. The order follows
		/// the hashtable's enumeration.
		/// </summary>
		public string getKeyForVal(float v)
		{
			string result;
			foreach (string text in this.Keys)
			{
				if (Convert.ToSingle(this[text]) == v)
				{
					result = text;
					return result;
				}
			}
			result = "";
			return result;
		}

		public string getKeyForVal(string v)
		{
			string result;
			foreach (string text in this.Keys)
			{
				if (Convert.ToString(this[text]) == v)
				{
					result = text;
					return result;
				}
			}
			result = "";
			return result;
		}

		public string getRandomKey()
		{
			// Next takes an exclusive upper bound, so num falls within 0..Count-1. An empty table
			// returns "".
			int num = new Random().Next(0, this.Keys.Count);
			int num2 = 0;
			string result;
			foreach (string text in this.Keys)
			{
				if (num == num2)
				{
					result = text;
					return result;
				}
				num2++;
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Keys are ordered by value. Equal values are matched after rounding to 5 places and
		/// handled once.
		/// </summary>
		public ArrayList sortValues(bool highToLow)
		{
			ArrayList arrayList = new ArrayList();
			ArrayList arrayList2 = new ArrayList();
			float num = float.NaN;
			foreach (string key in this.Keys)
			{
				float num2 = Convert.ToSingle(this[key]);
				arrayList.Add(num2);
			}
			arrayList.Sort();
			if (highToLow)
			{
				arrayList.Reverse();
			}
			foreach (object obj in arrayList)
			{
				float num3 = Convert.ToSingle(obj);
				if (num3 != num)
				{
					foreach (string value in this.Keys)
					{
						if (Math.Round((double)Convert.ToSingle(this[value]), 5) == Math.Round((double)num3, 5))
						{
							arrayList2.Add(value);
							num = num3;
						}
					}
				}
			}
			return arrayList2;
		}

		public ArrayList sortValues()
		{
			return this.sortValues(false);
		}
	}
}
