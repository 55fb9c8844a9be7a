// Stand-in for UnityEngine.Font: a font asset (name and size only; no glyphs are rasterized).
using System;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; set; } = 16;
        public bool dynamic => true;
        /// <summary>
        /// Computed here as fontSize × 1.15, rounded (size 16 gives 18); Unity reads the line
        /// height from the font's own data.
        /// </summary>
        public int lineHeight => (int)Math.Round(fontSize * 1.15f);
        public string[] fontNames { get; set; } = new string[0];
        public Material material { get; set; }

        public static event Action<Font> textureRebuilt;

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            Font f = new Font(fontname);
            f.fontSize = size;
            f.fontNames = new[] { fontname };
            return f;
        }

        public static string[] GetOSInstalledFontNames() => new[] { "Arial" };

        public bool HasCharacter(char c) => true;

        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        internal static void RaiseRebuilt(Font f) => textureRebuilt?.Invoke(f);
    }
}
