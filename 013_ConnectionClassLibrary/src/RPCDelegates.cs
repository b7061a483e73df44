namespace ConnectionClassLibrary
{
    // Entry points of the RPC DLL, bound with GetProcAddress in ConnectClass.CheckDllInterface and
    // initDllInterface. Each returns non-zero on success. ReadData fills the buffer and reports the
    // bytes read; the EX forms address a device by name first.
    public delegate int _OpenConnection(ushort ComPort, ushort Address);
    public delegate int _CloseConnection();
    public delegate int _ReadData(ushort Length, byte[] Buffer, ref ushort BytesRead);
    public delegate int _WriteData(ushort Length, byte[] Buffer);
    public delegate int _ReadDataEX(string Address, ushort Length, byte[] Buffer, ref ushort BytesRead);
    public delegate int _WriteDataEX(string Address, ushort Length, byte[] Buffer);

    // The "_SEW_" exports of the same DLL family; they open with 32-bit arguments.
    public delegate int SEW_OpenConnection(uint ComPort, uint Address);
    public delegate int SEW_CloseConnection();
    public delegate int SEW_ReadData(ushort Length, byte[] Buffer, ref ushort BytesRead);
    public delegate int SEW_WriteData(ushort Length, byte[] Buffer);
}
