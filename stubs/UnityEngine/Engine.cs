// Stand-in for the Unity engine (not rebuilt): objects, components and the frame loop as the
// engine drives them. Engine.Frame plays one frame; the example and the tests call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Equality is plain reference equality, so a destroyed object does not compare equal to null,
    /// unlike Unity.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // A shallow member copy: a cloned GameObject shares the components list of the
            // original and is not added to the scene, where Unity copies the object, its
            // components and its children.
            T clone = (T)original.MemberwiseClone();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        public static void Destroy(Object obj)
        {
            Engine.destroy(obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
            Engine.gameObjects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                // Awake runs even when the object is inactive, whereas Unity holds it back until
                // the object is first activated.
                Engine.call(behaviour, "Awake");
                if (activeSelf)
                {
                    Engine.call(behaviour, "OnEnable");
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            activeSelf = value;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (!value)
                {
                    behaviour.coroutines.Clear();
                }
                Engine.call(behaviour, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

        public Vector3 localEulerAngles
        {
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public void SetParent(Transform parent)
        {
            // Only records the parent; the local values are left as they are, where Unity by
            // default changes them to keep the world pose.
            this.parent = parent;
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain flag: setting it calls neither OnEnable nor OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        internal bool started;
        internal bool destroyed;

        public void StartCoroutine(IEnumerator routine)
        {
            // The first step runs at once and each later step runs once per frame; the yielded
            // value is ignored, so a WaitForSeconds or nested routine does not delay the routine
            // as it does in Unity, and nothing is returned to stop it by.
            if (Engine.step(this, routine))
            {
                coroutines.Add(routine);
            }
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Engine.find(GetType(), methodName).Invoke(this, null));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Object> toDestroy = new List<Object>();

        /// <summary>Plays one frame: Start, Update, then the coroutines, then the pending destroys.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] behaviours = findAll<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours.Where(alive))
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    call(behaviour, "Start");
                }
                if (alive(behaviour))
                {
                    call(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(alive))
            {
                foreach (IEnumerator routine in behaviour.coroutines.ToArray())
                {
                    if (behaviour.coroutines.Contains(routine) && !step(behaviour, routine))
                    {
                        behaviour.coroutines.Remove(routine);
                    }
                }
            }
            processDestroys();
        }

        /// <summary>Destroys every object of the scene, as when a scene is closed, and starts the clock again.</summary>
        public static void Reset()
        {
            toDestroy.AddRange(gameObjects);
            processDestroys();
            Time.time = 0;
        }

        internal static T[] findAll<T>()
        {
            return gameObjects.ToArray().SelectMany(go => go.components.OfType<T>().ToArray()).ToArray();
        }

        private static bool alive(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeSelf;
        }

        internal static void destroy(Object obj)
        {
            if (!toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        private static void processDestroys()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                GameObject go = obj as GameObject;
                Component[] components = go != null ? go.components.ToArray() : new[] { (Component)obj };
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => !b.destroyed))
                {
                    bool wasEnabled = alive(behaviour);
                    behaviour.destroyed = true;
                    behaviour.coroutines.Clear();
                    if (wasEnabled)
                    {
                        call(behaviour, "OnDisable");
                    }
                    call(behaviour, "OnDestroy");
                }
                if (go != null)
                {
                    gameObjects.Remove(go);
                }
                else
                {
                    ((Component)obj).gameObject.components.Remove((Component)obj);
                }
            }
        }

        internal static MethodInfo find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        // Calls a lifecycle method by name; an exception is logged and the frame goes on.
        internal static void call(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = find(behaviour.GetType(), name);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, behaviour);
            }
        }

        internal static bool step(MonoBehaviour behaviour, IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
                return false;
            }
        }
    }
}
