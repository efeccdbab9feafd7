/*
 * EvtebexCamera as a game uses it, on a GameObject with the stand-in loop running frames, through
 * the runtime, the native camera library and the Java plug-in stand-ins.
 */
using System;
using App.Text;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Evtebex.Camera2.Tests
{
    /// <summary>
    /// Runs EvtebexCamera on a GameObject, with the environment settings of StandInTest choosing
    /// the graphics API, the permission answer, the device list and a camera message. Play and Stop
    /// only start work, so each test advances StandInPlayer frames before checking State, LastError
    /// codes from StringTable, the callbacks and the texture. OpenedCamera gives a test a camera
    /// already in Opened, and Settings asks for camera "0" at 1280x720 with fallback allowed unless
    /// told otherwise.
    /// </summary>
    public class EvtebexCameraTests : StandInTest
    {
        private static CameraSettings Settings(string id = "0", int width = 1280, int height = 720, bool fallback = true)
        {
            return new CameraSettings { CameraId = id, Width = width, Height = height, AllowResolutionFallback = fallback };
        }

        /// <summary>
        /// Two frames take an open from Opening to Opened here; asserting Opened before returning
        /// makes a failed open show up in setup.
        /// </summary>
        private static EvtebexCamera OpenedCamera()
        {
            var camera = NewCamera();
            Assert.True(camera.Play(Settings()));
            StandInPlayer.Frames(2);
            Assert.Equal(CameraState.Opened, camera.State);
            return camera;
        }

        [Fact]
        public void Support_FollowsTheGraphicsApi()
        {
            Assert.True(NewCamera().IsSupported);
            Set("UNITY_GRAPHICS_API", "Vulkan");
            // The second camera is made only after the graphics API is set to Vulkan.
            var camera = NewCamera();
            Assert.False(camera.IsSupported);
            Assert.False(camera.Play(Settings()));
            // An unsupported camera still records an error and moves to Error, not just returning
            // false.
            Assert.Equal(StringTable.GetUnsupportedCode(), camera.LastError.Code);
            Assert.Equal(CameraState.Error, camera.State);
        }

        [Fact]
        public void Permission_AnswersAsTheUserDoes_AndPlayNeedsIt()
        {
            bool? answer = null;
            NewCamera(false).RequestPermission(granted => answer = granted);
            // With the permission setting unset, the answer is true and comes back before
            // RequestPermission returns.
            Assert.True(answer);
            StandInPlayer.Start();
            Set("ANDROID_CAMERA_PERMISSION", "denied");
            var camera = NewCamera(false);
            camera.RequestPermission(granted => answer = granted);
            Assert.False(answer);
            // Play checks the permission answer first and fails with the no-permission code.
            Assert.False(camera.Play(Settings()));
            Assert.Equal(StringTable.GetNoPermissionCode(), camera.LastError.Code);
        }

        [Fact]
        public void GetDevices_ReadsTheDeviceList()
        {
            // WriteCameras points ANDROID_CAMERAS at a temporary file holding this JSON; each
            // field should show up on the single device read back.
            WriteCameras("[{\"id\": \"7\", \"lensFacing\": \"external\", \"hardwareLevel\": \"LEVEL_3\", \"sensorOrientation\": 180, \"sizes\": [{\"width\": 800, \"height\": 600}]}]");
            var device = Assert.Single(NewCamera().GetDevices());
            Assert.Equal(("7", "external", "LEVEL_3", 180), (device.id, device.lensFacing, device.hardwareLevel, device.sensorOrientation));
            Assert.Equal(800, Assert.Single(device.GetResolutions()).width);
        }

        [Fact]
        public void Play_OpensTheCameraAndStreams()
        {
            var camera = NewCamera();
            bool? opened = null;
            CameraError error = null;
            Assert.True(camera.Play(Settings(), (success, failure) => (opened, error) = (success, failure)));
            // Play returns true as soon as it accepts the request; the outcome comes later through
            // the callback.
            Assert.Equal(CameraState.Opening, camera.State);
            StandInPlayer.Frames(2);
            Assert.Equal(CameraState.Opened, camera.State);
            // The callback reports success with a null error once the camera reaches Opened.
            Assert.True(opened);
            Assert.Null(error);
            Assert.NotNull(camera.Texture);
            Assert.Equal((1280, 720), (camera.Width, camera.Height));
            Assert.True(camera.DidUpdateThisFrame);
            StandInPlayer.Frames(30);
            // Thirty frames give a frame rate measured loosely, within 25 to 31.
            Assert.InRange(camera.Fps, 25f, 31f);
        }

        [Fact]
        public void Play_RejectsInvalidSettingsAndUnknownCameras()
        {
            var camera = NewCamera();
            // Width 0 is rejected as invalid settings even though camera "0" exists.
            Assert.False(camera.Play(Settings(width: 0)));
            Assert.Equal(StringTable.GetInvalidSettingsCode(), camera.LastError.Code);
            Assert.False(camera.Play(Settings("9")));
            Assert.Equal(StringTable.GetUnknownCameraCode(), camera.LastError.Code);
            // For an unknown id, GetResolutions throws instead of returning an empty list.
            Assert.Throws<ArgumentException>(() => Camera2Provider.GetResolutions("9"));
        }

        [Fact]
        public void Play_FallsBackToTheNearestSizeOnlyWhenAllowed()
        {
            var camera = NewCamera();
            // Camera "1" offers no 1920x1080 here, so without fallback Play fails; with fallback
            // it opens at the nearest size, 1280x720.
            Assert.False(camera.Play(Settings("1", 1920, 1080, fallback: false)));
            Assert.Equal(StringTable.GetResolutionUnavailableCode(), camera.LastError.Code);
            Assert.True(camera.Play(Settings("1", 1920, 1080)));
            StandInPlayer.Frames(2);
            Assert.Equal((1280, 720), (camera.Width, camera.Height));
        }

        [Fact]
        public void Stop_ClosesAfterFrames_ReleasesTheTexture_AndCallsBackOnce()
        {
            var camera = OpenedCamera();
            // The texture is kept before Stop so the test can see afterwards that the camera
            // released it.
            var texture = (RenderTexture)camera.Texture;
            int stopped = 0;
            camera.Stop(() => stopped++);
            // Stop only begins the close: the state is Closing and the callback has not run yet.
            Assert.Equal((CameraState.Closing, 0), (camera.State, stopped));
            StandInPlayer.Frames(3);
            Assert.Equal(CameraState.Closed, camera.State);
            Assert.Equal(1, stopped);
            Assert.False(texture.IsCreated());
        }

        [Fact]
        public void Stop_WhileOpening_CancelsTheOpen()
        {
            var camera = NewCamera();
            CameraError error = null;
            // Play's result is not checked; Stop comes before any frame runs, so the open is still
            // pending.
            camera.Play(Settings(), (success, failure) => error = failure);
            camera.Stop();
            // A stop during Opening ends the open, and the open callback gets the cancelled code.
            Assert.Equal(StringTable.GetCancelledCode(), error.Code);
        }

        [Fact]
        public void DiagnosticPattern_OpensWithoutPermission()
        {
            // No permission is requested, yet the diagnostic pattern opens, at 640x480 whatever
            // the settings say.
            var camera = NewCamera(false);
            Assert.True(camera.PlayDiagnosticPattern());
            StandInPlayer.Frames(2);
            Assert.Equal(CameraState.Opened, camera.State);
            Assert.Equal((640, 480), (camera.Width, camera.Height));
        }

        [Fact]
        public void Release_SilencesEventsAndRefusesPlay()
        {
            var camera = OpenedCamera();
            int events = 0;
            // The handlers are attached only after the open, so they count only what follows
            // Release.
            camera.StateChanged += _ => events++;
            camera.ErrorOccurred += _ => events++;
            camera.Release();
            StandInPlayer.Frames(3);
            Assert.False(camera.Play(Settings()));
            Assert.Equal(StringTable.GetReleasedCode(), camera.LastError.Code);
            // The failed Play after Release sets LastError but raises neither StateChanged nor
            // ErrorOccurred.
            Assert.Equal(0, events);
        }

        [Fact]
        public void Play_WhileOpen_FailsBusyAndKeepsTheState()
        {
            var camera = OpenedCamera();
            // A second Play while open fails with the busy code and leaves the open session in
            // Opened.
            Assert.False(camera.Play(Settings()));
            Assert.Equal(StringTable.GetBusyCode(), camera.LastError.Code);
            Assert.Equal(CameraState.Opened, camera.State);
        }

        [Fact]
        public void Pause_ClosesTheSession_AndPlayWaitsForResume()
        {
            var camera = OpenedCamera();
            // Pausing closes the session within three frames; Play fails with the suspended code
            // until the pause ends.
            StandInPlayer.Pause(true);
            StandInPlayer.Frames(3);
            Assert.Equal(CameraState.Closed, camera.State);
            Assert.False(camera.Play(Settings()));
            Assert.Equal(StringTable.GetSuspendedCode(), camera.LastError.Code);
            StandInPlayer.Pause(false);
            Assert.True(camera.Play(Settings()));
        }

        [Fact]
        public void CameraMessages_WarnOnceOrFailTheOpen()
        {
            // A message starting with the warning prefix is a warning: across thirty frames it
            // raises one error event and the camera stays Opened.
            Set("ANDROID_CAMERA_MESSAGE", StringTable.GetWarningPrefix() + "low light");
            var camera = NewCamera();
            int errors = 0;
            camera.ErrorOccurred += _ => errors++;
            camera.Play(Settings());
            StandInPlayer.Frames(30);
            Assert.Equal((StringTable.GetNativeWarningCode(), 1, CameraState.Opened), (camera.LastError.Code, errors, camera.State));
            camera.Stop();
            StandInPlayer.Frames(3);
            // A message without the prefix is a failure, carrying its text as the error message.
            Set("ANDROID_CAMERA_MESSAGE", "lens blocked");
            CameraError error = null;
            // The callback keeps the failure only when success is false, so a success would leave
            // error null.
            Assert.True(camera.Play(Settings(), (success, failure) => error = success ? null : failure));
            StandInPlayer.Frames(3);
            Assert.Equal((StringTable.GetNativeFailureCode(), "lens blocked"), (error.Code, error.Message));
            Assert.Equal(CameraState.Error, camera.State);
            // After the failed open the camera is in Error but no longer busy, so another Play is
            // not refused as busy.
            Assert.False(camera.IsBusy);
        }

        [Fact]
        public void LosingTheTexture_FailsAndClosesTheSession()
        {
            var camera = OpenedCamera();
            ((RenderTexture)camera.Texture).Release();
            // Releasing the texture from outside makes the camera fail within three frames with
            // the texture-lost message and close the session.
            StandInPlayer.Frames(3);
            Assert.Equal(StringTable.GetTextureLostMessage(), camera.LastError.Message);
            Assert.Equal(CameraState.Error, camera.State);
            Assert.False(camera.IsBusy);
        }
    }
}
