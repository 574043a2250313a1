/*
 * Plain data holder for a browser's name, paths, icon and version.
 */
namespace Common.Client.Models
{
    public class Browser
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string IconPath { get; set; }
        public string Version { get; set; }
    }
}
