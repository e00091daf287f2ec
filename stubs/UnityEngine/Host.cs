// Stand-in for the Unity player loop: the host's side of the engine stand-in. It keeps the world
// of GameObjects and runs a frame as Unity does (Start, FixedUpdate, Update, coroutines and
// invokes, LateUpdate, queued messages, end-of-frame destroys, then time advances); it feeds
// touches, sends trigger and collision messages, pauses, quits, loads the scene and resets all
// between runs. It draws nothing and simulates no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float NextTime;
            public float Rate;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> assets = new List<Object>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Queue<Action> messages = new Queue<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly object NextFrame = new object();
        private static float fixedTimeLeft;

        /// <summary>Where WWW sends its requests: the network unless the host sets a handler.</summary>
        public static System.Net.Http.HttpMessageHandler HttpHandler;

        /// <summary>The URLs that Application.OpenURL was asked to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static void RegisterAsset(Object asset)
        {
            assets.Add(asset);
        }

        /// <summary>Loaded objects in creation order; with includeInactive false only those active in the hierarchy.</summary>
        internal static IEnumerable<Object> AllObjects(bool includeInactive)
        {
            foreach (GameObject gameObject in objects.ToList())
            {
                if (gameObject.destroyed || !includeInactive && !gameObject.activeInHierarchy)
                {
                    continue;
                }
                yield return gameObject;
                foreach (Component component in gameObject.components.ToList())
                {
                    if (!component.destroyed)
                    {
                        yield return component;
                    }
                }
            }
            if (includeInactive)
            {
                foreach (Object asset in assets.Where(a => !a.destroyed))
                {
                    yield return asset;
                }
            }
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
            {
                foreach (GameObject gameObject in Hierarchy(child.gameObject))
                {
                    yield return gameObject;
                }
            }
        }

        #region Messages

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Calls a message method by name, as Unity does; private methods too.</summary>
        internal static object Call(Component component, string name, params object[] args)
        {
            MethodInfo method = FindMethod(component.GetType(), name);
            if (method == null || component.destroyed)
            {
                return null;
            }
            object[] parameters = method.GetParameters().Length == 0 ? null : args.Length > 0 ? args : new object[] { null };
            try
            {
                return method.Invoke(component, parameters);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(GameObject gameObject, string name, object value)
        {
            foreach (Component component in gameObject.components.ToList())
            {
                if (!(component is Behaviour) || component.awoken)
                {
                    Call(component, name, value);
                }
            }
        }

        /// <summary>Runs an action on the next frame, as Unity delivers messages from native code.</summary>
        public static void Post(Action action)
        {
            lock (messages)
            {
                messages.Enqueue(action);
            }
        }

        #endregion

        #region Lifetime

        internal static void Wake(Component component)
        {
            if (component.awoken || !(component is Behaviour behaviour))
            {
                return;
            }
            component.awoken = true;
            Call(component, "Awake");
            if (behaviour.enabled && component.gameObject.activeInHierarchy && !component.destroyed)
            {
                Call(component, "OnEnable");
            }
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject gameObject in Hierarchy(root).Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Component component in gameObject.components.ToList())
                {
                    if (!component.awoken)
                    {
                        Wake(component);
                    }
                    else if (component is Behaviour behaviour && behaviour.enabled && gameObject.activeInHierarchy)
                    {
                        Call(component, "OnEnable");
                    }
                }
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject gameObject in Hierarchy(root).Where(g => g.activeSelf).ToList())
            {
                foreach (Component component in gameObject.components.ToList())
                {
                    if (component.awoken && component is Behaviour behaviour && behaviour.enabled)
                    {
                        Call(component, "OnDisable");
                    }
                    EndCoroutinesOf(component);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject root)
            {
                bool wasActive = root.activeInHierarchy;
                foreach (GameObject gameObject in Hierarchy(root).ToList())
                {
                    foreach (Component component in gameObject.components.ToList())
                    {
                        DestroyComponent(component, wasActive && gameObject.activeInHierarchy);
                    }
                    gameObject.destroyed = true;
                    objects.Remove(gameObject);
                }
                root.transform.SetParentInternal(null);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component component, bool active)
        {
            if (component.awoken && component is Behaviour behaviour && active && behaviour.enabled)
            {
                Call(component, "OnDisable");
            }
            if (component.awoken)
            {
                Call(component, "OnDestroy");
            }
            EndCoroutinesOf(component);
            invokes.RemoveAll(i => i.Owner == component);
            component.destroyed = true;
        }

        #endregion

        #region Coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            EndCoroutinesOf(owner);
        }

        private static void EndCoroutinesOf(Component owner)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner == owner))
            {
                coroutine.done = true;
            }
        }

        private static bool IsWaiting(Coroutine coroutine)
        {
            switch (coroutine.wait)
            {
                case null:
                    return false;
                case Coroutine other:
                    return !other.done;
                case WaitForSeconds seconds:
                    return Time.frameCount <= coroutine.waitFrame || Time.time < coroutine.waitUntil;
                case CustomYieldInstruction custom:
                    return custom.keepWaiting;
                default:
                    return Time.frameCount <= coroutine.waitFrame;
            }
        }

        /// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done && !IsWaiting(coroutine))
            {
                coroutine.wait = null;
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                coroutine.waitFrame = Time.frameCount;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    coroutine.stack.Push(nested);
                }
                else
                {
                    coroutine.wait = yielded ?? NextFrame;
                    if (yielded is WaitForSeconds seconds)
                    {
                        coroutine.waitUntil = Time.time + seconds.seconds;
                    }
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { Owner = owner, Method = method, NextTime = Time.time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }

        #endregion

        #region Frames

        private static IEnumerable<Behaviour> Running()
        {
            // Messages reach behaviours in creation order, object by object and component by
            // component; Unity guarantees no order between scripts beyond its script execution
            // order settings.
            return AllObjects(false).OfType<Behaviour>().Where(b => b.awoken && b.enabled).ToList();
        }

        private static void Each(string message, Func<Behaviour, bool> filter = null)
        {
            foreach (Behaviour behaviour in Running())
            {
                if (!behaviour.destroyed && behaviour.isActiveAndEnabled && (filter == null || filter(behaviour)))
                {
                    Call(behaviour, message);
                }
            }
        }

        /// <summary>Runs one frame of the given length in unscaled seconds.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime * Time.timeScale;

            Each("Start", b => !b.started && (b.started = true));

            fixedTimeLeft += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // Every fixed step the accumulated time covers is run, with no cap. A 1 s frame with a
            // 0.02 s fixed step runs FixedUpdate about 50 times here, where Unity stops catching
            // up at Time.maximumDeltaTime.
            while (fixedTimeLeft >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
            }
            Time.deltaTime = frameDelta;

            Each("Update");

            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
                Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (InvokeEntry entry in invokes.ToList())
            {
                if (entry.NextTime > Time.time || !invokes.Contains(entry) || !entry.Owner.isActiveAndEnabled)
                {
                    continue;
                }
                entry.NextTime += entry.Rate;
                Call(entry.Owner, entry.Method);
            }

            Each("LateUpdate");

            while (true)
            {
                Action message;
                lock (messages)
                {
                    if (messages.Count == 0)
                    {
                        break;
                    }
                    message = messages.Dequeue();
                }
                message();
            }

            foreach (Object obj in pendingDestroy.ToList())
            {
                DestroyNow(obj);
            }
            pendingDestroy.Clear();

            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.frameCount++;
        }

        /// <summary>Runs frames for the given unscaled seconds.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0f; t < seconds - deltaTime / 2f; t += deltaTime)
            {
                Frame(deltaTime);
            }
        }

        #endregion

        #region Input, physics and the application

        /// <summary>Sets the touches of the next frames; the pointer follows the first one.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.touches = touches;
            if (touches.Length > 0)
            {
                Input.mousePosition = touches[0].position;
            }
        }

        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            SetTouches(new Touch { phase = phase, position = position });
        }

        /// <summary>Sends OnTriggerEnter2D to both colliders' objects, unless Physics2D ignores the pair.</summary>
        public static void Trigger(Collider2D a, Collider2D b)
        {
            // Unlike Unity, isTrigger is not checked here: the messages go out for any two
            // colliders whose pair Physics2D does not ignore.
            if (Physics2D.IsIgnored(a, b))
            {
                return;
            }
            SendMessage(a.gameObject, "OnTriggerEnter2D", b);
            SendMessage(b.gameObject, "OnTriggerEnter2D", a);
        }

        /// <summary>Sends OnCollisionEnter2D to both; normal points from b towards a.</summary>
        public static void Collide(Collider2D a, Collider2D b, Vector2 normal)
        {
            if (Physics2D.IsIgnored(a, b))
            {
                return;
            }
            // Each side gets a new Collision2D with a single contact that holds only the normal.
            // The messages go out whatever isTrigger holds, while Unity sends collision messages
            // only between non-trigger colliders.
            SendMessage(a.gameObject, "OnCollisionEnter2D", new Collision2D(b, normal));
            SendMessage(b.gameObject, "OnCollisionEnter2D", new Collision2D(a, -normal));
        }

        public static void Pause(bool paused)
        {
            foreach (Component component in AllObjects(false).OfType<MonoBehaviour>().ToList())
            {
                Call(component, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Quit only sends OnApplicationQuit and saves prefs; no object is destroyed, whereas Unity
        /// follows with OnDisable and OnDestroy as the player shuts down.
        /// </summary>
        public static void Quit()
        {
            foreach (Component component in AllObjects(false).OfType<MonoBehaviour>().ToList())
            {
                Call(component, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Loads a scene: the objects not kept with DontDestroyOnLoad are destroyed, then build makes
        /// the new scene's objects and the SceneManager events are raised.
        /// </summary>
        public static void LoadScene(string name, Action build = null)
        {
            // The old objects are destroyed at once, bypassing the end-of-frame queue that Destroy
            // uses, and the new scene is in place before this returns. Unity's
            // SceneManager.LoadScene instead finishes loading in the next frame.
            Scene old = SceneManager.active;
            foreach (GameObject root in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
            {
                DestroyNow(root);
            }
            // Every load takes the next build index, and Reset leaves the counter alone, so
            // loading Store twice on a fresh start gives indexes 0 and then 1; Unity keeps one
            // fixed index per scene in the build settings.
            Scene scene = new Scene(name, SceneManager.sceneCountInBuildSettings++);
            SceneManager.active = scene;
            build?.Invoke();
            if (old.IsValid())
            {
                SceneManager.RaiseUnloaded(old);
            }
            SceneManager.RaiseLoaded(old, scene);
        }

        /// <summary>Destroys everything, forgets loaded assets and prefs, and restarts the clocks.</summary>
        public static void Reset()
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(root);
            }
            foreach (Object asset in assets)
            {
                asset.destroyed = true;
            }
            objects.Clear();
            assets.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            lock (messages)
            {
                messages.Clear();
            }
            OpenedUrls.Clear();
            HttpHandler = null;
            Resources.Clear();
            PlayerPrefs.Forget();
            Physics2D.Clear();
            SceneManager.active = default(Scene);
            Input.touches = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Time.Reset();
            fixedTimeLeft = 0f;
            AudioListener.volume = 1f;
        }

        #endregion
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }
}
