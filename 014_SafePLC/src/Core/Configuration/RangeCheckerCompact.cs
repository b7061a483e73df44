using SafePLC.MVVM.ViewModel.Document;
using System;
namespace SafePLC.Core.Configuration
{
    /// <summary>
    /// Checks the compact configuration; every failure appends a CRLF-terminated line to error and
    /// returns false.
    /// </summary>
    class RangeCheckerCompact
    {
        // true means pass, false means problem
        public bool RangeCheckerCompactFunc(ConfigurationMgr configurationMgr, LogicalDeviceVM masterDevice, string rangeCheckerDllFilePath, ref string error)
        {
            // Throws if masterDevice or its model is null; only a missing configuration is
            // reported as an error.
            var deviceConfigurationM = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration;
            if (deviceConfigurationM == null)
            {
                error += "Missing DeviceConfiguration in RangeCheckerCompact function.\r\n";
                return false;
            }

            var transferArray = deviceConfigurationM["Compact"];
            if (transferArray == null)
            {
                error += "Missing Compact configuration data in RangeCheckerCompact function.\r\n";
                return false;
            }

            bool result = true;
            // using frees the library on every return path, including the early failure returns
            // inside the block.
            using (var rcc = new RangeCheckerCompactDll())
            {
                if (!rcc.Initialize(rangeCheckerDllFilePath))
                {
                    error += "Cannot initialize range checker dll: " + rangeCheckerDllFilePath + "\r\n";
                    return false;
                }

                // Initialize the RangeChecker. Required by this range checker dll
                // Note that we are creating the message buffer in a precise size for the checker dll, which is
                // used to determine the length of the message buffer when the dll is checking. As long as all systems
                // in CENTRAL utilizes the same checker dll and operates in the same process sandbox, the length to
                // use will be accurately determined in the dll.
                RangeCheckerCompactDll.RangeChecker_TYP_EX rangeChecker; 
                rangeChecker = new RangeCheckerCompactDll.RangeChecker_TYP_EX();
                // 256 spaces form the message buffer, and messageLength tells the library how much
                // it may write.
                string message = new string(' ', 256);
                rangeChecker.pErrMessage = message;
                rangeChecker.messageLength = message.Length;
                // Initialize the Result indicator
                rangeChecker.Result = 0;

                // defensive size checks... apparently we got it right all these years...
                if (transferArray.Length != 5964)
                {
                    // Exactly 5964 bytes are required so the copy from offset 500 reads exactly
                    // SMXTransfer_TYP_SIZE bytes; any other length would overrun the array or skip
                    // data.
                    error += "Compact data configuration size doesn't match with SMXTransfer_TYP_SIZE in RangeCheckerCompact function.\r\n";
                    return false;
                }

                // reassemble the device data the way we used to pack it
                rangeChecker.cfgRecSize = RangeCheckerCompactDll.SMXTransfer_TYP_SIZE;  // or Marshal.SizeOf(SMXvars) - 500
                rangeChecker.pCfgRec = new byte[RangeCheckerCompactDll.SMXTransfer_TYP_SIZE];   // points to the bytestream, starting at 501
                // Skips the first 500 bytes, so array index 500 becomes pCfgRec[0].
                Buffer.BlockCopy(transferArray, 500, rangeChecker.pCfgRec, 0, RangeCheckerCompactDll.SMXTransfer_TYP_SIZE);

                // A nonzero return means pass; zero means the range check failed.
                result = rcc.dllsp100RangeCheckerEx(ref rangeChecker) != 0;
                if (!result)
                {
                    // The message is whatever the library left in the marshalled buffer after the
                    // call.
                    error += "Range check error: " + rangeChecker.pErrMessage + "\r\n";
                }
            }
            return result;
        }
    }
}
