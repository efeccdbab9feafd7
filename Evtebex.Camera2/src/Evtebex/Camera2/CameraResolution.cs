/*
 * Serializable data types shared by the device list and open requests. CameraResolution is a width
 * and height pair. CameraDeviceInfo mirrors one entry of the plug-in's JSON device list.
 * CameraDeviceInfo cleans and sorts its raw sizes and picks the closest match for a requested
 * size, which the controller uses as the native capture size. CameraSettings carries an open
 * request with defaults.
 */
using System;
using System.Collections.Generic;
using App.Text;

namespace Evtebex.Camera2;

[Serializable]
public sealed class CameraResolution
{
    public int width;
    public int height;

    public int Width => width;
    public int Height => height;

    /// <summary>
    /// Always returns a new instance; the controller hands out copies like this so its stored sizes
    /// cannot be changed.
    /// </summary>
    public CameraResolution Copy()
    {
        return new CameraResolution { width = width, height = height };
    }

    public override string ToString()
    {
        return width.ToString() + StringTable.GetResolutionSeparator() + height;
    }
}

[Serializable]
public sealed class CameraDeviceInfo
{
    public string id;
    public string lensFacing;
    public string hardwareLevel;
    public int sensorOrientation;
    /// <summary>
    /// Raw sizes as deserialized; the array may be null or hold null, invalid or duplicate entries,
    /// which GetResolutions filters out.
    /// </summary>
    public CameraResolution[] sizes;

    public string Id => id;
    public string LensFacing => lensFacing;
    public string HardwareLevel => hardwareLevel;
    public int SensorOrientation => sensorOrientation;
    public CameraResolution[] SupportedResolutions => GetResolutions();

    /// <summary>
    /// Drops null entries, sizes below 1 and duplicates, copies the rest, and sorts by pixel count,
    /// then by width. For example, 1280x960, 640x480 and 960x1280 sort as 640x480, 960x1280,
    /// 1280x960.
    /// </summary>
    public CameraResolution[] GetResolutions()
    {
        var result = new List<CameraResolution>();
        if (sizes != null)
        {
            foreach (var size in sizes)
            {
                if (size != null &&
                    size.width >= 1 &&
                    size.height >= 1 &&
                    !result.Exists(item => item.width == size.width && item.height == size.height))
                {
                    result.Add(size.Copy());
                }
            }
        }

        result.Sort((left, right) =>
        {
            // The products are computed as long, so very large sizes cannot overflow int.
            int pixelOrder = (left.width * (long)left.height).CompareTo(right.width * (long)right.height);
            return pixelOrder != 0 ? pixelOrder : left.width.CompareTo(right.width);
        });
        return result.ToArray();
    }

    public CameraResolution GetDefaultResolution()
    {
        // The default request is 1280x720, the same as the default size in CameraSettings.
        return SelectResolution(1280, 720);
    }

    /// <summary>
    /// Returns an exact match when one exists; otherwise the size with the smallest pixel-count
    /// difference, with ties broken by the closer aspect ratio. It returns null when there are no
    /// valid sizes. For example, 1280x720 (921600 pixels) against 640x480, 1280x960 and 1920x1080
    /// gives differences of 614400, 307200 and 1152000, so 1280x960 wins.
    /// </summary>
    public CameraResolution SelectResolution(int width, int height)
    {
        if (width < 1 || height < 1)
        {
            throw new ArgumentOutOfRangeException(StringTable.GetWidthParameter());
        }

        CameraResolution selected = null;
        long bestPixels = long.MaxValue;
        double bestAspect = double.MaxValue;
        foreach (var resolution in GetResolutions())
        {
            if (resolution.width == width && resolution.height == height)
            {
                return resolution;
            }

            long pixels = Math.Abs((long)resolution.width * resolution.height - (long)width * height);
            double aspect = Math.Abs(
                resolution.width / (double)resolution.height - width / (double)height);
            if (selected == null || pixels < bestPixels || (pixels == bestPixels && aspect < bestAspect))
            {
                selected = resolution;
                bestPixels = pixels;
                bestAspect = aspect;
            }
        }

        return selected;
    }
}

[Serializable]
public sealed class CameraSettings
{
    public string CameraId;
    public int Width = 1280;
    public int Height = 720;
    public int TargetFps = 30;
    /// <summary>
    /// When true, Open accepts the nearest size in place of the exact request.
    /// </summary>
    public bool AllowResolutionFallback = true;
}
