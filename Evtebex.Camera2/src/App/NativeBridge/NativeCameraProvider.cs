/*
 * Implements ICameraBridge on top of the static Camera2Provider, the NativeCamera entry points and
 * NativeRenderPump. Native sessions are created and closed by integer handle, and their frame
 * callbacks are routed through the pump.
 */
using Evtebex.Camera2;
using UnityEngine;

namespace App.NativeBridge;

internal sealed class NativeCameraProvider : ICameraBridge
{
    public bool CheckSupported()
    {
        return Camera2Provider.IsSupported;
    }

    public bool IsInitialized()
    {
        // Counts as initialized only when the permission is granted; the controller skips this
        // check for the diagnostic pattern.
        return Camera2Provider.HasPermission;
    }

    public CameraDeviceInfo[] GetDevices()
    {
        return Camera2Provider.GetDevices();
    }

    public RenderTexture AllocateTexture(int width, int height, bool diagnosticPattern)
    {
        // Native rendering is set up before the texture is created, and the controller always
        // calls this before CreateNativeSession.
        Camera2Provider.InitializeNativeRendering();
        return RenderTextureUtil.CreateRenderTexture(width, height, diagnosticPattern);
    }

    public int CreateNativeSession(RenderTexture output, CameraSettings settings, bool diagnosticPattern)
    {
        // Obtains the pump instance before the session is created, ahead of SetFrameCallback
        // enqueueing the handle on it.
        NativeRenderPump.GetInstance();
        return NativeCamera.Evtebex_Create(
            output.GetNativeTexturePtr(),
            settings.Width,
            settings.Height,
            settings.CameraId,
            settings.TargetFps,
            diagnosticPattern ? 1 : 0);
    }

    public void SetFrameCallback(int handle, RenderTexture texture, System.Action<int, int, string, bool> callback)
    {
        NativeRenderPump.GetInstance().Enqueue(handle, texture, callback);
    }

    public void CloseNativeSession(int handle)
    {
        NativeCamera.Evtebex_Close(handle);
    }

    public void ReleaseTexture(RenderTexture texture)
    {
        RenderTextureUtil.ReleaseTexture(texture);
    }
}
