/*
 * Polls native camera sessions and drives their rendering. Each enqueued handle is paired with a
 * render texture and a callback; Update reports native state, frame count, error text and
 * completion every frame, and LateUpdate issues one plugin render event per handle. When the
 * native side reports done, the handle is forgotten and its texture released. A single instance
 * lives on a persistent GameObject created on first use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.Text;
using UnityEngine;

namespace App.NativeBridge
{
    internal sealed class NativeRenderPump : MonoBehaviour
    {
        /// <summary>
        /// lastMessage caches the previous native error text, so a new string is allocated only
        /// when that text changes.
        /// </summary>
        private sealed class PendingRequest
        {
            public int handle;
            public RenderTexture renderTexture;
            public Action<int, int, string, bool> callback;
            public int width;
            public int height;
            public string errorMessage;
            public readonly StringBuilder messageBuilder = new StringBuilder(1024);
            public string lastMessage = string.Empty;
        }

        private static NativeRenderPump instance;
        private readonly List<PendingRequest> pending = new List<PendingRequest>();
        private IntPtr renderEventFunction;

        /// <summary>
        /// The native render-event function pointer is fetched once, when the instance is created.
        /// </summary>
        internal static NativeRenderPump GetInstance()
        {
            if (instance == null)
            {
                var go = new GameObject(StringTable.GetRenderPumpName());
                DontDestroyOnLoad(go);
                instance = go.AddComponent<NativeRenderPump>();
                instance.renderEventFunction = NativeCamera.Evtebex_GetRenderEventFunc();
            }
            return instance;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetState()
        {
            instance = null;
        }

        /// <summary>
        /// The texture size is recorded here; Update closes the session if the texture later
        /// changes size or is lost.
        /// </summary>
        internal void Enqueue(int handle, RenderTexture texture, Action<int, int, string, bool> completed)
        {
            pending.Add(new PendingRequest
            {
                handle = handle,
                renderTexture = texture,
                callback = completed,
                width = texture.width,
                height = texture.height
            });
        }

        private void Update()
        {
            // Iterates backwards so RemoveAt does not skip the next request.
            for (int i = pending.Count - 1; i >= 0; i--)
            {
                var request = pending[i];
                bool done = NativeCamera.Evtebex_Done(request.handle) != 0;
                // errorMessage is set at most once, so the close is issued only once, and from
                // then on it replaces the native text in the callback.
                if (!done && request.errorMessage == null && !RenderTextureUtil.IsValidSize(request.renderTexture, request.width, request.height))
                {
                    request.errorMessage = StringTable.GetTextureLostMessage();
                    NativeCamera.Evtebex_Close(request.handle);
                }
                var sb = request.messageBuilder;
                sb.Length = 0;
                // The native side writes into the reused builder, bounded by its capacity of 1024.
                NativeCamera.Evtebex_Error(request.handle, sb, sb.Capacity);
                bool same = sb.Length == request.lastMessage.Length;
                for (int j = 0; same && j < sb.Length; j++) same = sb[j] == request.lastMessage[j];
                if (!same) request.lastMessage = sb.ToString();
                try { request.callback(NativeCamera.Evtebex_State(request.handle), NativeCamera.Evtebex_Frames(request.handle), request.errorMessage ?? request.lastMessage, done); }
                catch (Exception exception) { Debug.LogException(exception); }
                if (done)
                {
                    NativeCamera.Evtebex_Forget(request.handle);
                    RenderTextureUtil.ReleaseTexture(request.renderTexture);
                    pending.RemoveAt(i);
                }
            }
        }

        private void LateUpdate()
        {
            // Plugin events run on the render thread, where the native side fills each request's
            // texture.
            foreach (var request in pending) GL.IssuePluginEvent(renderEventFunction, request.handle);
        }

        /// <summary>
        /// Pausing or quitting closes every session; requests stay queued until the native side
        /// reports done.
        /// </summary>
        private void OnApplicationPause(bool paused) { if (paused) foreach (var request in pending) NativeCamera.Evtebex_Close(request.handle); }
        private void OnApplicationQuit() { foreach (var request in pending) NativeCamera.Evtebex_Close(request.handle); }
    }
}
