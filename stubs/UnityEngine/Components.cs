// Stand-in for Unity's built-in components and assets the game uses: Material, Shader, Renderer,
// MeshRenderer, Camera and ParticleSystem. Nothing is drawn; they keep the state the game sets.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }

        public Shader shader { get; private set; }

        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material _sharedMaterial;
        private Material _instance;

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _instance = null;
            }
        }

        /// <summary>As in Unity, the first read makes a copy of the shared material for this renderer.</summary>
        public Material material
        {
            get
            {
                if (_instance == null && _sharedMaterial != null)
                    _sharedMaterial = _instance = new Material(_sharedMaterial);
                return _instance;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // No particles are simulated, so there are none to remove.
        public void Clear()
        {
        }
    }
}
