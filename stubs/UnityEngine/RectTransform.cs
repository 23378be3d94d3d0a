// Stand-in for UnityEngine.RectTransform, RectTransformUtility, Canvas and CanvasGroup: plain values.
// anchoredPosition is the local position's x and y, so moving a rect moves its transform; the rect is
// sizeDelta around a centre pivot, and offsetMin/offsetMax are its corners (anchors are not modelled).
// Written from the game's calls.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { SetCorners(value, offsetMax); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { SetCorners(offsetMin, value); }
        }

        void SetCorners(Vector2 min, Vector2 max)
        {
            sizeDelta = max - min;
            anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point taken as a point on the rect's plane, in the rect's local space; the camera is not used.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
