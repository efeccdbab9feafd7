/*
 * Stand-in of the project's Java plug-in com.evtebex.camera2.Camera2Plugin on the Android device,
 * reached through AndroidJavaClass. initialize keeps the activity; getCameraDevicesJson returns the
 * device's cameras as {"devices": [...]}, read from the device-list file named by the setting
 * ANDROID_CAMERAS (cameras.json beside the program when unset), a JSON array of cameras with the
 * fields of CameraDeviceInfo and CameraResolution.
 */
using System;
using System.IO;

namespace com.evtebex.camera2
{
    public static class Camera2Plugin
    {
        private static object activity;

        public static void initialize(object currentActivity)
        {
            activity = currentActivity;
        }

        public static string getCameraDevicesJson()
        {
            if (activity == null) throw new InvalidOperationException("initialize has not been called with the activity.");
            string path = Environment.GetEnvironmentVariable("ANDROID_CAMERAS") ?? Path.Combine(AppContext.BaseDirectory, "cameras.json");
            return "{\"devices\": " + File.ReadAllText(path) + "}";
        }
    }
}
