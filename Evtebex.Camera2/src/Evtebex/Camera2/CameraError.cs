/*
 * Immutable error record holding a code, a message and the UTC time it was created; ToString joins
 * code and message with a separator taken from the string table.
 */
using System;
using App.Text;

namespace Evtebex.Camera2
{
    public sealed class CameraError
    {
        public string Code { get; private set; }
        public string Message { get; private set; }
        public DateTime TimestampUtc { get; private set; }

        public CameraError(string code, string message)
        {
            Code = code;
            Message = message;
            TimestampUtc = DateTime.UtcNow;
        }

        public override string ToString()
        {
            return Code + StringTable.GetErrorSeparator() + Message;
        }
    }
}
