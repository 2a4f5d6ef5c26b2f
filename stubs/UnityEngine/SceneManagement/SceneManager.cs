// Part of the plain stand-in for the Unity engine: scenes as plain files of root objects, loaded on a later frame.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single, Additive
    }

    internal class SceneData
    {
        internal string name, path;
        internal List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.name; } }
    }

    public static class SceneManager
    {
        static List<SceneData> s_Loaded = new List<SceneData>();
        static SceneData s_Active, s_DontDestroy;
        static List<(AsyncOperation op, SceneData scene, LoadSceneMode mode)> s_Pending = new List<(AsyncOperation, SceneData, LoadSceneMode)>();
        // Scene name -> file, for the scenes of the loaded asset bundles.
        internal static Dictionary<string, string> s_BundleScenes = new Dictionary<string, string>();

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            s_Active = new SceneData { name = "Untitled", path = "" };
            s_Loaded = new List<SceneData> { s_Active };
            s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", path = "" };
            s_Pending.Clear();
            s_BundleScenes.Clear();
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        /// <summary>A build scene (Application.dataPath/Scenes/NAME.unity) or a scene of a loaded bundle, by name or path.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = Path.GetFileNameWithoutExtension(sceneName);
            if (!s_BundleScenes.TryGetValue(name, out string file))
            {
                file = Path.Combine(Application.dataPath, "Scenes", name + ".unity");
                if (name.Contains("$") || !File.Exists(file))
                {
                    Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                    return null;
                }
            }
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add((op, new SceneData { name = name, path = file }, mode));
            return op;
        }

        // At the end of a frame: the queued loads whose activation is allowed, in order.
        internal static void RunOperations()
        {
            int count = s_Pending.Count;
            for (int i = 0; i < count && s_Pending.Count > 0; i++)
            {
                (AsyncOperation op, SceneData scene, LoadSceneMode mode) = s_Pending[0];
                if (!op.allowSceneActivation)
                {
                    // Progress jumps straight from 0 to 0.9 here, or to 1 further down, while
                    // Unity's progress rises in steps as the scene loads in the background.
                    op.progress = 0.9f;
                    return;
                }
                s_Pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneData old in s_Loaded)
                    {
                        foreach (GameObject root in old.roots.ToArray()) Engine.DestroyNow(root);
                    }
                    s_Loaded.Clear();
                    s_Active = scene;
                }
                s_Loaded.Add(scene);
                foreach (GameObject root in PrefabLoader.Load(scene.path, true))
                {
                    AddRoot(root, scene);
                }
                foreach (GameObject root in scene.roots.ToArray())
                {
                    Engine.Refresh(root);
                }
                op.progress = 1;
                op.isDone = true;
            }
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene ?? s_Active;
            go.m_Scene.roots.Add(go);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (root.m_Scene != null && root.m_Scene != s_DontDestroy)
            {
                root.m_Scene.roots.Remove(root);
                AddRoot(root, s_DontDestroy);
            }
        }

        internal static GameObject[] AllRoots()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (SceneData s in s_Loaded) all.AddRange(s.roots);
            all.AddRange(s_DontDestroy.roots);
            return all.ToArray();
        }
    }
}
