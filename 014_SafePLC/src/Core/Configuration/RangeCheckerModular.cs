/*
 * Range-checks a device's modular configuration with an external native checker. It reads the
 * "Modular" and "Modular Code" byte blocks from the master device's configuration, checks their
 * lengths, strips a 500-byte prefix from each, and passes both through
 * RangeCheckerModularDll.CheckConfigurationEx. It returns true on a pass and false on any failure,
 * and appends a message to error in each failing case.
 */
using SafePLC.MVVM.ViewModel.Document;
using System;
namespace SafePLC.Core.Configuration
{
    class RangeCheckerModular
    {
        // true means pass, false means problem
        public bool RangeCheckerModularFunc(ConfigurationMgr configurationMgr, LogicalDeviceVM masterDevice, string rangeCheckerDllFilePath, ref string error)
        {
            var deviceConfigurationM = masterDevice.ModelAsLogicalDeviceM.DeviceConfiguration;
            if (deviceConfigurationM == null)
            {
                error += "Missing DeviceConfiguration in RangeCheckerModular function.\r\n";
                return false;
            }

            var modularData = deviceConfigurationM["Modular"];
            if (modularData == null)
            {
                error += "Missing modularData in RangeCheckerModular function.\r\n";
                return false;
            }
            var modularCode= deviceConfigurationM["Modular Code"];
            if (modularCode == null)
            {
                error += "Missing modularCode in RangeCheckerModular function.\r\n";
                return false;
            }

            bool result = true;
            // The using block frees the loaded library on every exit path, including the early
            // returns inside it.
            using (var rcm = new RangeCheckerModularDll())
            {
                if (!rcm.Initialize(rangeCheckerDllFilePath))
                {
                    error += "Cannot initialize range checker dll: " + rangeCheckerDllFilePath + "\r\n";
                    return false;
                }

                RangeCheckerModularDll.CHECKER_IF_DATA_TYPE_EX rangeChecker;  // Via EX version
                rangeChecker = new RangeCheckerModularDll.CHECKER_IF_DATA_TYPE_EX();
                // The 256-character blank string together with msgBuffSize = 256 describes the
                // message buffer to the checker.
                string message = new string(' ', 256);
                rangeChecker.pErrorStr = message;
                rangeChecker.msgBuffSize = message.Length;

                // defensive size checks... apparently we got it right all these years...

                if (modularData.Length != 16276)
                {
                    error += "Modular data configuration size doesn't match with SMX_PARAM1_SIZE in RangeCheckerModular function.\r\n";
                    return false;
                }
                if (modularCode.Length != 24636)
                {
                    error += "Modular code configuration size doesn't match with SMX_PARAM2_SIZE in RangeCheckerModular function.\r\n";
                    return false;
                }

                // reassemble the device data the way we used to pack it
                rangeChecker.param1Size = RangeCheckerModularDll.SMX_PARAM1_SIZE;  // or Marshal.SizeOf(OTModular...) - 500
                rangeChecker.pParam1 = new byte[RangeCheckerModularDll.SMX_PARAM1_SIZE];   // points to the bytestream, starting at 501
                // Copies bytes 500 through 16275 of the stored block, so the checker sees the
                // payload without its prefix; the length check above keeps BlockCopy from running
                // past the source.
                Buffer.BlockCopy(modularData, 500, rangeChecker.pParam1, 0, RangeCheckerModularDll.SMX_PARAM1_SIZE);

                rangeChecker.param2Size = RangeCheckerModularDll.SMX_PARAM2_SIZE;  // or Marshal.SizeOf(OTModular..) - 500
                rangeChecker.pParam2 = new byte[RangeCheckerModularDll.SMX_PARAM2_SIZE];   // points to the bytestream, starting at 501
                Buffer.BlockCopy(modularCode, 500, rangeChecker.pParam2, 0, RangeCheckerModularDll.SMX_PARAM2_SIZE);

                // Any nonzero return counts as a pass; on failure, errorID and the returned
                // message text are appended.
                result = (rcm.CheckConfigurationEx(ref rangeChecker) != 0);
                if (!result)
                {
                    error += "Range check error [" + rangeChecker.errorID.ToString() + "]:" + rangeChecker.pErrorStr;
                }
            }
            return result;
        }
    }
}
