/*
 * Holds an angle as three points with label, name and measure strings, and sorts angles by their
 * label text.
 */
using System;
using System.Xml.Serialization;

namespace Solver
{
	public class Angle : IComparable
	{
		public string label { get; set; }

		public Point point1 { get; set; }

		public Point point2 { get; set; }

		public Point point3 { get; set; }

		public string name { get; set; }

		public string measure { get; set; }

		/// <summary>
		/// A null argument returns 1, so null sorts before every angle; any object that is not an
		/// Angle raises ArgumentException.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				return 1;
			}
			Angle angle = obj as Angle;
			if (angle != null)
			{
				return this.label.CompareTo(angle.label);
			}
			throw new ArgumentException("Object is not an angle");
		}
	}
}
