// Engine stand-in (plain): TextMesh Pro text components store what is set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// These values run from 0 to 6 in this stub, while TextMesh Pro builds each alignment from
    /// combined horizontal and vertical flags, so casts to or from int give other numbers.
    /// </summary>
    public enum TextAlignmentOptions
    {
        Left,
        Center,
        Right,
        TopLeft,
        Top,
        TopRight,
        Midline,
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_Text : Graphic
    {
        public string text { get; set; }
        public TMP_FontAsset font { get; set; }
        public Material fontMaterial { get; set; }
        public TextAlignmentOptions alignment { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
