/*
 * Plain data holder that pairs an auto-recovery file's name and write time with commands to open
 * or delete it.
 */
using System;
using System.Windows.Input;

namespace SafePLC.Core
{
    public class AutoRecoveryItemWrapper
    {
        public string FileName { get; set; }
        public DateTime WriteDateTime { get; set; }
        public ICommand OpenCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
    }
}
