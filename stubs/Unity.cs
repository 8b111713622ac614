// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the
// members the scripts call, and Engine, through which a host registers scenes, presses keys and runs
// frames. Nothing is drawn, simulated or played; what would leave the game prints one line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        // Keys and virtual buttons pressed in the coming frame.
        public static readonly HashSet<object> down = new HashSet<object>();
        public static string scene;
        public static bool quit;
        internal static string next;
        internal static AsyncOperation loading;
        static readonly Dictionary<IEnumerator, double> routines = new Dictionary<IEnumerator, double>();
        static double realtime;

        public static void Frame(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            realtime += seconds;
            if (loading != null && (loading.progress += 0.3f) > 1)
            {
                next = loading.sceneName;
                loading = null;
            }
            if (next != null)
            {
                objects.Clear();
                routines.Clear();
                scene = next;
                next = null;
                scenes[scene]();
            }
            List<MonoBehaviour> all = objects.SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in all.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in all.Where(b => b.awoken && !b.started && b.Running))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in all.Where(b => b.started && b.Running))
            {
                Call(b, "Update");
            }
            foreach (IEnumerator routine in routines.Where(r => realtime >= r.Value).Select(r => r.Key).ToList())
            {
                Resume(routine);
            }
            down.Clear();
        }

        internal static void Resume(IEnumerator routine)
        {
            routines.Remove(routine);
            if (routine.MoveNext())
            {
                routines[routine] = realtime + ((routine.Current as WaitForSecondsRealtime)?.seconds ?? 0);
            }
        }

        static void Call(MonoBehaviour b, string method)
        {
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
        }
    }

    public class Object
    {
        public string name;

        public static Object FindObjectOfType(Type type)
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        readonly GameObject parent;
        public bool activeSelf = true;

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            this.parent = parent;
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (parent == null || parent.activeInHierarchy);

        public void SetActive(bool value)
        {
            // In this stub only the flag changes. Unity also calls OnEnable or OnDisable, and
            // Awake on the first activation, right away. This engine never calls OnEnable or
            // OnDisable, and it runs Awake only in the next Frame.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity runs Awake of a new component on an active object inside AddComponent. Here
            // Awake waits for the next Engine.Frame.
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponents<T>().Concat(Engine.objects.Where(o => o.parent == this && o.activeSelf).SelectMany(o => o.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal bool Running => enabled && gameObject.activeInHierarchy;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(routine);
        }
    }

    public class Transform : Component
    {
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public class RectTransform : Transform
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Time
    {
        public static float timeScale = 1, unscaledDeltaTime;

        public static float deltaTime => unscaledDeltaTime * timeScale;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true;
        public Vector3 velocity;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public AudioClip clip;
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the life of the process. Unity's PlayerPrefs keep them
        /// between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => ints.GetValueOrDefault(key, defaultValue);

        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Application
    {
        public static void Quit()
        {
            // Unity's Quit ends the player. Here it only prints and sets Engine.quit, which
            // Host.Do then returns as false, and the process keeps running.
            Console.WriteLine("Application.Quit()");
            Engine.quit = true;
        }

        public static void OpenURL(string url) => Console.WriteLine($"Application.OpenURL({url})");
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class AsyncOperation
    {
        public float progress;
        internal string sceneName;
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
        public float fillAmount = 1;
    }

    public class Text : Behaviour
    {
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Console.WriteLine($"SceneManager.LoadScene({sceneName})");
            Engine.next = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Console.WriteLine($"SceneManager.LoadSceneAsync({sceneName})");
            // Progress here grows by 0.3 per frame, and the scene switches once it passes 1, which
            // happens on the fourth frame. In Unity, progress follows the actual load.
            return Engine.loading = new AsyncOperation { sceneName = sceneName };
        }
    }
}
