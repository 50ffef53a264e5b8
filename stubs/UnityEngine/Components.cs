// Stands in for UnityEngine's renderers, materials, textures, light, camera, audio and particle components (state kept, nothing drawn or heard).
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored and no pixels are kept, unlike Unity's Texture2D, which
        /// exposes them.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mat;
        bool own;

        // Unity's material getter gives the renderer its own copy of a shared material the first time.
        public Material material
        {
            get { if (!own && mat != null) { mat = new Material(mat) { name = mat.name + " (Instance)" }; own = true; } return mat; }
            set { mat = value; own = true; }
        }
        public Material sharedMaterial { get => mat; set { mat = value; own = false; } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        /// <summary>
        /// Always exactly two points, with no positionCount, so SetPosition with an index past 1
        /// throws IndexOutOfRangeException.
        /// </summary>
        Vector3[] points = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, fieldOfView = 60f;

        // World x/z round the camera onto the screen, orthographicSize world units from the centre to the top edge.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // Camera rotation and fieldOfView are ignored, and z is the height difference rather
            // than the depth along the view.
            Vector3 d = position - transform.position;
            float k = Screen.height / (2f * (orthographicSize > 0f ? orthographicSize : 5f));
            return new Vector3(Screen.width / 2f + d.x * k, Screen.height / 2f + d.z * k, Mathf.Abs(d.y));
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public bool playOnAwake = true;
        bool playing, paused;

        public bool isPlaying => playing && !paused && clip != null;
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() { Stop(); }
    }

    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public class ParticleSystem : Component
    {
        internal float mainDuration = 5f;
        internal bool mainLoop = true, mainPlayOnAwake = true;
        internal ParticleSystemStopAction mainStopAction;
        bool playing;
        public bool enableEmission = true;
        public float time;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.mainDuration; set => ps.mainDuration = value; }
            public bool loop { get => ps.mainLoop; set => ps.mainLoop = value; }
            public ParticleSystemStopAction stopAction { get => ps.mainStopAction; set => ps.mainStopAction = value; }
        }

        public MainModule main => new MainModule(this);
        public bool playOnAwake { get => mainPlayOnAwake; set => mainPlayOnAwake = value; }
        public bool isPlaying => playing;

        public void Play() { if (!playing) time = 0f; playing = true; }
        /// <summary>
        /// Stop here never triggers stopAction; in Unity the stop action also runs after an
        /// explicit Stop, once the particles are gone.
        /// </summary>
        public void Stop() { playing = false; }
        internal override void EngineEnable() { if (mainPlayOnAwake) Play(); }
        internal override void EngineDisable() { playing = false; }

        internal static void Tick(float dt)
        {
            foreach (ParticleSystem ps in Engine.Active<ParticleSystem>())
            {
                if (!ps.playing) continue;
                ps.time += dt;
                if (ps.mainLoop || ps.time < ps.mainDuration) continue;
                ps.playing = false;
                if (ps.mainStopAction == ParticleSystemStopAction.Disable) ps.gameObject.SetActive(false);
                else if (ps.mainStopAction == ParticleSystemStopAction.Destroy) Destroy(ps.gameObject);
            }
        }
    }
}
