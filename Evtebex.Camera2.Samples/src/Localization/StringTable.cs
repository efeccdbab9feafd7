/*
 * Supplies every user-visible string of the demo from one byte table. The static constructor
 * transforms the whole table in place once, before any getter can run. Each getter then returns
 * its cached string, or on first use turns its fixed byte slice into UTF-8 text and caches it at
 * its own index. The slices are laid end to end, with each offset equal to the previous offset
 * plus its length.
 */
namespace Localization {
    using System.Text;

    /// <summary>
    /// StringCache has 27 slots, one per getter, indexed 0 to 26; adding a string means growing the
    /// array and appending a new slice to the table.
    /// </summary>
    internal class StringTable {
        /// <summary>
        /// After the static constructor runs, this holds the transformed bytes rather than the
        /// literal below; it is changed in place, and only once.
        /// </summary>
        internal static byte[] EncodedData;
        /// <summary>
        /// A null slot means that string has not been decoded yet.
        /// </summary>
        internal static string[] StringCache;

        /// <summary>
        /// Runs once, before the first access to any member, so every getter sees the transformed
        /// table.
        /// </summary>
        static StringTable() {
            StringCache = new string[27];
            EncodedData = new byte[] {
                79, 22, 59, 76, 39, 34, 73, 20, 17, 70, 47, 17, 66, 31, 41, 67, 46, 20, 94, 53, 63, 89, 45, 57, 87, 48, 63, 84, 18, 3, 91, 9, 2, 99, 39, 62, 104,
                62, 14, 98, 62, 15, 104, 2, 59, 98, 14, 30, 124, 7, 50, 126, 1, 58, 115, 33, 27, 219, 216, 171, 251, 250, 174, 230, 153, 3, 71, 94, 11, 106, 100, 8, 106, 84, 6, 119, 86, 2,
                93, 83, 19, 123, 113, 31, 117, 86, 27, 97, 109, 22, 94, 111, 214, 180, 149, 152, 175, 185, 169, 233, 135, 139, 47, 77, 64, 43, 111, 100, 46, 105, 122, 32, 126, 92, 62,
                69, 116, 57, 86, 120, 55, 66, 90, 241, 133, 162, 166, 179, 75, 72, 77, 125, 75, 87, 88, 88, 80, 70, 0, 200, 132, 163, 204, 130, 178, 211, 159, 189, 216, 159, 128, 222,
                178, 177, 216, 158, 129, 209, 133, 183, 42, 72, 105, 100, 107, 125, 109, 45, 75, 71, 61, 33, 41, 39, 36, 42, 58, 252, 131, 183, 248, 191, 155, 46, 34, 85, 64, 66, 249,
                171, 156, 252, 247, 245, 141, 199, 240, 137, 217, 230, 141, 223, 233, 135, 241, 199, 130, 209, 193, 158, 242, 209, 150, 193, 239, 152, 245, 201, 152, 222, 193, 145,
                197, 247, 165, 247, 210, 67, 171, 248, 254, 164, 194, 202, 175, 253, 220, 77, 161, 235, 196, 178, 193, 220, 182, 225, 207, 184, 213, 233, 191, 237, 204, 119, 151,
                194, 138, 78, 22, 44, 71, 9, 58, 72, 26, 4, 170, 68, 8, 57, 77, 60, 63, 93, 14, 49, 86, 11, 5, 157, 244, 227, 227, 139, 150, 241, 133, 191, 99, 22, 17, 111, 14, 14, 100, 4,
                48, 101, 29, 32, 105, 59, 30, 97, 33, 30, 112, 54, 20, 121, 10, 48, 178, 220, 213, 194, 116, 17, 6, 199, 190, 4, 84, 101, 10, 87, 97, 11, 122, 76, 6, 112, 98, 2, 103, 106, 31, 95, 76, 31, 111, 123,
                25, 126, 125, 22, 84, 69, 204, 215, 187, 176, 153, 235, 32, 102, 68, 41, 90, 96, 45, 127, 72, 40, 91, 89, 34, 84, 94, 62, 91, 86, 59, 123, 104, 50, 110, 90, 234, 241,
                62, 120, 99, 51, 155, 169, 207, 162, 130, 200, 135, 166, 109, 102, 115, 200, 187, 190, 194, 165, 187, 211, 177, 139, 216, 162, 157, 210, 142, 187, 217, 172, 168, 209,
                165, 177, 239, 136, 135, 236, 170, 187, 227, 177, 139, 64, 65, 76, 67, 85, 69, 37, 252, 134, 155, 240, 135, 143, 250, 129, 184, 245, 158, 153, 242, 173, 156, 250, 214,
                240, 142, 217, 214, 139, 213, 232, 132, 232, 242, 134, 221, 250, 130, 242, 204, 147, 215, 206, 155, 247, 204, 154, 193, 200, 151, 202, 233, 146, 206, 225, 173, 223,
                224, 161, 224, 241, 171, 240, 236, 165, 206, 201, 160, 218, 199, 166, 218, 217, 120, 37, 126, 186, 235, 239, 180, 205, 202, 181, 238, 233, 179, 201, 53, 78, 6, 55, 70,
                1, 18, 72, 6, 36, 79, 29, 60, 65, 22, 4, 92, 39, 49, 95, 47, 59, 89, 62, 61, 86, 20, 5, 89, 11, 47, 83, 41, 11, 110, 22, 43, 103, 51, 19, 100, 13, 37, 98, 6, 6, 99, 54, 33, 124,
                35, 6, 120, 2, 31, 116, 11, 3, 117, 30, 28, 183, 213, 251, 142, 153, 135, 128, 138, 207, 174, 190, 178, 0, 96, 99, 169, 151, 129, 139, 28, 103, 82, 28, 80, 115, 26, 117,
                98, 28, 76, 107, 19, 64, 70, 18, 107, 101, 32, 103, 106, 42, 98, 83, 43, 90, 69, 40, 96, 81, 33, 125, 125
            };
            // Each byte is XORed with its own index and with 170. Because the position enters the
            // result, moving a byte to another index changes what it yields, so the table cannot
            // be reordered or spliced without redoing this step.
            for (int i = 0; i < EncodedData.Length; i++) {
                EncodedData[i] = (byte)(EncodedData[i] ^ i ^ 170);
            }
        }

