using System;

namespace SafePLC.Core.Utilities.Licensing
{
    /// <summary>
    /// Access to the USB dongle (hardlock) that unlocks compiling, saving and the developer functions.
    /// The dongle is read through the hardlock driver (CHardlock); without a dongle every check fails.
    /// </summary>
    internal class Hardlock
    {
        /// <summary>
        /// Reads the dongle once at start-up.
        /// </summary>
        public void Init()
        {
            CHardlock.GetVendor();
        }

        /// <summary>
        /// Returns the vendor code of the dongle found; 0 or less when no dongle is plugged in.
        /// </summary>
        public int CheckLock()
        {
            return CHardlock.GetVendor();
        }

        /// <summary>
        /// Returns the id (serial number) of the dongle; false when there is none. The driver
        /// reports no serial number, so no id is read.
        /// </summary>
        public bool GetLockID(out int id)
        {
            id = 0;
            return false;
        }

        /// <summary>
        /// Whether the dongle is a developer key.
        /// </summary>
        public bool IsDeveloper()
        {
            return CheckLock() > 0 && CHardlock.IsDevelooper();
        }

        /// <summary>
        /// Whether the dongle unlocks the first user level (firmware merge). The driver reports no
        /// user levels, so only a developer key does.
        /// </summary>
        public bool IsCallalorUserLevel1()
        {
            return IsDeveloper();
        }
    }
}
