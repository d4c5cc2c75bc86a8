// Stand-in for Unity's UnityEngine.SceneManagement: the host registers a builder per scene name; loads run it, unloads destroy the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal const int AssetHandle = -1;
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { return SceneManager.NameOf(m_Handle); }
        }

        public bool isLoaded
        {
            get { return SceneManager.IsLoaded(m_Handle); }
        }

        public bool IsValid()
        {
            return isLoaded;
        }

        public GameObject[] GetRootGameObjects()
        {
            int handle = m_Handle;
            return Engine.LiveObjects().Where(go => go.transform.parent == null && go.m_SceneHandle == handle).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Handle == b.m_Handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Handle != b.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly Dictionary<int, string> s_Loaded = new Dictionary<int, string>();
        private static int s_NextHandle = 1;
        private static int s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void RegisterScene(string name, Action build)
        {
            s_Builders[name] = build;
        }

        public static IEnumerable<string> LoadedSceneNames
        {
            get { return s_Loaded.Values.ToArray(); }
        }

        internal static string NameOf(int handle)
        {
            return s_Loaded.TryGetValue(handle, out string name) ? name : null;
        }

        internal static bool IsLoaded(int handle)
        {
            return s_Loaded.ContainsKey(handle);
        }

        internal static int ActiveHandle
        {
            get { return s_Active; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_Active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            s_Active = scene.handle;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_Loaded.Where(p => p.Value == name).Select(p => p.Key).OrderBy(h => h).FirstOrDefault());
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Check(sceneName))
            {
                Engine.QueueSceneOperation(() => Load(sceneName, mode));
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Check(sceneName))
            {
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            Engine.QueueSceneOperation(() =>
            {
                if (!op.allowSceneActivation)
                {
                    return false;
                }
                Load(sceneName, mode);
                op.Complete();
                return true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (!scene.isLoaded)
            {
                return null;
            }
            // Unloading the last loaded scene is accepted here, and the active handle then becomes
            // 0; Unity refuses it, logs an error and returns null.
            AsyncOperation op = new AsyncOperation();
            Engine.QueueSceneOperation(() =>
            {
                Unload(scene.handle);
                op.Complete();
                return true;
            });
            return op;
        }

        private static bool Check(string sceneName)
        {
            if (sceneName != null && s_Builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("No scene registered as " + sceneName);
            return false;
        }

        private static bool Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (int handle in s_Loaded.Keys.ToArray())
                {
                    Unload(handle);
                }
            }
            int sceneHandle = s_NextHandle++;
            s_Loaded[sceneHandle] = sceneName;
            if (mode == LoadSceneMode.Single || s_Active == 0)
            {
                s_Active = sceneHandle;
            }
            Engine.BuildScene(sceneHandle, s_Builders[sceneName]);
            sceneLoaded?.Invoke(new Scene(sceneHandle), mode);
            return true;
        }

        private static void Unload(int sceneHandle)
        {
            foreach (GameObject root in new Scene(sceneHandle).GetRootGameObjects())
            {
                root.DestroyNow();
            }
            s_Loaded.Remove(sceneHandle);
            if (s_Active == sceneHandle)
            {
                s_Active = s_Loaded.Keys.FirstOrDefault();
            }
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_Loaded.Clear();
            s_Active = 0;
            sceneLoaded = null;
        }
    }
}
