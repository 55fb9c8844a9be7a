// Stand-in for UnityEngine.TextGenerator: lays text out in rough glyph boxes (no font rasterizing):
// each character is a quad of 4 vertices (upper left, upper right, lower right, lower left), advancing
// by an estimated width from the font size, lines stacked by the line height and placed by the anchor.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class TextGenerator
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();
        private int m_LineCount;
        private Rect m_Extents;
        private bool m_Valid;
        private string m_LastText;
        private TextGenerationSettings m_LastSettings;

        public TextGenerator()
        {
        }

        /// <summary>
        /// initialCapacity is ignored here; Unity sizes its buffers by it.
        /// </summary>
        public TextGenerator(int initialCapacity)
        {
        }

        public IList<UIVertex> verts => m_Verts;
        public int vertexCount => m_Verts.Count;
        public int characterCount => m_Verts.Count / 4;
        /// <summary>
        /// Equal to characterCount here since no line is ever cut off; Unity leaves out characters
        /// that Truncate drops.
        /// </summary>
        public int characterCountVisible => characterCount;
        public int lineCount => m_LineCount;
        public Rect rectExtents => m_Extents;
        /// <summary>
        /// The requested fontSize here, before scaleFactor, as best fit never runs; Unity reports
        /// the size best fit chose.
        /// </summary>
        public int fontSizeUsedForBestFit => m_LastSettings.fontSize;

        public void Invalidate()
        {
            m_Valid = false;
        }

        /// <summary>
        /// context is ignored and nothing is logged here; Unity logs generation errors against that
        /// object.
        /// </summary>
        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context) => Populate(str, settings);

        public bool Populate(string str, TextGenerationSettings settings)
        {
            if (m_Valid && str == m_LastText && settings.Equals(m_LastSettings)) return true;
            m_LastText = str;
            m_LastSettings = settings;
            m_Valid = true;
            Layout(str ?? "", settings);
            // Always true here; Unity's result tells whether generation succeeded.
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float widest = 0f;
            foreach (string line in SplitLines(str ?? "", settings, float.PositiveInfinity))
            {
                widest = Math.Max(widest, LineWidth(line, settings.fontSize, settings.fontStyle));
            }
            return widest;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            float width = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f
                ? settings.generationExtents.x : float.PositiveInfinity;
            int lines = SplitLines(str ?? "", settings, width).Count;
            return lines * LineHeight(settings);
        }

        // ---- rough metrics --------------------------------------------------------------------

        internal static float CharWidth(char c, int fontSize, FontStyle style)
        {
            float em;
            if (c == ' ') em = 0.28f;
            else if (c == '\t') em = 1.12f;
            else if ("iljI.,:;'|!`".IndexOf(c) >= 0) em = 0.28f;
            else if ("mwMW@".IndexOf(c) >= 0) em = 0.85f;
            else if (char.IsUpper(c) || char.IsDigit(c)) em = 0.62f;
            else if (c > 0x2E80) em = 1f;
            else em = 0.52f;
            if (style == FontStyle.Bold || style == FontStyle.BoldAndItalic) em *= 1.08f;
            return em * Math.Max(1, fontSize);
        }

        internal static float LineWidth(string line, int fontSize, FontStyle style)
        {
            float w = 0f;
            foreach (char c in line) w += CharWidth(c, fontSize, style);
            return w;
        }

        private static float LineHeight(TextGenerationSettings settings)
        {
            float spacing = settings.lineSpacing != 0f ? settings.lineSpacing : 1f;
            return Math.Max(1, settings.fontSize) * 1.15f * spacing;
        }

        // Splits on newlines, and word-wraps lines longer than maxWidth.
        private static List<string> SplitLines(string str, TextGenerationSettings settings, float maxWidth)
        {
            List<string> lines = new List<string>();
            foreach (string raw in str.Replace("\r\n", "\n").Split('\n'))
            {
                if (float.IsInfinity(maxWidth) || LineWidth(raw, settings.fontSize, settings.fontStyle) <= maxWidth)
                {
                    lines.Add(raw);
                    continue;
                }
                string current = "";
                foreach (string word in raw.Split(' '))
                {
                    string candidate = current.Length == 0 ? word : current + " " + word;
                    if (current.Length > 0 && LineWidth(candidate, settings.fontSize, settings.fontStyle) > maxWidth)
                    {
                        lines.Add(current);
                        current = word;
                    }
                    else
                    {
                        current = candidate;
                    }
                }
                lines.Add(current);
            }
            return lines;
        }

        /// <summary>
        /// verticalOverflow, resizeTextForBestFit, richText and alignByGeometry are unused here:
        /// lines past the box are kept, the size never shrinks to fit and tags are laid out as
        /// plain characters, where Unity truncates, fits and hides the tags.
        /// </summary>
        private void Layout(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            int fontSize = (int)Math.Round(Math.Max(1, settings.fontSize) * scale);
            TextGenerationSettings scaled = settings;
            scaled.fontSize = fontSize;
            float lineHeight = LineHeight(scaled);

            Vector2 ext = settings.generationExtents * scale;
            Rect box = new Rect(-settings.pivot.x * ext.x, -settings.pivot.y * ext.y, ext.x, ext.y);

            // Lines keep every character (a wrap point's space stays at the line end) so that there are
            // four vertices for each character of the string.
            float maxWidth = settings.horizontalOverflow == HorizontalWrapMode.Wrap && ext.x > 0f ? ext.x : float.PositiveInfinity;
            List<string> lines = new List<string>();
            string normalized = str.Replace("\r\n", "\n ");
            string cur = "";
            for (int i = 0; i < normalized.Length; i++)
            {
                char c = normalized[i];
                cur += c;
                if (c == '\n')
                {
                    lines.Add(cur);
                    cur = "";
                }
                else if (c == ' ' && !float.IsInfinity(maxWidth))
                {
                    int next = normalized.IndexOfAny(new[] { ' ', '\n' }, i + 1);
                    string word = next < 0 ? normalized.Substring(i + 1) : normalized.Substring(i + 1, next - i - 1);
                    if (LineWidth(cur + word, fontSize, settings.fontStyle) > maxWidth && cur.Trim().Length > 0)
                    {
                        lines.Add(cur);
                        cur = "";
                    }
                }
            }
            lines.Add(cur);
            m_LineCount = lines.Count;

            float blockHeight = lines.Count * lineHeight;
            int anchor = (int)settings.textAnchor;
            int column = anchor % 3; // 0 left, 1 center, 2 right
            int row = anchor / 3;    // 0 upper, 1 middle, 2 lower
            float top;
            if (row == 0) top = box.yMax;
            else if (row == 1) top = box.center.y + blockHeight / 2f;
            else top = box.yMin + blockHeight;

            float minX = float.MaxValue, maxX = float.MinValue;
            Color32 color = settings.color;
            for (int l = 0; l < lines.Count; l++)
            {
                string line = lines[l];
                string visible = line.TrimEnd('\n', ' ');
                float width = LineWidth(visible, fontSize, settings.fontStyle);
                float x;
                if (column == 0) x = box.xMin;
                else if (column == 1) x = box.center.x - width / 2f;
                else x = box.xMax - width;
                float yTop = top - l * lineHeight;
                // Every quad is fontSize tall here; Unity's follow each glyph's shape.
                float yBottom = yTop - fontSize;
                foreach (char c in line)
                {
                    float w = c == '\n' ? 0f : CharWidth(c, fontSize, settings.fontStyle);
                    AddQuad(x, yTop, x + w, yBottom, color);
                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x + w);
                    x += w;
                }
            }
            if (m_Verts.Count == 0)
            {
                m_Extents = new Rect(box.center.x, box.center.y, 0f, 0f);
            }
            else
            {
                m_Extents = Rect.MinMaxRect(minX, top - blockHeight, maxX, top);
            }
        }

        /// <summary>
        /// uv0 spans the whole 0..1 square for each character here; Unity's point at the glyph in
        /// the font texture.
        /// </summary>
        private void AddQuad(float left, float top, float right, float bottom, Color32 color)
        {
            UIVertex v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(left, top, 0f); v.uv0 = new Vector2(0f, 1f); m_Verts.Add(v);
            v.position = new Vector3(right, top, 0f); v.uv0 = new Vector2(1f, 1f); m_Verts.Add(v);
            v.position = new Vector3(right, bottom, 0f); v.uv0 = new Vector2(1f, 0f); m_Verts.Add(v);
            v.position = new Vector3(left, bottom, 0f); v.uv0 = new Vector2(0f, 0f); m_Verts.Add(v);
        }
    }
}
