/*
 * Loads a native range-checker library at run time, binds its dllsp100RangeCheckerEx export to a
 * cdecl delegate, and frees the library on Dispose. Initialize must be called and return true
 * before the delegate is used, and a using block ensures FreeLibrary runs on every exit path.
 */
using System;
using System.Runtime.InteropServices;
using SafePLC.MVVM.ViewModel.Document;
namespace SafePLC.Core.Configuration
{
    public class RangeCheckerCompactDll : IDisposable
    {
        /// <summary>
        /// Length of the configuration record passed to the checker; callers skip a 500-byte prefix
        /// before copying this many bytes, so the stored block must be 5464 + 500 = 5964 bytes.
        /// </summary>
        public const int SMXTransfer_TYP_SIZE = 5464; //SMXShared file: SMXVariable.h

        public dllsp100RangeCheckerExDelegate dllsp100RangeCheckerEx;

        IntPtr _hModule;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int dllsp100RangeCheckerExDelegate(
                            ref RangeChecker_TYP_EX pRangeChecker);

        public bool Initialize(string dllFilePath)
        {
            _hModule = win32.LoadLibrary(dllFilePath);

            if (_hModule.ToInt64() == 0)
                return false;

            var plugins = new plugins();
            dllsp100RangeCheckerEx = plugins.load_function<dllsp100RangeCheckerExDelegate>(_hModule, "dllsp100RangeCheckerEx");

            return (dllsp100RangeCheckerEx != null);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RangeChecker_TYP_EX
        {
            /// Return Type: unsigned int
            public int messageLength;
            /// Return Type: char*
            [MarshalAs(UnmanagedType.LPStr)]
            public String pErrMessage;
            /// Return Type: int
            public int Result;
            /// Return Type: int
            public int cfgRecSize;
            /// Return Type: char*
            [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = SMXTransfer_TYP_SIZE)]
            public byte[] pCfgRec;
        }

        public void Dispose()
        {
            if (_hModule.ToInt64() != 0)
                win32.FreeLibrary(_hModule);
        }
    };
}
