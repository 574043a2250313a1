/*
 * Declares an abstract base whose single operation every concrete subclass must implement.
 */
namespace Common.Client.Helpers
{
    public abstract class DesktopHelper
    {
        public abstract void SwitchToInputDesktopIfNeeded();
    }
}
