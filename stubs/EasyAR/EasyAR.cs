// Stand-in for the EasyAR SDK and its camera (a device, not rebuilt): image targets, and an image tracker whose camera
// is the image file named by the setting EASYAR_CAMERA_IMAGE, read each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace easyar
{
    public class Buffer : IDisposable
    {
        internal readonly byte[] bytes;

        internal Buffer(byte[] bytes) => this.bytes = bytes;

        public Buffer Clone() => new Buffer((byte[])bytes.Clone());

        /// <summary>
        /// Does nothing here, unlike EasyAR, where Dispose releases the native object.
        /// </summary>
        public void Dispose() { }
    }

    public class Optional<T>
    {
        readonly T value;

        internal Optional(T value, bool some)
        {
            this.value = value;
            OnSome = some;
        }

        public bool OnSome { get; }

        public bool OnNone => !OnSome;

        public T Value => OnSome ? value : throw new InvalidOperationException("Optional has no value");
    }

    public class Image : IDisposable
    {
        internal readonly byte[] bytes;

        internal Image(byte[] bytes) => this.bytes = bytes;

        public void Dispose() { }
    }

    public static class ImageHelper
    {
        static readonly byte[] png = { 0x89, 0x50, 0x4E, 0x47 }, jpeg = { 0xFF, 0xD8, 0xFF };

        /// <summary>An image where the bytes are a PNG or a JPEG, else none.</summary>
        public static Optional<Image> decode(Buffer buffer)
        {
            // Only the leading PNG or JPEG signature is checked, and the bytes are kept undecoded,
            // unlike EasyAR, which decodes the pixels.
            var b = buffer.bytes;
            var image = b.Take(4).SequenceEqual(png) || b.Take(3).SequenceEqual(jpeg);
            return new Optional<Image>(image ? new Image(b) : null, image);
        }
    }

    public class ImageTargetParameters : IDisposable
    {
        internal Image image;

        public void setImage(Image image) => this.image = image;

        /// <summary>
        /// Name, scale, uid and meta are ignored here, unlike EasyAR, where the target keeps them.
        /// </summary>
        public void setName(string name) { }

        public void setScale(float scale) { }

        public void setUid(string uid) { }

        public void setMeta(string meta) { }

        public void Dispose() { }
    }

    public class Target { }

    public class ImageTarget : Target
    {
        internal byte[] image;

        public static Optional<ImageTarget> createFromParameters(ImageTargetParameters parameters) =>
            parameters.image == null
                ? new Optional<ImageTarget>(null, false)
                : new Optional<ImageTarget>(new ImageTarget { image = parameters.image.bytes }, true);
    }

    public enum PathType
    {
        Absolute
    }

    public static class FileUtil
    {
        public static IEnumerator LoadFile(string path, PathType type, Action<Buffer> onLoad)
        {
            yield return null;
            if (!File.Exists(path))
            {
                Debug.LogError("LoadFile failed: " + path);
                yield break;
            }
            onLoad(new Buffer(File.ReadAllBytes(path)));
        }
    }

    public class ThreadWorker
    {
        /// <summary>Runs the action off the main thread.</summary>
        public void Run(Action action) => Task.Run(action);
    }

    public class EasyARController : MonoBehaviour
    {
        public static EasyARController Instance { get; private set; }

        public ThreadWorker Worker { get; } = new ThreadWorker();

        void Awake() => Instance = this;
    }

    public class ImageTargetController : MonoBehaviour
    {
        public enum DataSource
        {
            ImageFile,
            TargetDataFile,
            Target
        }

        public DataSource SourceType;
        public Target TargetSource;
        ImageTrackerFrameFilter tracker;
        internal bool found;

        public event Action TargetFound;
        public event Action TargetLost;
        public event Action<Target, bool> TargetLoad;
        public event Action<Target, bool> TargetUnload;

        /// <summary>Setting it loads the target into that tracker.</summary>
        public ImageTrackerFrameFilter Tracker
        {
            get => tracker;
            set
            {
                tracker = value;
                if (value) value.LoadTarget(this);
            }
        }

        internal void Raise(bool? find, bool load)
        {
            if (find == true) TargetFound?.Invoke();
            else if (find == false) TargetLost?.Invoke();
            else if (load) TargetLoad?.Invoke(TargetSource, true);
            else TargetUnload?.Invoke(TargetSource, true);
        }

        protected virtual void OnDestroy()
        {
            if (tracker) tracker.targets.Remove(this);
        }
    }

    public class ImageTrackerFrameFilter : MonoBehaviour
    {
        internal readonly List<ImageTargetController> targets = new List<ImageTargetController>();

        internal void LoadTarget(ImageTargetController controller)
        {
            targets.Add(controller);
            controller.Raise(null, true);
        }

        public void UnloadTarget(ImageTargetController controller)
        {
            if (targets.Remove(controller)) controller.Raise(null, false);
        }

        /// <summary>
        /// A target counts as found only when the camera file's bytes equal its image bytes
        /// exactly, unlike EasyAR, which tracks images in camera frames.
        /// </summary>
        void Update()
        {
            byte[] seen = null;
            try
            {
                seen = File.ReadAllBytes(Environment.GetEnvironmentVariable("EASYAR_CAMERA_IMAGE"));
            }
            catch (Exception)
            {
            }
            foreach (var c in targets.ToList().Where(c => c))
            {
                var shows = seen != null && c.TargetSource is ImageTarget t && seen.AsSpan().SequenceEqual(t.image);
                if (shows == c.found) continue;
                c.found = shows;
                c.Raise(shows, false);
            }
        }
    }
}
