/*
 * Event data for a pressed key and its modifier keys. Modifiers starts as an empty list rather
 * than null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SafePLC.MVVM.Messages
{
    internal class KeyPressedEventArgs : EventArgs
    {
        public KeyPressedEventArgs()
        {
            Modifiers = new List<Key>();
        }
        public Key KeyPressed { get; set; }
        public List<Key> Modifiers { get; set; }
    }
}
