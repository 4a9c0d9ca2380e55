// Stand-in for Unity's Camera, Screen, Canvas and DepthTextureMode. The camera projects orthographically
// from its transform; nothing is drawn.
using System;

namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public static class Screen
    {
        // Set by the host; a portrait phone by default.
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;

        Rect viewport = new Rect(0f, 0f, 1f, 1f);

        // The camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled)
                        continue;
                    if (c.CompareTag("MainCamera"))
                        return c;
                    // This fallback differs from Unity's Camera.main, which gives null when no
                    // enabled camera has the MainCamera tag.
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        // Normalized viewport rect, kept inside 0..1 as in Unity.
        public Rect rect
        {
            get { return viewport; }
            set
            {
                float x0 = Mathf.Clamp01(value.x), y0 = Mathf.Clamp01(value.y);
                float x1 = Mathf.Clamp01(value.x + value.width), y1 = Mathf.Clamp01(value.y + value.height);
                viewport = new Rect(x0, y0, Math.Max(0f, x1 - x0), Math.Max(0f, y1 - y0));
            }
        }

        int targetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int targetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public Rect pixelRect
        {
            get { return new Rect(viewport.x * targetWidth, viewport.y * targetHeight, viewport.width * targetWidth, viewport.height * targetHeight); }
            set { rect = new Rect(value.x / targetWidth, value.y / targetHeight, value.width / targetWidth, value.height / targetHeight); }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// Draws nothing, to the screen or to the target texture; in Unity this renders the
        /// camera's view once.
        /// </summary>
        public void Render()
        {
        }

        // Viewport (0..1 across the view, z = distance along the view) to world.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }
    }
}
