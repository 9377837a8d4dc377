/*
 * Holds an arc as its start and end points and its shape, with label, name and measure strings,
 * and sorts arcs by label.
 */
using System;
using System.Xml.Serialization;

namespace Solver
{
	public class Arc : IComparable
	{
		public string label { get; set; }

		public Point startpoint { get; set; }

		public Point endpoint { get; set; }

		public string name { get; set; }

		public string measure { get; set; }

		public Shape shape { get; set; }

		/// <summary>
		/// A null argument returns 1, so null sorts first; any object that is not an Arc raises
		/// ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			Arc arc = obj as Arc;
			if (arc != null)
			{
				return this.label.CompareTo(arc.label);
			}
			throw new ArgumentException("Object is not an arc");
		}
	}
}
