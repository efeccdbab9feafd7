/*
 * CameraDeviceInfo's size rules: GetResolutions cleans and sorts the raw sizes, SelectResolution
 * picks the exact or nearest size.
 */
using System;
using System.Linq;
using Xunit;

namespace Evtebex.Camera2.Tests
{
    /// <summary>
    /// Checks CameraDeviceInfo's size handling on small devices built from size tuples.
    /// GetResolutions should drop null, zero-width and repeated entries and order the rest by pixel
    /// count, then by width. SelectResolution should return an exact match, otherwise the size
    /// nearest in pixel count, with aspect breaking ties. It should return null when the device has
    /// no sizes and throw on a non-positive width or height.
    /// </summary>
    public class CameraResolutionTests
    {
        /// <summary>
        /// Keeps the tuples in the given order, so a test can replace an entry by its index.
        /// </summary>
        private static CameraDeviceInfo Device(params (int, int)[] sizes)
        {
            return new CameraDeviceInfo { sizes = sizes.Select(s => new CameraResolution { width = s.Item1, height = s.Item2 }).ToArray() };
        }

        [Fact]
        public void GetResolutions_DropsNullInvalidAndDuplicateSizes_SortedByPixelsThenWidth()
        {
            var device = Device((1280, 960), (640, 480), (960, 1280), (0, 480), (640, 480));
            // Index 3 holds the 0x480 entry, so this turns it into null.
            device.sizes[3] = null;
            var sorted = device.GetResolutions().Select(r => (r.width, r.height));
            // 640x480 is 307200 pixels and appears once; 960x1280 and 1280x960 both have 1228800,
            // and the smaller width, 960, comes first.
            Assert.Equal(new[] { (640, 480), (960, 1280), (1280, 960) }, sorted);
        }

        [Fact]
        public void SelectResolution_PrefersExactThenNearestPixelCountThenAspect()
        {
            var device = Device((640, 480), (1280, 960), (1920, 1080));
            Assert.Equal((1920, 1080), Size(device.SelectResolution(1920, 1080)));
            // 1280x720 is 921600 pixels: 1280x960 is 307200 away, 640x480 is 614400 away and
            // 1920x1080 is 1152000 away.
            Assert.Equal((1280, 960), Size(device.SelectResolution(1280, 720)));
            // 800x1200 and 1200x800 both differ from 1200x790 by 12000 pixels; 1200x800 is the nearer shape.
            Assert.Equal((1200, 800), Size(Device((800, 1200), (1200, 800)).SelectResolution(1200, 790)));
            // A device whose sizes were never set yields null rather than throwing.
            Assert.Null(new CameraDeviceInfo().SelectResolution(1280, 720));
            Assert.Throws<ArgumentOutOfRangeException>(() => device.SelectResolution(0, 720));
            Assert.Throws<ArgumentOutOfRangeException>(() => device.SelectResolution(1280, -1));
        }

        private static (int, int) Size(CameraResolution resolution)
        {
            return (resolution.width, resolution.height);
        }
    }
}
