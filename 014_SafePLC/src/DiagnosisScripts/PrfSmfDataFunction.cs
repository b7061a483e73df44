using ConnectionClassLibrary;
using System;
using System.Collections.Generic;

namespace DiagnosisScripts
{
    /// <summary>
    /// Data Function for PRF/SMF Versions
    /// </summary>
    public class PrfSmfDataFunction
    {
        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="connectClass">The connect class.</param>
        /// <returns></returns>
        public static byte[] GetData(object viewModel, ConnectClass connectClass)
        {
            int prfVersion, smfVersion;
            connectClass.Download_PRFSMF_CRC(out prfVersion, out smfVersion);

            // Always 8 bytes: the PRF version in bytes 0-3, then the SMF version in bytes 4-7,
            // each in the machine's byte order as BitConverter produces it.
            List<byte> data = new List<byte>(8);
            data.AddRange(BitConverter.GetBytes(prfVersion));
            data.AddRange(BitConverter.GetBytes(smfVersion));

            return data.ToArray();
        }
    }
}
