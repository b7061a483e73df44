/*
 * Copies a slice of a byte array into a buffer of its own and reads the start of that buffer as
 * one primitive value. Each conversion reads from index 0 with BitConverter in the host's byte
 * order, so on a little-endian machine the bytes 01 00 00 00 give ToInt() == 1. If the buffer is
 * too short for the requested type, the exception message is written to the console and the method
 * returns 0 or false instead of throwing.
 */
using System;

namespace SMXDeviceInterface.Tools
{
    /// <summary>
    ///  Hilfsklasse zum "verkleinern" bzw umwandeln eines binary arrays in verschiedene Typen.
    /// </summary>
    public class BinData
    {
        /// <summary>
        /// Buffer filled by the constructor; every conversion reads from its index 0. Data returns
        /// this same array, so writes through Data change what later conversions return.
        /// </summary>
        byte[] mData;

        /// <summary>The copied bytes.</summary>
        public byte[] Data { get { return mData; } }

        /// <summary>
        /// Copies len bytes starting at offset, so later changes to the caller's array do not reach
        /// this object; data is only read even though it is passed by ref. If the copy throws, for
        /// example when offset + len runs past the end of data, the exception is written to the
        /// console.
        /// </summary>
        public BinData(ref byte[] data, int offset, int len)
        {
            mData = new byte[len];
            try
            {
                Array.Copy(data, offset, mData, 0, len);
            }
            catch (Exception e)
            {
                mData[0] = 0;
                mData[0] = 0;
                System.Console.WriteLine(e);
            }
        }

        public override String ToString()
        {
            // Gives hyphen-separated hex pairs, for example the bytes 0x01 and 0xFF become
            // "01-FF".
            return BitConverter.ToString(mData);
        }


        public Int64 ToInt64()
        {
            Int64 ret = 0;
            try
            {
                ret = BitConverter.ToInt64(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        public Int32 ToInt()
        {
            Int32 ret = 0;
            try
            {
                ret = BitConverter.ToInt32(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        public UInt32 ToUInt()
        {
            UInt32 ret = 0;
            try
            {
                ret = BitConverter.ToUInt32(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Reads only the first two bytes, so an 8-byte buffer ignores its last six, while a 1-byte
        /// buffer ends in the catch and returns 0.
        /// </summary>
        public Int16 ToShort()
        {
            Int16 ret = 0;
            try
            {
                ret = BitConverter.ToInt16(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// True when the first byte is nonzero; an empty buffer goes through the catch and gives
        /// false.
        /// </summary>
        public Boolean ToBool()
        {
            Boolean ret = false;
            try
            {
                ret = BitConverter.ToBoolean(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        public UInt16 ToUShort()
        {
            UInt16 ret = 0;
            try
            {
                ret = BitConverter.ToUInt16(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Returns the first byte as it is, without BitConverter; an empty buffer returns 0.
        /// </summary>
        public Byte ToByte()
        {
            Byte ret = 0;
            try
            {
                ret = mData[0];
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        public Double ToDouble()
        {
            Double ret = 0;
            try
            {
                ret = BitConverter.ToDouble(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }

        /// <summary>
        /// Alias that returns the same value as ToInt64.
        /// </summary>
        public Int64 ToLong()
        {
            return this.ToInt64();
        }

        public UInt64 ToULong()
        {
            UInt64 ret = 0;
            try
            {
                ret = BitConverter.ToUInt64(mData, 0);
            }
            catch (Exception e)
            {
                System.Console.Write("BinData Exception: " + e.Message);
            }
            return ret;
        }
    }
}
