/*
 * Pairs two ConstraintCoord ranges into a serializable rectangle, one for x and one for y.
 */
using System;

[Serializable]
public struct ConstraintCoord2D
{
	public ConstraintCoord xAxis;
	public ConstraintCoord yAxis;

	public ConstraintCoord2D(float minX, float maxX, float minY, float maxY)
	{
		xAxis = new ConstraintCoord(minX, maxX);
		yAxis = new ConstraintCoord(minY, maxY);
	}
}
