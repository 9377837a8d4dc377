/*
 * Defines the tag strings that mark geometry relations and shapes inside statement text, such as
 * the angle and triangle markers removed by the name lookups.
 */
using Solver.General;

namespace Solver
{
	internal class GeomSymbols
	{
		internal const string PERPTO = "<PERP>";

		internal const string PARTO = "<PAR>";

		internal const string SIMILAR = "<Z>SIM<z>";

		internal const string ANGLE = "<ANGLE>";

		internal const string TRIANGLE = "<TRIANGLE>";

		internal const string PARALLELOGRAM = "<PGRAM>";

		internal const string RECTANGLE = "<RECTANGLE>";

		internal const string SQUARE = "<SQUARE>";

		internal const string RHOMBUS = "<RHOMBUS>";

		internal const string TRAPEZOID = "<TRAPEZOID>";
	}
}
