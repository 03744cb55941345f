// A plain stand-in for the Unity engine, not Unity itself: the nav agent, the UI holders and the
// scene manager, with only what the game's scripts and the start call.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Walks straight to its destination at 3.5 units/s.</summary>
    public class NavMeshAgent : Behaviour
    {
        const float speed = 3.5f;
        Vector3? destination;

        public void SetDestination(Vector3 target) => destination = target;

        /// <summary>The flat distance left.</summary>
        public float remainingDistance => destination == null ? 0f : Flat(destination.Value - transform.position).magnitude;

        internal void Move()
        {
            if (destination != null)
            {
                transform.position += Vector3.MoveTowards(Vector3.zero, Flat(destination.Value - transform.position), speed * Time.deltaTime);
            }
        }

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color;
    }

    public class Image : Component
    {
        public float fillAmount = 1f;
        public Color color = Color.white;
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>Scenes are builders that the start registers by name; loading one destroys every object and runs its builder.</summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active;
        static string pending;

        public static void AddScene(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Takes effect before the next frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void LoadPending()
        {
            if (pending != null)
            {
                Engine.Clear();
                active = pending;
                pending = null;
                builders[active]();
            }
        }
    }
}
