/*
 * Subclasses the desktop helper and makes the input-desktop switch do nothing.
 */
using Common.Client.Helpers;

namespace Common.Client.Mac
{
    public class DesktopHelperMac : DesktopHelper
    {
        public DesktopHelperMac()
        {
        }

        public override void SwitchToInputDesktopIfNeeded()
        {
        }
    }
}
