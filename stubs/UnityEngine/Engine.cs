// Stand-in for the Unity engine's player loop and scene loading, written for these scripts.
// The host (the example, or a test) drives it: it builds scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static event Action onFrame;
        internal static event Action onReset;
        static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        static bool building;
        static string pendingScene;
        static AsyncOperation pendingLoad;
        internal static string sceneName = "";

        // Host: builds the named scene's objects (SceneManager.LoadScene ends up here).
        public static Action<string> buildScene;

        // Host: a prefab or other object that lives outside the scene (no Awake, not found).
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAsset = true;
            roots.Remove(go);
            return go;
        }

        // Host: one frame of the player loop.
        public static void Frame()
        {
            var behaviours = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
            {
                behaviours.AddRange(go.GetComponents<Behaviour>());
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            foreach (Behaviour b in behaviours)
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Call(b, "Update", null);
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                Advance(co);
            }
            coroutines.RemoveAll(co => co.done);
            onFrame?.Invoke();
            foreach (Object o in destroyQueue.ToArray())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                pendingScene = pendingLoad.sceneName;
                pendingLoad.isDone = true;
                pendingLoad = null;
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadNow(scene);
            }
            Time.time += Time.deltaTime;
            Input.EndFrame();
        }

        // Host: lets the given time pass, frame by frame.
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += Time.deltaTime)
            {
                Frame();
            }
        }

        // Host: forgets every object, preference and pending load (a fresh start for a test).
        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
            {
                MarkDestroyed(go);
            }
            roots.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingAwake.Clear();
            pendingScene = null;
            pendingLoad = null;
            sceneName = "";
            PlayerPrefs.DeleteAll();
            onReset?.Invoke();
            EventSystems.EventSystem.current.SetSelectedGameObject(null);
            Input.EndFrame();
        }

        internal static void RequestLoad(string name)
        {
            pendingScene = name;
        }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            pendingLoad = new AsyncOperation { sceneName = name };
            return pendingLoad;
        }

        static void LoadNow(string name)
        {
            foreach (GameObject go in roots.ToArray())
            {
                if (!go.kept)
                {
                    MarkDestroyed(go);
                    roots.Remove(go);
                }
            }
            coroutines.RemoveAll(co => co.owner.destroyed);
            sceneName = name;
            Debug.Log("Scene loaded: " + name);
            building = true;
            try
            {
                buildScene?.Invoke(name);
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in roots.ToArray())
            {
                AwakeTree(go);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject go in roots.ToArray())
            {
                Collect(go.transform, result);
            }
            return result;
        }

        static void Collect(Transform t, List<GameObject> result)
        {
            result.Add(t.gameObject);
            foreach (Transform child in t.children)
            {
                Collect(child, result);
            }
        }

        internal static void TryAwake(Component c)
        {
            if (c is Behaviour b && !b.awoken && !building && !c.destroyed && c.gameObject.activeInHierarchy
                && !c.transform.root.gameObject.isAsset && roots.Contains(c.transform.root.gameObject))
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>())
            {
                TryAwake(b);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject go)
            {
                MarkDestroyed(go);
                go.transform.SetParent(null, false);
                roots.Remove(go);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    break;
                }
                IEnumerator top = co.stack.Peek();
                object current = top.Current;
                if (current is AsyncOperation op && !op.isDone || current is Coroutine inner && !inner.done)
                {
                    return;
                }
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (top.Current is AsyncOperation || top.Current is Coroutine)
                {
                    continue;
                }
                return;
            }
            co.done = true;
        }

        // Calls a script's message method by name, as Unity does (any access, the most derived one).
        internal static object Call(object target, string method, object arg)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == method && (count == 0 || count == 1 && arg != null))
                    {
                        try
                        {
                            return m.Invoke(target, count == 0 ? null : new[] { arg });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                            return null;
                        }
                    }
                }
            }
            return null;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This stub fixes deltaTime at 1/60 of a second, unlike Unity, where it is the measured
        /// length of the last frame and varies. Every Frame therefore advances Time.time by the
        /// same step, and Run(1f) runs 60 frames. The 1e-4 margin in Run's loop covers the float
        /// error that builds up over those additions.
        /// </summary>
        public static float deltaTime
        {
            get { return 1f / 60; }
        }

        public static float time { get; internal set; }
    }

    public class AsyncOperation
    {
        internal string sceneName;

        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name
        {
            get { return Engine.sceneName; }
        }

        public GameObject[] GetRootGameObjects()
        {
            return Engine.roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestLoadAsync(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene();
        }
    }
}
