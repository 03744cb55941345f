// A plain stand-in for the Unity engine, not Unity itself: the host's frame loop, messages by name,
// coroutines, Invoke, Destroy and trigger checks, with only what the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the frames as the host would, each 1/60 s of scaled time: Start, a physics step when
    /// time runs, Update, nav agents, due coroutines, LateUpdate, then destroyed objects go.
    /// </summary>
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public int frame;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double time;
        static int frameCount;

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds * 60f); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            SceneManager.LoadPending();
            frameCount++;
            time += Time.deltaTime;
            List<MonoBehaviour> waiting;
            while ((waiting = All<MonoBehaviour>().Where(b => !b.started && Running(b)).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in waiting)
                {
                    behaviour.started = Running(behaviour);
                    Send(behaviour, "Start");
                }
            }
            if (Time.timeScale > 0f)
            {
                SendAll("FixedUpdate");
                Triggers();
                Resume(true);
            }
            SendAll("Update");
            foreach (NavMeshAgent agent in All<NavMeshAgent>().Where(a => a.enabled && a.gameObject.activeInHierarchy))
            {
                agent.Move();
            }
            Resume(false);
            SendAll("LateUpdate");
            foreach (GameObject gameObject in doomed.ToList())
            {
                Remove(gameObject);
            }
            doomed.Clear();
            Input.EndFrame();
        }

        internal static List<T> All<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

        static bool Running(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in All<MonoBehaviour>())
            {
                Send(behaviour, message);
            }
        }

        /// <summary>Calls the named method, private ones too, if the behaviour has started, is enabled and its object active.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (behaviour.started && Running(behaviour))
            {
                Call(behaviour, message, args);
            }
        }

        internal static void Call(MonoBehaviour behaviour, string methodName, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                methods[(type, methodName)] = method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>Runs the routine to its next yield; null waits a frame, WaitForSeconds scaled seconds, WaitForFixedUpdate a physics step.</summary>
        internal static void Advance(MonoBehaviour owner, IEnumerator body)
        {
            if (body.MoveNext())
            {
                double wait = body.Current is WaitForSeconds seconds ? seconds.seconds : body.Current is WaitForFixedUpdate ? double.NaN : 0.0;
                routines.Add(new Routine { owner = owner, body = body, frame = frameCount, until = time + wait });
            }
        }

        static void Resume(bool physicsStep)
        {
            foreach (Routine routine in routines.ToList())
            {
                if (double.IsNaN(routine.until) == physicsStep && routine.frame < frameCount
                    && !(time < routine.until - 1e-6) && routines.Remove(routine))
                {
                    Advance(routine.owner, routine.body);
                }
            }
        }

        /// <summary>Sends OnTriggerEnter to a trigger's object and its parents when another collider starts to overlap it.</summary>
        static void Triggers()
        {
            List<Collider> colliders = All<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (Collider other in colliders)
                {
                    if (other != trigger && trigger.enabled && other.enabled && trigger.Overlaps(other)
                        && now.Add((trigger, other)) && !touching.Contains((trigger, other)))
                    {
                        for (Transform receiver = trigger.transform; receiver != null; receiver = receiver.parent)
                        {
                            foreach (MonoBehaviour behaviour in receiver.gameObject.components.OfType<MonoBehaviour>())
                            {
                                Send(behaviour, "OnTriggerEnter", other);
                            }
                        }
                    }
                }
            }
            touching = now;
        }

        static IEnumerable<GameObject> Tree(GameObject root) => root.transform.children.SelectMany(child => Tree(child.gameObject)).Prepend(root);

        /// <summary>Calls OnDisable on the behaviours that were running under root, and ends their coroutines.</summary>
        internal static void Stop(GameObject root)
        {
            List<GameObject> tree = Tree(root).ToList();
            foreach (MonoBehaviour behaviour in tree.SelectMany(o => o.components.OfType<MonoBehaviour>()))
            {
                Send(behaviour, "OnDisable");
            }
            routines.RemoveAll(routine => tree.Contains(routine.owner.gameObject));
        }

        internal static void Destroy(GameObject gameObject) => doomed.Add(gameObject);

        static void Remove(GameObject gameObject)
        {
            if (objects.Contains(gameObject))
            {
                Stop(gameObject);
                objects.RemoveAll(Tree(gameObject).ToList().Contains);
                gameObject.transform.SetParent(null, false);
            }
        }

        /// <summary>Destroys every object, as loading a scene does.</summary>
        internal static void Clear()
        {
            objects.Where(o => o.transform.parent == null).ToList().ForEach(Remove);
            touching.Clear();
        }
    }
}
