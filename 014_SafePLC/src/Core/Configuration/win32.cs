/*
 * Native kernel32 entry points for loading a DLL at runtime, finding an exported function by name,
 * and unloading the module again.
 */
using System;
using System.Runtime.InteropServices;

namespace SafePLC.Core.Configuration
{
    public static class win32
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
