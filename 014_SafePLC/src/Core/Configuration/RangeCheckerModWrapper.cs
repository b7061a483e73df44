using System;
using System.Linq;
using System.Runtime.InteropServices;
using SafePLC.Core.Configuration.Toc;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Configuration
{
    public class RangeCheckerModular200Dll : IDisposable
    {
        /// <summary>
        /// /API struct: CHECKER_IF_DATA_TYPE_EX
        /// typedef struct {
        /// 	int checkResult;			/!< Result (pass or fail)
        /// 	int messageID_1;			/!< not specified - for extended interface only
        /// 	int messageID_2;			/!< not specified - for extended interface only
        /// 	int errorID;				/!< not specified - for extended interface only
        /// 	int free1;					/!< not specified yet - reserved
        /// 	int free2;					/!< not specified yet - reserved
        /// 	char *pErrorStr;			/!< not specified - for extended interface only
        /// 	int msgBuffSize;			/!< not specified - for extended interface only
        /// 	int TocDataSize;			//! read from file
        /// 	unsigned char *pToc;		/!< pointer to TOC data
        /// 	} CHECKER_IF_DATA_TYPE_EX;
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CHECKER_IF_DATA_TYPE_EX
        {
            /// <summary>
            /// Result (pass or fail)
            /// </summary>
            public bool checkResult;  //in c++ int is 32 bit (4bytes). bool is 1byte, affects in C#??        
            
            /// <summary>
            /// not specified - for extended interface only
            /// </summary>
            public int messageID_1;
            
            /// <summary>
            /// not specified - for extended interface only
            /// </summary>
            public int messageID_2;
            
            /// <summary>
            /// not specified - for extended interface only
            /// </summary>
            public int errorID;
            
            /// <summary>
            /// not specified yet - reserved
            /// </summary>
            public int free1;
            
            /// <summary>
            /// not specified yet - reserved
            /// </summary>
            public int free2;

            /// <summary>
            /// not specified - for extended interface only
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pErrorStr;

            /// <summary>
            /// size of buffer of pParErrorStr
            /// </summary>
            public int msgBuffSize;

            /// <summary>
            /// data size. Read from *.plc file
            /// </summary>
            public int TocDataSize; //in c++ this int TocDataSize variable usage was commented out

             /// <summary>
            ///  pointer to TOC data. Allocated with "AllocCoTaskMem" and deallocated "FreeCoTaskMem"
            /// </summary>
            public System.IntPtr pToc;
            };

        /// <summary>
        /// dll function CheckConfigurationEx (in file PWC_RangeChecker_Modular.cpp)
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int CheckConfigurationEx2Delegate(ref CHECKER_IF_DATA_TYPE_EX pInterfaceDataEx);

        //dynamically
        public CheckConfigurationEx2Delegate CheckConfigurationEx;

        IntPtr _hModule;

        public bool Initialize(string dllFilePath) 
        {
            // The library is loaded at run time from the given path, so a missing or wrong file
            // shows up as a false return rather than a load failure at startup.
            _hModule = win32.LoadLibrary(dllFilePath);

            if (_hModule.ToInt64() == 0)
            {
                return false;
            }
            plugins plugin = new plugins();
            // The export looked up is "CheckConfiguration", bound to the delegate with cdecl
            // calling convention.
            CheckConfigurationEx = plugin.load_function<CheckConfigurationEx2Delegate>(_hModule, "CheckConfiguration");         
           
            if (CheckConfigurationEx == null)
            {
                return false;
            }

            return true;          
        }

        public void Dispose() 
        {
            // Only a handle that was actually obtained is released, so disposing after a failed
            // load does nothing.
            if (_hModule.ToInt64() != 0)
            {
                win32.FreeLibrary(_hModule);
            }
        }
    }

    /// <summary>
    /// Pulls the "Modular200" block from the master device configuration and runs it through the
    /// native range checker. Problems are appended to error and the method returns false.
    /// </summary>
    class RangeCheckerModular200
    {
        /// <param name="rangeCheckerDllFilePath">PWC_RangeChecker_Modular.dll</param>
        public bool RangeCheckerModular200Func(ConfigurationMgr configurationMgr, LogicalDeviceVM masterDevice, string rangeCheckerDllFilePath, ref string error)
        {
            //extract range checker's data from configuration
            var configEntry = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration;
            // Each missing input adds a line to error and returns false before any native code is
            // touched.
            if (configEntry == null)
            { 
                error += "Missing DeviceConfiguration in RangeCheckerModular function.\r\n";
                return false;
            }            
            byte[] tocData = configEntry["Modular200"];
            if (tocData == null)
            {
                error += "Missing TocData in RangeCheckerModular200 function.\r\n";
                return false;
            }

            bool result = true;

            // Disposing the wrapper unloads the native library, so every path out of this block,
            // early return included, frees it.
            using (RangeCheckerModular200Dll rangeChecker200 = new RangeCheckerModular200Dll())
            {
                if (!rangeChecker200.Initialize(rangeCheckerDllFilePath)) 
                {
                    error += "Cannot initialize range checker dll: " + rangeCheckerDllFilePath + "\r\n";
                    return false;
                }
                
                RangeCheckerModular200Dll.CHECKER_IF_DATA_TYPE_EX checkerIfData = new RangeCheckerModular200Dll.CHECKER_IF_DATA_TYPE_EX();

                //prepare interface data for checker f.
                //error string, cleared with spaces (256)                
                string _error = new string(' ', 256);
                // A 256-character buffer of spaces, with msgBuffSize telling the native side how
                // much room it has for the message.
                checkerIfData.pErrorStr = _error;
                checkerIfData.msgBuffSize = _error.Length;

                // The first 500 bytes of the stored block are skipped; only the rest is the table
                // of contents the checker reads. A 1500-byte block gives TocDataSize 1000. A block
                // shorter than 500 bytes makes the size negative and the allocation and copy below
                // throw.
                checkerIfData.TocDataSize = tocData.Length - 500; 

                //AllocCoTaskMem = C++ malloc - unmanaged code
                checkerIfData.pToc = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(tocData.Length - 500);

                //managed to unanaged code copying
                System.Runtime.InteropServices.Marshal.Copy(tocData, 500, checkerIfData.pToc, tocData.Length - 500);
                
                // A nonzero return from the native function counts as pass; zero counts as fail
                // and the error text is appended.
                result = rangeChecker200.CheckConfigurationEx(ref checkerIfData) != 0;
                // The unmanaged copy is owned here and must be freed after the call, since the
                // struct only carries the pointer.
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(checkerIfData.pToc);

                if (!result)
                {
                    // errorID and pErrorStr are read back from the struct after the native call.
                    error += "Range check error [" + checkerIfData.errorID.ToString() + "]:" + checkerIfData.pErrorStr;
                }
            }
            return result;
        }        
    }
    
} //end of namespace
