// Stand-in for TMPro's TMP_Text (text, font and size as state; preferred width estimated from them): written from the callers in src/.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Average glyph advance as a share of the font size, used for the width estimate.
        private const float averageAdvance = 0.5f;

        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public TMP_FontAsset font { get; set; }

        public float fontSize { get; set; } = 36f;

        public float preferredWidth
        {
            get { return LongestVisibleLine(_text) * fontSize * averageAdvance; }
        }

        // Counts the characters of the longest line, leaving out rich text tags such as <color=#0000>.
        private static int LongestVisibleLine(string value)
        {
            int longest = 0;
            int current = 0;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                int tagEnd = c == '<' ? value.IndexOf('>', i) : -1;
                if (tagEnd > i)
                {
                    i = tagEnd;
                }
                else if (c == '\n')
                {
                    current = 0;
                }
                else
                {
                    current++;
                    if (current > longest)
                    {
                        longest = current;
                    }
                }
            }
            return longest;
        }
    }
}
