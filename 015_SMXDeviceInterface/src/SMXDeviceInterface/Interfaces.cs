using System.Runtime.InteropServices;
using System.Xml;

namespace SMXDeviceInterface
{
    /// <summary>
    /// News from the device interface to its host: a compile is wanted before a send, and the
    /// dialog has closed.
    /// </summary>
    [ComVisible(true)]
    public interface DeviceEvent
    {
        void OnCompileRequest();
        void OnCloseDialog();
    }

    /// <summary>
    /// COM face of Device.
    /// </summary>
    [ComVisible(true)]
    public interface SMXInterface
    {
        void SetDeviceEvent(DeviceEvent DE);
        void StartDeviceInterface(StartupParameters Parameters);
        void StartDeviceInterfaceEx(StartupParameters_Ex Parameters);
    }

    /// <summary>
    /// The host's compiler, as the export and PMT views use it: files of the layout, the TOC and
    /// configuration values of an export, and the compile itself.
    /// </summary>
    public interface ICompilationHelper
    {
        ICompilationHelper StaticInstance();
        bool ContainsFile(string fileName);
        byte[] GetFileFromLayout(string fileName);
        void PackFileToLayout(string fileName, byte[] data);
        void AddConfigurationValue(short index, short encoding, int value);
        void AddStruct(ushort tocIndex, int classId, ushort index, ushort offset, ushort length);
        void AddTocElement(XmlNode tocStructure, string path, string structName, ushort classId, ushort count);
        void AddTocValue(ushort tocIndex, int classId, ushort index, ushort offset, ushort encoding, string structPath, double value);
        void Clear();
        void ClearPMT();
        void Compile(string target);
        string GetLocalizationString(string id);
        string ShowFileDialogPMT();
        void SavePMTFile(string path);
        uint getCRC(byte[] data);
        void SetConfigurationCRC();
        byte[] GetPMTConfig();
    }

    /// <summary>
    /// Serial port and bus address an OEM host hands over for the connection.
    /// </summary>
    [ComVisible(true)]
    public struct OEM_COM_INTERFACE_ARG
    {
        public int m_ComPort;
        public int m_Address;
    }
}
