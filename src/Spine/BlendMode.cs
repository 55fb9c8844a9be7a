/*
 * Lists four blend modes; normal is zero, so it is the default value.
 */
namespace Spine {
	public enum BlendMode {
		normal, additive, multiply, screen
	}
}
