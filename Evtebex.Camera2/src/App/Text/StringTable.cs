/*
 * Holds the runtime's fixed strings: error codes and messages, Android and Java plug-in names,
 * texture and object names, and the separators used by ToString. Each getter returns one constant,
 * named by what it is for.
 */
namespace App.Text
{
    /// <summary>
    /// Codes are short lowercase hyphenated tokens and messages are full sentences; in the web
    /// camera code each code travels with a message inside one CameraError, so a message can be
    /// reworded without changing the code it is paired with.
    /// </summary>
    internal static class StringTable
    {
        internal static string GetUnavailableReason() { return "The camera needs the OpenGL ES 3 graphics API."; }
        internal static string GetCameraPermission() { return "android.permission.CAMERA"; }
        internal static string GetUnknownCameraIdMessage() { return "Unknown camera id: "; }
        internal static string GetCameraIdParameter() { return "cameraId"; }
        internal static string GetPluginClass() { return "com.evtebex.camera2.Camera2Plugin"; }
        internal static string GetDevicesJsonMethod() { return "getCameraDevicesJson"; }
        internal static string GetUnityPlayerClass() { return "com.unity3d.player.UnityPlayer"; }
        internal static string GetCurrentActivityField() { return "currentActivity"; }
        internal static string GetInitializeMethod() { return "initialize"; }
        internal static string GetBackendLiveMessage() { return "The native backend cannot be changed while a camera session is live."; }
        internal static string GetDiagnosticPatternId() { return "diagnostic-pattern"; }
        /// <summary>
        /// The released, busy, suspended, unsupported, invalid-settings and unknown-camera codes
        /// are also used by the web camera device, which pairs them with the WebCam messages
        /// further down.
        /// </summary>
        internal static string GetReleasedCode() { return "released"; }
        internal static string GetReleasedMessage() { return "The camera has been released."; }
        internal static string GetBusyCode() { return "busy"; }
        internal static string GetBusyMessage() { return "A camera session is already open or closing."; }
        /// <summary>
        /// The web camera device also returns this code while IsStarting is set, with a message
        /// saying the camera is still starting, so the code is not limited to the paused case this
        /// message describes.
        /// </summary>
        internal static string GetSuspendedCode() { return "suspended"; }
        internal static string GetSuspendedMessage() { return "The camera is paused, disabled or suspended."; }
        internal static string GetUnsupportedCode() { return "unsupported"; }
        internal static string GetInvalidSettingsCode() { return "invalid-settings"; }
        /// <summary>
        /// This text says at least 1 where the web camera variant says above 0; for integers both
        /// match WebCameraDevice.Play's rejection of values of 0 or less, so a change to that check
        /// needs both texts updated.
        /// </summary>
        internal static string GetInvalidSettingsMessage() { return "CameraId must be set, and Width, Height and TargetFps must be at least 1."; }
        internal static string GetNoPermissionCode() { return "no-permission"; }
        internal static string GetNoPermissionMessage() { return "The camera permission has not been granted."; }
        internal static string GetUnknownCameraCode() { return "unknown-camera"; }
        internal static string GetUnknownCameraMessage() { return "No camera has the id "; }
        internal static string GetNoResolutionCode() { return "no-resolution"; }
        internal static string GetNoResolutionMessage() { return "The camera reports no supported resolution."; }
        /// <summary>
        /// The web camera raises this code, with GetWebCamResolutionMessage, on the first frame of
        /// another size when fallback is off.
        /// </summary>
        internal static string GetResolutionUnavailableCode() { return "resolution-unavailable"; }
        internal static string GetResolutionUnavailableMessage() { return "The camera does not support the requested resolution and fallback is off."; }
        internal static string GetNoSessionHandleMessage() { return "The native library returned no session handle."; }
        /// <summary>
        /// When creating or starting the web camera texture throws, this code is paired with the
        /// exception's own message, not with a text from this table.
        /// </summary>
        internal static string GetOpenFailedCode() { return "open-failed"; }
        internal static string GetWarningPrefix() { return "WARNING: "; }
        internal static string GetNativeWarningCode() { return "native-warning"; }
        internal static string GetNativeFailureCode() { return "native-failure"; }
        /// <summary>
        /// Stop reports a Play still waiting for its first frame with this code and
        /// GetStopRequestedMessage.
        /// </summary>
        internal static string GetCancelledCode() { return "cancelled"; }
        internal static string GetClosedBeforeOpenedMessage() { return "The camera closed before opening completed."; }
        internal static string GetCloseRequestedMessage() { return "Close was requested."; }
        internal static string GetResolutionSeparator() { return "x"; }
        internal static string GetWidthParameter() { return "width"; }
        internal static string GetErrorSeparator() { return ": "; }
        internal static string GetRenderPumpName() { return "EvtebexCameraRenderPump"; }
        /// <summary>
        /// The render pump passes this text to the callback in place of the native error text once
        /// the texture is found missing or of another size.
        /// </summary>
        internal static string GetTextureLostMessage() { return "The camera texture was lost or resized."; }
        internal static string GetCameraTextureName() { return "EvtebexCameraTexture"; }
        internal static string GetDiagnosticTextureName() { return "EvtebexDiagnosticPattern"; }
        /// <summary>
        /// This is the message of the InvalidOperationException thrown when RenderTexture.Create
        /// returns false.
        /// </summary>
        internal static string GetTextureNotCreatedMessage() { return "The camera texture could not be created."; }
        /// <summary>
        /// The text is identical to GetWebCamUnsupportedMessage; this one goes into the exception
        /// thrown by GetDevices, the other into the error reported by a rejected Play.
        /// </summary>
        internal static string GetWebCamDevicesUnsupportedMessage() { return "Web cameras are not supported on this platform."; }
        /// <summary>
        /// These are the lensFacing values of web camera entries, chosen by isFrontFacing; every
        /// such entry gets GetExternalHardwareLevel as its hardware level.
        /// </summary>
        internal static string GetBackFacing() { return "back"; }
        internal static string GetFrontFacing() { return "front"; }
        internal static string GetExternalHardwareLevel() { return "EXTERNAL"; }
        internal static string GetWebCamReleasedMessage() { return "The web camera has been released."; }
        internal static string GetWebCamUnsupportedMessage() { return "Web cameras are not supported on this platform."; }
        internal static string GetWebCamBusyMessage() { return "A web camera is already in use."; }
        internal static string GetWebCamStartingMessage() { return "The web camera is still starting."; }
        internal static string GetWebCamInvalidSettingsMessage() { return "CameraId must be set, and Width, Height and TargetFps must be above 0."; }
        internal static string GetUnknownWebCamMessage() { return "No web camera has the requested id."; }
        internal static string GetWebCamResolutionMessage() { return "The web camera delivered another resolution and fallback is off."; }
        /// <summary>
        /// UpdateFrame picks open-timeout while the camera is still Opening and frames-stopped
        /// after Opened; both codes use GetNoFrameMessage.
        /// </summary>
        internal static string GetFramesStoppedCode() { return "frames-stopped"; }
        internal static string GetOpenTimeoutCode() { return "open-timeout"; }
        /// <summary>
        /// The 15 seconds here is text only; the watchdog threshold is a separate literal in
        /// UpdateFrame, so changing one means changing the other.
        /// </summary>
        internal static string GetNoFrameMessage() { return "No camera frame arrived for 15 seconds."; }
        internal static string GetStopRequestedMessage() { return "Stop was requested."; }
    }
}
