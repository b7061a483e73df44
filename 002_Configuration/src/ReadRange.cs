namespace ReadRange
{
    /// <summary>
    /// Function numbers of SP100Norm.CHK_input for the safety-function checks.
    /// </summary>
    public enum FunctionCode
    {
        FC_PSC_Speed = 21,
        FC_PSC_Minposval = 22,
        FC_PSC_Maxposval = 23,
        FC_PSC_Acc = 24,
        FC_ESS_Latency_Time = 31,
        FC_ESS_Speed_Tolerance = 32,
        FC_ESS_AccMax = 33,
        FC_ESS_AccDiffMax = 34,
        FC_ZSC_LimitPos = 62,
        FC_ZSC_Acc = 63
    }

    /// <summary>
    /// The device a value is measured by; it is handed to the check as its acceleration index.
    /// </summary>
    public enum InputDevice : short
    {
        DEV_EXTENSION_CARD = 1
    }
}
