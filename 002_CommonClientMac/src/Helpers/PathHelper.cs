using Foundation;

namespace Common.Client.Mac.Helpers
{
    public static class PathHelper
    {
        public static string GetFilePathWithoutPrefix(NSUrl filepath)
        {
            // Only the scheme is stripped; percent-encoded characters such as %20 stay encoded.
            return !filepath.ToString().StartsWith("file://")
                ? filepath.ToString() : filepath.ToString().Replace("file://", "");
        }
    }
}
