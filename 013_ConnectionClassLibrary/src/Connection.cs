using System.Runtime.InteropServices;

namespace ConnectionClassLibrary
{
    /// <summary>
    /// COM face of ConnectClass. The class itself has ClassInterfaceType.None, so COM clients see
    /// the class only through these two interfaces.
    /// </summary>
    [ComVisible(true)]
    public interface Connection
    {
    }

    [ComVisible(true)]
    public interface IConnectClass
    {
    }
}
