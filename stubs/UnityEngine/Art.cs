// Stand-in for Unity's art, sound and animation types (all blank placeholders), the camera,
// TextMesh, Canvas and the legacy GUI/GUIText.

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public class Texture : Object
    {
        protected int w, h;

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        public FilterMode filterMode { get; set; }
    }

    /// <summary>Keeps its size and the bytes it was given; images are not decoded.</summary>
    public sealed class Texture2D : Texture
    {
        byte[] data;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
        }

        public bool LoadImage(byte[] data)
        {
            this.data = data;
            // Always returns true and leaves width and height as they were; Unity returns false
            // for data it cannot decode and resizes the texture to the image.
            return true;
        }

        public byte[] EncodeToJPG()
        {
            return data ?? new byte[0];
        }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // All arguments are ignored and the sprite refers to no texture, unlike Unity.
            return new Sprite { name = string.Empty };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot);
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
        }
    }

    public class Renderer : Component
    {
        Material mat;

        public bool enabled { get; set; } = true;

        public Material material
        {
            get { return mat ??= new Material(); }
            set { mat = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class TextMesh : Component
    {
        string value;

        public string text
        {
            get { return value; }
            set
            {
                this.value = value;
                Engine.Show(this, value);
            }
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The first camera on an active object; one is created when there is none.</summary>
        public static Camera main
        {
            get
            {
                return Object.FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>();
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public void Play()
        {
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }

    public sealed class Animation : Behaviour
    {
        public bool Play(string animation)
        {
            return true;
        }
    }

    public sealed class GUIText : Behaviour
    {
        string value;

        public string text
        {
            get { return value; }
            set
            {
                this.value = value;
                Engine.Show(this, value);
            }
        }
    }

    public class GUI
    {
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return scrollPosition;
        }

        public static bool Button(Rect position, string text)
        {
            // Never reports a click; in Unity it returns true in the frame the button is clicked.
            return false;
        }

        public static void EndScrollView()
        {
        }
    }
}
