// Stand-in for the Unity engine's packages, not part of the game: navigation, UI, scenes, Timeline,
// Cinemachine and TextMeshPro, each in the plainest form the scripts need.
using UnityEngine;

namespace UnityEngine.AI
{
    /// <summary>No nav mesh: walks straight toward its destination at speed while enabled and not stopped, facing where it walks.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public bool updateRotation = true;
        Vector3 target;
        bool hasPath;

        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                hasPath = true;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public void ResetPath() => hasPath = false;

        void Update()
        {
            Vector3 from = transform.position;
            if (hasPath && !isStopped) transform.position = Vector3.MoveTowards(from, target, speed * Time.deltaTime);
            velocity = (transform.position - from) / Time.deltaTime;
            if (updateRotation && velocity.magnitude > 0f) transform.rotation = Quaternion.LookRotation(velocity);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        /// <summary>From 0 to 1.</summary>
        public float value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>A loaded scene takes over at the end of the frame: the current scene's objects are destroyed and the host builds the new ones.</summary>
    public static class SceneManager
    {
        internal static string activeSceneName = "";

        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        public static Scene GetActiveScene() => new Scene { name = activeSceneName };
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    /// <summary>Plays nothing: the host sets its duration and reads its state.</summary>
    public class PlayableDirector : Component
    {
        public double duration;
        public PlayState state { get; private set; }

        public void Play() => state = PlayState.Playing;
        public void Stop() => state = PlayState.Paused;
    }
}

namespace Unity.Cinemachine
{
    public class CinemachineCamera : UnityEngine.Component { }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
