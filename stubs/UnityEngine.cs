// Stand-in for Unity's engine (UnityEngine, UnityEngine.SceneManagement): objects, components and their
// messages, scenes, and the Host that runs the frames. Only what the game and its example call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // The code passes worldPositionStays = false: the clone keeps the original's local position.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Component
        {
            return Clone(original, parent, original.transform.localPosition);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component
        {
            // rotation is ignored in this stub; Unity gives the clone that rotation.
            return Clone(original, null, position);
        }

        static T Clone<T>(T original, Transform parent, Vector3 localPosition) where T : Component
        {
            var map = new Dictionary<Object, Object>();
            Copy(original.gameObject, parent, map).transform.localPosition = localPosition;
            foreach (Object clone in map.Values)
            {
                Repoint(clone, map);
            }
            Host.Sync();
            return (T)map[original];
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)original.MemberwiseClone();
            map[original] = copy;
            copy.components = new List<Component>();
            foreach (Component component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                map[component] = clone;
                copy.components.Add(clone);
            }
            copy.transform = (Transform)map[original.transform];
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            GameObject.all.Add(copy);
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // References into the cloned hierarchy, alone or in arrays, are pointed at the clones.
        static void Repoint(Object clone, Dictionary<Object, Object> map)
        {
            for (Type type = clone.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(clone);
                    if (value is Object target && map.TryGetValue(target, out Object mapped))
                    {
                        field.SetValue(clone, mapped);
                    }
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (!ReferenceEquals(copy[i], null) && map.TryGetValue(copy[i], out mapped))
                                copy[i] = mapped;
                        }
                        field.SetValue(clone, copy);
                    }
                }
            }
        }

        /// <summary>
        /// Destruction happens at once in this stub and sends no OnDisable. Unity sends OnDisable
        /// and then OnDestroy, and destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            foreach (Transform child in obj.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            foreach (Component component in obj.components)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken)
                    behaviour.Send("OnDestroy");
                component.destroyed = true;
            }
            obj.destroyed = true;
            obj.transform.parent = null;
            GameObject.all.Remove(obj);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool kept;
        public string name;
        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        // Adding a RectTransform replaces the Transform, as on a UI object.
        public T AddComponent<T>() where T : Component
        {
            // Unity sends Awake and OnEnable during AddComponent on an active object; in this stub
            // they wait for the next Host.Sync.
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            if (component is Transform newTransform)
            {
                components.Remove(transform);
                transform = newTransform;
            }
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // Unity sends OnDisable when an object goes inactive; this stub sends none, and
            // OnEnable comes only through Host.Sync.
            activeSelf = value;
            Host.Sync();
        }

        public static GameObject Find(string name)
        {
            // Only whole names match in this stub; Unity's GameObject.Find also accepts a path
            // with slashes.
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledSent, started;

        internal void Send(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    // Positions add up through the parents; rotation and scale don't move children here.
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                // Setting parent keeps localPosition in this stub, whereas Unity's parent setter
                // keeps the world position.
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }
    }

    public class RectTransform : Transform { }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class CanvasRenderer
    {
        Color _color = Color.white;
        public Color GetColor() { return _color; }
        public void SetColor(Color color) { _color = color; }
    }

    // Orthographic: orthographicSize world units from the centre to the top of the screen.
    public class Camera : Component
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// This returns the first camera found, unlike Unity, which returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        float Unit { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (point.x - Screen.width / 2f) * Unit, centre.y + (point.y - Screen.height / 2f) * Unit, 0f);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 centre = transform.position;
            return new Vector3(Screen.width / 2f + (point.x - centre.x) / Unit, Screen.height / 2f + (point.y - centre.y) / Unit, 0f);
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Input
    {
        internal static bool buttonDown;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return buttonDown && button == 0; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static void InitState(int seed) { _random = new System.Random(seed); }
        public static int Range(int min, int max) { return _random.Next(min, max); }
        /// <summary>
        /// max is never reached here, while Unity's float Random.Range can return max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public class SerializeField : Attribute { }

    /// <summary>
    /// The stand-in's own driver, for the example and tests: the scenes by name, frames and taps.
    /// </summary>
    public static class Host
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 30f); i > 0; i--)
                Frame(1f / 30f);
        }

        public static void Tap(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.buttonDown = true;
            Frame(1f / 30f);
            Input.buttonDown = false;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Sync();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
                    continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                behaviour.Send("Update");
            }
            MovementEffects.Timing.Tick();
            DG.Tweening.Tweener.Tick(deltaTime);
        }

        // Awake once and OnEnable on each behaviour that has become active since the last call.
        internal static void Sync()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.enabledSent = false;
                }
                else if (!behaviour.enabledSent)
                {
                    behaviour.enabledSent = true;
                    if (!behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        behaviour.Send("Awake");
                    }
                    behaviour.Send("OnEnable");
                }
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene _active;

        public static Scene GetActiveScene() { return _active; }

        // Destroys every root not kept by DontDestroyOnLoad, then builds the scene from Host.Scenes.
        public static void LoadScene(string sceneName)
        {
            // The scene changes at once in this stub; Unity's LoadScene completes the load in the
            // next frame.
            foreach (GameObject root in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToList())
            {
                Object.Destroy(root);
            }
            _active.name = sceneName;
            Host.Scenes[sceneName]();
            Host.Sync();
        }
    }
}
