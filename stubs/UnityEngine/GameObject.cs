// A plain stand-in for the Unity engine, not Unity itself: objects, components, behaviours and
// transforms, with only the members that the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>Makes an object with a Transform, or a RectTransform where one is named, and the named components.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            foreach (Component component in components.Where(t => t != typeof(RectTransform)).Select(Activator.CreateInstance).Prepend(transform))
            {
                component.gameObject = this;
                this.components.Add(component);
            }
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (!value && activeSelf)
            {
                Engine.Stop(this);
            }
            activeSelf = value;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;

        /// <summary>Removes the object and its children at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.Destroy(obj);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (!value && this is MonoBehaviour behaviour)
                {
                    Engine.Send(behaviour, "OnDisable");
                }
                isEnabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Advance(this, routine);

        public void Invoke(string methodName, float time) => StartCoroutine(Invoking(methodName, time));

        IEnumerator Invoking(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
    }

    /// <summary>A world position is the parent's position plus the local one; parents' rotations are not applied.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 forward => Turn(0f, 0f, 1f);
        public Vector3 right => Turn(1f, 0f, 0f);
        public Vector3 up => Turn(0f, 1f, 0f);
        public int childCount => children.Count;

        /// <summary>The scale times the parents' scales.</summary>
        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(localScale, parent.lossyScale);

        /// <summary>Turns a local direction by the x angle, then the y angle (no roll).</summary>
        Vector3 Turn(float x, float y, float z)
        {
            double pitch = eulerAngles.x * Math.PI / 180.0, yaw = eulerAngles.y * Math.PI / 180.0;
            double turnedY = y * Math.Cos(pitch) - z * Math.Sin(pitch), turnedZ = y * Math.Sin(pitch) + z * Math.Cos(pitch);
            return new Vector3((float)(x * Math.Cos(yaw) + turnedZ * Math.Sin(yaw)), (float)turnedY, (float)(turnedZ * Math.Cos(yaw) - x * Math.Sin(yaw)));
        }

        public Transform GetChild(int index) => children[index];

        public void Rotate(float xAngle, float yAngle, float zAngle) => eulerAngles += new Vector3(xAngle, yAngle, zAngle);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    /// <summary>A transform in screen pixels.</summary>
    public class RectTransform : Transform
    {
    }
}
