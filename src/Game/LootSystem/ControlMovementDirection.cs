/*
 * A flags enum of movement axes, in which Both is the bitwise union of the two single-axis bits.
 */
using UnityEngine;


namespace Platformer.UI
{
	[System.Flags]
	public enum ControlMovementDirection
	{
		Horizontal  = (1 << 0),
		Vertical    = (1 << 1),
		
		Both        = Horizontal | Vertical,
	}
}//namespacr
