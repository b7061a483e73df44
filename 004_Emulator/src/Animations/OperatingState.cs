namespace Emulator.Animations {
    /// <summary>
    /// Operating state of the emulated device. The value is sent as the state byte of the status
    /// packet. SLAVE: the process image is given from outside and the PLC stage does not run.
    /// </summary>
    public enum OperatingState : byte {
        INIT = 1,
        RUN = 4,
        STOP = 5,
        FAILURE = 6,
        ALARM = 7,
        SLAVE = 9
    }
}
