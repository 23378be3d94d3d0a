// Stand-in for UnityEngine.UI (uGUI widgets): plain components that hold what they are given.
// Written from the game's calls.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }
}
