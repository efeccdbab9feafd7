/*
 * Camera2Demo on the panel that the example builds, driven by its buttons and dropdowns. Expected
 * UI text comes from Localization.StringTable's getters.
 */
using System.Linq;
using Evtebex.Camera2.Example;
using UnityStandIn;
using Xunit;
using Strings = Localization.StringTable;

namespace Evtebex.Camera2.Tests
{
    public class Camera2DemoTests : StandInTest
    {
        /// <summary>
        /// Builds an expected option label from CameraResolution's string form plus a suffix, so
        /// the test follows that class's formatting.
        /// </summary>
        private static string Option(int width, int height, string suffix)
        {
            return new CameraResolution { width = width, height = height } + suffix;
        }

        private static string Chosen(UnityEngine.UI.Dropdown dropdown)
        {
            return dropdown.options[dropdown.value].text;
        }

        [Fact]
        public void Refresh_FillsDevicesAndTheChosenDevicesResolutions()
        {
            var panel = DemoPanel.Build();
            StandInPlayer.Frame();
            // This list is written after Build and one frame, and the assertions expect its single
            // device, so the Refresh click must read the list again.
            WriteCameras("[{\"id\": \"5\", \"lensFacing\": \"back\", \"hardwareLevel\": \"FULL\", \"sizes\": [{\"width\": 640, \"height\": 480}, {\"width\": 1280, \"height\": 720}]}]");
            panel.Refresh.onClick.Invoke();
            string separator = Strings.GetDeviceInfoSeparator();
            Assert.Equal("5" + separator + "back" + separator + "FULL", Assert.Single(panel.Devices.options).text);
            Assert.Equal(2, panel.Resolutions.options.Count);
            // With sizes 640x480 and 1280x720 listed, the expected choice is 1280x720 with the
            // exact suffix.
            Assert.Equal(Option(1280, 720, Strings.GetExactSuffix()), Chosen(panel.Resolutions));
        }

        [Fact]
        public void ChoosingAnotherDevice_RefillsTheResolutions()
        {
            var panel = DemoPanel.Build();
            panel.Devices.value = 1;
            Assert.Equal(2, panel.Resolutions.options.Count);
        }

        [Fact]
        public void Open_ShowsThePreviewAndInfo()
        {
            var panel = DemoPanel.Build();
            panel.Open.onClick.Invoke();
            StandInPlayer.Frames(10);
            var camera = panel.Demo.GetComponent<EvtebexCamera>();
            Assert.Equal(CameraState.Opened, camera.State);
            Assert.True(panel.Preview.enabled);
            Assert.Same(camera.Texture, panel.Preview.texture);
            Assert.StartsWith(Strings.GetRequestedPrefix() + Option(1280, 720, string.Empty), panel.Info.text);
            Assert.Contains(Strings.GetPlaySuccessMessage(), panel.Error.text);
        }

        [Fact]
        public void Diagnostic_OpensThePattern()
        {
            var panel = DemoPanel.Build();
            panel.Diagnostic.onClick.Invoke();
            StandInPlayer.Frames(2);
            Assert.Equal(Strings.GetDiagnosticStatePrefix() + CameraState.Opened, panel.State.text);
            Assert.Equal(640, panel.Preview.texture.width);
        }

        [Fact]
        public void UnsupportedApi_ShowsTheStatusAndDisablesRefreshAndOpen()
        {
            Set("UNITY_GRAPHICS_API", "Vulkan");
            var panel = DemoPanel.Build();
            StandInPlayer.Frame();
            Assert.Equal(Strings.GetUnsupportedStatus(), panel.State.text);
            Assert.False(panel.Refresh.interactable);
            Assert.False(panel.Open.interactable);
        }

        [Fact]
        public void DeniedPermission_IsLogged()
        {
            Set("ANDROID_CAMERA_PERMISSION", "dontaskagain");
            var panel = DemoPanel.Build();
            Assert.Contains(Strings.GetPermissionDeniedMessage(), panel.Error.text);
            Assert.Empty(panel.Devices.options);
        }

        [Fact]
        public void DeviceWithoutSizes_OffersThreeGuessedSizes()
        {
            WriteCameras("[{\"id\": \"0\", \"lensFacing\": \"back\", \"hardwareLevel\": \"LEGACY\"}]");
            var panel = DemoPanel.Build();
            Assert.Equal(3, panel.Resolutions.options.Count);
            Assert.All(panel.Resolutions.options, o => Assert.EndsWith(Strings.GetApproximateSuffix(), o.text));
            Assert.Equal(Option(1280, 720, Strings.GetApproximateSuffix()), Chosen(panel.Resolutions));
        }
    }
}
