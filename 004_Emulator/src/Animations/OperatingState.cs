namespace Emulator.Animations {
    /// <summary>
    /// Operating state of the emulated device; the value is the state byte of the status packet
    /// (the device's own state numbers). SLAVE: the process image is given from outside and the
    /// PLC stage does not run; it has no device state number of its own.
    /// </summary>
    public enum OperatingState : byte {
        RUN = 4,
        STOP = 5,
        SLAVE = 9
    }
}
