using System;
using Foundation;

namespace Common.Client.Mac.Helpers
{
    public static class PathHelper
    {
        public static string GetFilePathWithoutPrefix(NSUrl filepath)
        {
            // The scheme is stripped and percent-encoded characters such as %20 are decoded.
            return !filepath.ToString().StartsWith("file://")
                ? filepath.ToString() : Uri.UnescapeDataString(filepath.ToString().Replace("file://", ""));
        }
    }
}
