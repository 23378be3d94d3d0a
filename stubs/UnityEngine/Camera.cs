// Stand-in for UnityEngine.Camera, Ray and Screen: a camera holds its settings and renders nothing;
// ScreenPointToRay uses plain pinhole (or orthographic) maths; the screen has a fixed size.
// Written from the game's calls.
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
    }

    public class Camera : Behaviour
    {
        float? fixedAspect;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of the target (texture or screen), unless set.</summary>
        public float aspect
        {
            get
            {
                if (fixedAspect.HasValue) return fixedAspect.Value;
                if (targetTexture != null && targetTexture.height > 0) return (float)targetTexture.width / targetTexture.height;
                return (float)Screen.width / Screen.height;
            }
            set { fixedAspect = value; }
        }

        public void Render() { }

        /// <summary>A ray from the near plane through a pixel of the screen (bottom-left is 0,0).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float pixelWidth = targetTexture != null ? targetTexture.width : Screen.width;
            float pixelHeight = targetTexture != null ? targetTexture.height : Screen.height;
            float x = pixelWidth > 0 ? position.x / pixelWidth * 2f - 1f : 0f;
            float y = pixelHeight > 0 ? position.y / pixelHeight * 2f - 1f : 0f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 origin = t.position + t.right * (x * orthographicSize * aspect) + t.up * (y * orthographicSize) + t.forward * nearClipPlane;
                return new Ray(origin, t.forward);
            }
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 direction = (t.forward + t.right * (x * halfHeight * aspect) + t.up * (y * halfHeight)).normalized;
            return new Ray(t.position + direction * (nearClipPlane / Vector3.Dot(direction, t.forward)), direction);
        }
    }
}
