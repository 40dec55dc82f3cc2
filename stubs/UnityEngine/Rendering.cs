// Stand-in for Unity's rendering, which draws nothing: orthographic cameras that project points,
// renderers that are visible inside the main camera's view, materials holding colours and offsets,
// textures with real pixel arrays, sprites, render textures and lights.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Draws nothing. Cameras only project points as an orthographic view that ignores their
    /// rotation, renderers count as visible when their position falls in the main camera's view,
    /// and textures keep a pixel array that only their own read and write calls change.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;
        float mAspect = -1;

        /// <summary>The first active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.Components)
                {
                    Camera cam = c as Camera;
                    if (cam != null && !cam.mDestroyed && cam.isActiveAndEnabled && cam.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public float aspect
        {
            get { return mAspect > 0 ? mAspect : (float)pixelWidth / pixelHeight; }
            set { mAspect = value; }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(
                (p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f,
                (p.y - c.y) / (2 * orthographicSize) + 0.5f,
                p.z - c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>
        /// This draws nothing and leaves targetTexture as it is, whereas Unity renders the camera's
        /// view into it.
        /// </summary>
        public void Render() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mMaterials = new Material[0];

        public Material material
        {
            get { return materials[0]; }
            set { mMaterials = new[] { value }; }
        }

        public Material[] materials
        {
            get
            {
                if (mMaterials.Length == 0) mMaterials = new[] { new Material((Shader)null) };
                return mMaterials;
            }
            set { mMaterials = value; }
        }

        /// <summary>Inside the main camera's view.</summary>
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (cam == null || !enabled || !gameObject.activeInHierarchy) return false;
                // Only the object's position is tested, and only against the main camera, whereas
                // Unity counts any camera that sees any part of the renderer.
                Vector3 v = cam.WorldToViewportPoint(transform.position);
                return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Every name gives a new shader here, whereas Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
        public Texture mainTexture;

        public Material(Shader shader) { name = shader != null ? shader.name : "Default-Material"; }

        public void SetColor(string property, Color c) { mColors[property] = c; }

        public Color GetColor(string property)
        {
            Color c;
            return mColors.TryGetValue(property, out c) ? c : Color.white;
        }

        public void SetTextureOffset(string property, Vector2 offset) { mOffsets[property] = offset; }

        public Vector2 GetTextureOffset(string property)
        {
            Vector2 v;
            return mOffsets.TryGetValue(property, out v) ? v : Vector2.zero;
        }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        Color[] mPixels;
        public TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mPixels = new Color[width * height];
        }

        public Color[] GetPixels() { return (Color[])mPixels.Clone(); }
        public Color[] GetPixels(int mipLevel) { return GetPixels(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length)); }
        public void SetPixels(Color[] colors, int mipLevel) { SetPixels(colors); }

        Color Pixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return mPixels[y * width + x];
        }

        /// <summary>Filtered colour at normalised coordinates.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(Pixel(x0, y0), Pixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        /// <summary>Reads the screen, which is blank here: the area turns black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px < width && py < height) mPixels[py * width + px] = Color.black;
                }
            }
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture != null ? texture.name : string.Empty };
        }
    }

    public class Light : Behaviour
    {
        public bool alreadyLightmapped;
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Nothing to batch when nothing is drawn.</summary>
        public static void Combine(GameObject root) { }
    }
}
