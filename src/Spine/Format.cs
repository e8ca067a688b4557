/*
 * Texture pixel formats, from single-channel alpha to 8-bit-per-channel RGBA.
 */
namespace Spine {
	public enum Format {
		Alpha, Intensity, LuminanceAlpha, RGB565, RGBA4444, RGB888, RGBA8888
	}
}
