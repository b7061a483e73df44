/*
 * Wraps a native configuration checker that is loaded from a path given at run time. Initialize
 * loads the library and binds its CheckConfigurationEx export to a cdecl delegate, and Dispose
 * frees the library. The delegate field stays null until Initialize succeeds, so Initialize must
 * be called first.
 */
using System;
using System.Runtime.InteropServices;
using SafePLC.MVVM.ViewModel.Document;
namespace SafePLC.Core.Configuration
{
    public class RangeCheckerModularDll   : IDisposable
    {
        public const int SMX_PARAM1_SIZE = 15776;   // modular data size
        public const int SMX_PARAM2_SIZE = 24136;   // modular code size

        public CheckConfigurationEx2Delegate CheckConfigurationEx;

        IntPtr _hModule;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CheckConfigurationEx2Delegate(
                            ref CHECKER_IF_DATA_TYPE_EX pInterfaceDataEx);

        public bool Initialize(string dllFilePath)
        {
            _hModule = win32.LoadLibrary(dllFilePath);

            if (_hModule.ToInt64() == 0)
                return false;

            var plugins = new plugins();
            CheckConfigurationEx = plugins.load_function<CheckConfigurationEx2Delegate>(_hModule, "CheckConfigurationEx");

            return (CheckConfigurationEx != null);
        }

        /// <summary>
        /// Laid out sequentially to match the native structure. The bool field uses default
        /// marshaling as a 4-byte BOOL, the message travels as an ANSI string pointer, and both
        /// parameter arrays are embedded inline at their fixed constant sizes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CHECKER_IF_DATA_TYPE_EX
        {
            /// BOOL->int
            public bool checkResult;
            /// INT32->int
            public int messageID_1;
            /// INT32->int
            public int messageID_2;
            /// INT32->int
            public int errorID;
            /// INT32->int
            public int free1;
            /// INT32->int
            public int free2;
            /// CHAR*
            [MarshalAs(UnmanagedType.LPStr)]
            public string pErrorStr;
            /// int
            public int msgBuffSize;
            /// int
            public int param1Size;
            /// int
            public int param2Size;
            /// BYTE*
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SMX_PARAM1_SIZE , ArraySubType = UnmanagedType.U1)]
            public byte[] pParam1;
            /// BYTE*
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = SMX_PARAM2_SIZE, ArraySubType = UnmanagedType.U1)]
            public byte[] pParam2;
        }

        public void Dispose()
        {
            // Frees the library only when LoadLibrary returned a nonzero handle.
            if (_hModule.ToInt64() != 0)
                win32.FreeLibrary(_hModule);
        }
    }
}
