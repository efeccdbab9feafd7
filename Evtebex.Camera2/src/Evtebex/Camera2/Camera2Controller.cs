/*
 * Drives one native camera session at a time through an ICameraBridge, tracked by a non-zero
 * integer handle that also marks the controller as busy. Open validates the state and settings,
 * looks up the device and resolves a size, allocates the texture, creates the session and
 * registers a frame callback, then reports Opening. That callback later moves the state to Opened,
 * Closing, Error or Closed and completes the pending open callback. Close asks the native side to
 * stop; queued close callbacks run when the callback reports the session closed. A generation
 * token makes callbacks from earlier sessions be ignored.
 */
using System;
using System.Collections.Generic;
using App.NativeBridge;
using App.Text;
using UnityEngine;

namespace Evtebex.Camera2;

public sealed class Camera2Controller : MonoBehaviour
{
    /// <summary>
    /// Zero means no session; otherwise it holds the value from CreateNativeSession until the
    /// native callback reports the session closed, or until Open fails after creating it.
    /// </summary>
    private int _handle;
    private bool _suspended;
    /// <summary>
    /// Set by the first failure message of a session; it blocks further state transitions and turns
    /// the final closed state into Error.
    /// </summary>
    private bool _failedOpen;
    /// <summary>
    /// Set by Close, so that messages and operation codes arriving during shutdown are not treated
    /// as failures or state changes.
    /// </summary>
    private bool _nativeStopping;
    private bool _released;
    private bool _paused;
    private float _fpsTime;
    private int _fpsBase;
    private int _frameCount;
    /// <summary>
    /// Unity frame number in which the frame serial last changed; -1 means no change has been seen
    /// since the open.
    /// </summary>
    private int _serialChangedFrame = -1;
    /// <summary>
    /// Incremented on each successful open; callbacks carry the value current when they were
    /// registered and are ignored once it differs.
    /// </summary>
    private int _generation;
    /// <summary>
    /// Pending open callback; every path that takes it clears the field first, so it runs at most
    /// once per open.
    /// </summary>
    private Action<bool, CameraError> _completion;
    /// <summary>
    /// Close callbacks wait here until the session is reported closed, or run at once when no
    /// session exists.
    /// </summary>
    private readonly List<Action> _closeCallbacks = new();
    private ICameraBridge _provider;
    private string _lastNativeError;
    private CameraResolution _requestedResolution;
    private CameraResolution _selectedResolution;
    private CameraResolution _outputResolution;
    private string _currentCameraId;
    private CameraState _state;
    private RenderTexture _texture;
    private float _fps;
    private CameraError _lastError;
    private Action<CameraState> _stateChanged;
    private Action<CameraError> _errorOccurred;

    internal bool IsSuspended()
    {
        return _suspended;
    }

    internal void SetSuspended(bool suspended)
    {
        _suspended = suspended;
    }

    internal ICameraBridge GetNativeBackend()
    {
        return _provider ?? (_provider = new NativeCameraProvider());
    }

    /// <summary>
    /// The bridge cannot be swapped while a handle is live, because that handle belongs to the
    /// bridge that created it.
    /// </summary>
    internal void SetNativeBackend(ICameraBridge backend)
    {
        if (_handle != 0)
        {
            throw new InvalidOperationException(StringTable.GetBackendLiveMessage());
        }

        _provider = backend;
    }

    /// <summary>
    /// Each getter returns a fresh copy, so callers cannot change the stored sizes.
    /// </summary>
    public CameraResolution RequestedResolution =>
        _requestedResolution != null ? _requestedResolution.Copy() : null;

    public CameraResolution SelectedResolution =>
        _selectedResolution != null ? _selectedResolution.Copy() : null;

    public CameraResolution OutputResolution =>
        _outputResolution != null ? _outputResolution.Copy() : null;

    public string CameraId => _currentCameraId;
    public CameraState State => _state;
    public bool IsOpened => State == CameraState.Opened;
    /// <summary>
    /// Example: the serial moves from 41 to 42 during Unity frame 900; this reads true only while
    /// Time.frameCount is still 900 and the state is Opened.
    /// </summary>
    public bool DidUpdateThisFrame => IsOpened && _serialChangedFrame == Time.frameCount;
    /// <summary>
    /// Busy covers everything from session creation to the closed report, including Opening and
    /// Closing, and Open is refused throughout.
    /// </summary>
    public bool IsBusy => _handle != 0;
    public RenderTexture Texture => _texture;
    public float Fps => _fps;
    public CameraError LastError => _lastError;
    public event Action<CameraState> StateChanged
    {
        add => _stateChanged += value;
        remove => _stateChanged -= value;
    }

