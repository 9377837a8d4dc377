/*
 * Holds a fixed-size grid of floats as a list of row lists, with every cell starting at zero.
 */
using System;
using System.Collections;

namespace Solver
{
	internal class Matrix
	{
		/// <summary>
		/// Set once by the constructor; nothing in this class changes them later.
		/// </summary>
		public int rowCount;
		public int colCount;
		public ArrayList rows = new ArrayList();

		public Matrix(int i, int j)
		{
			this.rowCount = i;
			this.colCount = j;
			for (int row = 1; row <= i; row++)
			{
				ArrayList list = new ArrayList();
				list.Clear();
				for (int col = 1; col <= j; col++)
				{
					list.Add(Convert.ToSingle((double) 0.0));
				}
				this.rows.Add(list);
			}
		}

		public float get_element(int r, int c)
		{
			return Convert.ToSingle(((ArrayList) this.rows[r])[c]);
		}

		/// <summary>
		/// Stores the value boxed in the row list; get_element converts it back to a float.
		/// </summary>
		public void set_element(int r, int c, float Value)
		{
			((ArrayList) this.rows[r])[c] = Value;
		}
	}
}
