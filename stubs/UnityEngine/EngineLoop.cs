// Stand-in for Unity's player loop: the world's objects and one frame at a time, driven by the player stand-in and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        /// <summary>Raised once per frame after the scripts' Updates.</summary>
        public static event Action OnUpdate;

        /// <summary>Scene builders by scene name, called by SceneManager.LoadScene.</summary>
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>The folder Resources.Load reads.</summary>
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        internal sealed class Invocation
        {
            internal MonoBehaviour m_Owner;
            internal string m_Method;
            internal float m_Time;
            internal float m_Rate;
            internal bool m_Cancelled;
        }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        internal static int s_Tick;
        private static string s_PendingScene;
        /// <summary>A frame has run since the world was made: a scene loaded from then on waits for a frame's end.</summary>
        private static bool s_Framed;

        /// <summary>
        /// Runs one frame: finished async operations, pending Starts, Update, coroutines and Invokes, OnUpdate,
        /// LateUpdate, FixedUpdate, physics, end-of-frame coroutines, then the due destroys and a pending scene load.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            s_Framed = true;
            Time.Advance(deltaTime);
            foreach (AsyncOperation operation in s_Operations.ToArray())
            {
                operation.TryFinish();
            }
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Started && b.m_IsOn)
                {
                    b.m_Started = true;
                    if (Call(b, "Start") is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            CallAll("Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (Delegate handler in OnUpdate?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((Action)handler)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            CallAll("LateUpdate");
            CallAll("FixedUpdate");
            Physics.Step();
            RunCoroutines(true);
            RunDestroys();
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                LoadSceneNow(scene);
            }
        }

        /// <summary>Destroys every object and resets time, for a clean world.</summary>
        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                DestroyNow(root);
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Operations.Clear();
            s_DestroyQueue.Clear();
            s_PendingScene = null;
            s_Framed = false;
            QuitRequested = false;
            Resources.s_Cache.Clear();
            SceneManager.s_ActiveScene = new Scene();
            Time.Reset();
            ResetParts();
        }

        /// <summary>Lets the engine's other files (input, physics) clear their own state on Reset.</summary>
        static partial void ResetParts();

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started && b.m_IsOn)
                {
                    Call(b, method);
                }
            }
        }

        /// <summary>Calls a script's method by name (private or public, in its class or a base), logging what it throws.</summary>
        internal static object Call(MonoBehaviour b, string method, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), method);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>The named method with no parameter, else with one, from the class or its bases.</summary>
        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!s_Methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int count = m.GetParameters().Length;
                        bool better = found == null || count == 0 && found.GetParameters().Length == 1;
                        if (m.Name == name && !m.ContainsGenericParameters && count <= 1 && better)
                        {
                            found = m;
                        }
                    }
                }
                s_Methods[key] = found;
            }
            return found;
        }

        /// <summary>A type by name (short or full) from any loaded assembly.</summary>
        internal static Type FindType(string name)
        {
            if (!s_Types.TryGetValue(name, out Type found))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type t in assembly.GetTypes())
                    {
                        if (t.Name == name && typeof(Object).IsAssignableFrom(t) || t.FullName == name)
                        {
                            found = t;
                        }
                    }
                }
                s_Types[name] = found;
            }
            return found;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            s_Tick++;
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                c.m_Done |= c.m_Owner.m_Destroyed;
                if (!c.m_Done && c.Ready(endOfFrame))
                {
                    c.Step();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                i.m_Cancelled |= i.m_Owner.m_Destroyed;
                if (!i.m_Cancelled && Time.time >= i.m_Time)
                {
                    i.m_Cancelled = i.m_Rate <= 0f;
                    i.m_Time += i.m_Rate;
                    Call(i.m_Owner, i.m_Method);
                }
            }
            s_Invokes.RemoveAll(i => i.m_Cancelled);
        }

        internal static void AddRoot(GameObject go) { s_Roots.Add(go); }

        /// <summary>Every object in the scene, depth first from the roots.</summary>
        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> all = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            for (int i = s_Roots.Count - 1; i >= 0; i--)
            {
                stack.Push(s_Roots[i].transform);
            }
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                all.Add(t.gameObject);
                for (int i = t.m_Children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.m_Children[i]);
                }
            }
            return all;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj != null)
            {
                s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> entry in s_DestroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    s_DestroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy for the object's scripts and its children's, then it equals null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Teardown(go);
                Transform t = go.transform;
                if (t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                }
                else
                {
                    s_Roots.Remove(go);
                }
            }
            else if (obj is Component c)
            {
                TeardownComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void Teardown(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                TeardownComponent(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Teardown(child.gameObject);
            }
            go.m_Destroyed = true;
        }

        private static void TeardownComponent(Component c)
        {
            if (c is MonoBehaviour b && !b.m_Destroyed)
            {
                if (b.m_IsOn)
                {
                    b.m_IsOn = false;
                    Call(b, "OnDisable");
                }
                b.StopAllCoroutines();
                if (b.m_Awoken)
                {
                    Call(b, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        /// <summary>
        /// Loads at once before the first frame (the start), else at the end of the current frame or, for a
        /// player's command between frames, of the next one, after that frame's destroys, as Unity loads on the
        /// next frame.
        /// </summary>
        internal static void LoadScene(string name)
        {
            if (s_Framed)
            {
                s_PendingScene = name;
            }
            else
            {
                LoadSceneNow(name);
            }
        }

        /// <summary>Destroys the roots not kept with DontDestroyOnLoad and builds the scene.</summary>
        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                if (!root.m_KeepOnLoad)
                {
                    DestroyNow(root);
                }
            }
            SceneManager.s_ActiveScene = new Scene(name);
            Time.s_LevelLoadTime = Time.time;
            if (Scenes.TryGetValue(name, out Action build))
            {
                build();
            }
            else
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            }
        }
    }
}
