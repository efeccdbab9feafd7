/*
 * Wraps a Unity WebCamTexture behind ICamera. Play validates the request and starts the texture in
 * the Opening state; UpdateFrame then moves it to Opened on the first real frame, measures frame
 * rate and fails the session when frames stop. A static field lets only one instance hold a camera
 * at a time. Stop, Release and both failure paths go through Dispose to drop the texture. Every
 * user callback and event handler runs through InvokeCallback, so an exception is logged instead
 * of interrupting state handling.
 */
using System;
using Evtebex.Camera2;
using App.Text;
using UnityEngine;

namespace App.NativeBridge
{
    internal sealed class WebCameraDevice : ICamera
    {
        /// <summary>
        /// Instance currently holding a camera, shared across instances so a second one cannot
        /// start while this one is busy; cleared by Dispose and when play mode starts.
        /// </summary>
        private static WebCameraDevice active;
        private WebCamTexture webCamTexture;
        private bool isDisposed;
        /// <summary>
        /// Realtime of the last accepted frame, or of Play before any frame; the watchdog measures
        /// from here.
        /// </summary>
        private float lastFrameTime;
        private float fpsWindowStart;
        private int fpsFrameCount;
        private CameraResolution requestedResolution;
        private CameraResolution selectedResolution;
        private bool allowsFallback;
        private Action<bool, CameraError> playCompleted;
        /// <summary>
        /// Time.frameCount of the last accepted frame; -1 means none yet, so DidUpdateThisFrame
        /// stays false until a frame arrives.
        /// </summary>
        private int renderedFrameCount = -1;

        internal bool IsStarting { get; set; }

        public bool IsSupported => false;
        public CameraState State { get; private set; }
        public bool IsPlaying => State == CameraState.Opened;
        /// <summary>
        /// Busy means a texture is held, from a successful start until Dispose, including the whole
        /// Opening phase.
        /// </summary>
        public bool IsBusy => webCamTexture != null;
        public Texture Texture => webCamTexture;
        public int Width => IsPlaying && webCamTexture != null ? webCamTexture.width : 0;
        public int Height => IsPlaying && webCamTexture != null ? webCamTexture.height : 0;
        public bool DidUpdateThisFrame => IsPlaying && renderedFrameCount == Time.frameCount;
        public float Fps { get; private set; }
        public CameraResolution RequestedResolution => requestedResolution?.Copy();
        public CameraResolution SelectedResolution => selectedResolution?.Copy();
        public CameraError LastError { get; private set; }

        public event Action<CameraState> StateChanged;
        public event Action<CameraError> ErrorOccurred;

        /// <summary>
        /// Runs at the start of play mode, so a reference left from an earlier session cannot block
        /// Play when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetState()
        {
            active = null;
        }

        /// <summary>
        /// Each entry's id is the WebCamTexture device name, the id Play later matches; sizes is
        /// always empty because no supported sizes are queried.
        /// </summary>
        public CameraDeviceInfo[] GetDevices()
        {
            if (!IsSupported) throw new PlatformNotSupportedException(StringTable.GetWebCamDevicesUnsupportedMessage());
            var devices = WebCamTexture.devices;
            var result = new CameraDeviceInfo[devices.Length];
            for (int i = 0; i < devices.Length; i++)
            {
                result[i] = new CameraDeviceInfo
                {
                    id = devices[i].name,
                    lensFacing = devices[i].isFrontFacing ? StringTable.GetFrontFacing() : StringTable.GetBackFacing(),
                    hardwareLevel = StringTable.GetExternalHardwareLevel(),
                    sizes = new CameraResolution[0]
                };
            }
            return result;
        }

        /// <summary>
        /// The callback always runs through InvokeCallback: false when unsupported or released,
        /// true at once when already authorised, otherwise after the asynchronous request, where a
        /// release in the meantime also yields false.
        /// </summary>
        public void RequestPermission(Action<bool> completed)
        {
            if (!IsSupported || isDisposed)
            {
                InvokeCallback(() => completed?.Invoke(false));
                return;
            }
            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                InvokeCallback(() => completed?.Invoke(true));
                return;
            }
            Application.RequestUserAuthorization(UserAuthorization.WebCam)
                .completed += operation => InvokeCallback(() => completed?.Invoke(!isDisposed && Application.HasUserAuthorization(UserAuthorization.WebCam)));
        }

