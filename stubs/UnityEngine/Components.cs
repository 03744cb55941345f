// A plain stand-in for the Unity engine, not Unity itself: time, screen, input, saved settings,
// physics, the camera and the holders of text, colour and sound, with only what the game's
// scripts and the start call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;

        /// <summary>One frame, 1/60 s, times the time scale.</summary>
        public static float deltaTime => timeScale / 60f;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    /// <summary>A phone's screen, in pixels.</summary>
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum KeyCode
    {
        B = 98
    }

    /// <summary>The start sets the mouse and keys; a press or a release shows for one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        static bool heldLastFrame;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) => mouseHeld;
        public static bool GetMouseButtonDown(int button) => mouseHeld && !heldLastFrame;
        public static bool GetMouseButtonUp(int button) => !mouseHeld && heldLastFrame;
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        public static void SetKey(KeyCode key, bool held) => _ = held ? keys.Add(key) : keys.Remove(key);

        internal static void EndFrame() => heldLastFrame = mouseHeld;
    }

    /// <summary>
    /// Keeps its values in a text file, a "key=value" line each, so that they survive a restart:
    /// the file that PLAYERPREFS_FILE names, else PlayerPrefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string value) ? value : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => int.Parse(GetString(key, defaultValue.ToString()));
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>Draws nothing: there is no renderer here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForFixedUpdate
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    /// <summary>A box the size of its object's scale, times its parents' scales, at its position.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool Overlaps(Collider other)
        {
            Vector3 gap = transform.position - other.transform.position, reach = (transform.lossyScale + other.transform.lossyScale) / 2f;
            return Math.Abs(gap.x) < reach.x && Math.Abs(gap.y) < reach.y && Math.Abs(gap.z) < reach.z;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest collider that the ray enters within maxDistance; any it starts inside is skipped.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider collider in Engine.All<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy))
            {
                Vector3 half = collider.transform.lossyScale / 2f, from = origin - collider.transform.position;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    // Along an axis that the ray runs parallel to, it is either always inside the slab or never.
                    float near = dir[axis] != 0f ? (-half[axis] - from[axis]) / dir[axis] : Math.Abs(from[axis]) < half[axis] ? float.NegativeInfinity : float.PositiveInfinity;
                    float far = dir[axis] != 0f ? (half[axis] - from[axis]) / dir[axis] : float.PositiveInfinity;
                    enter = Math.Max(enter, Math.Min(near, far));
                    exit = Math.Min(exit, Math.Max(near, far));
                }
                if (enter > 0f && enter <= exit && enter <= nearest)
                {
                    nearest = enter;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>Moves on flat ground, so with no gravity.</summary>
    public class CharacterController : Component
    {
        /// <summary>Moves by speed times the frame's time, and gives the Rigidbody that velocity.</summary>
        public void SimpleMove(Vector3 speed)
        {
            transform.position += speed * Time.deltaTime;
            GetComponent<Rigidbody>().velocity = speed;
        }
    }

    /// <summary>A perspective view, 60 degrees high, from its transform's position and angles.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.enabled && c.gameObject.activeInHierarchy);

        /// <summary>0 to 1 across the view, z the depth; a point behind the camera comes out mirrored.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 gap = position - transform.position;
            float depth = Vector3.Dot(gap, transform.forward), halfHeight = depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3(0.5f + Vector3.Dot(gap, transform.right) / (2f * halfWidth), 0.5f + Vector3.Dot(gap, transform.up) / (2f * halfHeight), depth);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Material
    {
        public Color color = Color.white;
    }

    /// <summary>Plays on no device; counts the plays.</summary>
    public class AudioSource : Component
    {
        public int timesPlayed;

        public void Play() => timesPlayed++;
    }
}
