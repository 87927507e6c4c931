/*
 * Integer-backed enumerations for recording size and zoom, file storage location, target and video
 * status, and video layout.
 */
namespace easyar
{
    public enum RecordVideoSize : int
    {
        Vid1080p = 2,
        Vid720p = 16,
        Vid480p = 128
    }

    public enum RecordZoomMode : int
    {
        NoZoomAndClip = 0,
        ZoomInWithAllContent = 1
    }

    public enum StorageType : int
    {
        App = 0,
        Assets = 1,
        Absolute = 2
    }

    public enum TargetStatus : int
    {
        Unknown = 0,
        Undefined = 1,
        Detected = 2,
        Tracked = 3
    }

    public enum VideoStatus : int
    {
        /// <summary>
        /// Error is the only negative status; an uninitialized VideoStatus defaults to zero, which
        /// is Ready.
        /// </summary>
        Error = -1,
        Ready = 0,
        Completed = 1
    }

    public enum VideoType : int
    {
        Normal = 0,
        TransparentSideBySide = 1,
        TransparentTopAndBottom = 2
    }
}
