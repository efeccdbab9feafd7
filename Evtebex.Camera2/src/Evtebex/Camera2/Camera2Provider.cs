/*
 * Static entry point for platform checks and device queries. Support depends only on the OpenGL ES
 * 3 graphics API, and permission goes through Unity's Android Permission API. Device lists come
 * from a Java plug-in class as a JSON string parsed by JsonUtility. Both GetDevices and
 * InitializeNativeRendering call into Java on every use.
 */
using System;
using App.NativeBridge;
using App.Text;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Rendering;

namespace Evtebex.Camera2;

public static class Camera2Provider
{
    public static bool IsSupported => SystemInfo.graphicsDeviceType == GraphicsDeviceType.OpenGLES3;

    public static string UnavailableReason => StringTable.GetUnavailableReason();

    public static bool HasPermission => Permission.HasUserAuthorizedPermission(StringTable.GetCameraPermission());

    /// <summary>
    /// Fetches the full device list on every call and throws ArgumentException when no device id
    /// matches exactly.
    /// </summary>
    public static CameraResolution[] GetResolutions(string cameraId)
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

    public static void RequestPermission(Action<bool> callback)
    {
        // An already granted permission answers synchronously with true, without showing a
        // request.
        if (Permission.HasUserAuthorizedPermission(StringTable.GetCameraPermission()))
        {
            callback?.Invoke(true);
            return;
        }

        var callbacks = new PermissionCallbacks();
        // Shared flag so the callback runs at most once, even if more than one of the three
        // permission events is raised.
        bool completed = false;
        Action<bool> publish = success =>
        {
            if (completed)
            {
                return;
            }

            completed = true;
            callback?.Invoke(success);
        };
        callbacks.PermissionGranted += _ => publish(true);
        callbacks.PermissionDenied += _ => publish(false);
        callbacks.PermissionDeniedAndDontAskAgain += _ => publish(false);
        Permission.RequestUserPermission(StringTable.GetCameraPermission(), callbacks);
    }

    public static CameraDeviceInfo[] GetDevices()
    {
        if (!IsSupported)
        {
            throw new PlatformNotSupportedException(UnavailableReason);
        }

        // Rendering setup runs first, so the activity has been handed to the plug-in before it is
        // asked for devices.
        InitializeNativeRendering();
        using var plugin = new AndroidJavaClass(StringTable.GetPluginClass());
        var wrapper = JsonUtility.FromJson<DeviceListPayload>(plugin.CallStatic<string>(StringTable.GetDevicesJsonMethod()));
        // A payload without a devices array gives an empty array rather than null.
        return wrapper.devices ?? Array.Empty<CameraDeviceInfo>();
    }

    internal static void InitializeNativeRendering()
    {
        NativeCamera.Evtebex_GetRenderEventFunc();
        using var unityPlayer = new AndroidJavaClass(StringTable.GetUnityPlayerClass());
        using var activity = unityPlayer.GetStatic<AndroidJavaObject>(StringTable.GetCurrentActivityField());
        using var plugin = new AndroidJavaClass(StringTable.GetPluginClass());
        plugin.CallStatic(StringTable.GetInitializeMethod(), activity);
    }

    /// <summary>
    /// JsonUtility cannot parse a top-level JSON array, so the list is read through this wrapper;
    /// the field name has to match the key in the plug-in's JSON.
    /// </summary>
    [Serializable]
    private sealed class DeviceListPayload
    {
        public CameraDeviceInfo[] devices;
    }
}
