using System;

namespace Solver;

internal class Coordinates
{
	public int x1;

	public int x2;

	public int y1;

	public int y2;

	public float center_x;

	public float center_y;

	public int topF = -1;

	public int botF = -1;

	public int exponentId = -1;

	/// <summary>
	/// The result is the smallest box holding both boxes, and this instance is widened to the same
	/// box, so the call also changes the receiver.
	/// </summary>
	public Coordinates merge(Coordinates c)
	{
		Coordinates coordinates = new Coordinates();
		if (c.x1 < x1)
		{
			coordinates.x1 = c.x1;
		}
		else
		{
			coordinates.x1 = x1;
		}
		if (c.x2 > x2)
		{
			coordinates.x2 = c.x2;
		}
		else
		{
			coordinates.x2 = x2;
		}
		if (c.y1 < y1)
		{
			coordinates.y1 = c.y1;
		}
		else
		{
			coordinates.y1 = y1;
		}
		if (c.y2 > y2)
		{
			coordinates.y2 = c.y2;
		}
		else
		{
			coordinates.y2 = y2;
		}
		// w and h are integer properties of the merged box, so w / 2 and h / 2 are truncated. The
		// centre is the integer half-size plus the corner, e.g. x1=2, x2=7 gives 5 / 2 + 2 = 4.
		coordinates.center_y = Convert.ToSingle(coordinates.h / 2 + coordinates.y1);
		coordinates.center_x = Convert.ToSingle(coordinates.w / 2 + coordinates.x1);
		x1 = coordinates.x1;
		x2 = coordinates.x2;
		y1 = coordinates.y1;
		y2 = coordinates.y2;
		return coordinates;
	}

	public int w => Math.Abs(x2 - x1);

	public int h => Math.Abs(y2 - y1);
}
