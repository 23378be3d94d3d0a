// Stand-in for Unity's art types (Sprite, FontStyle): plain, holding what they are given.
// Written from the game's calls.
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Sprite : Object { }
}
