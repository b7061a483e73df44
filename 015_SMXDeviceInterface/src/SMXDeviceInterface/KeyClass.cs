/*
 * Reads a fixed-layout binary key record from a file and reports whether the current CPU A, CPU B
 * and FPGA version fields differ from their stored previous values. The file constructor copies
 * the file's leading bytes into a packed KeyStruct, while the parameterless constructor keeps the
 * field defaults.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace SMXDeviceInterface
{
    public class KeyClass
    {
        KeyStruct key = null;
        const Int16 ANZ_FW = 5;

        /// <summary>
        /// Pack = 1 removes padding, so the marshaled size is the plain sum of the fields:
        /// 2+2+4+5+5+1+5+5+1+1+1+4+4+4+4 = 48 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class KeyStruct
        {
            public UInt16 ID = 8192;
            public UInt16 bgr_id = 0;

            public int S_Nr=0;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANZ_FW)]
            public byte[] VNr_A = new byte[ANZ_FW];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANZ_FW)]
            public byte[] VNr_B = new byte[ANZ_FW];
            public byte VNr_FPGA = 0;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANZ_FW)]
            public byte[] VNr_A_old = new byte[ANZ_FW];
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANZ_FW)]
            public byte[] VNr_B_old = new byte[ANZ_FW];
            public byte VNr_FPGA_old = 0;

            public byte Konfig_Status = 0;
            public byte free = 0;

            public int Size_F1 = 0;
            public int Size_F2 = 0;
            public int Size_F3 = 0;

            public UInt32 CRC32 = 0;
        }

        public KeyClass()
        {
            key = new KeyStruct();
        }

        public KeyClass(String filename)
        {
            key = new KeyStruct();
            Byte[] d = DataClass.LoadFileToBuffer(filename, 0);
            // A null or shorter buffer keeps the default KeyStruct created just above.
            if (d != null && d.Length >= Marshal.SizeOf(typeof(KeyStruct)))
            {
                // Pinning stops the array from moving while PtrToStructure reads from its address.
                GCHandle handle = GCHandle.Alloc(d, GCHandleType.Pinned);
                key = (KeyStruct)System.Runtime.InteropServices.Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(KeyStruct));
                handle.Free();
            }
        }

        public bool IsNewCPUA
        {
            get
            {
                // True as soon as any of the five version bytes differs from the old copy.
                return (!(key.VNr_A.SequenceEqual(key.VNr_A_old)));
            }
        }

        public bool IsNewCPUB
        {
            get
            {
                return (!(key.VNr_B.SequenceEqual(key.VNr_B_old)));
            }
        }

        public bool IsNewFPGA
        {
            get
            {
                return (!(key.VNr_FPGA == key.VNr_FPGA_old));
            }
        }

    }
}
