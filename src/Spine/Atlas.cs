/*
 * Declares texture wrap modes and a loader interface for atlas page textures.
 */
using System;

namespace Spine {
	public enum TextureWrap {
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}

	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (Object texture);
	}
}
