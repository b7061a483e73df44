/*
 * Holds a pressed key together with a list of modifier keys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SafePLC.MVVM.Messages
{
    class KeyPressedEventArgs :EventArgs
    {
        public Key KeyPressed { get; set; }

        public List<Key> Modifiers { get; set; }

        /// <summary>
        /// Creating the list here lets handlers add modifiers without a null check.
        /// </summary>
        public KeyPressedEventArgs()
        {
            Modifiers = new List<Key>();
        }
    }
}
