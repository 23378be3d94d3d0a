// Stand-in for TextMesh Pro (TMPro): plain text components holding what they are given; no layout,
// so no link is ever hit. Written from the game's calls.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public struct TMP_LinkInfo
    {
        public string GetLinkID() { return ""; }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>No text is laid out here, so no link is under the point: always -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, UnityEngine.Vector3 position, UnityEngine.Camera camera) { return -1; }
    }
}
