/*
 * Public MonoBehaviour facade that implements ICamera by creating a CameraAdapter on its own
 * GameObject on first use and forwarding everything to it. It tracks application pause itself.
 * Before each Play or diagnostic start it pushes a suspend flag derived from that pause state and
 * from whether the component is active and enabled. Lifecycle messages stop the backend on pause
 * or disable and release it on destroy or quit, but only once a backend exists.
 */
using System;
using App.NativeBridge;
using UnityEngine;

namespace Evtebex.Camera2;

[DisallowMultipleComponent]
public sealed class EvtebexCamera : MonoBehaviour, ICamera
{
    private ICamera _backend;
    private bool _paused;

    public bool IsSupported => Backend.IsSupported;
    public CameraState State => Backend.State;
    public bool IsPlaying => Backend.IsPlaying;
    public bool IsBusy => Backend.IsBusy;
    public Texture Texture => Backend.Texture;
    public int Width => Backend.Width;
    public int Height => Backend.Height;
    public bool DidUpdateThisFrame => Backend.DidUpdateThisFrame;
    public float Fps => Backend.Fps;
    public CameraResolution RequestedResolution => Backend.RequestedResolution;
    public CameraResolution SelectedResolution => Backend.SelectedResolution;
    public CameraError LastError => Backend.LastError;

    public event Action<CameraState> StateChanged
    {
        add => Backend.StateChanged += value;
        remove => Backend.StateChanged -= value;
    }

    public event Action<CameraError> ErrorOccurred
    {
        add => Backend.ErrorOccurred += value;
        remove => Backend.ErrorOccurred -= value;
    }

    /// <summary>
    /// The adapter, and with it the controller component, is created the first time any member is
    /// touched; reading a property is enough.
    /// </summary>
    private ICamera Backend
    {
        get
        {
            if (_backend != null)
            {
                return _backend;
            }

            _backend = new CameraAdapter(gameObject);
            return _backend;
        }
    }

    public CameraDeviceInfo[] GetDevices()
    {
        return Backend.GetDevices();
    }

    public void RequestPermission(Action<bool> completed)
    {
        Backend.RequestPermission(completed);
    }

    public bool Play(CameraSettings settings, Action<bool, CameraError> completed = null)
    {
        if (Backend is CameraAdapter controllerBackend)
        {
            // Suspends when the app is paused or this component is inactive or disabled, which
            // makes the controller's Open fail instead of starting a session.
            controllerBackend.ApplySuspendState(_paused || !isActiveAndEnabled);
        }

        return Backend.Play(settings, completed);
    }

    public void Stop(Action completed = null)
    {
        Backend.Stop(completed);
    }

    public void Release()
    {
        Backend.Release();
    }

    /// <summary>
    /// True only when the backend is the CameraAdapter and the graphics API is supported.
    /// </summary>
    public bool SupportsDiagnosticPattern =>
        Backend is CameraAdapter && IsSupported;

    public bool PlayDiagnosticPattern()
    {
        if (Backend is CameraAdapter controllerBackend)
        {
            controllerBackend.ApplySuspendState(_paused || !isActiveAndEnabled);
        }

        return Backend is CameraAdapter adapter && adapter.StartDiagnosticPattern();
    }

    /// <summary>
    /// These hooks check _backend rather than Backend, so they never create a controller just to
    /// stop or release it.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        _paused = paused;
        if (paused && _backend != null)
        {
            _backend.Stop(null);
        }
    }

    private void OnDisable()
    {
        if (_backend != null)
        {
            _backend.Stop(null);
        }
    }

    private void OnDestroy()
    {
        if (_backend != null)
        {
            _backend.Release();
        }
    }

    private void OnApplicationQuit()
    {
        if (_backend != null)
        {
            _backend.Release();
        }
    }
}
