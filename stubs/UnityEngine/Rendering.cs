// Stand-in for Unity: sprites, textures, materials, renderers, cameras, lights, particles and audio as plain state holders (plain C#, not the real engine).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Image data: only a name here.</summary>
    public class Texture : Object
    {
        protected Texture()
        {
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D _white;

        public Texture2D(int width, int height)
        {
        }

        /// <summary>A shared 4x4 white texture.</summary>
        public static Texture2D whiteTexture => _white ?? (_white = new Texture2D(4, 4) { name = "UnityWhite" });
    }

    /// <summary>A part of a texture drawn in 2D.</summary>
    public class Sprite : Object
    {
        Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Material : Object
    {
        public Material()
        {
        }

        /// <summary>A copy of another material (a renderer's own instance).</summary>
        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    /// <summary>Draws nothing; holds what the scripts set.</summary>
    public class Renderer : Component
    {
        [SerializeField]
        bool _enabled = true;

        [SerializeField]
        Material _material;

        bool _ownsMaterial;

        [SerializeField]
        string _sortingLayerName = "Default";

        [SerializeField]
        int _sortingOrder;

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        /// <summary>The renderer's own material, made on first use (a copy of the one it was given, if any).</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    _material = _material is null ? new Material() : new Material(_material);
                    _ownsMaterial = true;
                }
                return _material;
            }
        }

        public string sortingLayerName
        {
            get => _sortingLayerName;
            set => _sortingLayerName = value;
        }

        public int sortingOrder
        {
            get => _sortingOrder;
            set => _sortingOrder = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField]
        Sprite _sprite;

        [SerializeField]
        Color _color = Color.white;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public Color color
        {
            get => _color;
            set => _color = value;
        }
    }

    /// <summary>
    /// Renders nothing. The point mappings are simple: world units are screen pixels centred on the screen,
    /// so the viewport (0..1) maps to world ±(Screen.width / 2, Screen.height / 2).
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField]
        Color _backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

        [SerializeField]
        Rect _rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main => World.FindEnabledWithTag<Camera>("MainCamera");

        public Color backgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public Rect rect
        {
            get => _rect;
            set => _rect = value;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            new Vector3((position.x - 0.5f) * Screen.width, (position.y - 0.5f) * Screen.height, position.z);
    }

    public class Light : Behaviour
    {
        [SerializeField]
        float _intensity = 1f;

        public float intensity
        {
            get => _intensity;
            set => _intensity = value;
        }
    }

    /// <summary>Emits nothing; remembers whether it plays.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void Clear()
        {
        }
    }

    /// <summary>A sound: only its name here.</summary>
    public class AudioClip : Object
    {
        AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    /// <summary>Plays nothing. PlayOneShot logs "PlayOneShot &lt;clip&gt; volume &lt;v&gt; pitch &lt;p&gt;" so a run shows each sound.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField]
        float _volume = 1f;

        [SerializeField]
        float _pitch = 1f;

        /// <summary>Clamped to 0..1.</summary>
        public float volume
        {
            get => _volume;
            set => _volume = Mathf.Clamp01(value);
        }

        public float pitch
        {
            get => _pitch;
            set => _pitch = value;
        }

        /// <summary>Logs the clip with the volume it would sound at (volume x volumeScale) and the pitch.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip is null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Debug.Log("PlayOneShot " + clip.name + " volume " + Number(_volume * volumeScale) + " pitch " + Number(_pitch));
        }

        static string Number(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
