using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SafePLC.Core.Utilities.ScriptCompiler.GACApi
{
	#region Enums

    /// <summary>
    /// This Enum is defined for internal use.
    /// </summary>
    [Flags]
    enum AssemblyCacheFlags 
	{ 
		/// <summary>
		/// 2 is the only cache flag defined here.
		/// </summary>
		GAC = 2
	}

    /// <summary>
    /// Flags for CreateAssemblyNameObject
    /// </summary>
    enum CreateAssemblyNameObjectFlags
    {
        CANOF_DEFAULT,
        CANOF_PARSE_DISPLAY_NAME
    }

    /// <summary>
    /// Flags to be used with UninstallAssembly method.
    /// </summary>
    public enum AssemblyCommitFlags 
	{
		/// <summary>
		/// Values start at 1, so a zero-initialised AssemblyCommitFlags matches no member.
		/// </summary>
		Default = 1,
        Force = 2
    }

    /// <summary>
    /// Result of UninstallAssembly operation.
    /// </summary>
    public enum AssemblyCacheUninstallDisposition
	{
        Unknown = 0,//Undocumented flag, not defined in SDK documentation.
        /// <summary>
        /// The following members count up from 0, so Uninstalled is 1 and ReferenceNotFound is 6.
        /// </summary>
        Uninstalled,
        StillInUse,
        AlreadyUninstalled,
        DeletePending,
        HasInstallReference,
		ReferenceNotFound
    }

    /// <summary>
    /// This Enum is defined for internal use.
    /// </summary>
    [Flags]
    enum AssemblyNameDisplayFlags 
	{
        VERSION = 0x01,
        CULTURE = 0x02,
        PUBLIC_KEY_TOKEN = 0x04,
        PROCESSORARCHITECTURE = 0x20,
        RETARGETABLE = 0x80,
        /// <summary>
        /// ALL = 0x01 | 0x02 | 0x04 | 0x20 | 0x80 = 0xA7.
        /// </summary>
        ALL	= VERSION | CULTURE | PUBLIC_KEY_TOKEN | PROCESSORARCHITECTURE | RETARGETABLE
    }
    #endregion

    #region Interfaces

    /// <summary>
    /// This interface is defined for internal use.
    /// </summary>
    [ComImport()]
    [GuidAttribute("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyName
    {
        /// <summary>
        /// With PreserveSig, each method returns its HRESULT as an int instead of throwing, so
        /// callers must check it. Method order follows the COM vtable and must not change.
        /// </summary>
        [PreserveSig()]
        int SetProperty(
            int PropertyId,
            IntPtr pvProperty,
            int cbProperty);

        [PreserveSig()]
        int GetProperty(
            int PropertyId,
            IntPtr pvProperty,
            ref int pcbProperty);

        [PreserveSig()]
        int Finalize();

        /// <summary>
        /// pccDisplayName is ref: the buffer size goes in and a length comes back.
        /// </summary>
        [PreserveSig()]
        int GetDisplayName(
            StringBuilder pDisplayName,
            ref int pccDisplayName,
            int displayFlags);

        /// <summary>
        /// Kept so that the methods after it stay at their vtable slots.
        /// </summary>
        [PreserveSig()]
        int Reserved(
                ref Guid guid,
                Object obj1,
                Object obj2,
                string string1,
                Int64 llFlags,
                IntPtr pvReserved,
                int cbReserved,
                out IntPtr ppv);

        [PreserveSig()]
        int GetName(
                ref int pccBuffer,
                StringBuilder pwzName);

        [PreserveSig()]
        int GetVersion(
                out int versionHi,
                out int versionLow);

        [PreserveSig()]
        int IsEqual(
                IAssemblyName pAsmName,
                int cmpFlags);

        [PreserveSig()]
        int Clone(out IAssemblyName pAsmName);
    }

    /// <summary>
    /// This interface is defined for internal use.
    /// </summary>
    [ComImport()]
    [GuidAttribute("21b8916c-f28e-11d2-a473-00c04f8ef448")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IAssemblyEnum
    {
        /// <summary>
        /// Returns an HRESULT. Each call hands out the next name through ppName.
        /// </summary>
        [PreserveSig()]
        int GetNextAssembly(
            IntPtr pvReserved,
            out IAssemblyName ppName,
            int flags);

        [PreserveSig()]
        int Reset();

        [PreserveSig()]
        int Clone(out IAssemblyEnum ppEnum);
    }
    #endregion
}
