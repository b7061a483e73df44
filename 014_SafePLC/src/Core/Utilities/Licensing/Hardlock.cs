using System;

namespace SafePLC.Core.Utilities.Licensing
{
    /// <summary>
    /// Access to the USB dongle (hardlock) that unlocks compiling, saving and the developer functions.
    /// The dongle is read through the hardlock driver (CHardlock); without a dongle every check fails.
    /// </summary>
    internal class Hardlock
    {
        private const int UserLevel1Vendor = 1;

        private int _vendor;

        /// <summary>
        /// Reads the dongle once at start-up.
        /// </summary>
        public void Init()
        {
            _vendor = CHardlock.GetVendor();
        }

        /// <summary>
        /// Returns the vendor code of the dongle found; 0 or less when no dongle is plugged in.
        /// </summary>
        public int CheckLock()
        {
            _vendor = CHardlock.GetVendor();
            return _vendor;
        }

        /// <summary>
        /// Returns the id (serial number) of the dongle; false when there is none.
        /// </summary>
        public bool GetLockID(out int id)
        {
            id = CheckLock();
            return id > 0;
        }

        /// <summary>
        /// Whether the dongle is a developer key.
        /// </summary>
        public bool IsDeveloper()
        {
            return CheckLock() > 0 && CHardlock.IsDevelooper();
        }

        /// <summary>
        /// Whether the dongle belongs to the first user level of the vendor (firmware merge).
        /// </summary>
        public bool IsCallalorUserLevel1()
        {
            return CheckLock() == UserLevel1Vendor || IsDeveloper();
        }
    }
}
