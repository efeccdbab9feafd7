/*
 * Holds the runtime's fixed strings: error codes and messages, Android and Java plug-in names,
 * texture and object names, and the separators used by ToString. Each getter returns one constant,
 * named by its number.
 */
namespace App.Text
{
    internal static class StringTable
    {
        internal static string GetString00() { return "The camera needs the OpenGL ES 3 graphics API."; }
        internal static string GetString01() { return "android.permission.CAMERA"; }
        internal static string GetString02() { return "Unknown camera id: "; }
        internal static string GetString03() { return "cameraId"; }
        internal static string GetString04() { return "com.evtebex.camera2.Camera2Plugin"; }
        internal static string GetString05() { return "getCameraDevicesJson"; }
        internal static string GetString06() { return "com.unity3d.player.UnityPlayer"; }
        internal static string GetString07() { return "currentActivity"; }
        internal static string GetString08() { return "initialize"; }
        internal static string GetString09() { return "The native backend cannot be changed while a camera session is live."; }
        internal static string GetString10() { return "diagnostic-pattern"; }
        internal static string GetString11() { return "released"; }
        internal static string GetString12() { return "The camera has been released."; }
        internal static string GetString13() { return "busy"; }
        internal static string GetString14() { return "A camera session is already open or closing."; }
        internal static string GetString15() { return "suspended"; }
        internal static string GetString16() { return "The camera is paused, disabled or suspended."; }
        internal static string GetString17() { return "unsupported"; }
        internal static string GetString18() { return "invalid-settings"; }
        internal static string GetString19() { return "CameraId must be set, and Width, Height and TargetFps must be at least 1."; }
        internal static string GetString20() { return "no-permission"; }
        internal static string GetString21() { return "The camera permission has not been granted."; }
        internal static string GetString22() { return "unknown-camera"; }
        internal static string GetString23() { return "No camera has the id "; }
        internal static string GetString24() { return "no-resolution"; }
        internal static string GetString25() { return "The camera reports no supported resolution."; }
        internal static string GetString26() { return "resolution-unavailable"; }
        internal static string GetString27() { return "The camera does not support the requested resolution and fallback is off."; }
        internal static string GetString28() { return "The native library returned no session handle."; }
        internal static string GetString29() { return "open-failed"; }
        internal static string GetString30() { return "WARNING: "; }
        internal static string GetString31() { return "native-warning"; }
        internal static string GetString32() { return "native-failure"; }
        internal static string GetString33() { return "cancelled"; }
        internal static string GetString34() { return "The camera closed before opening completed."; }
        internal static string GetString35() { return "Close was requested."; }
        internal static string GetString36() { return "x"; }
        internal static string GetString37() { return "width"; }
        internal static string GetString38() { return ": "; }
        internal static string GetString39() { return "EvtebexCameraRenderPump"; }
        internal static string GetString40() { return "The camera texture was lost or resized."; }
        internal static string GetString41() { return "EvtebexCameraTexture"; }
        internal static string GetString42() { return "EvtebexDiagnosticPattern"; }
        internal static string GetString43() { return "The camera texture could not be created."; }
        internal static string GetString44() { return "Web cameras are not supported on this platform."; }
        internal static string GetString45() { return "back"; }
        internal static string GetString46() { return "front"; }
        internal static string GetString47() { return "EXTERNAL"; }
        internal static string GetString48() { return "The web camera has been released."; }
        internal static string GetString49() { return "Web cameras are not supported on this platform."; }
        internal static string GetString50() { return "A web camera is already in use."; }
        internal static string GetString51() { return "The web camera is still starting."; }
        internal static string GetString52() { return "CameraId must be set, and Width, Height and TargetFps must be above 0."; }
        internal static string GetString53() { return "No web camera has the requested id."; }
        internal static string GetString54() { return "The web camera delivered another resolution and fallback is off."; }
        internal static string GetString55() { return "frames-stopped"; }
        internal static string GetString56() { return "open-timeout"; }
        internal static string GetString57() { return "No camera frame arrived for 15 seconds."; }
        internal static string GetString58() { return "Stop was requested."; }
    }
}
