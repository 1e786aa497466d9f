// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): a plain scene of GameObjects and
// components with Unity's message order, timers, transforms and Resources, enough for the game to run
// without the engine. It renders nothing and simulates no physics. Host (no Unity name) is the host
// program's handle: it runs frames, registers Resources builders and clears the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Resources.Load builds a fresh object each time, so Instantiate places it in the scene rather than copying it.
        public static Object Instantiate(Object original)
        {
            GameObject gameObject = original as GameObject;
            if (gameObject != null)
            {
                gameObject.Enter();
                gameObject.SetActive(true);
            }
            // The argument itself is returned, whereas Unity returns a new copy, so instantiating
            // one object twice here yields a single object.
            return original;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            if (!(obj is null))
            {
                // Unlike Unity, no OnDestroy message is sent. A destroyed component also stays in
                // its object's component list, where Unity removes it.
                Host.After(t, true, obj.Kill);
            }
        }

        internal virtual void Kill() => destroyed = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (!Host.building)
            {
                Enter();
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void Enter()
        {
            if (!inScene)
            {
                inScene = true;
                Host.scene.Add(this);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Enter();
            }
        }

        public void SetActive(bool value)
        {
            // Unlike Unity, no OnEnable or OnDisable is sent; changing activity only sets
            // activeSelf and may trigger Awake.
            activeSelf = value;
            Wake();
        }

        // Awake runs once for each component of an active object in the scene, parents first.
        void Wake()
        {
            if (!inScene || !activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Host.Call(behaviour, "Awake");
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Wake();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Host.Fill(component);
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        // Calls the method of that name on every script of the object, with value when it takes one parameter.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // options is ignored, so a missing receiver raises nothing here, while Unity logs an
            // error for RequireReceiver.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                Host.Call(behaviour, methodName, value);
            }
        }

        /// <summary>
        /// The name is compared whole, whereas Unity also reads a name containing slashes as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal override void Kill()
        {
            base.Kill();
            Host.scene.Remove(this);
            transform.parent?.children.Remove(transform);
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Kill();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: setting it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time) => Host.After(time, true, () => Host.Call(this, methodName));

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.After(time, true, () =>
            {
                Host.Call(this, methodName);
                InvokeRepeating(methodName, repeatRate, repeatRate);
            });
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // A new parent keeps the world position and rotation.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform root => parent == null ? this : parent.root;
        public Vector3 position { get => parent == null ? localPosition : parent.TransformPoint(localPosition); set => localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        public Quaternion rotation { get => parent == null ? localRotation : parent.rotation * localRotation; set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        /// <summary>
        /// Only direct children are matched by name, whereas Unity's Transform.Find also follows a
        /// slash-separated path.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public Transform FindChild(string childName) => Find(childName);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Collider : Component
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName) { }
    }

    public enum Space { World, Self }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // The only collider here is the ground, the plane y = 0 (terrain is art).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // layerMask is ignored here, whereas Unity tests only colliders on the layers in the
            // mask.
            Vector3 d = direction.normalized;
            float distance = d.y == 0 ? -1 : -origin.y / d.y;
            hitInfo = new RaycastHit { point = origin + d * distance };
            return distance >= 0 && distance <= maxDistance;
        }
    }

    public static class Application
    {
        public static string loadedLevelName = "";

        public static void LoadLevel(string name)
        {
            // Only the name is recorded and logged, and the current objects stay, whereas Unity's
            // LoadLevel replaces the current scene with the named one.
            loadedLevelName = name;
            Debug.Log("[scene] " + name);
        }
    }

    public static class Resources
    {
        // A text file Resources/path.* beside the program, else what the host registered, else a blank placeholder (missing art).
        public static Object Load(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, "Resources", path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file != null)
            {
                return new TextAsset { name = path, text = File.ReadAllText(file) };
            }
            Host.building = true;
            try
            {
                Func<GameObject> build;
                // A path with neither a file nor a builder yields a new empty GameObject, where
                // Unity's Resources.Load returns null.
                return Host.builders.TryGetValue(path, out build) ? build() : new GameObject(path);
            }
            finally
            {
                Host.building = false;
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Host
    {
        public const float Step = 1f / 30;
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Func<bool>> ticks = new List<Func<bool>>();
        internal static Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
        internal static bool building;
        static float fixedTime;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // What the builder makes is a prefab: out of the scene until it is instantiated.
        public static void Register(string path, Func<GameObject> builder) => builders[path] = builder;

        public static void Clear()
        {
            foreach (GameObject gameObject in scene.ToArray())
            {
                gameObject.Kill();
            }
            ticks.Clear();
            Time.time = Time.unscaledTime = fixedTime = 0;
            Time.timeScale = 1;
        }

        // Frames of Step seconds: pending Starts, FixedUpdate, Update, due timers and tweens, LateUpdate.
        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / Step); frame > 0; frame--)
            {
                Time.unscaledDeltaTime = Step;
                Time.deltaTime = Step * Time.timeScale;
                Time.unscaledTime += Step;
                Time.time += Time.deltaTime;
                MonoBehaviour[] pending;
                while ((pending = Live().Where(b => !b.started).ToArray()).Length > 0)
                {
                    foreach (MonoBehaviour behaviour in pending)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
                }
                for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
                {
                    Send("FixedUpdate");
                }
                Send("Update");
                foreach (Func<bool> tick in ticks.ToArray())
                {
                    if (tick())
                    {
                        ticks.Remove(tick);
                    }
                }
                Send("LateUpdate");
            }
        }

        static MonoBehaviour[] Live() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToArray();

        static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Live())
            {
                if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour != null)
                {
                    Call(behaviour, message);
                }
            }
        }

        internal static void After(float delay, bool scaled, Action action)
        {
            float due = (scaled ? Time.time : Time.unscaledTime) + delay - 1e-4f;
            ticks.Add(() =>
            {
                if ((scaled ? Time.time : Time.unscaledTime) < due)
                {
                    return false;
                }
                action();
                return true;
            });
        }

        // Messages are found by name, private ones included, and take their argument only when they have a parameter.
        internal static void Call(MonoBehaviour target, string name, object arg = null)
        {
            MethodInfo method;
            if (!methods.TryGetValue((target.GetType(), name), out method))
            {
                for (Type type = target.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(target.GetType(), name)] = method;
            }
            if (method != null && target != null)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 1 ? new[] { arg } : null, null);
            }
        }

        // As Unity's serializer does, null public arrays, lists and [Serializable] classes start empty.
        internal static void Fill(Component component)
        {
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type type = field.FieldType;
                if (field.GetValue(component) != null || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
                {
                    continue;
                }
                if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
}
