// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): only the members the game, the example host and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        // Takes effect at the end of the frame, as the engine does.
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                StandIns.Host.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            // Unlike Unity, which can clone any object or component, this accepts only a
            // GameObject with a registered build step and throws for anything else.
            GameObject prefab = original as GameObject;
            if (prefab == null || prefab.build == null)
            {
                throw new NotSupportedException("the stand-in instantiates registered prefabs only");
            }
            return StandIns.Host.Build(prefab.name + "(Clone)", prefab.build, prefab.buildComponents);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (GameObject go in StandIns.Host.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    result.Add(go as T);
                }
                foreach (Component c in go.components)
                {
                    if (c is T && !c.destroyed)
                    {
                        result.Add(c as T);
                    }
                }
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        public List<Component> components = new List<Component>();
        public string tag = "Untagged";
        internal bool keptOnLoad;
        internal bool isAsset;
        internal Action<GameObject> build;
        internal Type[] buildComponents;
        private bool active = true;
        private Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            bool rect = Array.IndexOf(componentTypes, typeof(RectTransform)) != -1;
            ownTransform = rect ? new RectTransform() : new Transform();
            ownTransform.gameObject = this;
            components.Add(ownTransform);
            StandIns.Host.AddRoot(this);
            foreach (Type t in componentTypes)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset || !active)
                {
                    return false;
                }
                Transform p = ownTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            StandIns.Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return AddComponent(typeof(T)) as T;
        }

        public Component AddComponent(Type type)
        {
            Component c = Activator.CreateInstance(type) as Component;
            c.gameObject = this;
            StandIns.Host.Serialize(c);
            components.Add(c);
            StandIns.Host.Refresh(this);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return c as T;
                }
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        // By name, or by a path from a root such as "ui/drawer"; active objects only.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in StandIns.Host.AllObjects())
            {
                if (go.activeInHierarchy && (go.name == name || go.transform.Path() == name))
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public Collider2D collider2D
        {
            get { return GetComponent<Collider2D>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                StandIns.Host.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // There is no check of activeInHierarchy here, unlike Unity, which logs an error and
            // starts nothing on an inactive object.
            Coroutine c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines)
            {
                c.done = true;
            }
            coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Runs an enumerator a frame at a time: null waits a frame, WaitForSeconds waits that long,
    // a nested enumerator runs to its end first, a Coroutine or AsyncOperation is waited for.
    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
        private Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float waitUntil = -1f;
        private Coroutine waitFor;
        private AsyncOperation waitLoad;
        internal int lastFrame = -1;

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
        }

        internal void Step()
        {
            lastFrame = Time.frameCount;
            while (!done && stack.Count > 0)
            {
                if (waitUntil >= 0f && Time.time < waitUntil)
                {
                    return;
                }
                if (waitFor != null && !waitFor.done)
                {
                    return;
                }
                if (waitLoad != null && !waitLoad.isDone)
                {
                    return;
                }
                waitUntil = -1f;
                waitFor = null;
                waitLoad = null;

                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    stack.Push(current as IEnumerator);
                    continue;
                }
                if (current is WaitForSeconds)
                {
                    waitUntil = Time.time + (current as WaitForSeconds).seconds;
                }
                else if (current is Coroutine)
                {
                    waitFor = current as Coroutine;
                }
                else if (current is AsyncOperation)
                {
                    waitLoad = current as AsyncOperation;
                }
                return;
            }
            done = true;
        }
    }
}
