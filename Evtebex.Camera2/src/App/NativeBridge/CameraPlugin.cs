/*
 * Connects the camera code to a native library. ICameraBridge abstracts listing devices, creating
 * a target RenderTexture, opening a session on it, polling that session and closing it.
 * NativeCamera maps the operations onto P/Invoke entry points in one shared library.
 * CreateNativeSession returns an int, and SetFrameCallback and CloseNativeSession take that handle,
 * so sessions are tracked by that integer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace App.NativeBridge
{
	internal interface ICameraBridge
	{
		bool CheckSupported();
		bool IsInitialized();
		Evtebex.Camera2.CameraDeviceInfo[] GetDevices();
		RenderTexture AllocateTexture(int width, int height, bool diagnosticPattern);
		int CreateNativeSession(RenderTexture output, Evtebex.Camera2.CameraSettings settings, bool diagnosticPattern);
		void SetFrameCallback(int handle, RenderTexture texture, Action<int, int, string, bool> callback);
		void CloseNativeSession(int handle);
		void ReleaseTexture(RenderTexture texture);
	}

	internal static class NativeCamera
	{
		private const string LibraryName = "EvtebexCamera2";

		[DllImport(LibraryName, EntryPoint = "Evtebex_GetRenderEventFunc")]
		internal static extern IntPtr Evtebex_GetRenderEventFunc();

		[DllImport(LibraryName, EntryPoint = "Evtebex_Create")]
		internal static extern int Evtebex_Create(IntPtr target, int width, int height, string id, int fps, int test);

		[DllImport(LibraryName, EntryPoint = "Evtebex_Close")]
		internal static extern void Evtebex_Close(int id);

		[DllImport(LibraryName, EntryPoint = "Evtebex_State")]
		internal static extern int Evtebex_State(int id);

		[DllImport(LibraryName, EntryPoint = "Evtebex_Frames")]
		internal static extern int Evtebex_Frames(int id);

		[DllImport(LibraryName, EntryPoint = "Evtebex_Done")]
		internal static extern int Evtebex_Done(int id);

		[DllImport(LibraryName, EntryPoint = "Evtebex_Error")]
		internal static extern void Evtebex_Error(int id, StringBuilder output, int length);

		[DllImport(LibraryName, EntryPoint = "Evtebex_Forget")]
		internal static extern void Evtebex_Forget(int id);
	}
}