    public event Action<CameraError> ErrorOccurred
    {
        add => _errorOccurred += value;
        remove => _errorOccurred -= value;
    }

    public void RequestPermission(Action<bool> callback)
    {
        Camera2Provider.RequestPermission(callback);
    }

    public CameraDeviceInfo[] GetDevices()
    {
        return GetNativeBackend().GetDevices();
    }

    public CameraResolution[] GetResolutions(string cameraId)
    {
        var devices = GetDevices();
        foreach (var device in devices)
        {
            if (device.id == cameraId)
            {
                return device.GetResolutions();
            }
        }

        throw new ArgumentException(StringTable.GetUnknownCameraIdMessage() + cameraId, StringTable.GetCameraIdParameter());
    }

    public bool Open(CameraSettings settings)
    {
        return Open(settings, false, null);
    }

    public bool Open(CameraSettings settings, Action<bool, CameraError> completed)
    {
        return Open(settings, false, completed);
    }

    /// <summary>
    /// Opens at 640x480 with the default 30 fps, skips the permission check and the device lookup,
    /// and leaves CameraId null.
    /// </summary>
    public bool OpenDiagnosticPattern()
    {
        return Open(new CameraSettings { CameraId = StringTable.GetDiagnosticPatternId(), Width = 640, Height = 480 }, true, null);
    }

    /// <summary>
    /// Records the error, optionally switches to Error, calls the caller's callback with false and
    /// returns false, so each guard can return its result directly.
    /// </summary>
    private bool Fail(string code, string message, Action<bool, CameraError> completed, bool publishState)
    {
        var error = new CameraError(code, message);
        RecordError(error, publishState);
        SafeInvoke(() => completed?.Invoke(false, error));
        return false;
    }

    private bool Open(CameraSettings settings, bool proceduralTestPattern, Action<bool, CameraError> completed)
    {
        // After Release, Error is published only when no handle is live, which leaves the Closing
        // state of a session still shutting down untouched.
        if (_released)
        {
            return Fail(StringTable.GetReleasedCode(), StringTable.GetReleasedMessage(), completed, _handle == 0);
        }

        // A second open while a session exists fails without changing the state, so the running
        // session keeps its reported state.
        if (_handle != 0)
        {
            return Fail(StringTable.GetBusyCode(), StringTable.GetBusyMessage(), completed, false);
        }

        if (_paused || IsSuspended() || !isActiveAndEnabled)
        {
            return Fail(StringTable.GetSuspendedCode(), StringTable.GetSuspendedMessage(), completed, true);
        }

        if (!GetNativeBackend().CheckSupported())
        {
            return Fail(StringTable.GetUnsupportedCode(), Camera2Provider.UnavailableReason, completed, true);
        }

        // The camera id must be non-empty and width, height and target fps at least 1; for
        // example, TargetFps 0 fails here.
        if (settings == null ||
            string.IsNullOrEmpty(settings.CameraId) ||
            settings.Width < 1 ||
            settings.Height < 1 ||
            settings.TargetFps < 1)
        {
            return Fail(StringTable.GetInvalidSettingsCode(), StringTable.GetInvalidSettingsMessage(), completed, true);
        }

        if (!proceduralTestPattern && !GetNativeBackend().IsInitialized())
        {
            return Fail(StringTable.GetNoPermissionCode(), StringTable.GetNoPermissionMessage(), completed, true);
        }

        try
        {
            CameraResolution selected = new CameraResolution { width = settings.Width, height = settings.Height };
            if (!proceduralTestPattern)
            {
                var devices = GetNativeBackend().GetDevices();
                CameraDeviceInfo device = null;
                foreach (var candidate in devices)
                {
                    if (candidate.id == settings.CameraId)
                    {
                        device = candidate;
                        break;
                    }
                }

                if (device == null)
                {
                    return Fail(StringTable.GetUnknownCameraCode(), StringTable.GetUnknownCameraMessage() + settings.CameraId, completed, true);
                }

                // The nearest supported size is chosen. With AllowResolutionFallback false,
                // anything but an exact match fails; for example, 1280x720 is requested but
                // 1280x960 is selected.
                selected = device.SelectResolution(settings.Width, settings.Height);
                if (selected == null)
                {
                    return Fail(StringTable.GetNoResolutionCode(), StringTable.GetNoResolutionMessage(), completed, true);
                }

                if (!settings.AllowResolutionFallback &&
                    (selected.width != settings.Width || selected.height != settings.Height))
                {
                    return Fail(StringTable.GetResolutionUnavailableCode(), StringTable.GetResolutionUnavailableMessage(), completed, true);
                }
            }

            // The native side receives exactly the resolved size, so fallback is cleared here.
            var nativeSettings = new CameraSettings
            {
                CameraId = settings.CameraId,
                Width = selected.width,
                Height = selected.height,
                TargetFps = settings.TargetFps,
                AllowResolutionFallback = false
            };

            _requestedResolution = new CameraResolution { width = settings.Width, height = settings.Height };
            _selectedResolution = selected.Copy();
            _outputResolution = null;
            _currentCameraId = proceduralTestPattern ? null : settings.CameraId;

            // The texture comes first because its native pointer is passed to CreateNativeSession;
            // it is sized to the selected resolution, not the requested one.
            _texture = GetNativeBackend().AllocateTexture(selected.width, selected.height, proceduralTestPattern);
            _handle = GetNativeBackend().CreateNativeSession(_texture, nativeSettings, proceduralTestPattern);
            // A zero handle counts as failure and goes to the catch block below.
            if (_handle == 0)
            {
                throw new InvalidOperationException(StringTable.GetNoSessionHandleMessage());
            }

            _failedOpen = false;
            _lastNativeError = null;
            _nativeStopping = false;
            _lastError = null;
            _fps = 0;
            _fpsBase = 0;
            _frameCount = 0;
            _serialChangedFrame = -1;
            _fpsTime = Time.realtimeSinceStartup;
            _completion = completed;
            // The closure below captures this token; a later open increments _generation and
            // silences this session's callbacks.
            int token = ++_generation;

            GetNativeBackend().SetFrameCallback(_handle, _texture, (operation, serial, message, closedInCallback) =>
                NativeCallback(token, operation, serial, message, closedInCallback));
            SetState(CameraState.Opening);
            return true;
        }
        catch (Exception exception)
        {
            // When a handle exists the session is closed natively and the handle cleared, since no
            // closed report can follow; otherwise only the texture was allocated, so it is released
            // and the field cleared.
            if (_handle != 0)
            {
                GetNativeBackend().CloseNativeSession(_handle);
                _handle = 0;
            }
            else if (_texture != null)
            {
                GetNativeBackend().ReleaseTexture(_texture);
                _texture = null;
            }

            _completion = null;
            return Fail(StringTable.GetOpenFailedCode(), exception.Message, completed, true);
        }
    }

