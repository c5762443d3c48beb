// Stands in for Unity's Camera (orthographic; converts screen and world points around its position), Canvas (a
// screen-space-camera canvas is sized and scaled to its camera's screen), RenderMode and RectTransformUtility.
using UnityEngine.Host;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal float m_OrthographicSize = 5;
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public int cullingMask { get; set; } = -1;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        static bool Usable(Camera c) { return c.enabled && c.gameObject.activeInHierarchy && c.gameObject.m_InScene && !c.m_Destroyed; }
        // The first enabled camera tagged (or named) MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                foreach (var root in Engine.Roots)
                    foreach (var c in root.GetComponentsInChildren<Camera>())
                        if (Usable(c) && (c.tag == "MainCamera" || c.name == "MainCamera")) return c;
                return current;
            }
        }
        // Nothing renders here, so the camera "being rendered" is the first enabled one.
        public static Camera current
        {
            get
            {
                foreach (var root in Engine.Roots)
                    foreach (var c in root.GetComponentsInChildren<Camera>()) if (Usable(c)) return c;
                return null;
            }
        }

        float UnitsPerPixel { get { return 2 * m_OrthographicSize / pixelHeight; } }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward); }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        Camera m_WorldCamera;
        // A screen-space-camera canvas fills the screen in front of its camera: its rect is the screen
        // and its scale turns its pixels into world units (0.01 with the host's camera).
        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set
            {
                m_WorldCamera = value;
                var rt = transform as RectTransform;
                if (value == null || renderMode != RenderMode.ScreenSpaceCamera || rt == null) return;
                rt.sizeDelta = new Vector2(value.pixelWidth, value.pixelHeight);
                rt.localScale = Vector3.one * (2 * value.orthographicSize / value.pixelHeight);
                var c = value.transform.position;
                rt.position = new Vector3(c.x, c.y, rt.position.z);
            }
        }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 w = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            localPoint = rect.InverseTransformPoint(new Vector3(w.x, w.y, rect.position.z));
            return true;
        }
        // A null rect (an object without a RectTransform) contains nothing.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }
    }
}
