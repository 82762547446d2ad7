/*
 * Names four directions in clockwise order, starting from UP.
 */
namespace CommonEnum
{
	public enum DIR { UP, RIGHT, DOWN, LEFT }
}
