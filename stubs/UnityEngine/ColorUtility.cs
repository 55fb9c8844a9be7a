// Stand-in for UnityEngine.ColorUtility: HTML color strings to and from Color.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly (string name, Color32 color)[] sNames =
        {
            ("red", new Color32(255, 0, 0, 255)), ("cyan", new Color32(0, 255, 255, 255)),
            ("blue", new Color32(0, 0, 255, 255)), ("darkblue", new Color32(0, 0, 160, 255)),
            ("lightblue", new Color32(173, 216, 230, 255)), ("purple", new Color32(128, 0, 128, 255)),
            ("yellow", new Color32(255, 255, 0, 255)), ("lime", new Color32(0, 255, 0, 255)),
            ("fuchsia", new Color32(255, 0, 255, 255)), ("white", new Color32(255, 255, 255, 255)),
            ("silver", new Color32(192, 192, 192, 255)), ("grey", new Color32(128, 128, 128, 255)),
            ("gray", new Color32(128, 128, 128, 255)), ("black", new Color32(0, 0, 0, 255)),
            ("orange", new Color32(255, 165, 0, 255)), ("brown", new Color32(165, 42, 42, 255)),
            ("maroon", new Color32(128, 0, 0, 255)), ("green", new Color32(0, 128, 0, 255)),
            ("olive", new Color32(128, 128, 0, 255)), ("navy", new Color32(0, 0, 128, 255)),
            ("teal", new Color32(0, 128, 128, 255)), ("aqua", new Color32(0, 255, 255, 255)),
            ("magenta", new Color32(255, 0, 255, 255)),
        };

        // Accepts #RGB, #RRGGBB, #RGBA, #RRGGBBAA and the common color names.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString.Trim();
            if (s[0] != '#')
            {
                foreach (var entry in sNames)
                {
                    if (string.Equals(entry.name, s, StringComparison.OrdinalIgnoreCase))
                    {
                        color = entry.color;
                        return true;
                    }
                }
                return false;
            }
            string hex = s.Substring(1);
            foreach (char ch in hex)
            {
                if (!Uri.IsHexDigit(ch)) return false;
            }
            byte r, g, b, a = 255;
            switch (hex.Length)
            {
                case 3:
                case 4:
                    r = (byte)(Convert.ToByte(hex.Substring(0, 1), 16) * 17);
                    g = (byte)(Convert.ToByte(hex.Substring(1, 1), 16) * 17);
                    b = (byte)(Convert.ToByte(hex.Substring(2, 1), 16) * 17);
                    if (hex.Length == 4) a = (byte)(Convert.ToByte(hex.Substring(3, 1), 16) * 17);
                    break;
                case 6:
                case 8:
                    r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    if (hex.Length == 8) a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    break;
                default:
                    return false;
            }
            color = new Color32(r, g, b, a);
            return true;
        }

        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        }
    }
}
