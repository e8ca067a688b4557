/*
 * The three rotation modes: Tangent, Chain and ChainScale.
 */
namespace Spine {
	public enum RotateMode {
		Tangent, Chain, ChainScale
	}
}
