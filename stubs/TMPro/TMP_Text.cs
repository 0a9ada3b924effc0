// Stand-in for the TextMesh Pro text renderer: text components keeping their text and colour, with
// the links of <link="id">...</link> tags. Nothing is drawn: the visible characters (tags
// stripped) are taken as laid evenly across the rect's width on one line to find what a point hits.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        private static readonly Regex _tag = new Regex("<[^<>]*>");

        private string _text = string.Empty;
        private TMP_TextInfo _textInfo;

        public virtual string text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                _textInfo = null;
            }
        }

        public TMP_TextInfo textInfo
        {
            get { return _textInfo ?? (_textInfo = Parse(_text)); }
        }

        // Strips the tags, noting where each link's visible characters begin and end.
        private static TMP_TextInfo Parse(string source)
        {
            var info = new TMP_TextInfo();
            var visible = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            TMP_LinkInfo open = default;
            bool inLink = false;
            int at = 0;
            foreach (Match tag in _tag.Matches(source))
            {
                visible.Append(source, at, tag.Index - at);
                at = tag.Index + tag.Length;
                string body = tag.Value.Substring(1, tag.Length - 2).Trim();
                if (body.StartsWith("link", System.StringComparison.OrdinalIgnoreCase) && body.Length > 4
                    && (body[4] == '=' || body[4] == ' '))
                {
                    open = new TMP_LinkInfo();
                    open.LinkId = body.Substring(body.IndexOf('=') + 1).Trim().Trim('"', '\'');
                    open.FirstCharacter = visible.Length;
                    inLink = true;
                }
                else if (inLink && body.Equals("/link", System.StringComparison.OrdinalIgnoreCase))
                {
                    open.Length = visible.Length - open.FirstCharacter;
                    open.LinkText = visible.ToString(open.FirstCharacter, open.Length);
                    links.Add(open);
                    inLink = false;
                }
            }

            visible.Append(source, at, source.Length - at);
            info.CharacterCount = visible.Length;
            info.linkInfo = links.ToArray();
            return info;
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        internal int CharacterCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        internal int FirstCharacter;
        internal int Length;
        internal string LinkId;
        internal string LinkText;

        public string GetLinkID()
        {
            return LinkId ?? string.Empty;
        }

        public string GetLinkText()
        {
            return LinkText ?? string.Empty;
        }
    }

    public static class TMP_TextUtilities
    {
        // The rect's world position is its centre and sizeDelta times its world scale its size;
        // with no camera both are in screen pixels, with one the point is taken into the world.
        public static bool IsIntersectingRectTransform(RectTransform rectTransform, Vector3 position, Camera camera)
        {
            float across;
            return Hit(rectTransform, position, camera, out across);
        }

        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            float across;
            TMP_TextInfo info = text.textInfo;
            if (info.CharacterCount == 0 || !Hit(text.rectTransform, position, camera, out across))
            {
                return -1;
            }

            int index = (int)(across * info.CharacterCount);
            index = System.Math.Min(info.CharacterCount - 1, System.Math.Max(0, index));
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (index >= link.FirstCharacter
                    && index < link.FirstCharacter + link.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        // Whether the point is in the rect, and how far across it (0 at the left edge, 1 at the right).
        private static bool Hit(RectTransform rect, Vector3 position, Camera camera, out float across)
        {
            if (camera != null)
            {
                position = camera.ScreenToWorldPoint(position);
            }

            Vector3 centre = rect.position;
            Vector3 scale = rect.lossyScale;
            var size = new Vector2(rect.sizeDelta.x * scale.x, rect.sizeDelta.y * scale.y);
            float width = System.Math.Abs(size.x);
            across = width > 0f ? (position.x - centre.x) / width + 0.5f : 0f;
            return System.Math.Abs(position.x - centre.x) <= width / 2
                && System.Math.Abs(position.y - centre.y) <= System.Math.Abs(size.y) / 2;
        }
    }
}
