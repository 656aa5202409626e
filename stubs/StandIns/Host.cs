// Stand-in for the engine's player loop: it holds the scene, registers levels and prefabs that the
// host builds in code (there are no scene files), calls the lifecycle methods as the engine does
// and runs frames on a fixed time step. This is the example host's and the tests' handle on it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIns
{
    public static class Host
    {
        /// <summary>
        /// Each frame advances the clock by exactly this step, so a run repeats itself. Unity's
        /// deltaTime follows real elapsed time and varies from frame to frame.
        /// </summary>
        public static float frameTime = 1f / 30f;

        private static List<GameObject> roots = new List<GameObject>();
        private static Dictionary<string, Action> levels = new Dictionary<string, Action>();
        private static Dictionary<string, int> levelIndexes = new Dictionary<string, int>();
        private static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static List<UnityEngine.Object> destroyQueue = new List<UnityEngine.Object>();
        private static List<AsyncOperation> additiveLoads = new List<AsyncOperation>();
        private static string pendingLevel;
        private static int suspended;
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // Destroys the scene and forgets the levels and prefabs (tests start each case afresh); the
        // clock goes on.
        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(roots))
            {
                DestroyNow(go);
            }
            roots.Clear();
            levels.Clear();
            levelIndexes.Clear();
            prefabs.Clear();
            destroyQueue.Clear();
            additiveLoads.Clear();
            pendingLevel = null;
            suspended = 0;
            Application.loadedLevel = 0;
            Application.loadedLevelName = "";
        }

        public static void RegisterLevel(int index, string name, Action build)
        {
            levels[name] = build;
            levelIndexes[name] = index;
        }

        internal static string LevelName(int index)
        {
            foreach (KeyValuePair<string, int> pair in levelIndexes)
            {
                if (pair.Value == index)
                {
                    return pair.Key;
                }
            }
            throw new ArgumentException("no level with build index " + index);
        }

        // The root of each copy gets the given components first (a RectTransform for UI prefabs).
        public static void RegisterPrefab(string path, Action<GameObject> build, params Type[] rootComponents)
        {
            GameObject asset = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            RemoveRoot(asset);
            asset.isAsset = true;
            asset.build = build;
            asset.buildComponents = rootComponents;
            prefabs[path] = asset;
        }

        internal static GameObject Prefab(string path)
        {
            GameObject asset;
            return prefabs.TryGetValue(path, out asset) ? asset : null;
        }

        // Loads the start level (build index 0).
        public static void Start()
        {
            LoadNow(LevelName(0), false);
        }

        // Builds objects with the lifecycle held back, then wakes them as a level load does.
        public static GameObject Build(string name, Action<GameObject> build, params Type[] rootComponents)
        {
            suspended++;
            GameObject go = new GameObject(name, rootComponents);
            try
            {
                build(go);
            }
            finally
            {
                suspended--;
            }
            Refresh(go);
            return go;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.CeilToInt(seconds / frameTime));
        }

        // Runs frames until no coroutine is left running but those of the ignored types (an upper
        // bound keeps it finite).
        public static void Settle(float maxSeconds, params Type[] ignored)
        {
            int frames = 0;
            while (frames * frameTime < maxSeconds)
            {
                Frame();
                frames++;
                if (!AnyCoroutine(ignored) && pendingLevel == null && additiveLoads.Count == 0)
                {
                    break;
                }
            }
        }

        private static bool AnyCoroutine(Type[] ignored)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.live && !mb.started)
                {
                    return true;
                }
                if (Array.IndexOf(ignored, mb.GetType()) != -1)
                {
                    continue;
                }
                foreach (Coroutine c in mb.coroutines)
                {
                    if (!c.done)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static void Frame()
        {
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            Time.frameCount++;
            Input.BeginFrame();

            // Behaviours made during this frame start on the next one, so one list serves it.
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // A frame runs only Start, Update, coroutine steps and OnGUI. FixedUpdate and
            // LateUpdate, which Unity also calls, are never called by this host.
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.live && mb.started && !mb.destroyed)
                {
                    Call(mb, "Update");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.gameObject.activeInHierarchy || mb.destroyed)
                {
                    continue;
                }
                foreach (Coroutine c in new List<Coroutine>(mb.coroutines))
                {
                    if (!c.done && c.lastFrame != Time.frameCount)
                    {
                        try
                        {
                            c.Step();
                        }
                        catch (Exception e)
                        {
                            c.done = true;
                            Report.Say("exception: " + e.GetType().Name + ": " + e.Message + " in a coroutine of " + mb.GetType().Name);
                            errors.Add(e);
                        }
                    }
                }
                mb.coroutines.RemoveAll(IsDone);
            }
            // OnGUI runs once a frame for each live behaviour, whereas Unity calls it once per GUI
            // event, several times a frame.
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.live && !mb.destroyed)
                {
                    Call(mb, "OnGUI");
                }
            }
            EndFrame();
            Input.EndFrame();
        }

        private static bool IsDone(Coroutine c)
        {
            return c.done;
        }

        private static void EndFrame()
        {
            List<UnityEngine.Object> queue = new List<UnityEngine.Object>(destroyQueue);
            destroyQueue.Clear();
            foreach (UnityEngine.Object o in queue)
            {
                DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadNow(level, false);
            }
            List<AsyncOperation> loads = new List<AsyncOperation>(additiveLoads);
            additiveLoads.Clear();
            foreach (AsyncOperation op in loads)
            {
                LoadNow(op.levelName, true);
                op.isDone = true;
            }
        }

        internal static void QueueLevel(string name)
        {
            // An unregistered level throws here, whereas Unity's level loading logs an error and
            // loads nothing.
            if (!levels.ContainsKey(name))
            {
                throw new ArgumentException("level '" + name + "' is not registered");
            }
            pendingLevel = name;
        }

        internal static AsyncOperation QueueAdditive(string name)
        {
            if (!levels.ContainsKey(name))
            {
                throw new ArgumentException("level '" + name + "' is not registered");
            }
            AsyncOperation op = new AsyncOperation();
            op.levelName = name;
            additiveLoads.Add(op);
            return op;
        }

        private static void LoadNow(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in new List<GameObject>(roots))
                {
                    if (!go.keptOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
                Application.loadedLevel = levelIndexes[name];
                Application.loadedLevelName = name;
            }
            List<GameObject> before = new List<GameObject>(roots);
            suspended++;
            try
            {
                levels[name]();
            }
            finally
            {
                suspended--;
            }
            foreach (GameObject go in new List<GameObject>(roots))
            {
                if (!before.Contains(go))
                {
                    Refresh(go);
                }
            }
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static List<GameObject> AllObjects()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject root in roots)
            {
                Collect(root.transform, result);
            }
            return result;
        }

        private static void Collect(Transform t, List<GameObject> result)
        {
            if (t.gameObject.destroyed)
            {
                return;
            }
            result.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                Collect(child, result);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour)
                    {
                        result.Add(c as MonoBehaviour);
                    }
                }
            }
            return result;
        }

        internal static void QueueDestroy(UnityEngine.Object o)
        {
            if (!destroyQueue.Contains(o))
            {
                destroyQueue.Add(o);
            }
        }

        private static void DestroyNow(UnityEngine.Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in new List<Transform>(go.transform.children))
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in new List<Component>(go.components))
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                roots.Remove(go);
                return;
            }
            Component component = o as Component;
            if (component != null)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Call(mb, "OnDisable");
                }
                mb.StopAllCoroutines();
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        // Sets the public List fields of a new component to empty lists and its public string
        // fields to "", as the engine's serializer leaves scene objects.
        internal static void Serialize(Component c)
        {
            // Only public string and List<T> fields are filled. Unity's serializer also fills null
            // arrays and serializable class fields, and covers private fields marked
            // SerializeField.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(string))
                {
                    f.SetValue(c, "");
                }
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        // Brings the lifecycle of an object and its children in line with its state: Awake when it
        // first becomes active, OnEnable and OnDisable as its behaviours come and go, and its
        // coroutines stop when it goes inactive.
        internal static void Refresh(GameObject go)
        {
            if (suspended > 0 || go.isAsset || go.destroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in new List<Component>(go.components))
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (active && !mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                    if (mb.destroyed || go.destroyed)
                    {
                        continue;
                    }
                }
                bool live = active && mb.enabled && mb.awoken;
                if (live && !mb.live)
                {
                    mb.live = true;
                    Call(mb, "OnEnable");
                }
                else if (!live && mb.live)
                {
                    mb.live = false;
                    Call(mb, "OnDisable");
                }
                if (!active)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in new List<Transform>(go.transform.children))
            {
                Refresh(child.gameObject);
            }
        }

        // Looks the method up from the most derived class upward, private ones included, so a
        // class's own Awake hides its base's.
        private static void Call(MonoBehaviour mb, string method)
        {
            Type type = mb.GetType();
            string key = type.FullName + "." + method;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null)
                    {
                        break;
                    }
                }
                methods[key] = m;
            }
            if (m == null)
            {
                return;
            }
            try
            {
                // The return value is dropped. A Start written as an IEnumerator therefore only
                // creates its iterator and runs none of its body, whereas Unity runs such a Start
                // as a coroutine.
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException != null ? e.InnerException : e;
                Report.Say("exception: " + inner.GetType().Name + ": " + inner.Message + " in " + type.Name + "." + method);
                errors.Add(inner);
            }
        }

        // Exceptions thrown by lifecycle methods; the engine logs them and goes on.
        public static List<Exception> errors = new List<Exception>();
    }
}
