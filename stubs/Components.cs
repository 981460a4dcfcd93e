// Stand-in for the Unity engine (not Unity): the built-in components, assets and attributes the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new();
        public float speed = 1;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;

        /// <summary>
        /// The host's side: the names of the bools that are true.
        /// </summary>
        public IEnumerable<string> TrueBools => parameters.Where(p => p.Value is true).Select(p => p.Key);
    }

    /// <summary>
    /// Moves its object by its velocity at every physics step; there is no gravity.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float linearVelocityX { get => linearVelocity.x; set => linearVelocity.x = value; }
        public float linearVelocityY { get => linearVelocity.y; set => linearVelocity.y = value; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class CapsuleCollider2D : Collider2D { }

    public class Collision2D
    {
        public Collision2D(GameObject other) => gameObject = other;

        public GameObject gameObject { get; }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        private bool playing, paused;
        public AudioClip clip;
        public float volume = 1, pitch = 1;

        public bool isPlaying => playing && !paused;
        public void Play() => (playing, paused) = (true, false);
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit; the host stops its frames.
        /// </summary>
        public static bool hasQuit;

        public static bool isPlaying => !hasQuit;

        public static void Quit()
        {
            PlayerPrefs.Save();
            hasQuit = true;
        }
    }

    /// <summary>
    /// Preferences kept in memory and, when FilePath is set, in a file of "key, type, value" lines.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        public static string FilePath;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (FilePath != null && System.IO.File.Exists(FilePath))
                    foreach (var line in System.IO.File.ReadAllLines(FilePath).Select(l => l.Split('\t')))
                        values[line[0]] = line[1] switch
                        {
                            "i" => int.Parse(line[2]),
                            "f" => float.Parse(line[2], System.Globalization.CultureInfo.InvariantCulture),
                            _ => line[2]
                        };
                return values;
            }
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            if (FilePath == null) return;
            System.IO.File.WriteAllLines(FilePath, Values.Select(p => $"{p.Key}\t{p.Value switch { int => "i", float => "f", _ => "s" }}\t" +
                (p.Value is float f ? f.ToString(System.Globalization.CultureInfo.InvariantCulture) : p.Value)));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class TextAreaAttribute : Attribute { }

    public class HideInInspector : Attribute { }

    /// <summary>
    /// AddComponent adds the required component first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) => this.type = type;
    }
}
