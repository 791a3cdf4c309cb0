// Stand-in for the Unity engine, not part of the game: the frame loop that a host (the example or a
// test) runs in place of the engine, with time, input, coroutines, the log, the cursor and the
// application.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the stand-in: one RunFrame is one frame of 0.02 s (input, Start, physics
    /// steps of FixedUpdate and trigger messages, Update, coroutines, then destroyed objects leave
    /// and a loaded scene takes over). A frame holds one physics step unless the host asks for more
    /// or none, as a slow or fast frame does in the engine.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
        static int frameCount;
        internal static string sceneToLoad;

        /// <summary>The objects of the scene, active or not, for the host to read back.</summary>
        public static IReadOnlyList<GameObject> sceneObjects => objects;

        /// <summary>Empties the scene and sets time, input and every record back to the start.</summary>
        public static void Reset(string sceneName = "")
        {
            foreach (GameObject go in objects) go.isDestroyed = true;
            objects.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            frameCount = 0;
            Time.time = 0f;
            sceneToLoad = null;
            SceneManager.activeSceneName = sceneName;
            Input.Reset();
            Physics.Reset();
            AudioSource.clipsPlayedAtPoint.Clear();
            Application.quitRequested = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        public static void RunFrame(int physicsSteps = 1)
        {
            frameCount++;
            Time.time = (float)(frameCount * (double)Time.deltaTime);
            Input.NextFrame();

            foreach (Behaviour b in LiveBehaviours())
            {
                if (!b.started && b.enabled && b.gameObject.activeSelf)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            for (int step = 0; step < physicsSteps; step++)
            {
                foreach (Behaviour b in LiveBehaviours())
                {
                    if (b.started && b.enabled && b.gameObject.activeSelf) Send(b, "FixedUpdate");
                }
                Physics.SendTriggerMessages();
            }
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started && b.enabled && b.gameObject.activeSelf) Send(b, "Update");
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.stopped && frameCount > c.frame && Time.time + 0.0001f >= c.resumeAt) Step(c);
            }
            coroutines.RemoveAll(c => c.stopped);

            foreach (GameObject go in toDestroy.ToList()) Remove(go);
            toDestroy.Clear();
            if (sceneToLoad != null)
            {
                foreach (GameObject go in objects.ToList()) Remove(go);
                SceneManager.activeSceneName = sceneToLoad;
                sceneToLoad = null;
            }
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)System.Math.Round(seconds / Time.deltaTime);
            for (int i = 0; i < frames; i++) RunFrame();
        }

        static List<Behaviour> LiveBehaviours() =>
            objects.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<Behaviour>()).ToList();

        static void Remove(GameObject go)
        {
            go.isDestroyed = true;
            objects.Remove(go);
            StopCoroutines(go);
        }

        /// <summary>Calls the message by name whatever its access; an exception is logged, as the engine does.</summary>
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs to the next yield: null waits a frame, WaitForSeconds until its time has passed.</summary>
        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.stopped = true;
                    return;
                }
            }
            catch (System.Exception e)
            {
                c.stopped = true;
                Debug.LogError(e);
                return;
            }
            c.frame = frameCount;
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner.gameObject == go) c.stopped = true;
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool stopped;
        internal int frame;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode { E, F }

    /// <summary>Keys pressed or released by the host since the last frame read as down or up in the next one.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static void PressKey(KeyCode key) => pressed.Add(key);
        public static void ReleaseKey(KeyCode key) => released.Add(key);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            up.Clear();
            up.UnionWith(released);
            pressed.Clear();
            released.Clear();
        }

        internal static void Reset()
        {
            pressed.Clear();
            released.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>Set once the game has asked to quit.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    /// <summary>Draws nothing: there is no editor view.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
