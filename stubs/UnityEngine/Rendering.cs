// Stand-in for Unity's rendering, particles and audio source (Renderer and its kinds, Material, Shader, Sprite,
// Graphics, ParticleSystem, AudioSource, LayerMask, Rendering.SplashScreen): data holders, nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
    }

    public class Material : Object
    {
        public int renderQueue = 2000;

        public Material() { }

        public Material(Shader shader) { }

        // Nothing is drawn, so shader values go nowhere.
        public void SetTexture(string name, Texture value) { }
        public void SetVector(string name, Vector4 value) { }
    }

    public sealed class Sprite : Object
    {
        // Local bounds in world units; set by the host for art whose size matters.
        public Bounds bounds { get; set; }
    }

    public class Renderer : Component
    {
        Material sharedMaterialValue;

        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Material sharedMaterial
        {
            get
            {
                if (sharedMaterialValue == null)
                    sharedMaterialValue = new Material();
                return sharedMaterialValue;
            }
            set { sharedMaterialValue = value; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        // Seen by a camera: here, whenever it is shown at all.
        public bool isVisible { get { return gameObject.activeInHierarchy; } }

        // World-space box around what is drawn.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                    return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Quaternion rotation = transform.rotation;
                Vector3 center = local.center;
                if (flipX)
                    center.x = -center.x;
                Vector3 ax = rotation * new Vector3(local.size.x * scale.x, 0f, 0f);
                Vector3 ay = rotation * new Vector3(0f, local.size.y * scale.y, 0f);
                Vector3 az = rotation * new Vector3(0f, 0f, local.size.z * scale.z);
                Vector3 size = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.position + rotation * Vector3.Scale(center, scale), size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        // Seconds one Play lasts before the system reports stopped.
        public float duration = 1f;
        public bool playOnAwake = true;

        float stopTime = float.NegativeInfinity;
        bool wasActive;

        public bool isStopped { get { return Time.time >= stopTime; } }

        public void Play() { stopTime = Time.time + duration; }

        // Called by the engine when its object may have been shown or hidden: showing it plays it, as playOnAwake does.
        internal void Refresh()
        {
            bool active = gameObject.activeInHierarchy;
            if (active && !wasActive && playOnAwake)
                Play();
            wasActive = active;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public float pitch = 1f;

        public void Play()
        {
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        // Built-in layers keep Unity's numbers; each project layer the code names gets the next free user layer.
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                layer = 8 + layers.Count - 5;
                layers[layerName] = layer;
            }
            return layer;
        }
    }
}

namespace UnityEngine.Rendering
{
    // Unity's start-up splash; there is none here, so it has always finished.
    public class SplashScreen
    {
        public static bool isFinished { get { return true; } }
    }
}
