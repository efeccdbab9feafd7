/*
 * Camera2Controller's handling of the native side's reports, through a test ICameraBridge that
 * hands the frame callback to the test.
 */
using System;
using App.NativeBridge;
using App.Text;
using UnityEngine;
using Xunit;

namespace Evtebex.Camera2.Tests
{
    /// <summary>
    /// Drives Camera2Controller directly through TestBridge, which hands back the frame callback
    /// that the controller registers. The constructor creates the controller, gives it the bridge
    /// and counts ErrorOccurred events, and Open asks for camera "0" and keeps the error passed to
    /// the open callback. Tests then call the callback with chosen arguments and check State,
    /// LastError, IsBusy, the open error and how often the session was closed.
    /// </summary>
    public class NativeMessageTests : StandInTest
    {
        /// <summary>
        /// Reports support and initialization as true and offers one device, "0", with a single
        /// 1280x720 size. It returns Handle as the session handle and counts CloseNativeSession
        /// calls in Closes. SetFrameCallback stores the callback, unless FailRegistration is set,
        /// in which case it throws.
        /// </summary>
        private sealed class TestBridge : ICameraBridge
        {
            /// <summary>
            /// Tests set this to 0 to make CreateNativeSession's result fail the open.
            /// </summary>
            public int Handle = 5;
            public int Closes;
            public bool FailRegistration;
            public Action<int, int, string, bool> Callback;

            public bool CheckSupported() => true;
            public bool IsInitialized() => true;
            public CameraDeviceInfo[] GetDevices() => new[] { new CameraDeviceInfo { id = "0", sizes = new[] { new CameraResolution { width = 1280, height = 720 } } } };
            public RenderTexture AllocateTexture(int width, int height, bool diagnosticPattern) => new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            public int CreateNativeSession(RenderTexture output, CameraSettings settings, bool diagnosticPattern) => Handle;
            /// <summary>
            /// The throw happens before the assignment, so a failed registration leaves Callback as
            /// it was.
            /// </summary>
            public void SetFrameCallback(int handle, RenderTexture texture, Action<int, int, string, bool> callback) => Callback = FailRegistration ? throw new InvalidOperationException() : callback;
            public void CloseNativeSession(int handle) => Closes++;
            public void ReleaseTexture(RenderTexture texture) => texture.Release();
        }

        private readonly TestBridge _bridge = new TestBridge();
        private readonly Camera2Controller _controller;
        private int _errors;
        private CameraError _openError;

        public NativeMessageTests()
        {
            // The body runs after StandInTest's constructor has reset the settings and started
            // StandInPlayer.
            _controller = new GameObject("Controller").AddComponent<Camera2Controller>();
            _controller.SetNativeBackend(_bridge);
            _controller.ErrorOccurred += _ => _errors++;
        }

        private bool Open()
        {
            // Only the error is kept: it is null after a successful open.
            return _controller.Open(new CameraSettings { CameraId = "0" }, (success, error) => _openError = error);
        }

        [Fact]
        public void Warnings_AreRecordedOnce_FailuresFailTheOpen_AndTheCloseLeavesError()
        {
            Assert.True(Open());
            string warning = StringTable.GetWarningPrefix() + "low light";
            _bridge.Callback(1, 0, warning, false);
            // The same warning twice raises only one error event, and the state stays Opening.
            _bridge.Callback(1, 0, warning, false);
            Assert.Equal(1, _errors);
            Assert.Equal(StringTable.GetNativeWarningCode(), _controller.LastError.Code);
            Assert.Equal(CameraState.Opening, _controller.State);
            // Text without the warning prefix moves the controller to Error and fails the pending
            // open with the native-failure code.
            _bridge.Callback(1, 0, "device lost", false);
            Assert.Equal(CameraState.Error, _controller.State);
            Assert.Equal(StringTable.GetNativeFailureCode(), _openError.Code);
            // A later call with the last argument true leaves the state at Error and the
            // controller not busy.
            _bridge.Callback(0, 0, "device lost", true);
            Assert.Equal(CameraState.Error, _controller.State);
            Assert.False(_controller.IsBusy);
        }

        [Fact]
        public void MessagesAfterClose_AreIgnored()
        {
            Open();
            _bridge.Callback(2, 1, string.Empty, false);
            _controller.Close();
            // Close reaches the bridge at once, with no frames advanced.
            Assert.Equal(1, _bridge.Closes);
            _bridge.Callback(3, 1, "stream ended", false);
            _bridge.Callback(0, 1, "stream ended", true);
            Assert.Equal(CameraState.Closed, _controller.State);
            // Calls after Close, even with message text, raise no error and keep the state Closed.
            Assert.Equal(0, _errors);
        }

        [Fact]
        public void AZeroHandleOrAFailedRegistration_FailsTheOpen_AndTheBridgeCannotChangeWhileLive()
        {
            _bridge.Handle = 0;
            Assert.False(Open());
            // A zero handle fails the open with the open-failed code and leaves no texture behind.
            Assert.Equal(StringTable.GetOpenFailedCode(), _openError.Code);
            Assert.Null(_controller.Texture);
            _bridge.Handle = 5;
            _bridge.FailRegistration = true;
            Assert.False(Open());
            // A failed registration closes the session it had created, so the first close comes
            // from this open; the zero-handle open closed nothing.
            Assert.Equal(1, _bridge.Closes);
            Assert.False(_controller.IsBusy);
            _bridge.FailRegistration = false;
            Assert.True(Open());
            // While a session is live, the controller refuses a new backend with
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => _controller.SetNativeBackend(new TestBridge()));
        }
    }
}
