/*
 * Extends Hashtable with reverse lookup, a random key pick and a list of keys ordered by their
 * numeric values. Values are read through Convert.ToSingle or Convert.ToString. Sorting and the
 * float lookup therefore need values that convert to numbers.
 */
using System;
using System.Collections;

namespace Solver
{
	public class MyHashTable : Hashtable
	{
		/// <summary>
		/// Returns the first key, in the table's own order, whose value converts to exactly v, or
		/// "" when none does.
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
			// Next takes an exclusive upper bound, so target falls within 0..Count-1. An empty table
			// returns "".
			int target = new Random().Next(0, this.Keys.Count);
			int index = 0;
			string result;
			foreach (string key in this.Keys)
			{
				if (target == index)
				{
					result = key;
					return result;
				}
				index++;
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
			ArrayList values = new ArrayList();
			ArrayList sortedKeys = new ArrayList();
			// NaN never equals any value, so the first sorted value always starts a group.
			float lastValue = float.NaN;
			foreach (string key in this.Keys)
			{
				float keyValue = Convert.ToSingle(this[key]);
				values.Add(keyValue);
			}
			values.Sort();
			if (highToLow)
			{
				values.Reverse();
			}
			foreach (object item in values)
			{
				float current = Convert.ToSingle(item);
				// With a=2, b=1 and c=1, ascending order gives b and c in table order, then a. The
				// second 1 is skipped because lastValue is already 1.
				if (current != lastValue)
				{
					foreach (string value in this.Keys)
					{
						if (Math.Round(Convert.ToSingle(this[value]), 5) == Math.Round(current, 5))
						{
							sortedKeys.Add(value);
							lastValue = current;
						}
					}
				}
			}
			return sortedKeys;
		}

		public ArrayList sortValues()
		{
			return this.sortValues(false);
		}
	}
}
