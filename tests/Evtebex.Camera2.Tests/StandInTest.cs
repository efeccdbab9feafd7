/*
 * Base of the tests that run on the stand-in engine: each test starts the loop afresh with every
 * setting unset, and quits it at the end. Tests run one at a time, since the engine is one.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Evtebex.Camera2;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evtebex.Camera2.Tests
{
    public abstract class StandInTest : IDisposable
    {
        private static readonly string[] Settings = { "UNITY_GRAPHICS_API", "ANDROID_CAMERA_PERMISSION", "ANDROID_CAMERAS", "ANDROID_CAMERA_MESSAGE" };

        protected StandInTest()
        {
            foreach (var setting in Settings) Set(setting, null);
            StandInPlayer.Start();
        }

        public void Dispose()
        {
            StandInPlayer.Quit();
            string cameras = Environment.GetEnvironmentVariable("ANDROID_CAMERAS");
            if (cameras != null) File.Delete(cameras);
            foreach (var setting in Settings) Set(setting, null);
        }

        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int SetNative(string name, string value, int overwrite);

        [DllImport("libc", EntryPoint = "unsetenv")]
        private static extern int UnsetNative(string name);

        /// <summary>
        /// Sets the setting for the C# stand-ins and, since .NET keeps its own copy of the
        /// environment, for the native library too.
        /// </summary>
        protected static void Set(string setting, string value)
        {
            Environment.SetEnvironmentVariable(setting, value);
            if (value == null) UnsetNative(setting);
            else SetNative(setting, value, 1);
        }

        /// <summary>
        /// Points ANDROID_CAMERAS at a new device-list file holding the given JSON array; the file is
        /// deleted when the test ends.
        /// </summary>
        protected static void WriteCameras(string json)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, json);
            Set("ANDROID_CAMERAS", path);
        }

        protected static EvtebexCamera NewCamera(bool requestPermission = true)
        {
            var camera = new GameObject("Camera").AddComponent<EvtebexCamera>();
            if (requestPermission) camera.RequestPermission(_ => { });
            return camera;
        }
    }
}
