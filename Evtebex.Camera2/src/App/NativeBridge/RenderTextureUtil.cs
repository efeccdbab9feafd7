/*
 * Helpers to create, check and release the render textures that camera frames are written into.
 */
using System;
using App.Text;
using UnityEngine;

namespace App.NativeBridge
{
    internal static class RenderTextureUtil
    {
        /// <summary>
        /// Makes an ARGB32 linear texture with no depth buffer, antialiasing or mipmaps;
        /// diagnosticPattern only chooses its name.
        /// </summary>
        internal static RenderTexture CreateRenderTexture(int width, int height, bool diagnosticPattern)
        {
            var texture = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear)
            {
                name = diagnosticPattern ? StringTable.GetDiagnosticTextureName() : StringTable.GetCameraTextureName(),
                antiAliasing = 1,
                useMipMap = false
            };
            // If allocation fails or throws, the texture is released and destroyed before the
            // exception propagates.
            try { if (!texture.Create()) throw new InvalidOperationException(StringTable.GetTextureNotCreatedMessage()); return texture; }
            catch { ReleaseTexture(texture); throw; }
        }

        internal static bool IsValidSize(RenderTexture texture, int width, int height)
        {
            // False for a null texture, one whose GPU resource is not created, or a size other
            // than the recorded one.
            return texture != null && texture.IsCreated() && texture.width == width && texture.height == height;
        }

        internal static void ReleaseTexture(RenderTexture texture)
        {
            // Null is ignored; otherwise GPU memory is freed first and the object then destroyed,
            // immediately outside play mode.
            if (texture == null) return;
            texture.Release();
            if (Application.isPlaying) UnityEngine.Object.Destroy(texture); else UnityEngine.Object.DestroyImmediate(texture);
        }
    }
}
