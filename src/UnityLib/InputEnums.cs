/*
 * Input enums: four directions, three orientations, and button up or down states.
 */
namespace UnityLib
{
	public enum Direction
	{
		LEFT,
		RIGHT,
		UP,
		DOWN
	}

	public enum Orientation
	{
		Horizontal,
		Vertical,
		HorizontalSlant
	}

	public enum ButtonState
	{
		ButtonUp,
		ButtonDown
	}
}
