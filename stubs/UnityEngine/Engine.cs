// Stand-in for the Unity engine's player loop: life cycle calls, coroutines, deferred destroy,
// scene loading and Instantiate. Driven one frame at a time by the player (Engine.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour mOwner;
        readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        object mWait;
        int mFrame;
        float mResumeAt;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mStack.Push(routine);
        }

        internal MonoBehaviour Owner { get { return mOwner; } }

        internal bool Ready(bool endOfFrame)
        {
            if (!mOwner || !mOwner.gameObject.activeInHierarchy) { mDone = true; return false; }
            if (mWait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (mWait)
            {
                case WaitUntil until: return until.mPredicate();
                case Coroutine other: return other.mDone;
                case AsyncOperation operation: return operation.isDone;
                case WWW www: return www.isDone;
                case WaitForSeconds _: return Time.frameCount > mFrame && Time.time + 0.0001f >= mResumeAt;
                default: return Time.frameCount > mFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs nested until
        /// its MoveNext is false.</summary>
        internal void Step()
        {
            while (mStack.Count > 0)
            {
                IEnumerator top = mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); break; }
                if (!more) { mStack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator nested) { mStack.Push(nested); continue; }
                mWait = current;
                mFrame = Time.frameCount;
                if (current is WaitForSeconds wait) mResumeAt = Time.time + wait.mSeconds;
                return;
            }
            mDone = true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of 0.1 seconds per frame that scripts may set, where Unity measures
        /// deltaTime each frame and makes it read-only; WaitForSeconds(1) here resumes after ten
        /// frames.
        /// </summary>
        public static float deltaTime = 0.1f;
        public static int frameCount { get; internal set; }
        public static float time { get { return frameCount * deltaTime; } }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Task> Requests = new List<Task>();
        static readonly Dictionary<string, (Action build, bool inBundle)> sScenes = new Dictionary<string, (Action, bool)>();
        static readonly List<(string name, bool additive, AsyncOperation operation)> sLoads = new List<(string, bool, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

        public static void RegisterScene(string name, Action build, bool inBundle)
        {
            sScenes[name] = (build, inBundle);
        }

        /// <summary>Empties the world: every object, coroutine, load and the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            Objects.Clear();
            PendingDestroy.Clear();
            Coroutines.Clear();
            sLoads.Clear();
            AssetBundle.UnloadAll();
            Time.frameCount = 0;
            Random.sRandom = new System.Random(1);
            Input.ResetTouches();
        }

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            if (!sScenes.TryGetValue(name, out var scene) || (scene.inBundle && !AssetBundle.HoldsScene(name)))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered or its asset bundle is not loaded");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            sLoads.Add((name, additive, operation));
            return operation;
        }

        /// <summary>One frame: requests, scene loads, Start, Update, coroutines, end of frame.</summary>
        public static void Frame()
        {
            WaitForRequests();
            foreach (var load in sLoads.ToList())
            {
                sLoads.Remove(load);
                if (!load.additive) foreach (GameObject go in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
                sScenes[load.name].build();
                load.operation.isDone = true;
            }
            Input.BeginFrame();
            List<MonoBehaviour> live = ActiveObjects().SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mb in live.Where(m => m.IsLive && !m.mStarted).ToList())
            {
                mb.mStarted = true;
                Call(mb, "Start");
            }
            foreach (MonoBehaviour mb in live) if (mb.IsLive && mb.mStarted) Call(mb, "Update");
            foreach (Coroutine c in Coroutines.ToList()) if (!c.mDone && c.Ready(false)) c.Step();
            foreach (Coroutine c in Coroutines.ToList()) if (!c.mDone && c.Ready(true)) c.Step();
            Coroutines.RemoveAll(c => c.mDone);
            foreach (Object o in PendingDestroy.ToList()) DestroyNow(o);
            PendingDestroy.Clear();
            Input.ResetTouches();
            Time.frameCount++;
        }

        /// <summary>Calls OnApplicationPause on every live script, as the OS pausing the app does.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in ActiveObjects().SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).ToList())
                if (mb.IsLive) Call(mb, "OnApplicationPause", paused);
        }

        static void WaitForRequests()
        {
            Task[] running = Requests.ToArray();
            // Each frame blocks for up to ten seconds until the pending request tasks end, where
            // Unity's frames keep running during downloads; a task still running after that stays
            // queued.
            Task.WaitAll(running, TimeSpan.FromSeconds(10));
            Requests.RemoveAll(t => t.IsCompleted);
        }

        internal static IEnumerable<GameObject> ActiveObjects()
        {
            return Objects.Where(g => g.activeInHierarchy).ToList();
        }

        internal static List<Behaviour> LiveBehaviours(GameObject root)
        {
            return root.transform.SelfAndDescendants().SelectMany(t => t.gameObject.mComponents.OfType<Behaviour>()).Where(b => b.IsLive).ToList();
        }

        /// <summary>OnDisable for what stopped being live, Awake and OnEnable for what became
        /// live; a script whose object went inactive loses its coroutines.</summary>
        internal static void Switched(List<Behaviour> before, List<Behaviour> after)
        {
            foreach (Behaviour b in before.Where(b => !after.Contains(b)))
            {
                Coroutines.RemoveAll(c => c.Owner == b && !b.gameObject.activeInHierarchy);
                if (b is MonoBehaviour) Call(b, "OnDisable");
            }
            foreach (Behaviour b in after.Where(b => !before.Contains(b)))
            {
                // Awake waits until the script is both enabled and on an active object; Unity
                // calls Awake on an active object even when the script is disabled.
                if (b is MonoBehaviour mb && !mb.mAwoken) { mb.mAwoken = true; Call(mb, "Awake"); }
                if (b is MonoBehaviour) Call(b, "OnEnable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.mDestroyed) return;
            if (obj is GameObject go)
            {
                // Scripts get OnDisable but no OnDestroy call, which Unity makes.
                Switched(LiveBehaviours(go), new List<Behaviour>());
                foreach (Transform t in go.transform.SelfAndDescendants().ToList())
                {
                    t.gameObject.mDestroyed = true;
                    t.gameObject.mComponents.ForEach(c => c.mDestroyed = true);
                    Objects.Remove(t.gameObject);
                }
                go.transform.SetParent(null);
            }
            else if (obj is Component component)
            {
                if (component is Behaviour b && b.IsLive) Switched(new List<Behaviour> { b }, new List<Behaviour>());
                component.mDestroyed = true;
                component.gameObject.mComponents.Remove(component);
            }
            else obj.mDestroyed = true;
        }

        static void Call(Component target, string method, params object[] args)
        {
            var key = (target.GetType(), method);
            if (!sMethods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                sMethods[key] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e)
        {
            // Unity logs an exception as an error; this goes out as a plain message.
            Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        static readonly MethodInfo sMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Instantiate: copies a GameObject with its children and components; references
        /// inside the copy point into the copy.</summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (Component component in map.Values.OfType<Component>())
            {
                for (Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(component) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(component, mapped);
                    }
                }
            }
            Switched(new List<Behaviour>(), LiveBehaviours(copy));
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, mActive = source.mActive };
            RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition; to.localScale = from.localScale; to.offsetMin = from.offsetMin;
            to.offsetMax = from.offsetMax; to.sizeDelta = from.sizeDelta; to.pivot = from.pivot;
            to.SetParent(parent);
            map[source] = copy;
            map[from] = to;
            foreach (Component component in source.mComponents.Where(x => !(x is Transform)))
            {
                // MemberwiseClone copies every field, including ones Unity does not serialize, and
                // shares lists and arrays with the original; Unity's Instantiate copies serialized
                // fields only, giving fresh copies of lists.
                Component clone = (Component)sMemberwiseClone.Invoke(component, null);
                clone.mGameObject = copy;
                clone.OnCloned();
                copy.mComponents.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.mChildren) CloneTree(child.gameObject, to, map);
            return copy;
        }
    }
}
