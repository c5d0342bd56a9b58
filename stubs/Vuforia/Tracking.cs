// Stand-in for Vuforia's tracking: the tracker manager, object tracker, datasets (read from the
// dataset XML's ImageTarget entries), the target builder, trackables and their behaviours. The
// player reports a target by name (TrackerManager.Report) and every behaviour of that name tells
// its handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class Trackable
    {
        public string Name { get; internal set; }
    }

    public class ObjectTarget : Trackable
    {
        /// <summary>
        /// Both methods only log and return true, unlike Vuforia, which turns extended tracking of
        /// the target on or off.
        /// </summary>
        public bool StartExtendedTracking() { Debug.Log("Extended tracking started: " + Name); return true; }
        public bool StopExtendedTracking() { Debug.Log("Extended tracking stopped: " + Name); return true; }
    }

    public class ImageTarget : ObjectTarget { }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();
        public string mTrackableName = string.Empty;
        public Trackable Trackable { get; internal set; }
        public string TrackableName { get { return mTrackableName; } }
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            mHandlers.Add(handler);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            return mHandlers.Remove(handler);
        }

        internal void SetStatus(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler handler in mHandlers.ToList()) handler.OnTrackableStateChanged(previous, status);
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            mHandlers = new List<ITrackableEventHandler>();
        }
    }

    public abstract class ImageTargetAbstractBehaviour : TrackableBehaviour { }
    public abstract class CylinderTargetAbstractBehaviour : TrackableBehaviour { }
    public abstract class CloudRecoAbstractBehaviour : MonoBehaviour { }
    public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
    public abstract class DeviceTrackerAbstractBehaviour : MonoBehaviour { }
    public abstract class DigitalEyewearAbstractBehaviour : MonoBehaviour { }
    public abstract class HideExcessAreaAbstractBehaviour : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Method)]
    public class FactorySetter : Attribute { }

    public interface IBehaviourComponentFactory
    {
        ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject);
    }

    /// <summary>Makes the behaviours of new targets; until a factory is set it makes none.</summary>
    public static class BehaviourComponentFactory
    {
        class NullFactory : IBehaviourComponentFactory
        {
            public ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject) { return null; }
        }

        public static IBehaviourComponentFactory Instance { get; set; } = new NullFactory();
    }

    /// <summary>Makes the project's own behaviour classes.</summary>
    public class VuforiaBehaviourComponentFactory : IBehaviourComponentFactory
    {
        public ImageTargetAbstractBehaviour AddImageTargetBehaviour(GameObject gameObject)
        {
            return gameObject.AddComponent<ImageTargetBehaviour>();
        }
    }

    public class TrackableSource
    {
        internal string mName;
    }

    public class DataSet
    {
        public static bool Exists(string path, VuforiaUnity.StorageType storageType)
        {
            // The storage type is ignored and the path is checked as given, unlike Vuforia, which
            // resolves the path by storage type, for example STORAGE_APPRESOURCE under
            // StreamingAssets.
            return File.Exists(path) && File.Exists(Path.ChangeExtension(path, ".dat"));
        }

        /// <summary>Makes a target for each ImageTarget entry of the dataset XML.</summary>
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (!Exists(path, storageType)) return false;
            string[] names;
            try { names = XDocument.Load(path).Descendants("ImageTarget").Select(e => (string)e.Attribute("name")).ToArray(); }
            catch (System.Xml.XmlException) { return false; }
            foreach (string targetName in names)
            {
                if (CreateTrackable(new TrackableSource { mName = targetName }, new GameObject(targetName)) == null) return false;
            }
            return true;
        }

        public TrackableBehaviour CreateTrackable(TrackableSource source, GameObject gameObject)
        {
            TrackableBehaviour behaviour = gameObject.GetComponent<TrackableBehaviour>() ?? BehaviourComponentFactory.Instance.AddImageTargetBehaviour(gameObject);
            if (behaviour == null) return null;
            behaviour.mTrackableName = source.mName;
            behaviour.Trackable = new ImageTarget { Name = source.mName };
            return behaviour;
        }
    }

    /// <summary>Builds a target from the camera's current picture.</summary>
    public class ImageTargetBuilder
    {
        TrackableSource mSource;

        /// <summary>
        /// sceneSizeWidth is ignored, and the source is ready as soon as Build returns whenever a
        /// grayscale picture is available, unlike Vuforia, which builds the target over later
        /// frames and returns null from GetTrackableSource until it is done.
        /// </summary>
        public bool Build(string targetName, float sceneSizeWidth)
        {
            Image picture = CameraDevice.Instance.GetCameraImage(Image.PIXEL_FORMAT.GRAYSCALE);
            mSource = picture == null ? null : new TrackableSource { mName = targetName };
            return mSource != null;
        }

        public TrackableSource GetTrackableSource() { return mSource; }
    }

    public abstract class Tracker
    {
        /// <summary>
        /// Always returns true and starts nothing, unlike Vuforia, where the tracker only works
        /// after it has been started.
        /// </summary>
        public bool Start() { return true; }
    }

    public class ObjectTracker : Tracker
    {
        public ImageTargetBuilder ImageTargetBuilder { get; } = new ImageTargetBuilder();
        public DataSet CreateDataSet() { return new DataSet(); }
        /// <summary>
        /// Always returns true and records nothing, so every loaded dataset's targets can be
        /// reported, unlike Vuforia, where only the targets of an activated dataset are tracked.
        /// </summary>
        public bool ActivateDataSet(DataSet dataSet) { return true; }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            return UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>();
        }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; private set; } = new TrackerManager();
        readonly ObjectTracker mObjectTracker = new ObjectTracker();
        readonly StateManager mStateManager = new StateManager();

        public static void Reset() { Instance = new TrackerManager(); }

        public T GetTracker<T>() where T : Tracker { return mObjectTracker as T; }
        public StateManager GetStateManager() { return mStateManager; }

        /// <summary>The tracker reports a target: every active behaviour of that name tells its handlers.</summary>
        public void Report(string targetName, TrackableBehaviour.Status status)
        {
            foreach (TrackableBehaviour tb in UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().Where(t => t.TrackableName == targetName))
                tb.SetStatus(status);
        }
    }
}
