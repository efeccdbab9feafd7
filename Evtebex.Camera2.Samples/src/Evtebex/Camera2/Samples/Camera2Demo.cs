/*
 * Drives a camera test panel. Awake adds a EvtebexCamera to the same GameObject, subscribes to
 * its state and error events, wires the buttons and then requests permission. The permission
 * callback fills the device dropdown, and through it the resolution dropdown. Open builds
 * CameraSettings from the two selections and calls Play, while Diagnostic calls
 * PlayDiagnosticPattern instead. Update polls the camera every frame to set which buttons work and
 * which texture the preview shows. All messages go through AppendError into one bounded,
 * timestamped log.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Evtebex.Camera2.Samples {
    /// <summary>
    /// 一个极简预览界面，便于把脚本拖到场景中直接调试 Android Camera2。
    /// </summary>
    public sealed class Camera2Demo : MonoBehaviour {
        /// <summary>
        /// FormerlySerializedAs keeps scene references that were saved under the earlier field
        /// names, and InspectorName only changes the label shown in the Inspector.
        /// </summary>
        [SerializeField, InspectorName("预览画面"), FormerlySerializedAs("m_Preview")] private RawImage m_preview;
        [SerializeField, InspectorName("设备选择"), FormerlySerializedAs("m_Devices")] private Dropdown m_devices;
        [SerializeField, InspectorName("分辨率选择"), FormerlySerializedAs("m_Resolutions")] private Dropdown m_resolutions;
        [SerializeField, InspectorName("刷新设备"), FormerlySerializedAs("m_Refresh")] private Button m_refresh;
        [SerializeField, InspectorName("开启摄像头"), FormerlySerializedAs("m_Open")] private Button m_open;
        [SerializeField, InspectorName("关闭摄像头"), FormerlySerializedAs("m_Close")] private Button m_close;
        [SerializeField, InspectorName("OES诊断色条"), FormerlySerializedAs("m_Diagnostic")] private Button m_diagnostic;
        [SerializeField, InspectorName("状态"), FormerlySerializedAs("m_State")] private Text m_state;
        [SerializeField, InspectorName("分辨率和帧率"), FormerlySerializedAs("m_Info")] private Text m_info;
        [SerializeField, InspectorName("错误信息"), FormerlySerializedAs("m_Error")] private Text m_error;

        /// <summary>
        /// Created and owned by this component in Awake, stopped in OnDisable and released in
        /// OnDestroy.
        /// </summary>
        private EvtebexCamera m_camera;
        /// <summary>
        /// These start as empty arrays rather than null, so the Length checks in Update and OnOpen
        /// work before the permission callback has filled them.
        /// </summary>
        private CameraDeviceInfo[] m_deviceInfos = new CameraDeviceInfo[0];
        /// <summary>
        /// Its indexes line up with the resolution dropdown's options, and it holds either the
        /// device's own list or a fixed guess of three sizes.
        /// </summary>
        private CameraResolution[] m_resolutions_list = new CameraResolution[0];
        private readonly StringBuilder m_errorBuilder = new StringBuilder();
        private bool m_diagnosticPattern;
        /// <summary>
        /// The next unscaled time at which Update rewrites the info text; it is advanced by 0.25 s,
        /// which allows at most four refreshes a second whatever Time.timeScale is.
        /// </summary>
        private float m_nextInfoRefresh;
        /// <summary>
        /// The last texture handed to the RawImage, compared by reference so the preview is
        /// reassigned only when the camera exposes a different texture.
        /// </summary>
        private Texture m_boundTexture;
        private AspectRatioFitter m_ratioFitter;
        /// <summary>
        /// True when the selected device reported its own resolutions; it picks the option suffix
        /// and turns AllowResolutionFallback off.
        /// </summary>
        private bool m_reportedResolutions;

        /// <summary>
        /// Events are subscribed before OnRefresh, so the first state changes and errors reach the
        /// UI. Every Update recomputes the interactable flags set on the unsupported path: Refresh
        /// and Open stay off through IsSupported, but Diagnostic follows SupportsDiagnosticPattern.
        /// </summary>
        private void Awake() {
            m_ratioFitter = m_preview.GetComponent<AspectRatioFitter>();
            m_camera = gameObject.AddComponent<EvtebexCamera>();
            m_camera.StateChanged += OnStateChanged;
            m_camera.ErrorOccurred += OnError;
            m_devices.onValueChanged.AddListener(OnDeviceChanged);
            m_refresh.onClick.AddListener(OnRefresh);
            m_open.onClick.AddListener(OnOpen);
            m_close.onClick.AddListener(OnClose);
            m_diagnostic.onClick.AddListener(OnDiagnostic);

            if (!m_camera.IsSupported) {
                m_state.text = Localization.StringTable.GetUnsupportedStatus();
                m_refresh.interactable = m_open.interactable = m_diagnostic.interactable = false;
                return;
            }
            OnRefresh();
        }

        /// <summary>
        /// Devices are listed only in OnPermissionResult, so every refresh goes through the
        /// permission request.
        /// </summary>
        private void OnRefresh() { m_camera.RequestPermission(OnPermissionResult); }

        private void OnDeviceChanged(int index) { RefreshResolutionOptions(); }

        /// <summary>
        /// The list and options are cleared first, so an out-of-range device selection leaves both
        /// empty and Update then disables Open.
        /// </summary>
        private void RefreshResolutionOptions() {
            m_resolutions_list = new CameraResolution[0];
            m_resolutions.ClearOptions();
            if (m_devices.value < 0 || m_devices.value >= m_deviceInfos.Length) return;

            CameraDeviceInfo device = m_deviceInfos[m_devices.value];
            m_resolutions_list = device.GetResolutions();
            m_reportedResolutions = m_resolutions_list.Length > 0;
            // When the device reports no sizes, three common sizes are offered instead and
            // labelled approximate, and Play is later allowed to fall back to another resolution.
            if (!m_reportedResolutions) {
                m_resolutions_list = new[] {
                    new CameraResolution { width = 640, height = 480 },
                    new CameraResolution { width = 1280, height = 720 },
                    new CameraResolution { width = 1920, height = 1080 }
                };
            }

            var options = new System.Collections.Generic.List<string>();
            // Without a device default, the second entry becomes the default; with the fallback
            // list that is 1280x720 at index 1.
            CameraResolution defaultResolution = device.GetDefaultResolution() ?? m_resolutions_list[1];
            int defaultIndex = 0;
            for (int i = 0; i < m_resolutions_list.Length; ++i) {
                options.Add(m_resolutions_list[i] +
                    (m_reportedResolutions ? Localization.StringTable.GetExactSuffix() : Localization.StringTable.GetApproximateSuffix()));
                // Matching uses width and height, not reference. If nothing matches, defaultIndex
                // stays 0, and if there are duplicates the last match wins.
                if (defaultResolution != null &&
                    defaultResolution.width == m_resolutions_list[i].width &&
                    defaultResolution.height == m_resolutions_list[i].height) defaultIndex = i;
            }
            m_resolutions.AddOptions(options);
            m_resolutions.value = defaultIndex;
            m_resolutions.RefreshShownValue();
        }

        private void OnStateChanged(CameraState state) {
            // The prefix reflects m_diagnosticPattern at the moment the event fires, so the flag
            // must be set before playback starts.
            if (m_state != null) m_state.text = (m_diagnosticPattern ? Localization.StringTable.GetDiagnosticStatePrefix() : Localization.StringTable.GetIdleStatePrefix()) + state;
        }

        private void OnError(CameraError error) { AppendError(error.ToString()); }

        private void AppendError(string message) {
            if (m_error == null) return;
            m_errorBuilder.Append(DateTime.Now.ToString(Localization.StringTable.GetTimestampFormat())).Append(' ')
                .Append(message).Append('\n');
            // Bounds the log: once it passes 4000 characters only the last 3000 are kept, so 4050
            // characters lose the first 1050, and the cut can fall inside an entry.
            if (m_errorBuilder.Length > 4000) m_errorBuilder.Remove(0, m_errorBuilder.Length - 3000);
            m_error.text = m_errorBuilder.ToString();
        }

        /// <summary>
        /// OnDisable only stops playback, so the camera can play again after re-enabling, while
        /// OnDestroy releases it. Unity's overloaded null check also treats a destroyed camera
        /// component as null.
        /// </summary>
        private void OnDestroy() { if (m_camera != null) m_camera.Release(); }
        private void OnDisable() { if (m_camera != null) m_camera.Stop(); }

        private void OnOpen() {
            // Both indexes are checked against the arrays rather than the dropdowns, because the
            // arrays are what Play reads from.
            if (m_devices.value < 0 || m_devices.value >= m_deviceInfos.Length) {
                AppendError(Localization.StringTable.GetNoDeviceSelectedMessage());
                return;
            }
            CameraDeviceInfo device = m_deviceInfos[m_devices.value];
            CameraResolution resolution = m_resolutions.value >= 0 && m_resolutions.value < m_resolutions_list.Length
                ? m_resolutions_list[m_resolutions.value] : null;
            if (resolution == null) {
                AppendError(Localization.StringTable.GetNoResolutionSelectedMessage());
                return;
            }

            // Cleared before Play, so state events from the real camera get the idle prefix.
            m_diagnosticPattern = false;
            AppendError(Localization.StringTable.GetPlayLogHeader() + device.id + Localization.StringTable.GetResolutionLabel() + resolution + Localization.StringTable.GetPlayLogFooter());
            // Requests 30 fps, and fallback is allowed only when the size was one of the guessed
            // entries.
            m_camera.Play(new CameraSettings {
                CameraId = device.id,
                Width = resolution.width,
                Height = resolution.height,
                TargetFps = 30,
                AllowResolutionFallback = !m_reportedResolutions
            }, OnOpenResult);
        }

        private void OnClose() { m_camera.Stop(); }

        private void OnDiagnostic() {
            m_diagnosticPattern = true;
            AppendError(Localization.StringTable.GetDiagnosticStartedMessage());
            m_camera.PlayDiagnosticPattern();
        }

        /// <summary>
        /// Button availability is recomputed every frame from IsBusy, so nothing can be pressed
        /// while the camera reports an operation in progress.
        /// </summary>
        private void Update() {
            if (m_camera == null) return;
            bool ready = m_camera.IsSupported;
            m_preview.enabled = m_camera.IsPlaying && m_camera.Texture != null;
            m_open.interactable = ready && !m_camera.IsBusy && m_deviceInfos.Length > 0 && m_resolutions_list.Length > 0;
            m_refresh.interactable = m_devices.interactable = m_resolutions.interactable = ready && !m_camera.IsBusy;
            m_diagnostic.interactable = m_camera.SupportsDiagnosticPattern && !m_camera.IsBusy;

            if (m_boundTexture != m_camera.Texture) {
                m_boundTexture = m_camera.Texture;
                m_preview.texture = m_boundTexture;
            }
            if (Time.unscaledTime < m_nextInfoRefresh) return;
            m_nextInfoRefresh = Time.unscaledTime + 0.25f;
            if (m_camera.Texture == null) {
                m_info.text = Localization.StringTable.GetNoTextureInfo();
                return;
            }
            m_info.text = Localization.StringTable.GetRequestedPrefix() + m_camera.RequestedResolution + Localization.StringTable.GetSelectedPrefix() +
                m_camera.SelectedResolution + Localization.StringTable.GetSizeLabel() +
                (m_camera.Width == 0 ? Localization.StringTable.GetUnknownSizeText() : m_camera.Width + Localization.StringTable.GetSizeSeparator() + m_camera.Height) +
                Localization.StringTable.GetFpsLabel() + m_camera.Fps.ToString(Localization.StringTable.GetFpsFormat()) +
                (m_diagnosticPattern ? Localization.StringTable.GetDiagnosticModeLabel() : Localization.StringTable.GetExactSuffix());
            // The aspect ratio comes from the texture itself; for example, 1280/720 gives about
            // 1.78.
            if (m_ratioFitter != null) m_ratioFitter.aspectRatio = (float)m_camera.Texture.width / m_camera.Texture.height;
        }

        private void OnPermissionResult(bool granted) {
            // Unity's overloaded comparison makes this true once the component is destroyed, so a
            // late callback does nothing.
            if (this == null) return;
            if (!granted) { AppendError(Localization.StringTable.GetPermissionDeniedMessage()); return; }
            // Any exception while listing devices or filling the dropdowns is logged instead of
            // escaping the callback.
            try {
                m_deviceInfos = m_camera.GetDevices();
                var options = new System.Collections.Generic.List<string>();
                foreach (CameraDeviceInfo info in m_deviceInfos)
                    options.Add(info.id + Localization.StringTable.GetDeviceInfoSeparator() + info.lensFacing + Localization.StringTable.GetDeviceInfoSeparator() + info.hardwareLevel);
                m_devices.ClearOptions();
                m_devices.AddOptions(options);
                // Runs after the device options are replaced, so the resolution list matches the
                // device that is now selected.
                RefreshResolutionOptions();
                AppendError(m_deviceInfos.Length != 0 ? Localization.StringTable.GetDeviceCountPrefix() + m_deviceInfos.Length : Localization.StringTable.GetNoDevicesFound());
            } catch (Exception e) { AppendError(e.Message); }
        }

        private void OnOpenResult(bool success, CameraError error) {
            if (this == null) return;
            AppendError(!success ? Localization.StringTable.GetErrorPrefix() + error : Localization.StringTable.GetPlaySuccessMessage());
        }
    }
}
