// Stand-in for macOS's Foundation, not the platform itself: only the types and members that
// Common.Client.Mac calls.
using System;
using System.Runtime.InteropServices;

namespace Foundation
{
    /// <summary>
    /// Owns its bytes, allocated with Marshal.AllocHGlobal.
    /// </summary>
    public class NSData : IDisposable
    {
        public NSData(IntPtr bytes)
        {
            Bytes = bytes;
        }

        public IntPtr Bytes { get; }

        public void Dispose()
        {
            Marshal.FreeHGlobal(Bytes);
        }
    }

    public class NSNumber
    {
        public NSNumber(uint value)
        {
            UInt32Value = value;
        }

        public uint UInt32Value { get; }
    }

    public class NSUrl
    {
        private readonly string url;

        public NSUrl(string url)
        {
            this.url = url;
        }

        public override string ToString()
        {
            return url;
        }
    }

    public class NSAutoreleasePool : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
