// Stand-in for the Unity player loop: the host calls Engine.Step() once a frame; it runs Start, Update, coroutines,
// LateUpdate, end-of-frame work, destroys and scene loads in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Func<bool>> s_SceneOperations = new List<Func<bool>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        private static int s_BuildingScene;
        private static int s_AssetDepth;

        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Per-frame work after the Updates: stand-ins' own (tweens, layout) and the host's (the node editor window's draw).
        public static event Action FrameUpdate;

        public static void Step()
        {
            Time.Advance();
            foreach (MonoBehaviour mb in Running())
            {
                if (!mb.m_Started)
                {
                    mb.m_Started = true;
                    if (Invoke(mb, "Start", null) is IEnumerator routine)
                    {
                        StartCoroutine(mb, routine);
                    }
                }
            }
            // Step has no FixedUpdate pass, whereas Unity calls FixedUpdate at its fixed timestep
            // ahead of Update.
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.m_Started)
                {
                    Invoke(mb, "Update", null);
                }
            }
            foreach (GameObject go in LiveObjects().Where(g => g.activeInHierarchy).ToArray())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c && c.m_Awoken && !(c is Behaviour b && !b.enabled))
                    {
                        Guard(c.EngineUpdate);
                    }
                }
            }
            Guard(() => FrameUpdate?.Invoke());
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.m_Started)
                {
                    Invoke(mb, "LateUpdate", null);
                }
            }
            ResumeCoroutines(true);
            // Queued destroys run only after the end-of-frame coroutines have resumed, whereas
            // Unity destroys objects before rendering and so before WaitForEndOfFrame resumes.
            foreach (KeyValuePair<Object, float> entry in s_Destroys.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    s_Destroys.Remove(entry);
                    Guard(entry.Key.DestroyNow);
                }
            }
            foreach (Func<bool> operation in s_SceneOperations.ToArray())
            {
                bool done = false;
                Guard(() => done = operation());
                if (done)
                {
                    s_SceneOperations.Remove(operation);
                }
            }
            // As in Unity, a coroutine waiting on a scene operation goes on as soon as it completes, before the loaded scene's Start.
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Waiting is AsyncOperation op && op.isDone).ToArray())
            {
                Advance(co);
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += Time.FrameLength)
            {
                Step();
            }
        }

        // True while a scene builder runs or assets are made: what is wired then is what a scene or prefab file holds.
        internal static bool IsWiring
        {
            get { return s_BuildingScene != 0 || s_AssetDepth > 0; }
        }

        public static void BeginAssets()
        {
            s_AssetDepth++;
        }

        public static void EndAssets()
        {
            s_AssetDepth--;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                go.m_Components.ForEach(c => c.m_Destroyed = true);
                go.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_SceneOperations.Clear();
            Exceptions.Clear();
            FrameUpdate = null;
            SceneManager.Reset();
            Time.timeScale = 1f;
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_Objects.Where(go => !go.m_Destroyed && !go.IsAsset).ToArray();
        }

        private static MonoBehaviour[] Running()
        {
            return LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.m_Components.OfType<MonoBehaviour>())
                .Where(mb => mb && mb.m_Awoken && mb.enabled).ToArray();
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            s_Objects.Remove(go);
        }

        internal static int SceneForNewObject()
        {
            return s_AssetDepth > 0 ? Scene.AssetHandle : s_BuildingScene != 0 ? s_BuildingScene : SceneManager.ActiveHandle;
        }

        private static bool Deferred(GameObject go)
        {
            return s_BuildingScene != 0 || go.IsAsset;
        }

        internal static void BuildScene(int sceneHandle, Action build)
        {
            int outer = s_BuildingScene;
            s_BuildingScene = sceneHandle;
            try
            {
                build();
            }
            finally
            {
                s_BuildingScene = outer;
            }
            foreach (GameObject root in new Scene(sceneHandle).GetRootGameObjects())
            {
                if (root.activeInHierarchy)
                {
                    Activate(root);
                }
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (!Deferred(component.gameObject) && component.gameObject.activeInHierarchy)
            {
                Awaken(component);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (Deferred(go) || now == wasActive)
            {
                return;
            }
            if (now)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeSelf || go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Awaken(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        private static void Awaken(Component c)
        {
            if (!c || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Guard(c.EngineAwake);
                Invoke(c, "Awake", null);
            }
            if (c is Behaviour b && b.enabled && c)
            {
                Invoke(c, "OnEnable", null);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && c is Behaviour b && b.enabled)
                {
                    Invoke(c, "OnDisable", null);
                }
                if (c is MonoBehaviour)
                {
                    StopCoroutines(c);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void QueueSceneOperation(Func<bool> operation)
        {
            s_SceneOperations.Add(operation);
        }

        internal static object Invoke(Object target, string methodName, object value)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, value != null);
            if (method == null)
            {
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        // The method SendMessage calls: by name, with one parameter when a value is given (else none), failing that the other.
        internal static MethodInfo FindMethod(Type type, string methodName, bool withValue)
        {
            string key = type.AssemblyQualifiedName + ":" + methodName + ":" + withValue;
            if (!s_Methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == methodName && m.GetParameters().Length <= 1).ToArray();
                    method = candidates.FirstOrDefault(m => m.GetParameters().Length == (withValue ? 1 : 0)) ?? candidates.FirstOrDefault();
                }
                s_Methods[key] = method;
            }
            return method;
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine on inactive object " + owner.name + ": not started.");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            co.m_Frame = Time.frameCount;
            while (co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool alive = false;
                try
                {
                    alive = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.m_Stack.Clear();
                    break;
                }
                if (!alive)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = yielded;
                if (yielded is WaitForSeconds wait)
                {
                    co.m_WakeTime = Time.time + wait.m_Seconds;
                }
                return;
            }
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !s_Coroutines.Contains(co))
                {
                    continue;
                }
                object waiting = co.m_Waiting;
                bool ready;
                if (waiting is WaitForEndOfFrame)
                {
                    ready = endOfFrame;
                }
                else if (endOfFrame)
                {
                    ready = false;
                }
                else if (waiting is WaitForSeconds)
                {
                    ready = Time.time >= co.m_WakeTime;
                }
                else if (waiting is Coroutine other)
                {
                    ready = other.m_Done;
                }
                else if (waiting is AsyncOperation op)
                {
                    ready = op.isDone;
                }
                else
                {
                    ready = co.m_Frame != Time.frameCount;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == owner && (c == routine || c.m_Routine == routine)).ToArray())
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == owner).ToArray())
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }
    }
}