        /// <summary>
        /// Each rejected request returns false through Fail; on success it returns true in the
        /// Opening state and keeps completed until the first frame, a failure or Stop resolves it.
        /// </summary>
        public bool Play(CameraSettings settings, Action<bool, CameraError> completed = null)
        {
            if (isDisposed) return Fail(StringTable.GetReleasedCode(), StringTable.GetWebCamReleasedMessage(), completed);
            if (!IsSupported) return Fail(StringTable.GetUnsupportedCode(), StringTable.GetWebCamUnsupportedMessage(), completed);
            // This rejection reaches Fail with IsBusy true, so the running session's state is not
            // switched to Error.
            if (IsBusy || active != null && active.IsBusy) return Fail(StringTable.GetBusyCode(), StringTable.GetWebCamBusyMessage(), completed);
            if (IsStarting) return Fail(StringTable.GetSuspendedCode(), StringTable.GetWebCamStartingMessage(), completed);
            if (settings == null || string.IsNullOrEmpty(settings.CameraId) || settings.Width <= 0 || settings.Height <= 0 || settings.TargetFps <= 0)
                return Fail(StringTable.GetInvalidSettingsCode(), StringTable.GetWebCamInvalidSettingsMessage(), completed);

            try
            {
                bool exists = false;
                // The id must match a device name exactly; an unlisted camera is rejected before
                // any texture is created.
                foreach (var device in GetDevices())
                {
                    if (device.id == settings.CameraId) exists = true;
                }
                if (!exists) return Fail(StringTable.GetUnknownCameraCode(), StringTable.GetUnknownWebCamMessage(), completed);
                webCamTexture = new WebCamTexture(settings.CameraId, settings.Width, settings.Height, settings.TargetFps);
                webCamTexture.Play();
            }
            catch (Exception exception)
            {
                // A texture created before the exception is stopped and destroyed here, so IsBusy
                // does not stay true.
                Dispose();
                return Fail(StringTable.GetOpenFailedCode(), exception.Message, completed);
            }

            active = this;
            requestedResolution = new CameraResolution { width = settings.Width, height = settings.Height };
            selectedResolution = null;
            allowsFallback = settings.AllowResolutionFallback;
            LastError = null;
            Fps = 0;
            fpsFrameCount = 0;
            renderedFrameCount = -1;
            // Both timers start at Play, so the watchdog allows 15 seconds for the first frame to
            // arrive.
            fpsWindowStart = lastFrameTime = Time.realtimeSinceStartup;
            playCompleted = completed;
            SetState(CameraState.Opening);
            return true;
        }

        /// <summary>
        /// Opening becomes Opened only here, so this has to run every frame while a session is
        /// active; without a texture or outside Opening and Opened it returns at once.
        /// </summary>
        internal void UpdateFrame()
        {
            if (webCamTexture == null || (State != CameraState.Opening && State != CameraState.Opened)) return;
            float now = Time.realtimeSinceStartup;
            // Frames of 16 pixels or less on a side are ignored and neither complete opening nor
            // reset the watchdog.
            if (webCamTexture.didUpdateThisFrame && webCamTexture.width > 16 && webCamTexture.height > 16)
            {
                // Without fallback any other size ends the session, e.g. requesting 1920x1080 and
                // receiving 1280x720 fails on that first frame.
                if (!allowsFallback && (webCamTexture.width != requestedResolution.width || webCamTexture.height != requestedResolution.height))
                {
                    Fail(StringTable.GetResolutionUnavailableCode(), StringTable.GetWebCamResolutionMessage());
                    return;
                }
                renderedFrameCount = Time.frameCount;
                lastFrameTime = now;
                fpsFrameCount++;
                if (State == CameraState.Opening)
                {
                    selectedResolution = new CameraResolution { width = webCamTexture.width, height = webCamTexture.height };
                    // The callback is taken out before the state change, so a re-entrant Stop or
                    // failure cannot invoke it a second time.
                    var completed = playCompleted;
                    playCompleted = null;
                    SetState(CameraState.Opened);
                    InvokeCallback(completed, true, null);
                }
            }
            // The completion callback or a state handler above may have stopped the camera,
            // leaving nothing to measure.
            if (webCamTexture == null) return;
            // More than 15 seconds without an accepted frame fails the session, with a code that
            // depends on whether it had opened.
            if (now - lastFrameTime > 15) Fail(State == CameraState.Opening ? StringTable.GetOpenTimeoutCode() : StringTable.GetFramesStoppedCode(), StringTable.GetNoFrameMessage());
            else if (now - fpsWindowStart >= 1)
            {
                // Example: 30 frames counted over a window of 1.25 seconds give an Fps of 24.
                Fps = fpsFrameCount / (now - fpsWindowStart);
                fpsFrameCount = 0;
                fpsWindowStart = now;
            }
        }