    private void NativeCallback(
        int token,
        int operation,
        int serial,
        string message,
        bool closedInCallback)
    {
        // Drops callbacks from an earlier session, and any that arrive after the handle was
        // cleared.
        if (token != _generation || _handle == 0)
        {
            return;
        }

        // Any change in the native frame serial marks the current Unity frame as updated.
        if (serial != _frameCount)
        {
            _frameCount = serial;
            _serialChangedFrame = Time.frameCount;
        }

        // Messages starting with the warning prefix are recorded as errors without changing state,
        // and an immediate repeat of the same message is not reported again.
        if (!string.IsNullOrEmpty(message) &&
            message.StartsWith(StringTable.GetWarningPrefix()) &&
            message != _lastNativeError)
        {
            _lastNativeError = message;
            RecordError(new CameraError(StringTable.GetNativeWarningCode(), message), false);
        }

        // Any other non-empty message fails the session: the first one sets Error and completes
        // the pending open with false, and later ones are ignored until the next open.
        if (!string.IsNullOrEmpty(message) &&
            !message.StartsWith(StringTable.GetWarningPrefix()) &&
            !_failedOpen &&
            !_nativeStopping)
        {
            _failedOpen = true;
            var error = new CameraError(StringTable.GetNativeFailureCode(), message);
            Action<bool, CameraError> callback = _completion;
            _completion = null;
            // this != null is Unity's destroyed-object check; a destroyed or released controller
            // publishes nothing, but the open callback still runs.
            if (this != null && !_released)
            {
                RecordError(error, true);
            }

            SafeInvoke(callback, false, error);
        }

        // The closed report tears the session down. The handle and texture are cleared and the
        // state becomes Error after a failed open, Closed otherwise. Any pending open callback
        // receives false, and queued close callbacks run in order.
        if (closedInCallback)
        {
            _handle = 0;
            _texture = null;
            _outputResolution = null;
            _fps = 0;
            var callbacks = _closeCallbacks.ToArray();
            _closeCallbacks.Clear();
            var callback = _completion;
            _completion = null;
            if (_released)
            {
                // After Release the state is set directly, because the handlers were already
                // dropped.
                _state = CameraState.Closed;
            }
            else if (this != null)
            {
                SetState(_failedOpen ? CameraState.Error : CameraState.Closed);
            }

            SafeInvoke(callback, false, new CameraError(StringTable.GetCancelledCode(), StringTable.GetClosedBeforeOpenedMessage()));
            foreach (Action pendingCallback in callbacks)
            {
                SafeInvoke(pendingCallback);
            }

            return;
        }

        if (this == null || _released)
        {
            return;
        }

        // Operation codes change the state only while the open has not failed and no Close is in
        // progress.
        if (!_failedOpen && !_nativeStopping)
        {
            // The first Opened operation seen while not Opened completes the open: it fixes the
            // output resolution, switches to Opened and calls the pending callback with true.
            if (operation == (int)CameraState.Opened && State != CameraState.Opened)
            {
                _outputResolution = _selectedResolution.Copy();
                var callback = _completion;
                _completion = null;
                SetState(CameraState.Opened);
                SafeInvoke(callback, true, null);
            }
            else if (operation == (int)CameraState.Closing)
            {
                SetState(CameraState.Closing);
            }
            else if (State == CameraState.Opening && operation == (int)CameraState.Opening)
            {
                SetState(CameraState.Opening);
            }
        }

        // The rate is recomputed at most once per real-time second; for example, serial 150, base
        // 120 and 1.25 s elapsed give 24 fps.
        float now = Time.realtimeSinceStartup;
        if (now - _fpsTime >= 1f)
        {
            _fps = (serial - _fpsBase) / (now - _fpsTime);
            _fpsBase = serial;
            _fpsTime = now;
        }
    }

