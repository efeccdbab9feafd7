/*
 * Declares the lifecycle states a camera moves through and the contract game code uses to list
 * devices, request permission, start and stop a preview rendered into a Texture, and observe state
 * changes and errors.
 */
using System;
using UnityEngine;

namespace Evtebex.Camera2
{
	/// <summary>
	/// Each state has an explicit integer value, so the numbers stay fixed if members are
	/// reordered.
	/// </summary>
	public enum CameraState
	{
		Closed = 0,
		Opening = 1,
		Opened = 2,
		Closing = 3,
		Error = 4,
	}

	public interface ICamera
	{
		bool IsSupported { get; }
		CameraState State { get; }
		bool IsPlaying { get; }
		bool IsBusy { get; }
		Texture Texture { get; }
		int Width { get; }
		int Height { get; }
		bool DidUpdateThisFrame { get; }
		float Fps { get; }
		CameraResolution RequestedResolution { get; }
		CameraResolution SelectedResolution { get; }
		CameraError LastError { get; }
		event Action<CameraState> StateChanged;
		event Action<CameraError> ErrorOccurred;
		CameraDeviceInfo[] GetDevices();
		void RequestPermission(Action<bool> completed);
		bool Play(CameraSettings settings, Action<bool, CameraError> completed = null);
		void Stop(Action completed = null);
		void Release();
	}
}
