/*
 * Adapts the ICamera interface onto a Camera2Controller component that it adds to a given
 * GameObject, then forwards every property, event subscription and call to that controller. Width
 * and Height read as zero unless the controller is opened and has a texture. Two internal hooks
 * let the owning component set the suspend flag and start the diagnostic pattern.
 */
using System;
using Evtebex.Camera2;
using UnityEngine;

namespace App.NativeBridge;

internal sealed class CameraAdapter : ICamera
{
    private readonly Camera2Controller _controller;

    public bool IsSupported => Camera2Provider.IsSupported;
    public CameraState State => _controller.State;
    public bool IsPlaying => _controller.IsOpened;
    public bool IsBusy => _controller.IsBusy;
    public Texture Texture => _controller.Texture;
    /// <summary>
    /// Reads zero while opening and after a close, even if a texture object is still referenced, so
    /// callers only see the size of a live stream.
    /// </summary>
    public int Width => _controller.IsOpened && Texture != null ? Texture.width : 0;
    public int Height => _controller.IsOpened && Texture != null ? Texture.height : 0;
    public bool DidUpdateThisFrame => _controller.DidUpdateThisFrame;
    public float Fps => _controller.Fps;
    public CameraResolution RequestedResolution => _controller.RequestedResolution;
    public CameraResolution SelectedResolution => _controller.SelectedResolution;
    public CameraError LastError => _controller.LastError;

    public event Action<CameraState> StateChanged
    {
        add => _controller.StateChanged += value;
        remove => _controller.StateChanged -= value;
    }

    public event Action<CameraError> ErrorOccurred
    {
        add => _controller.ErrorOccurred += value;
        remove => _controller.ErrorOccurred -= value;
    }

    /// <summary>
    /// Each construction adds a new controller component, so two adapters on one GameObject drive
    /// two independent controllers.
    /// </summary>
    internal CameraAdapter(GameObject owner)
    {
        _controller = owner.AddComponent<Camera2Controller>();
        _controller.hideFlags = HideFlags.HideInInspector;
    }

    public CameraDeviceInfo[] GetDevices()
    {
        return _controller.GetDevices();
    }

    public void RequestPermission(Action<bool> completed)
    {
        _controller.RequestPermission(completed);
    }

    public bool Play(CameraSettings settings, Action<bool, CameraError> completed = null)
    {
        return _controller.Open(settings, completed);
    }

    public void Stop(Action completed = null)
    {
        _controller.Close(completed);
    }

    public void Release()
    {
        _controller.Release();
    }

    internal bool StartDiagnosticPattern()
    {
        return _controller.OpenDiagnosticPattern();
    }

    /// <summary>
    /// Has to be called before Play, because the controller's Open refuses to start while
    /// suspended.
    /// </summary>
    internal void ApplySuspendState(bool suspended)
    {
        _controller.SetSuspended(suspended);
    }
}