        /// <summary>
        /// Dispose runs before the Closed notification, so handlers already see IsBusy false; a
        /// pending Play callback then receives false with a stop error, and completed runs last.
        /// </summary>
        public void Stop(Action completed = null)
        {
            var pending = playCompleted;
            playCompleted = null;
            Dispose();
            Fps = 0;
            renderedFrameCount = -1;
            SetState(CameraState.Closed);
            InvokeCallback(() => pending?.Invoke(false, new CameraError(StringTable.GetCancelledCode(), StringTable.GetStopRequestedMessage())));
            InvokeCallback(completed);
        }

        public void Release()
        {
            if (isDisposed) return;
            isDisposed = true;
            // Handlers are dropped first, so subscribers get no Closed notification from a
            // release, and any later Play or permission request fails at once.
            StateChanged = null;
            ErrorOccurred = null;
            Stop(null);
        }

        private void Dispose()
        {
            // The field is cleared before stopping so re-entrant code sees no camera; finally
            // destroys the texture even when Stop throws, with DestroyImmediate used outside play
            // mode.
            var owned = webCamTexture;
            webCamTexture = null;
            if (active == this) active = null;
            if (owned == null) return;
            try { owned.Stop(); }
            finally
            {
                if (Application.isPlaying) UnityEngine.Object.Destroy(owned); else UnityEngine.Object.DestroyImmediate(owned);
            }
        }

        /// <summary>
        /// Used for rejected Play calls: it records and reports the error but releases nothing, and
        /// sets Error only when no texture is held.
        /// </summary>
        private bool Fail(string code, string message, Action<bool, CameraError> completed)
        {
            var error = new CameraError(code, message);
            LastError = error;
            if (!IsBusy) SetState(CameraState.Error);
            RaiseError(error);
            InvokeCallback(completed, false, error);
            return false;
        }

        /// <summary>
        /// Used when a running session fails: it disposes the texture, zeroes Fps, enters Error and
        /// hands the error to any Play callback still pending.
        /// </summary>
        private void Fail(string code, string message)
        {
            var error = new CameraError(code, message);
            var pending = playCompleted;
            playCompleted = null;
            Dispose();
            Fps = 0;
            LastError = error;
            SetState(CameraState.Error);
            RaiseError(error);
            InvokeCallback(pending, false, error);
        }

        private void SetState(CameraState next)
        {
            if (State == next) return;
            State = next;
            var handler = StateChanged;
            // Handlers are invoked one by one, so one that throws is logged and the others still
            // run.
            if (handler != null) foreach (Action<CameraState> callback in handler.GetInvocationList()) InvokeCallback(() => callback(next));
        }

        private void RaiseError(CameraError error)
        {
            var handler = ErrorOccurred;
            if (handler != null) foreach (Action<CameraError> callback in handler.GetInvocationList()) InvokeCallback(() => callback(error));
        }

        private static void InvokeCallback(Action<bool, CameraError> callback, bool success, CameraError error)
        {
            try { callback?.Invoke(success, error); }
            catch (Exception exception) { Debug.LogException(exception); }
        }

        private static void InvokeCallback(Action callback)
        {
            try { callback?.Invoke(); }
            catch (Exception exception) { Debug.LogException(exception); }
        }
    }
}
