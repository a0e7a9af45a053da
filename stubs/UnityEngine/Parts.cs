// Stand-in for Unity's plain parts (engine not rebuilt): assets, Camera, Animator, audio, particles, renderers, canvas parts. Nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's assets and plain components as data holders. AudioSource records each clip
    /// it is asked to play in played and times isPlaying with Engine.unscaledD. Animator keeps a
    /// state name and fires serialized clip events through SendMessage as Step advances it.
    /// </summary>
    [Serializable]
    public class AnimationCurve { }

    public class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// This always makes a new shader under the given name, even for a name no shader has,
        /// whereas Unity returns null then.
        /// </summary>
        public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// Unlike Unity, SetPixel and Apply keep no pixels here.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; private set; }

        /// <summary>
        /// Only the texture is kept, and rect, pivot and pixelsPerUnit are ignored, whereas Unity
        /// uses them to cut and scale the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
        /// <summary>
        /// The shader argument is ignored, whereas Unity's constructor builds the material from it.
        /// </summary>
        public Material(Shader shader) { }
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;

        /// <summary>Stand-in only: every clip started by Play or PlayOneShot, in order.</summary>
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();

        bool playing;
        double playStart;

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (!loop && clip != null && clip.length > 0 && Engine.unscaledD - playStart >= clip.length) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            playing = true;
            playStart = Engine.unscaledD;
            played.Add(clip);
        }

        public void Stop() { playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { played.Add(clip); }
    }

    public sealed class ParticleSystem : Component
    {
        double playStart = double.NegativeInfinity;

        public void Play() { playStart = Engine.timeD; }

        /// <summary>Stops emitting; the particles already out live on.</summary>
        public void Stop() { }

        /// <summary>Particles live one second after Play.</summary>
        public bool IsAlive() { return Engine.timeD - playStart < 1.0 - 1e-6; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public sealed class Camera : Behaviour
    {
        const float Width = 1280f, Height = 720f;
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            // Tags play no part here, unlike Unity, which wants an enabled camera tagged
            // MainCamera.
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera)))
                    if (((Camera)o).enabled) return (Camera)o;
                return null;
            }
        }

        /// <summary>Pinhole projection onto a 1280 x 720 screen; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(p.z) < 1e-6f) return new Vector3(Width * 0.5f, Height * 0.5f, p.z);
            return new Vector3(Width * 0.5f + p.x / p.z * f, Height * 0.5f + p.y / p.z * f, p.z);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) { return state == name; }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>Serialized, so Play on a prefab sets the state its clones start in (as a controller's default state would).</summary>
        [SerializeField] string state = "";
        [SerializeField] List<ClipEvent> events;
        float stateTime;

        [Serializable]
        class ClipEvent { public string state; public float time; public string function; }

        public void Play(string stateName) { state = stateName; stateTime = 0f; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state); }

        /// <summary>Stand-in only (the host's clip assets): the clip of stateName sends function to this GameObject at time seconds.</summary>
        public void AddEvent(string stateName, float time, string function) { events.Add(new ClipEvent { state = stateName, time = time, function = function }); }

        /// <summary>The current state plays on by deltaTime and fires the clip events it passes.</summary>
        internal void Step(float deltaTime)
        {
            float from = stateTime;
            stateTime += deltaTime;
            foreach (ClipEvent e in events.ToArray())
                if (e.state == state && e.time >= from && e.time < stateTime)
                    gameObject.SendMessage(e.function, null, SendMessageOptions.RequireReceiver);
        }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public sealed class CanvasRenderer : Component
    {
        float alpha = 1f;
        public float GetAlpha() { return alpha; }
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }
}
