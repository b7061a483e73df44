/*
 * Reads and writes typed values inside a flat configuration byte image. A map links each
 * configuration path to a CfgProperty2 that gives the value's offset, byte size and type name.
 * Every setter and getter first looks the path up in that map, then checks the type name and size
 * before touching any bytes. Problems are reported by appending a line to the caller's ref error
 * string and logging it through ConfigurationMgr, while successful writes are logged with the
 * configuration-write flag set. Multi-byte values go through BitConverter, so their byte order
 * follows the machine, and SaveToFile registers the image as a document and then writes it to
 * disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Configuration
{
    /// <summary>
    /// Methods are virtual so a derived mapping can replace any read, write or save step; the only
    /// state is the path map and the save extension set at construction.
    /// </summary>
    internal class ConfigurationMapping
    {
        /// <summary>
        /// Path-to-layout map consulted by every accessor; a path absent from it makes the accessor
        /// report it as missing and leave the data untouched.
        /// </summary>
        protected Dictionary<string, CfgProperty2> _mapPathProperty = new Dictionary<string, CfgProperty2>();

        /// <summary>
        /// Extension without a leading dot; SaveToFile appends it after a dot when it builds file
        /// and document names.
        /// </summary>
        protected string _saveExtension = null;

        /// <summary>
        /// The caller's dictionary is stored by reference and replaces the empty one from the field
        /// initializer, so later changes to it are seen by this mapping.
        /// </summary>
        public ConfigurationMapping(Dictionary<string, CfgProperty2> format, string saveExtension)
        {
            _mapPathProperty = format;
            // Only one leading dot is removed, so ".toc" and "toc" both store "toc" and SaveToFile
            // never produces a double dot.
            if (saveExtension.StartsWith("."))
            {
                saveExtension = saveExtension.Substring(1);
            }
            _saveExtension = saveExtension;
        }

        /// <summary>
        /// Writes header text into a string slot framed as &lt;Header&gt;, then the text, then
        /// space padding, then a newline and &lt;/Header&gt; ending at the slot's last byte. The
        /// whole slot is blanked first, so text from an earlier, longer write cannot survive.
        /// Preconditions: data must cover Offset + Size bytes, and header must be non-null.
        /// </summary>
        public virtual void SetHeaderValue(byte[] data, string configurationPath, string header, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            if (cfgProperty.TypeString != "string")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return;
            }
            // The opening marker takes 8 bytes and the closing one 10 (a newline plus 9
            // characters), so a slot needs at least 18 bytes before any text fits.
            string top = "<Header>";
            string bottom = "\n</Header>";
            // A slot smaller than both markers is refused before anything is written, so the data
            // stays unchanged.
            if (top.Length + bottom.Length > cfgProperty.Size)
            {
                LogError("Error on writing to " + configurationPath + ".", ref error);
                LogError("Cannot write header! Space too small! Header size = " + cfgProperty.Size.ToString(), ref error);
                return;
            }
            // Text that would run into the closing marker is cut to Size minus 18 characters; in a
            // 64-byte slot, a 50-character header keeps its first 46. An error line is logged, but
            // the write still goes ahead.
            if (header.Length > cfgProperty.Size - (top.Length + bottom.Length))
            {
                LogError("Header string too big! Header size = " + (header.Length + top.Length + bottom.Length).ToString() + " characters.\r\nTriming to: " + cfgProperty.Size.ToString() + "characters.", ref error);
                header = header.Remove(cfgProperty.Size - (top.Length + bottom.Length));
            }
            //complete cleaning of the header section (useful if uploading PMT2 and GroupHeader or not)
            for (int i = cfgProperty.Offset + cfgProperty.Size - 1; i >= cfgProperty.Offset; i--)
            {
                data[i] = (byte)' ';
            }
            // With Size 64 the layout relative to Offset is: bytes 0 to 7 hold the opening marker,
            // the text starts at byte 8 and is followed by spaces, and bytes 54 to 63 hold the
            // closing marker. Encoding.ASCII writes one byte per character and puts '?' for any
            // non-ASCII character.
            Encoding.ASCII.GetBytes(top, 0, top.Length, data, cfgProperty.Offset);
            Encoding.ASCII.GetBytes(header, 0, header.Length, data, cfgProperty.Offset + top.Length);
            Encoding.ASCII.GetBytes(bottom, 0, bottom.Length, data, cfgProperty.Offset + cfgProperty.Size - bottom.Length);
            // The logged text is the header after any trimming, not the text that was passed in.
            Log(configurationPath + " = " + header, true);
        }
        /// <summary>
        /// Handles the slot like SetHeaderValue, but frames it only with a newline at the first and
        /// last byte, which leaves Size minus 2 characters for text. A 10-byte slot therefore holds
        /// at most 8 characters; longer text is cut to that length and an error line is logged.
        /// </summary>
        public virtual void SetStringValue(byte[] data, string configurationPath, string header, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            if (cfgProperty.TypeString != "string")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return;
            }
            string top = "\n";
            string bottom = "\n";
            if (top.Length + bottom.Length > cfgProperty.Size)
            {
                LogError("Error on writing to " + configurationPath + ".", ref error);
                LogError("Cannot write header! Space too small! Header size = " + cfgProperty.Size.ToString(), ref error);
                return;
            }
            if (header.Length > cfgProperty.Size - (top.Length + bottom.Length))
            {
                LogError("Header string too big! Header size = " + (header.Length + top.Length + bottom.Length).ToString() + " characters.\r\nTriming to: " + cfgProperty.Size.ToString() + "characters.", ref error);
                header = header.Remove(cfgProperty.Size - (top.Length + bottom.Length));
            }
            //complete cleaning of the header section (useful if uploading PMT2 and GroupHeader or not)
            for (int i = cfgProperty.Offset + cfgProperty.Size - 1; i >= cfgProperty.Offset; i--)
            {
                data[i] = (byte)' ';
            }
            Encoding.ASCII.GetBytes(top, 0, top.Length, data, cfgProperty.Offset);
            Encoding.ASCII.GetBytes(header, 0, header.Length, data, cfgProperty.Offset + top.Length);
            Encoding.ASCII.GetBytes(bottom, 0, bottom.Length, data, cfgProperty.Offset + cfgProperty.Size - bottom.Length);
            Log(configurationPath + " = " + header, true);
        }
        /// <summary>
        /// Object values are rejected here, so only the typed overloads below write anything unless
        /// a derived mapping overrides this.
        /// </summary>
        public virtual void SetPropertyValue(byte[] data, string configurationPath, object value, ref string error)
        {
            LogError("SetPropertyValue by object not supported by this mapping.", ref error);
        }
        /// <summary>
        /// Writes an unsigned value into a numeric slot chosen by type name and size. Each branch
        /// needs both a listed type name and its exact size; a listed type with any other size
        /// falls through to the final unsupported-type error and is not written.
        /// </summary>
        public virtual void SetPropertyValue(byte[] data, string configurationPath, uint value, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            // 4-byte slots receive the four bytes unchanged whether the type name is signed or
            // unsigned, so 4294967295 stored into an "int" slot reads back as -1 through GetInt.
            if (cfgProperty.TypeString == "long" || cfgProperty.TypeString == "int" || cfgProperty.TypeString == "ULONG" || cfgProperty.TypeString == "UINT32" || cfgProperty.TypeString == "unsigned long")
            {
                if (cfgProperty.Size == 4)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, cfgProperty.Offset, cfgProperty.Size);
                    if (cfgProperty.TypeString == "ULONG" || cfgProperty.TypeString == "UINT32" || cfgProperty.TypeString == "unsigned long")
                    {
                        Log(configurationPath + " = " + ((uint)value).ToString(), true);
                    }
                    else
                    {
                        Log(configurationPath + " = " + value.ToString(), true);
                    }

                    return;
                }
            }
            if (cfgProperty.TypeString == "short")
            {
                if (cfgProperty.Size == 2)
                {
                    short svalue;
                    // A uint is never below the lower bound, so only values above 32767 are
                    // refused here, and nothing is written when they are.
                    if (value < short.MinValue || value > short.MaxValue)
                    {
                        LogError("Error on writing to " + configurationPath + ".", ref error);
                        LogError("Cannot set property value due value is out of short range. Value: " + value.ToString() +
                               " range: " + short.MinValue.ToString() + ", " + short.MaxValue.ToString(), ref error);
                        return;
                    }
                    else
                    {
                        svalue = (short)value;
                        // BitConverter gives exactly two bytes for a short, which matches Size, so
                        // the copy fills the slot.
                        Buffer.BlockCopy(BitConverter.GetBytes(svalue), 0, data, cfgProperty.Offset, cfgProperty.Size);
                        Log(configurationPath + " = " + svalue.ToString(), true);
                    }
                    return;
                }
            }
            if (cfgProperty.TypeString == "unsigned short" || cfgProperty.TypeString == "USHORT" || cfgProperty.TypeString == "UINT16")
            {
                if (cfgProperty.Size == 2)
                {
                    ushort usvalue;
                    // Values up to 65535 pass; 70000 is refused with two error lines and the slot
                    // keeps its old bytes.
                    if (value < ushort.MinValue || value > ushort.MaxValue)
                    {
                        LogError("Error on writing to " + configurationPath + ".", ref error);
                        LogError("Cannot set property value due value is out of ushort range. Value: " + value.ToString() +
                               " range: " + ushort.MinValue.ToString() + ", " + ushort.MaxValue.ToString(), ref error);
                        return;
                    }
                    else
                    {
                        usvalue = (ushort)value;
                        Buffer.BlockCopy(BitConverter.GetBytes(usvalue), 0, data, cfgProperty.Offset, cfgProperty.Size);
                        Log(configurationPath + " = " + usvalue.ToString(), true);
                    }
                    return;
                }
            }
            if (cfgProperty.TypeString == "char" || cfgProperty.TypeString == "UCHAR" || cfgProperty.TypeString == "BYTE" || cfgProperty.TypeString == "UINT8")
            {
                if (cfgProperty.Size == 1)
                {
                    byte cvalue;
                    if (value < byte.MinValue || value > byte.MaxValue)
                    {
                        LogError("Error on writing to " + configurationPath + ".", ref error);
                        LogError("Cannot set property value due value is out of byte range. Value: " + value.ToString() +
                               " range: " + byte.MinValue.ToString() + ", " + byte.MaxValue.ToString(), ref error);
                        return;
                    }
                    else
                    {
                        cvalue = (byte)value;
                        // Converting through short gives two bytes, and only the first is copied
                        // because Size is 1; on a little-endian machine that byte is the value
                        // itself, so 200 is stored as a single byte 200.
                        Buffer.BlockCopy(BitConverter.GetBytes((short)cvalue), 0, data, cfgProperty.Offset, cfgProperty.Size);
                        Log(configurationPath + " = " + cvalue.ToString(), true);
                    }
                    return;
                }
            }
            // Reached when the type name is none of the listed ones, or when its size does not
            // match the size its branch requires.
            LogError("Error on writing to " + configurationPath + ".", ref error);
            LogError("Cannot write value to configuration due to target property has not supported type. Type: " + cfgProperty.TypeString, ref error);
        }
        /// <summary>
        /// Same dispatch as the uint overload, for a signed value. For a 4-byte unsigned type a
        /// negative value keeps its bit pattern: -1 is stored as FF FF FF FF and logged through the
        /// uint cast as 4294967295.
        /// </summary>
        public virtual void SetPropertyValue(byte[] data, string configurationPath, int value, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            if (cfgProperty.TypeString == "long" || cfgProperty.TypeString == "int" || cfgProperty.TypeString == "ULONG" || cfgProperty.TypeString == "UINT32" || cfgProperty.TypeString == "unsigned long")
            {
                if (cfgProperty.Size == 4)
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, cfgProperty.Offset, cfgProperty.Size);
                    if (cfgProperty.TypeString == "ULONG" || cfgProperty.TypeString == "UINT32" || cfgProperty.TypeString == "unsigned long")
                    {
                        Log(configurationPath + " = " + ((uint)value).ToString(), true);
                    }
                    else
                    {
                        Log(configurationPath + " = " + value.ToString(), true);
                    }

                    return;
                }
            }
            if (cfgProperty.TypeString == "short")
            {
                if (cfgProperty.Size == 2)
                {
                    short svalue;
                    // Both bounds apply here: -40000 and 40000 are refused, while -32768 to 32767
                    // are stored as two bytes.
                    if (value < short.MinValue || value > short.MaxValue)
                    {
                        LogError("Error on writing to " + configurationPath + ".", ref error);
                        LogError("Cannot set property value due value is out of short range. Value: " + value.ToString() +
                               " range: " + short.MinValue.ToString() + ", " + short.MaxValue.ToString(), ref error);
                        return;
                    }
                    else
                    {
                        svalue = (short)value;
                        Buffer.BlockCopy(BitConverter.GetBytes(svalue), 0, data, cfgProperty.Offset, cfgProperty.Size);
                        Log(configurationPath + " = " + svalue.ToString(), true);
                    }
                    return;
                }
            }
            if (cfgProperty.TypeString == "unsigned short" || cfgProperty.TypeString == "USHORT" || cfgProperty.TypeString == "UINT16")
            {
                if (cfgProperty.Size == 2)
                {
                    ushort usvalue;
                    // Negative values are refused, so -1 cannot turn into 65535 in an unsigned
                    // short slot.
                    if (value < ushort.MinValue || value > ushort.MaxValue)
                    {
                        LogError("Error on writing to " + configurationPath + ".", ref error);
                        LogError("Cannot set property value due value is out of ushort range. Value: " + value.ToString() +
                               " range: " + ushort.MinValue.ToString() + ", " + ushort.MaxValue.ToString(), ref error);
                        return;
                    }
                    else
                    {
                        usvalue = (ushort)value;
                        Buffer.BlockCopy(BitConverter.GetBytes(usvalue), 0, data, cfgProperty.Offset, cfgProperty.Size);
                        Log(configurationPath + " = " + usvalue.ToString(), true);
                    }
                    return;
                }
            }
            if (cfgProperty.TypeString == "char" || cfgProperty.TypeString == "UCHAR" || cfgProperty.TypeString == "BYTE" || cfgProperty.TypeString == "UINT8")
            {
                if (cfgProperty.Size == 1)
                {
                    byte cvalue;
                    // Only 0 to 255 pass, even for a "char" slot, so a negative value cannot be
                    // written through this overload.
                    if (value < byte.MinValue || value > byte.MaxValue)
                    {
                        LogError("Error on writing to " + configurationPath + ".", ref error);
                        LogError("Cannot set property value due value is out of byte range. Value: " + value.ToString() +
                               " range: " + byte.MinValue.ToString() + ", " + byte.MaxValue.ToString(), ref error);
                        return;
                    }
                    else
                    {
                        cvalue = (byte)value;
                        Buffer.BlockCopy(BitConverter.GetBytes((short)cvalue), 0, data, cfgProperty.Offset, cfgProperty.Size);
                        Log(configurationPath + " = " + cvalue.ToString(), true);
                    }
                    return;
                }
            }
            LogError("Error on writing to " + configurationPath + ".", ref error);
            LogError("Cannot write value to configuration due to target property has not supported type. Type: " + cfgProperty.TypeString, ref error);
        }
        /// <summary>
        /// Stricter than the int overload: the slot must be exactly 2 bytes and typed "short", so
        /// "USHORT" and "UINT16" slots are refused.
        /// </summary>
        public virtual void SetPropertyValue(byte[] data, string configurationPath, short value, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            if (cfgProperty.Size != 2)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return;
            }
            if (cfgProperty.TypeString != "short")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return;
            }
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, data, cfgProperty.Offset, cfgProperty.Size);
            Log(configurationPath + " = " + value.ToString(), true);
        }
        /// <summary>
        /// Accepts only 1-byte slots typed "char" or "UCHAR", so "BYTE" and "UINT8", which the int
        /// and uint overloads allow, are refused. A value of 255 written to a "char" slot reads
        /// back as -1 through GetSbyte.
        /// </summary>
        public virtual void SetPropertyValue(byte[] data, string configurationPath, byte value, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            if (cfgProperty.Size != 1)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return;
            }
            if (cfgProperty.TypeString != "char" && cfgProperty.TypeString != "UCHAR")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return;
            }
            Buffer.BlockCopy(BitConverter.GetBytes((short)value), 0, data, cfgProperty.Offset, cfgProperty.Size);
            Log(configurationPath + " = " + value.ToString(), true);
        }
        /// <summary>
        /// Sets or clears flag bits in a 2-byte "short" slot without touching its other bits,
        /// working byte by byte on the flag's BitConverter bytes. With add true and flag 0x0104 on
        /// a little-endian machine, 0x04 is ORed into the first byte and 0x01 into the second. With
        /// add false, the same bits are cleared by ANDing each byte with its complement.
        /// </summary>
        public virtual void SetPropertyFlag(byte[] data, string configurationPath, bool add, short flag, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            if (cfgProperty.Size != 2)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return;
            }
            if (cfgProperty.TypeString != "short")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return;
            }
            // Converting the flag once and applying it per byte keeps the two bytes in the same
            // order that BitConverter uses when the slot is read back.
            byte[] flg = BitConverter.GetBytes(flag);
            if (add == true)
            {
                data[cfgProperty.Offset] |= flg[0];
                data[cfgProperty.Offset + 1] |= flg[1];
                Log(configurationPath + " byte[0] |= " + flg[0].ToString(), true);
                Log(configurationPath + " byte[1] |= " + flg[1].ToString(), true);
            }
            else
            {
                data[cfgProperty.Offset] &= (byte)~(flg[0]);
                data[cfgProperty.Offset + 1] &= (byte)~(flg[1]);
                // The logged mask is the int complement of the byte, so clearing 4 logs -5 rather
                // than 251; the stored byte uses the 8-bit complement.
                Log(configurationPath + " byte[0] &= " + (~flg[0]).ToString() + " (clearing " + flg[0].ToString() + ")", true);
                Log(configurationPath + " byte[1] &= " + (~flg[1]).ToString() + " (clearing " + flg[1].ToString() + ")", true);
            }
        }

        /// <summary>
        /// Sets or clears one bit addressed by a path ending in .bit[n]; for example, "A.B.bit[3]"
        /// targets bit 3 of the property "A.B". The path is split at the last ".bit[" and the last
        /// ']', the index is parsed and checked against the slot width, and the whole slot is read,
        /// changed and written back so its other bits keep their values.
        /// </summary>
        public virtual void SetPropertyBit(byte[] data, string configurationPathWithBit, bool value, ref string error)
        {
            int bitIndex;
            string configurationPath;

            int bitSearchStart = configurationPathWithBit.LastIndexOf(".bit[");
            if (bitSearchStart == -1)
            {
                LogError("Wrong configuration path for " + "SetPropertyBit" + " - missing .bit[. Path: " + configurationPathWithBit, ref error);
                return;
            }

            int bitSearchStop = configurationPathWithBit.LastIndexOf(']');
            if (bitSearchStop == -1)
            {
                LogError("Wrong configuration path for " + "SetPropertyBit" + " - missing ]. Path: " + configurationPathWithBit, ref error);
                return;
            }

            // ".bit[" contains no ']', so a ']' after it always leaves at least five characters
            // between the two positions, and the index substring length below is never negative.
            if (bitSearchStop - bitSearchStart <= 0)
            {
                LogError("Wrong configuration path for " + "SetPropertyBit" + " - wrong order of .bit[ and ]. Path: " + configurationPathWithBit, ref error);
                return;
            }
            configurationPath = configurationPathWithBit.Substring(0, bitSearchStart);
            // For "A.B.bit[12]", the path becomes "A.B" and the index text becomes "12"; anything
            // after the last ']' is ignored.
            string indx = configurationPathWithBit.Substring(bitSearchStart + ".bit[".Length, bitSearchStop - bitSearchStart - ".bit[".Length);
            if (!MathUtils.TryParseIntegerOrHexNumber(indx, out bitIndex))
            {
                LogError("Wrong configuration path for " + "SetPropertyBit" + " - cannot parse bit index. Path: " + configurationPathWithBit, ref error);
                return;
            }
            if (bitIndex < 0)
            {
                LogError("Wrong configuration path for " + "SetPropertyBit" + " - bit index is negative. Path: " + configurationPathWithBit, ref error);
                return;
            }
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return;
            }
            // The bound comes from the slot's size, not its type: a 2-byte slot accepts indexes 0
            // to 15 and refuses 16.
            if (bitIndex >= cfgProperty.Size * 8)
            {
                LogError("Cannot set bit according, because bit index is bigger than property size. Property path: " + configurationPathWithBit, ref error);
                return;
            }

            // For 4-byte slots only "long" and "int" are accepted, so unsigned 4-byte type names
            // fall through to the unsupported-type error.
            if (cfgProperty.TypeString == "long" || cfgProperty.TypeString == "int")
            {
                if (cfgProperty.Size == 4)
                {

                    // The slot is read as unsigned, so setting bit 31 simply turns on the top bit;
                    // on a zero slot that gives 0x80000000, stored as bytes 00 00 00 80 on a
                    // little-endian machine.
                    uint valToModify = BitConverter.ToUInt32(data, cfgProperty.Offset);
                    if (value == true)
                    {
                        valToModify |= (uint)(1 << bitIndex);
                    }
                    else
                    {
                        valToModify &= ~((uint)(1 << bitIndex));
                    }
                    // Writing all four bytes back leaves every other bit exactly as it was read.
                    Buffer.BlockCopy(BitConverter.GetBytes(valToModify), 0, data, cfgProperty.Offset, cfgProperty.Size);
                    Log(configurationPathWithBit + " = " + (value == true ? 1 : 0).ToString(), true);
                    return;
                }
            }
            // "short" slots are edited through a ushort, so the bit pattern changes without any
            // sign handling; "unsigned short" is not among the accepted names here.
            if (cfgProperty.TypeString == "short" || cfgProperty.TypeString == "USHORT" || cfgProperty.TypeString == "UINT16")
            {
                if (cfgProperty.Size == 2)
                {

                    ushort valToModify = BitConverter.ToUInt16(data, cfgProperty.Offset);
                    if (value == true)
                    {
                        valToModify |= (ushort)(1 << bitIndex);
                    }
                    else
                    {
                        valToModify &= (ushort)~((ushort)(1 << bitIndex));
                    }
                    Buffer.BlockCopy(BitConverter.GetBytes(valToModify), 0, data, cfgProperty.Offset, cfgProperty.Size);
                    Log(configurationPathWithBit + " = " + (value == true ? 1 : 0).ToString(), true);
                    return;
                }
            }
            if (cfgProperty.TypeString == "char" || cfgProperty.TypeString == "UCHAR" || cfgProperty.TypeString == "UINT8")
            {
                if (cfgProperty.Size == 1)
                {
                    // The byte is edited directly; "BYTE" is not accepted here, although the value
                    // setters accept it.
                    byte valToModify = data[cfgProperty.Offset];
                    if (value == true)
                    {
                        valToModify |= (byte)(1 << bitIndex);
                    }
                    else
                    {
                        valToModify &= (byte)~((byte)(1 << bitIndex));
                    }
                    Buffer.BlockCopy(BitConverter.GetBytes((short)valToModify), 0, data, cfgProperty.Offset, cfgProperty.Size);
                    Log(configurationPathWithBit + " = " + (value == true ? 1 : 0).ToString(), true);
                    return;
                }
            }
            LogError("Error on writing bit to " + configurationPath + ".", ref error);
            LogError("Cannot write bit to configuration due to target property has not supported type. Type: " + cfgProperty.TypeString, ref error);
        }

        /// <summary>
        /// Reads a signed 4-byte value. On a missing path, wrong size or wrong type it logs the
        /// problem and returns 0, so callers must check error to tell a stored 0 from a failure.
        /// </summary>
        public virtual int GetInt(byte[] data, string configurationPath, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return 0;
            }
            if (cfgProperty.Size != 4)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return 0;
            }
            if (cfgProperty.TypeString != "long" && cfgProperty.TypeString != "int")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return 0;
            }
            return BitConverter.ToInt32(data, cfgProperty.Offset);
        }
        /// <summary>
        /// Signed 2-byte read widened to int, so bytes FF FF give -1.
        /// </summary>
        public virtual int GetShort(byte[] data, string configurationPath, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return 0;
            }
            if (cfgProperty.Size != 2)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return 0;
            }
            if (cfgProperty.TypeString != "short")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return 0;
            }
            return BitConverter.ToInt16(data, cfgProperty.Offset);
        }
        /// <summary>
        /// Accepts only the type name "USHORT", so "UINT16" slots are refused; bytes FF FF give
        /// 65535.
        /// </summary>
        public virtual int GetUshort(byte[] data, string configurationPath, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return 0;
            }
            if (cfgProperty.Size != 2)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return 0;
            }
            if (cfgProperty.TypeString != "USHORT")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return 0;
            }
            return BitConverter.ToUInt16(data, cfgProperty.Offset);
        }
        /// <summary>
        /// Accepts only "UCHAR" and returns the raw byte, from 0 to 255.
        /// </summary>
        public virtual int GetByte(byte[] data, string configurationPath, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return 0;
            }
            if (cfgProperty.Size != 1)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return 0;
            }
            if (cfgProperty.TypeString != "UCHAR")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return 0;
            }
            return data[cfgProperty.Offset];
        }
        /// <summary>
        /// Accepts only "char"; the unchecked cast reinterprets the byte as signed, so 0xFF returns
        /// -1 and 0x80 returns -128.
        /// </summary>
        public virtual int GetSbyte(byte[] data, string configurationPath, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return 0;
            }
            if (cfgProperty.Size != 1)
            {
                LogError("Configuration property: " + configurationPath + " Wrong size: " + cfgProperty.Size.ToString(), ref error);
                return 0;
            }
            if (cfgProperty.TypeString != "char")
            {
                LogError("Configuration property: " + configurationPath + " Wrong type: " + cfgProperty.TypeString, ref error);
                return 0;
            }
            return unchecked((sbyte)data[cfgProperty.Offset]);
        }

        /// <summary>
        /// Chooses the typed getter by type name and returns its int boxed as object, so every
        /// supported type comes back as a boxed int. A supported name with the wrong size returns a
        /// boxed 0, with an error line from the getter. A missing path or any other type name
        /// returns null.
        /// </summary>
        public virtual object GetValue(byte[] data, string configurationPath, ref string error)
        {
            CfgProperty2 cfgProperty;
            if (!_mapPathProperty.TryGetValue(configurationPath, out cfgProperty))
            {
                LogError("Configuration property: " + configurationPath + " missing!", ref error);
                return null;
            }
            if (cfgProperty.TypeString == "char")
            {
                return GetSbyte(data, configurationPath, ref error);
            }
            else
                if (cfgProperty.TypeString == "UCHAR")
                {
                    return GetByte(data, configurationPath, ref error);
                }
                else
                    if (cfgProperty.TypeString == "USHORT")
                    {
                        return GetUshort(data, configurationPath, ref error);
                    }
                    else
                        if (cfgProperty.TypeString == "short")
                        {
                            return GetShort(data, configurationPath, ref error);
                        }
                        else
                            if (cfgProperty.TypeString == "long" || cfgProperty.TypeString == "int")
                            {
                                return GetInt(data, configurationPath, ref error);
                            }
            LogError("Configuration property: " + configurationPath + " use unsupported type by function GetValue.\r\nType: " + cfgProperty.TypeString, ref error);
            return null;
        }

        /// <summary>
        /// Registers data as a document through SafePlcApi and writes it to disk. A null data
        /// returns false at once. A null fileName registers the bytes under "." plus the extension
        /// and returns true without writing any file. Otherwise the extension is appended to
        /// fileName before the document is registered.
        /// </summary>
        public virtual bool SaveToFile(string fileName, byte[] data, string parameter)
        {

            // add new entries for file list
            if (data == null)
                return false;
            if (fileName == null)
            {
                fileName = "." + _saveExtension;
                SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument(fileName, data);
                return true; //passes saving
            }
            else
            {
                fileName = fileName + "." + _saveExtension;

                // This check runs after the extension is appended, so with the extension "toc"
                // every named save takes this branch whenever parameter is set. If parameter
                // matches neither the export kind nor the PMT kind, no document is added.
                if (parameter != null && fileName.EndsWith(".toc"))
                {
                    if (parameter.Equals(SMXDeviceInterface.ExportDataClass.Export))
                    {
                        SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("_export.toc", data);
                    }

                    if (parameter.Equals(SMXDeviceInterface.ExportDataClass.PMT))
                    {
                        SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("_pmt.toc", data);
                    }
                }
                else
                {
                    SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("." + _saveExtension, data);
                }
            }

            // The document is registered before this write, so a failed write returns false but
            // leaves the document added. Any exception from File.WriteAllBytes, such as a missing
            // folder or denied access, results in false.
            try
            {
                // write to file
                File.WriteAllBytes(fileName, data);
            }
            catch (Exception)
            {
                //error, cant open file so don't
                return false;
            }
            return true;
        }

        /// <summary>
        /// Successful writes above pass true. LogError bypasses this method and calls
        /// ConfigurationMgr.Log with false, so overriding this method changes only the success
        /// messages.
        /// </summary>
        public virtual void Log(string text, bool configurationWrite = false)
        {
            ConfigurationMgr.Log(text, configurationWrite);
        }
        /// <summary>
        /// Gets the size of the maximum offset of the configuration variable collection in this data model. 
        /// If you have variables called Prop1...PropN occupying the memory 0...100 by map, then this function returns 100; not 8 etc. </summary>
        public virtual int GetConfigurationSize()
        {
            // Returns the end of the furthest slot, offset plus size: a property at offset 96 with
            // size 4 gives 100, even if a later-listed one starts at 0. An empty map gives 0.
            int retVal = 0;
            foreach (KeyValuePair<string, CfgProperty2> pathPropPair in _mapPathProperty)
            {
                if (pathPropPair.Value.Offset + pathPropPair.Value.Size > retVal)
                {
                    retVal = pathPropPair.Value.Offset + pathPropPair.Value.Size;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Appends each message plus CRLF to error, so one call can report several lines and
        /// messages build up across calls. A null error becomes just the message, because string
        /// concatenation treats null as empty.
        /// </summary>
        protected void LogError(string text, ref string error)
        {
            ConfigurationMgr.Log("Error: " + text, false);
            error += (text + "\r\n");
        }

        /// <summary>
        /// Finds the byte span covered by every path that starts with structPath, by tracking the
        /// lowest offset and the highest end and then turning the end into a length. Matching is a
        /// plain prefix test, so "Cfg.A" also matches "Cfg.AB".
        /// </summary>
        private bool GetStructureOffsetAndSize(string structPath, out int offset, out int size)
        {
            offset = int.MaxValue;
            size = 0;
            foreach (KeyValuePair<string, CfgProperty2> pathPropPair in _mapPathProperty)
            {
                if (pathPropPair.Key.StartsWith(structPath))
                {
                    if (pathPropPair.Value.Offset < offset)
                    {
                        offset = pathPropPair.Value.Offset;
                    }
                    if (pathPropPair.Value.Offset + pathPropPair.Value.Size > size)
                    {
                        size = pathPropPair.Value.Offset + pathPropPair.Value.Size;
                    }
                }
            }
            if (offset == int.MaxValue)
            {
                return false;
            }
            // Properties at offset 10 with size 2 and at offset 20 with size 4 give offset 10, end
            // 24 and size 14. With no match, false is returned, offset stays int.MaxValue and size
            // stays 0.
            size = (size - offset);
            return true;
        }


    }
}
