// Stand-in for the Unity engine, not part of the game: the components that the scripts drive. They
// draw and sound nothing; they keep what they were told, for the host to read back.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keeps the parameters set; a trigger reads as a bool that stays set.</summary>
    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => bools[name] = true;
        public void SetFloat(string name, float value) => floats[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public class AudioClip : Object { }

    /// <summary>Plays until stopped and records its one-shots; PlayClipAtPoint is recorded for all.</summary>
    public class AudioSource : Component
    {
        public static readonly List<AudioClip> clipsPlayedAtPoint = new List<AudioClip>();
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => clipsPlayedAtPoint.Add(clip);
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    /// <summary>material is this renderer's own material.</summary>
    public class Renderer : Component
    {
        Material own;

        public Material material
        {
            get => own ??= new Material();
            set => own = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[2];

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
                return camera == null ? null : camera.GetComponent<Camera>();
            }
        }
    }
}
