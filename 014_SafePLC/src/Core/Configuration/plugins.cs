/*
 * Looks up an exported function by name in a loaded library and wraps it as a delegate of type T,
 * returning null if the export is missing.
 */
using System;
using System.Runtime.InteropServices;

namespace SafePLC.Core.Configuration
{
    public class plugins
    {
        public T load_function<T>(IntPtr hModule, string name) where T : class
        {

            IntPtr fn = win32.GetProcAddress(hModule, name);

            if (0 == fn.ToInt64())
                return null;

            var f1 = Marshal.GetDelegateForFunctionPointer(fn, typeof(T)) as T;

            return f1;
        }
    }
}
