// A plain stand-in for the Unity player loop (Unity is not rebuilt): it keeps the loaded scenes'
// objects, sends Unity's messages in Unity's order, runs coroutines and Invokes, and loads the
// scenes that the host registers. The host runs it one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public string method;
            public double at;
            public int frame;
            public bool done;
        }

        private const float frameTime = 1f / 60f;
        private const float fixedTime = 0.02f;

        /// <summary>
        /// The builders of the scenes that SceneManager.LoadScene can load, by name.
        /// </summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static string sceneName { get; private set; }

        /// <summary>
        /// Set by Application.Quit: the host's loop ends.
        /// </summary>
        public static bool quit;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static string sceneToLoad;
        internal static double time;
        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool _building;
        private static int _frameCount;
        private static float _fixedClock;

        /// <summary>
        /// A prefab: a game object kept outside every scene, never updated, found or unloaded.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            RemoveFromScene(go);
            return go;
        }

        internal static void RemoveFromScene(GameObject go)
        {
            go.inScene = false;
            objects.Remove(go);
            foreach (var child in go.transform.children)
            {
                RemoveFromScene(child.gameObject);
            }
        }

        /// <summary>
        /// Awake on first activation, then OnEnable or OnDisable as enabled and active change;
        /// coroutines and Invokes stop once the object is inactive or destroyed.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (_building)
            {
                return;
            }
            bool active = go.inScene && !go.destroyed && go.activeInHierarchy;
            foreach (var component in go.components.ToArray())
            {
                if (!(component is MonoBehaviour behaviour))
                {
                    continue;
                }
                if (active && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                bool live = active && behaviour.enabled;
                if (live != behaviour.live)
                {
                    behaviour.live = live;
                    Call(behaviour, live ? "OnEnable" : "OnDisable");
                }
                if (!active)
                {
                    _routines.ForEach(r => r.done |= ReferenceEquals(r.owner, behaviour));
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Call(MonoBehaviour behaviour, string name, object value = null)
        {
            var key = (behaviour.GetType(), name);
            if (!_methods.TryGetValue(key, out var method))
            {
                method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                _methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            _routines.Add(routine);
            Step(routine);
        }

        /// <summary>
        /// Stops the owner's coroutines; its Invokes go on.
        /// </summary>
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            _routines.ForEach(r => r.done |= ReferenceEquals(r.owner, owner) && r.method == null);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            _routines.Add(new Routine { owner = owner, method = method, at = time + delay, frame = _frameCount });
        }

        private static void Step(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                routine.done = true;
                return;
            }
            routine.frame = _frameCount;
            // Only WaitForSeconds delays a coroutine here: any other yielded value, such as
            // WaitForFixedUpdate or a nested coroutine, resumes it after the next frame's Update.
            // Unity instead waits for the fixed step or for the nested coroutine to finish.
            routine.at = routine.steps.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        private static List<MonoBehaviour> Live()
        {
            var live = new List<MonoBehaviour>();
            foreach (var go in objects)
            {
                foreach (var component in go.components)
                {
                    if (component is MonoBehaviour behaviour && behaviour.live)
                    {
                        live.Add(behaviour);
                    }
                }
            }
            return live;
        }

        private static void CallAll(string name)
        {
            foreach (var behaviour in Live())
            {
                if (behaviour.live && behaviour.started)
                {
                    Call(behaviour, name);
                }
            }
        }

        /// <summary>
        /// Runs one frame: Starts, FixedUpdates with the physics step, Updates, coroutines and
        /// Invokes, LateUpdates, then destroys and a pending scene load. The keys are those held
        /// down during this frame.
        /// </summary>
        public static void Frame(params KeyCode[] held)
        {
            Input.Hold(held);
            for (var pending = Live(); pending.Exists(b => !b.started); pending = Live())
            {
                foreach (var behaviour in pending)
                {
                    if (behaviour.live && !behaviour.started)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
                }
            }
            for (_fixedClock += frameTime * Time.timeScale; _fixedClock >= fixedTime; _fixedClock -= fixedTime)
            {
                Time.deltaTime = fixedTime;
                CallAll("FixedUpdate");
                Physics2D.Step(fixedTime);
            }
            Time.deltaTime = frameTime * Time.timeScale;
            time += Time.deltaTime;
            CallAll("Update");
            foreach (var routine in _routines.ToArray())
            {
                if (routine.done || routine.frame == _frameCount || time < routine.at)
                {
                    continue;
                }
                if (routine.method == null)
                {
                    Step(routine);
                }
                else
                {
                    routine.done = true;
                    Call(routine.owner, routine.method);
                }
            }
            _routines.RemoveAll(r => r.done);
            CallAll("LateUpdate");
            foreach (var go in destroyQueue.ToArray())
            {
                DestroyNow(go);
            }
            destroyQueue.Clear();
            if (sceneToLoad != null)
            {
                LoadNow();
            }
            _frameCount++;
        }

        private static void DestroyNow(GameObject go)
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            Refresh(go);
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            objects.Remove(go);
        }

        private static void LoadNow()
        {
            sceneName = sceneToLoad;
            sceneToLoad = null;
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            var first = objects.Count;
            _building = true;
            // An unregistered name throws KeyNotFoundException here, after the old scene's objects
            // are already destroyed; Unity instead logs an error and leaves the current scene
            // loaded.
            scenes[sceneName]();
            _building = false;
            foreach (var go in objects.GetRange(first, objects.Count - first))
            {
                if (go.transform.parent == null)
                {
                    Refresh(go);
                }
            }
        }

        /// <summary>
        /// Unloads everything, persistent objects included, for a fresh start in the same process.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                DestroyNow(go);
            }
            destroyQueue.Clear();
            _routines.Clear();
            sceneToLoad = null;
            quit = false;
            Time.timeScale = 1;
            Physics2D.Reset();
        }
    }
}
