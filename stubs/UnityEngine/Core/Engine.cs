// Part of the plain stand-in for the Unity engine: the frame loop, the clock and message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Entry points for the player and the tests: boot, run frames, quit.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances the clock by exactly this much, however long it really took, whereas
        /// Unity measures the real time between frames.
        /// </summary>
        const float FrameTime = 1f / 60;
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        static Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        static float s_FixedTime;

        public static bool IsQuitting { get; internal set; }

        /// <summary>Resets everything (objects, scenes, bundles, clock) and sets the application paths.</summary>
        public static void Boot(string dataPath, string persistentDataPath, RuntimePlatform platform)
        {
            foreach (GameObject root in SceneManager.AllRoots())
            {
                foreach (Component c in root.GetComponentsInChildren(typeof(Component), true))
                {
                    c.m_Destroyed = c.m_GameObject.m_Destroyed = true;
                }
            }
            AssetBundle.UnloadAll();
            SceneManager.Reset();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_FixedTime = 0;
            Time.Reset();
            IsQuitting = false;
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            Application.platform = platform;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Reset();
        }

        /// <summary>One frame of 1/60 s: Start, FixedUpdate steps, Update, coroutines, LateUpdate, OnGUI, destroys, scene loads.</summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            RunStarts();
            while (s_FixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                s_FixedTime += Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                // Only deltaTime switches to the fixed step during FixedUpdate; Time.time keeps
                // the frame's value here, while Unity gives the fixed step's own time inside
                // FixedUpdate.
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Time.deltaTime = dt;
            }
            Broadcast("Update");
            ResumeCoroutines();
            Broadcast("LateUpdate");
            // Sent once per frame here; Unity calls OnGUI several times a frame, once per GUI
            // event such as layout and repaint.
            Broadcast("OnGUI");
            foreach ((Object obj, float time) d in s_Destroys.ToArray())
            {
                if (d.time <= Time.time)
                {
                    s_Destroys.Remove(d);
                    if (d.obj) DestroyNow(d.obj);
                }
            }
            SceneManager.RunOperations();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>OnApplicationQuit to every behaviour, then every object is destroyed.</summary>
        public static void Quit()
        {
            IsQuitting = true;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed) Send(b, "OnApplicationQuit");
            }
            foreach (GameObject root in SceneManager.AllRoots())
            {
                DestroyNow(root);
            }
            AssetBundle.UnloadAll();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (!b.m_Started && b.m_EnabledState)
                    {
                        b.m_Started = any = true;
                        if (Send(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started && b.m_EnabledState) Send(b, message);
            }
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (!c.m_Done && c.Ready()) c.Step();
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines)
            {
                if (c.m_Owner == owner && match(c)) c.m_Done = true;
            }
        }

        // Brings every component under go in line with its object's state: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            if (!(c is MonoBehaviour b) || b.m_Destroyed)
            {
                return;
            }
            GameObject go = b.m_GameObject;
            bool active = !b.m_Dying && go.IsLive && go.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                s_Behaviours.Add(b);
                Send(b, "Awake");
                active = !b.m_Dying && go.IsLive && go.activeInHierarchy;
            }
            bool enabled = active && b.m_Enabled;
            if (enabled != b.m_EnabledState)
            {
                b.m_EnabledState = enabled;
                Send(b, enabled ? "OnEnable" : "OnDisable");
            }
            if (!active)
            {
                StopCoroutines(b, co => true);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                Component[] all = go.GetComponentsInChildren(typeof(Component), true);
                foreach (Component c in all)
                {
                    c.m_Dying = c.m_GameObject.m_Dying = true;
                }
                Refresh(go);
                foreach (Component c in all)
                {
                    if (c is MonoBehaviour b && b.m_Awoken) Send(b, "OnDestroy");
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else go.m_Scene?.roots.Remove(go);
                foreach (Component c in all)
                {
                    c.m_Destroyed = c.m_GameObject.m_Destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                c.m_Dying = true;
                RefreshComponent(c);
                if (c is MonoBehaviour b && b.m_Awoken) Send(b, "OnDestroy");
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        // Calls the most-derived declaration of a message, whatever its access; exceptions are logged.
        internal static object Send(MonoBehaviour b, string message)
        {
            MethodInfo m = FindMethod(b.GetType(), message, null);
            return m == null ? null : Invoke(m, b, null);
        }

        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            if (arg == null && s_Messages.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && (ps.Length == 0 || ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)))
                    {
                        found = m;
                        break;
                    }
                }
            }
            if (arg == null)
            {
                s_Messages[(type, name)] = found;
            }
            return found;
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1;
            frameCount = 0;
        }
    }
}
