/*
 * Stand-in of the Unity engine's textures. A RenderTexture's Create allocates its pixel memory
 * (4 bytes a pixel) and Release frees it; the memory's address is the native texture pointer.
 * The stand-in device has no webcam, so WebCamTexture.devices is empty and Play fails.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32,
    }

    public enum RenderTextureReadWrite
    {
        Linear,
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class RenderTexture : Texture
    {
        private IntPtr _pixels;

        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }

        /// <summary>
        /// ARGB32 is the only format, and the stand-in keeps no depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
        }

        public bool Create()
        {
            if (width < 1 || height < 1) return false;
            if (_pixels == IntPtr.Zero) _pixels = Marshal.AllocHGlobal((IntPtr)((long)width * height * 4));
            return true;
        }

        public bool IsCreated()
        {
            return _pixels != IntPtr.Zero;
        }

        public void Release()
        {
            Marshal.FreeHGlobal(_pixels);
            _pixels = IntPtr.Zero;
        }

        public IntPtr GetNativeTexturePtr()
        {
            return _pixels;
        }

        internal override void OnDestroyed()
        {
            Release();
        }
    }

    public struct WebCamDevice
    {
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public sealed class WebCamTexture : Texture
    {
        private readonly string _deviceName;

        public static WebCamDevice[] devices => Array.Empty<WebCamDevice>();

        /// <summary>
        /// Never true: no webcam ever plays on the stand-in device.
        /// </summary>
        public bool didUpdateThisFrame => false;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            _deviceName = deviceName;
        }

        public void Play()
        {
            throw new InvalidOperationException("No webcam named '" + _deviceName + "' is on this device.");
        }

        /// <summary>
        /// Nothing is playing, so there is nothing to stop.
        /// </summary>
        public void Stop()
        {
        }
    }
}
