/*
 * Holds one key event: whether the key went down, its code, the Shift, Control, Alt and Command
 * states, the lock state and the typed text; ToString prints all of them for logs.
 */
using System;

namespace Common.Client.Mac.Models
{
    public class KeyboardEventArgs : EventArgs
    {
        public bool IsDown { get; set; }
        public int Code { get; set; }
        public bool Shift { get; set; }
        public bool Control { get; set; }
        public bool Alt { get; set; }
        public bool Command { get; set; }
        public bool IsKeyLocked { get; set; }
        public string Input { get; set; }

        public override string ToString()
        {
            return $"[IsDown: {IsDown}, Code: {Code}, Shift: {Shift}, Control: {Control}, Alt: {Alt}, Command: {Command}, IsKeyLocked: {IsKeyLocked}, Input: {Input}]";
        }
    }
}
