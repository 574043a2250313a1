/*
 * Carries one mouse action with its position as fractions of width and height; ToString prints the
 * action's enum name, then both fractions.
 */
using System;
using Common.Client.Models;

namespace Common.Client.Mac.Models
{
    public class MouseEventArgs : EventArgs
    {
        public float MousePercentageWidth { get; set; }
        public float MousePercentageHeight { get; set; }
        public MouseAction Action { get; set; }

        public override string ToString()
        {
            return $"[{Enum.GetName(typeof(MouseAction), Action)}, {MousePercentageWidth}, {MousePercentageHeight}]";
        }
    }
}