        /// <summary>
        /// Reads length bytes from offset as UTF-8, stores the text in the slot at index and
        /// returns it. Offset and length must stay inside EncodedData or GetString throws, and a
        /// slice that splits a multi-byte character yields replacement characters.
        /// </summary>
        private static string Decode(int index, int offset, int length) {
            string text = Encoding.UTF8.GetString(EncodedData, offset, length);
            StringCache[index] = text;
            return text;
        }

        /// <summary>
        /// The slot, offset and length for each getter are fixed here; for example, the first slice
        /// runs from 0 for 30 bytes, and the next one starts at 30.
        /// </summary>
        public static string GetUnsupportedStatus() { return StringCache[0] ?? Decode(0, 0, 30); }
        public static string GetApproximateSuffix() { return StringCache[1] ?? Decode(1, 30, 27); }
        public static string GetExactSuffix() { return StringCache[2] ?? Decode(2, 57, 0); }
        /// <summary>
        /// The demo's log uses this as the DateTime format string for its timestamps.
        /// </summary>
        public static string GetTimestampFormat() { return StringCache[3] ?? Decode(3, 57, 8); }
        public static string GetNoDeviceSelectedMessage() { return StringCache[4] ?? Decode(4, 65, 40); }
        public static string GetNoResolutionSelectedMessage() { return StringCache[5] ?? Decode(5, 105, 49); }
        public static string GetPlayLogHeader() { return StringCache[6] ?? Decode(6, 154, 17); }
        public static string GetResolutionLabel() { return StringCache[7] ?? Decode(7, 171, 3); }
        public static string GetPlayLogFooter() { return StringCache[8] ?? Decode(8, 174, 29); }
        public static string GetNoTextureInfo() { return StringCache[9] ?? Decode(9, 203, 15); }
        public static string GetRequestedPrefix() { return StringCache[10] ?? Decode(10, 218, 9); }
        public static string GetSelectedPrefix() { return StringCache[11] ?? Decode(11, 227, 10); }
        public static string GetSizeLabel() { return StringCache[12] ?? Decode(12, 237, 16); }
        public static string GetSizeSeparator() { return StringCache[13] ?? Decode(13, 253, 4); }
        public static string GetUnknownSizeText() { return StringCache[14] ?? Decode(14, 257, 9); }
        public static string GetFpsLabel() { return StringCache[15] ?? Decode(15, 266, 19); }
        /// <summary>
        /// The demo uses this as the numeric format string for the frame rate.
        /// </summary>
        public static string GetFpsFormat() { return StringCache[16] ?? Decode(16, 285, 2); }
        public static string GetDiagnosticModeLabel() { return StringCache[17] ?? Decode(17, 287, 52); }
        public static string GetIdleStatePrefix() { return StringCache[18] ?? Decode(18, 339, 11); }
        public static string GetDiagnosticStatePrefix() { return StringCache[19] ?? Decode(19, 350, 30); }
        public static string GetDiagnosticStartedMessage() { return StringCache[20] ?? Decode(20, 380, 45); }
        public static string GetPermissionDeniedMessage() { return StringCache[21] ?? Decode(21, 425, 73); }
        /// <summary>
        /// The demo places this between the id, lens facing and hardware level in each device
        /// option.
        /// </summary>
        public static string GetDeviceInfoSeparator() { return StringCache[22] ?? Decode(22, 498, 3); }
        public static string GetDeviceCountPrefix() { return StringCache[23] ?? Decode(23, 501, 24); }
        public static string GetNoDevicesFound() { return StringCache[24] ?? Decode(24, 525, 63); }
        /// <summary>
        /// Each offset equals the previous one plus its length; for example, 588 + 16 = 604 gives
        /// the last getter's offset.
        /// </summary>
        public static string GetErrorPrefix() { return StringCache[25] ?? Decode(25, 588, 16); }
        public static string GetPlaySuccessMessage() { return StringCache[26] ?? Decode(26, 604, 21); }
    }
}
