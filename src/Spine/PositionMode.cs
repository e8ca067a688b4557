/*
 * Whether a position is given as a fixed value or as a percentage.
 */
namespace Spine {
	public enum PositionMode {
		Fixed, Percent
	}
}