    public void Close()
    {
        Close(null);
    }

    /// <summary>
    /// Without a session, Close finishes at once: the state goes to Closed and every queued
    /// callback runs. With a session, the native close is requested, the state moves to Closing and
    /// the pending open callback receives false.
    /// </summary>
    public void Close(Action completed)
    {
        if (completed != null)
        {
            _closeCallbacks.Add(completed);
        }

        // Clearing _failedOpen and setting _nativeStopping makes shutdown messages be ignored and
        // lets the final state be Closed rather than Error.
        _failedOpen = false;
        _nativeStopping = true;
        if (_handle == 0)
        {
            SetState(CameraState.Closed);
            var callbacks = _closeCallbacks.ToArray();
            _closeCallbacks.Clear();
            foreach (Action callback in callbacks)
            {
                SafeInvoke(callback);
            }

            return;
        }

        GetNativeBackend().CloseNativeSession(_handle);
        SetState(CameraState.Closing);
        Publish(false, new CameraError(StringTable.GetCancelledCode(), StringTable.GetCloseRequestedMessage()));
    }

    /// <summary>
    /// Handlers are dropped before closing, so Release fires no events; a second call does nothing.
    /// </summary>
    public void Release()
    {
        if (_released)
        {
            return;
        }

        _stateChanged = null;
        _errorOccurred = null;
        _released = true;
        Close();
    }

    /// <summary>
    /// Setting the same state again raises nothing. Each handler is called on its own, so one that
    /// throws is logged and the rest still run.
    /// </summary>
    private void SetState(CameraState state)
    {
        if (State == state)
        {
            return;
        }

        _state = state;
        var callback = _stateChanged;
        if (callback == null)
        {
            return;
        }

        foreach (Action<CameraState> handler in callback.GetInvocationList())
        {
            SafeInvoke(() => handler(state));
        }
    }

    /// <summary>
    /// LastError is stored before any handler runs; publishState also switches the state to Error.
    /// </summary>
    private void RecordError(CameraError error, bool publishState)
    {
        _lastError = error;
        if (publishState)
        {
            SetState(CameraState.Error);
        }

        var callback = _errorOccurred;
        if (callback == null)
        {
            return;
        }

        foreach (Action<CameraError> handler in callback.GetInvocationList())
        {
            SafeInvoke(() => handler(error));
        }
    }

    private void Publish(bool success, CameraError error)
    {
        Action<bool, CameraError> callback = _completion;
        _completion = null;
        SafeInvoke(() => callback?.Invoke(success, error));
    }

    /// <summary>
    /// Exceptions from user callbacks are logged through Debug.LogException and never reach the
    /// controller's state logic.
    /// </summary>
    private static void SafeInvoke(Action<bool, CameraError> callback, bool success, CameraError error)
    {
        try
        {
            callback?.Invoke(success, error);
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    private static void SafeInvoke(Action callback)
    {
        try
        {
            callback?.Invoke();
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        // While paused, Open fails on this flag, and pausing also closes any running session.
        _paused = paused;
        if (paused)
        {
            Close();
        }
    }

    private void OnDisable()
    {
        Close();
    }

    private void OnDestroy()
    {
        Release();
    }
}
