// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Only the members the app's scripts call; each does its work so the scripts run in the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.mDestroyed, bNull = b is null || b.mDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.mDestroyed; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj) Engine.PendingDestroy.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                T found = go.GetComponent<T>();
                if (found) return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.ActiveObjects().SelectMany(g => g.mComponents.Where(c => !c.mDestroyed).OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActive = true;
        internal bool mIsPrefab;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "New Game Object") : this(name, false) { }

        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            mIsPrefab = prefab;
            // Unity's constructor gives a plain Transform; every object here gets a RectTransform.
            transform = new RectTransform();
            transform.mGameObject = this;
            mComponents.Add(transform);
            if (!prefab) Engine.Objects.Add(this);
        }

        /// <summary>A prefab asset: kept outside the scene until it is instantiated.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

        public bool activeSelf { get { return mActive; } }
        public bool activeInHierarchy
        {
            get { return !mDestroyed && !mIsPrefab && mActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActive == value) return;
            List<Behaviour> before = Engine.LiveBehaviours(this);
            mActive = value;
            Engine.Switched(before, Engine.LiveBehaviours(this));
        }

        public static GameObject Find(string name)
        {
            // Whole names only; Unity's Find also follows a '/' path through the hierarchy.
            return Engine.ActiveObjects().FirstOrDefault(g => g.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag matches nothing here, where Unity throws.
            return Engine.ActiveObjects().Where(g => g.tag == tag).ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.mGameObject = this;
            mComponents.Add(component);
            if (component is Behaviour b && activeInHierarchy) Engine.Switched(new List<Behaviour>(), new List<Behaviour> { b });
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return mComponents.Where(c => !c.mDestroyed).OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            var found = new List<T>();
            foreach (Transform t in transform.SelfAndDescendants())
            {
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.mComponents.Where(c => !c.mDestroyed).OfType<T>());
            }
            return found.ToArray();
        }

        /// <summary>Calls the named method on every component that has it; a string argument is
        /// converted to the method's parameter type.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in mComponents.ToList())
            {
                // Unlike Unity, a zero-parameter method is skipped when a value is sent, and
                // inactive objects still get the message.
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == (value == null ? 0 : 1));
                if (m == null) continue;
                received = true;
                object[] args = value == null ? null : new[] { Argument(value, m.GetParameters()[0].ParameterType) };
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            // Unity logs a missing receiver as an error; this logs a plain message.
            if (!received) Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
        }

        /// <summary>A string from the player becomes the parameter's type; "X,Y" for a Vector2.</summary>
        static object Argument(object value, Type type)
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            // Unity passes the value unconverted; this string conversion is the stub's own.
            if (type != typeof(Vector2) || !(value is string s)) return Convert.ChangeType(value, type, culture);
            string[] xy = s.Split(',');
            return new Vector2(float.Parse(xy[0], culture), float.Parse(xy[1], culture));
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public new string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public T GetComponent<T>() where T : class { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>Called on the copy made by Instantiate, to drop per-instance state.</summary>
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                bool wasLive = IsLive;
                mEnabled = value;
                if (wasLive != IsLive) Engine.Switched(wasLive ? new List<Behaviour> { this } : new List<Behaviour>(), IsLive ? new List<Behaviour> { this } : new List<Behaviour>());
            }
        }
        internal bool IsLive { get { return !mDestroyed && mEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            if (!gameObject.activeInHierarchy)
            {
                // Unity reports this as an error; here it is a plain message.
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive");
                coroutine.mDone = true;
                return coroutine;
            }
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal override void OnCloned() { mAwoken = false; mStarted = false; }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return mParent; } set { SetParent(value); } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }

        public Vector3 position
        {
            // Parent rotation and scale are ignored here; Unity applies both when composing the
            // world position.
            get { return mParent == null ? localPosition : mParent.position + localPosition; }
            set { localPosition = mParent == null ? value : value - mParent.position; }
        }

        public void SetParent(Transform newParent)
        {
            if (mParent != null) mParent.mChildren.Remove(this);
            // localPosition is kept, so the world position moves; Unity's SetParent keeps the
            // world position by default.
            mParent = newParent;
            if (newParent != null) newParent.mChildren.Add(this);
        }

        public Transform FindChild(string childName)
        {
            // Direct children with that exact name only; Unity's FindChild also takes a '/' path.
            return mChildren.FirstOrDefault(c => c.gameObject.name == childName);
        }

        public void Translate(Vector3 translation) { position = position + translation; }

        public void SetAsFirstSibling()
        {
            if (mParent == null) return;
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(0, this);
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in mChildren.ToList())
                foreach (Transform t in child.SelfAndDescendants()) yield return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin, offsetMax, sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Unity offsets the rect's corner by minus pivot times size; here it stays at zero.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); } }
    }
}
