/*
 * Binds device configuration fields, described by XML category and field nodes, to a raw
 * configuration byte buffer and groups them into an element tree shown in a TreeView. A Parameter
 * reads its type, texts, normalisation settings and byte/bit position in Load, turns the bytes
 * into Val in LoadValue, and in Save writes EncodedVal back into the shared Device.Cfg buffer at
 * ByteOffs plus the connection header length. Decoding, encoding and normalisation are handed to
 * the Parent Element. An Element finds its axis group, axis, cycle time and unit by walking up
 * Parent or, for Timer and Supervision categories, by looking them up in
 * ParentClass.AchsBG.AchsBGs. Some parameters rewrite siblings: the K1/K2 adder factors, and SAC
 * limit parameters that switch names when the resolution changes.
 */
namespace SMXDeviceInterface
{
    using Diagnosis;


    using System;
    using System.Text;
    using System.Xml;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Collections;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Linq.Expressions;


    using ConnectionClassLibrary;
    using System.Globalization;


    public partial class DataClass : IDisposable
    {

        #region class Parameter

        public partial class Parameter : IDisposable
        {
            /// <summary>
            /// Applies per-parameter overrides from a PEX document to this parameter. It scans the
            /// children of the PEX element and, for each "Parameter" node whose PMT_ID matches this
            /// one, marks the parameter Active and copies display text, description, unit, minimum
            /// and maximum. Child elements that are missing leave the current values untouched.
            /// </summary>
            public void LoadPeXML(XmlNode PeXml)
            {
                if (PeXml == null) return;
                // An empty document returns here, before the PEX element is indexed.
                if (PeXml.InnerText == "") return;
                // Both IDs are upper-cased, so "p_1" and "P_1" match; if several nodes carry the
                // same ID, each one overwrites the previous, so the last one wins.
                foreach (XmlNode n in PeXml["PEX"].ChildNodes) if (n.Name == "Parameter" && n["PMT_ID"] != null)
                        if (n["PMT_ID"].InnerText.ToUpper() == PMT_ID.ToUpper())
                        {
                            Active = true;
                            if (n["DispTxt"] != null) ParamName = n["DispTxt"].InnerText;
                            if (n["Descr"] != null) Descr = n["Descr"].InnerText;
                            if (n["Unit"] != null) Unit = n["Unit"].InnerText;
                            // en-GB with NumberStyles.Any reads "2.5" as 2.5 and "1,000" as 1000;
                            // text that does not parse sets MinVal (or MaxVal below) to 0, because
                            // TryParse always assigns its out argument.
                            if (n["Min"] != null) double.TryParse(n["Min"].InnerText, NumberStyles.Any, new CultureInfo("en-GB"), out MinVal);
                            if (n["Max"] != null) double.TryParse(n["Max"].InnerText, NumberStyles.Any, new CultureInfo("en-GB"), out MaxVal);
                        }
            }

            /// <summary>
            /// Byte width of a whole-byte field, chosen by PType: types 1 and 7 take 2 bytes, type
            /// 4 takes 4 bytes, and types 2, 3, 5, 6, 8, 9 and 10 take 1 byte. Any other type,
            /// including 0, yields 0. LoadValue uses this width to cut bindata out of the buffer.
            /// </summary>
            public byte GetDataLen
            {
                get
                {
                    byte len = 0;

                    switch (this.PType)
                    {
                        case 1:
                            len = 2;
                            break;

                        case 2:
                            len = 1;
                            break;

                        case 3:
                            len = 1;
                            break;

                        case 4:
                            len = 4;
                            break;

                        case 5:
                            len = 1;
                            break;

                        case 6:
                            len = 1;
                            break;

                        case 7:
                            len = 2;
                            break;

                        case 8:
                            len = 1;
                            break;

                        case 9:
                            len = 1;
                            break;

                        case 10:
                            len = 1;
                            break;
                    }
                    return len;
                }
            }

            /// <summary>
            /// Re-reads metadata and raw value through Load, then decodes with the caller's flags
            /// for overwriting defaults and limits. In the PMT form, a SAC "Resolution" parameter
            /// then re-points the limit parameters that depend on it.
            /// </summary>
            public void Reload(byte[] Configuration, bool ChangeDefault, bool ChangeMinMax)
            {
                this.Load(Configuration);
                this.DecodeParamValue(Configuration, ChangeDefault, ChangeMinMax);

                if (Config.FormCase == Config.ShowingCase.PMT)
                {
                    if (this.Function == "SAC")
                    {
                        if (this.Name == "Resolution")
                        {
                            this.SetDependSACLimitValues();
                        }
                    }
                }
            }
            /// <summary>
            /// Same sequence as Reload, but clears the PEX display-text override and always lets
            /// decoding overwrite the default and the min/max limits.
            /// </summary>
            public void Reset(byte[] Configuration)
            {
                this.Load(Configuration);
                // ParamName holds the text copied by LoadPeXML; emptying it removes that override
                // before decoding.
                this.ParamName = "";
                this.DecodeParamValue(Configuration, true, true);

                if (Config.FormCase == Config.ShowingCase.PMT)
                {
                    if (this.Function == "SAC")
                    {
                        if (this.Name == "Resolution")
                        {
                            this.SetDependSACLimitValues();
                        }
                    }
                }
            }
            /// <summary>
            /// Converts the raw bytes at ByteOffs into Val. When BitLength is 0 the whole field of
            /// GetDataLen bytes is read and interpreted by PType. Otherwise a bit field of
            /// BitLength bits at BitOffs is read as a number. Afterwards IsUsed may be set from an
            /// optional condition attribute on the fields node, and from the Timer rule.
            /// </summary>
            public void LoadValue(byte[] Configuration)
            {
                BinFileHandler locBinFile = new BinFileHandler(Configuration);

                if (BitLength == 0)
                {
                    this.bindata = locBinFile.GetOffset(this.ByteOffs, this.GetDataLen);
                    switch (this.PType)
                    {
                        case 1:
                            Int16 locInt16val = this.bindata.ToShort();
                            this.Val = Convert.ToDouble(locInt16val);
                            break;

                        case 2:
                            bool locBoolval = this.bindata.ToBool();
                            this.Val = Convert.ToDouble(locBoolval);
                            break;

                        case 3:
                            // Type 3 ignores bindata and reads a 4-bit value from bit offset 0 of
                            // the byte at ByteOffs through GetOffsetBit.
                            this.Val = locBinFile.GetOffsetBit(this.ByteOffs, 0, 4).ToDouble();
                            break;

                        case 4:
                            Int32 locInt32val = this.bindata.ToInt();
                            this.Val = Convert.ToDouble(locInt32val);
                            break;

                        case 5:
                            byte locByteVal = this.bindata.ToByte();
                            this.Val = Convert.ToDouble(locByteVal);
                            break;

                        case 6:
                            locByteVal = this.bindata.ToByte();
                            this.Val = Convert.ToDouble(locByteVal);
                            break;

                        case 7:
                            UInt16 locuInt16Val = this.bindata.ToUShort();
                            this.Val = Convert.ToDouble(locuInt16Val);
                            break;

                        case 8:
                        case 10: // (SLP)Selectboolean config from bit to numerical data
                            locByteVal = this.bindata.ToByte();
                            this.Val = Convert.ToDouble(locByteVal);
                            // A one-hot byte becomes its bit index: 0x04 gives log2(4) = 2. Zero
                            // is skipped, since Math.Log of 0 is negative infinity. A byte with
                            // several bits set gives a fraction, e.g. 6 gives about 2.585.
                            if (this.Val != 0)
                                this.Val = Math.Log(this.Val, 2);
                            break;

                        case 9:
                            locByteVal = this.bindata.ToByte();
                            this.Val = Convert.ToDouble(locByteVal);
                            break;
                    }
                }
                else
                {
                    this.Val = locBinFile.GetOffsetBit(this.ByteOffs, this.BitOffs, this.BitLength).ToDouble();
                    // For selector types the bit-field value becomes the position of its lowest
                    // set bit. With raw value 4 (binary 100), type 8 counts from 1 and yields 3,
                    // and type 10 counts from 0 and yields 2. A raw value of 0 never enters the
                    // loop, so both types give 0.
                    if (PType == 8 || PType == 10)
                    {
                       
                        int p = 0;
                        int numberToCheck = (int)this.Val;
                        int starIndex = 1;//result index down with negative value from 1, up with possitive value from 1      
                        if (PType == 10)
                            starIndex = 0;// result index down with negative value from 0, up with possitive value from 0 

                        for (int i = starIndex; numberToCheck > 0; i++, numberToCheck >>= 1)
                        {
                            if ((numberToCheck & 0x1) == 0x1)
                            {
                                p = i;
                                break;
                            }
                        }
                        this.Val = p;
                    }
                }
                // The condition attribute has the form "byteOffset#bit=value". For example, with
                // "12#3=1" IsUsed is true only when bit 3 of byte 12 is set. Only the first
                // character of value counts: '0' means expect cleared, and anything else means
                // expect set. A byte offset or bit number that is not an integer leaves IsUsed
                // unchanged.
                if (XML_FieldsWithID != null)
                    if (XML_FieldsWithID.Attributes["condition"] != null)
                    {
                        string[] conditions = XML_FieldsWithID.Attributes["condition"].InnerText.Split('#');
                        string[] parameters = conditions[1].Split('=');
                        int offset;
                        if (int.TryParse(conditions[0], out offset))
                        {
                            int bitOffset;
                            if (int.TryParse(parameters[0], out bitOffset))
                            {
                                bool value = parameters[1][0] == '0' ? false : true;
                                if (value == locBinFile.GetOffsetBit(offset, bitOffset, 1).ToBool()) IsUsed = true; else IsUsed = false;
                            }
                        }
                    }
                // Applied last, so a Timer parameter whose value is 0 is marked unused even when
                // its condition matched.
                if (Function.ToUpper() == "Timer".ToUpper()) if (Val == 0) IsUsed = false;

            }

            /// <summary>
            /// Reads this parameter's metadata and position from its XML nodes, then loads its
            /// value. The normalisation settings are read first, so they are set even when the type
            /// check below stops the method early.
            /// </summary>
            public void Load(byte[] Configuration)
            {
                #region load Normfunktions

                // Without a category node nothing is read, including the value.
                if (XML_Category == null) return;
                if (XML_Category["NormFkt"] != null) int.TryParse(XML_Category["NormFkt"].InnerText, out NormFkt);
                if (XML_Category["NormStyle"] != null) NormStyle = XML_Category["NormStyle"].InnerText;
                if (XML_Category["NormConstFactor"] != null)
                {
                    CultureInfo ci = new CultureInfo("en-GB");
                    // The en-GB number format reads '.' as the decimal separator; on failure a
                    // message is shown and NormConstFactor is left at 0 by TryParse.
                    if (!double.TryParse(XML_Category["NormConstFactor"].InnerText, NumberStyles.Any, ci.NumberFormat, out NormConstFactor)) 
                        AlneZo.DiMessageHelper.ShowMessage("Error converting NormConstFactor to double");
                }
                if (XML_Category["RoundFkt"] != null) int.TryParse(XML_Category["RoundFkt"].InnerText, out RoundFkt);
                #endregion

                #region define typ and basics
                // A missing Typ element keeps the previous PType; unparsable text sets it to 0,
                // and the next line then returns before offsets are read or LoadValue runs.
                if (XML_Category["Typ"] != null) Int16.TryParse(XML_Category["Typ"].InnerText, out PType);
                if (PType == 0) return;

                if (XML_Category["DispText"] != null) DefParamName = XML_Category["DispText"].InnerText;
                if (XML_Category["DispText_EN"] != null) ParamText_EN = XML_Category["DispText_EN"].InnerText;
                if (XML_Category["DispText_DE"] != null) ParamText_DE = XML_Category["DispText_DE"].InnerText;
                // The text goes into both DefDescr and Descr, so the default stays available after
                // LoadPeXML overrides Descr.
                if (XML_Category["Descr"] != null) DefDescr = Descr = XML_Category["Descr"].InnerText;
                if (XML_Category["Unit"] != null) Unit = XML_Category["Unit"].InnerText;
                if (XML_Category["ParamType"] != null) ParamType = XML_Category["ParamType"].InnerText;

                // Only the exact text "1" means true; "true", "yes" or " 1" all give false.
                if (XML_Category["Visible"] != null) Visible = XML_Category["Visible"].InnerText == "1" ? true : false;
                if (XML_Category["Editable"] != null) Editable = XML_Category["Editable"].InnerText == "1" ? true : false;

                #endregion

                #region define ByteOffs

                // Two layouts are accepted. In one, the fields node itself is named like the
                // parameter and holds ByteOffs, BitOffs and BitLength directly. In the other, it
                // has a child named after the parameter that holds them. If both exist, the child
                // block runs second and its values win.
                if (XML_FieldsWithID.Name == Name)
                {
                    int.TryParse(XML_FieldsWithID["ByteOffs"].InnerText, out ByteOffs);
                    int.TryParse(XML_FieldsWithID["BitOffs"].InnerText, out BitOffs);
                    int.TryParse(XML_FieldsWithID["BitLength"].InnerText, out BitLength);

                    if (XML_FieldsWithID["DataList"] != null && XML_FieldsWithID["DataList"].InnerText != "")
                    {
                        // The list is split on '|' and each entry trimmed, so "Off | On" gives
                        // ["Off", "On"]. A missing or empty element keeps any list loaded before.
                        DataList = XML_FieldsWithID["DataList"].InnerText.Split('|'); for (int i = 0; i < DataList.Length; i++) DataList[i] = DataList[i].Trim();
                    }

                    if (XML_FieldsWithID["DataList_DE"] != null && XML_FieldsWithID["DataList_DE"].InnerText != "")
                    {
                        DataList_DE = XML_FieldsWithID["DataList_DE"].InnerText.Split('|'); for (int i = 0; i < DataList_DE.Length; i++) DataList_DE[i] = DataList_DE[i].Trim();
                    }
                }

                if (XML_FieldsWithID[Name] != null)
                {
                    int.TryParse(XML_FieldsWithID[Name]["ByteOffs"].InnerText, out ByteOffs);
                    int.TryParse(XML_FieldsWithID[Name]["BitOffs"].InnerText, out BitOffs);
                    int.TryParse(XML_FieldsWithID[Name]["BitLength"].InnerText, out BitLength);

                    if (XML_FieldsWithID[Name]["DataList"] != null && XML_FieldsWithID[Name]["DataList"].InnerText != "")
                    {
                        DataList = XML_FieldsWithID[Name]["DataList"].InnerText.Split('|'); for (int i = 0; i < DataList.Length; i++) DataList[i] = DataList[i].Trim();
                    }

                    if (XML_FieldsWithID[Name]["DataList_DE"] != null && XML_FieldsWithID[Name]["DataList_DE"].InnerText != "")
                    {
                        DataList_DE = XML_FieldsWithID[Name]["DataList_DE"].InnerText.Split('|'); for (int i = 0; i < DataList_DE.Length; i++) DataList_DE[i] = DataList_DE[i].Trim();
                    }
                }
                #endregion

                // The value can only be read once the offsets and type above are known.
                LoadValue(Configuration);

            }


            /// <summary>
            /// Decoding is done by the parent Element, which receives this parameter and the
            /// buffer; a parameter without a parent is left as it is.
            /// </summary>
            public void DecodeParamValue(byte[] Configuration, bool ChangeDefault, bool ChangeMinMax)
            {

                if (Parent != null) Parent.DecodeParamValue(this, Configuration, ChangeDefault, ChangeMinMax);

            }

            /// <summary>
            /// Delegates normalisation to the parent Element; returns 0 when there is no parent.
            /// </summary>
            public double NormParamValue(byte[] Configuration)
            {
                if (Parent != null) return Parent.NormParameterValue(this, Configuration);
                else return 0;
            }


            /// <summary>
            /// Delegates encoding to the parent Element; returns 0 when there is no parent.
            /// </summary>
            public double EncodeParamValue()
            {
                if (Parent != null) return Parent.EncodeParamValue(this);
                else return 0;
            }

            /// <summary>
            /// Writes this parameter into Device.Cfg. Encoding or normalisation is called first,
            /// and the returned values are not used; the bytes written come from EncodedVal.
            /// Positions are ByteOffs plus ConnectionConfig.HeaderLen, so ByteOffs counts from the
            /// end of the header in Device.Cfg. Whole-byte fields replace their bytes; bit fields
            /// are merged into the bytes already there.
            /// </summary>
            public void Save()
            {
                // NormFkt 0 means no normalisation function, so plain encoding is used; any other
                // value routes through NormParamValue with the current Device.Cfg.
                if (NormFkt == 0)
                    EncodeParamValue();
                else
                    NormParamValue(Device.Cfg);

                if (BitLength == 0)
                {
                    byte[] bt = null;

                    switch (PType)
                    {
                        case 1:
                            // Convert.ToInt16 rounds and throws for values outside -32768..32767,
                            // e.g. 40000. That case shows a warning and returns before anything is
                            // written.
                            try
                            {
                                bt = BitConverter.GetBytes(Convert.ToInt16(EncodedVal));
                            }
                            catch
                            {
                                AlneZo.DiMessageHelper.ShowMessage(" value out of limit", Name, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                return;
                            }
                            break;

                        case 2:
                            // Any non-zero EncodedVal becomes true, and BitConverter writes one
                            // byte, 1 or 0.
                            bt = BitConverter.GetBytes(Convert.ToBoolean(EncodedVal));
                            break;

                        case 3:
                            // Type 3 leaves bt null, so the check further down skips the write.
                            AlneZo.DiMessageHelper.ShowMessage("This kind value is not supported to save!");
                            break;

                        case 4:
                            bt = BitConverter.GetBytes(Convert.ToInt32(EncodedVal));
                            break;

                        case 5:
                        case 6:
                            // Convert.ToByte rounds the value into 0..255.
                            bt = new byte[1];
                            bt[0] = Convert.ToByte(EncodedVal);
                            break;

                        case 7:
                            bt = BitConverter.GetBytes(Convert.ToUInt16(EncodedVal));
                            break;

                        // Builds a one-hot byte from the selector index. For type 8, EncodedVal 3
                        // is decremented to 2 and gives 0x04; for type 10, EncodedVal 3 gives
                        // 0x08. An index outside 0..7 leaves the byte 0.
                        case 8:
                        case 10:// (SLP)Selectboolean config from bit to numerical data
                            bt = new byte[1];
                            bt[0] = Device.Cfg[ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen];
                            BitArray locBitArray = new BitArray(bt);
                            // The field itself is decremented, so EncodedVal keeps the lowered
                            // value after Save returns.
                            if (PType == 8) EncodedVal--;

                            // Every one of the eight bits is assigned, so bits previously set in
                            // this byte are cleared except the selected one.
                            for (int i = 0; i < 8; i++)
                            {
                                if (i == EncodedVal)
                                    locBitArray[i] = true;
                                else
                                    locBitArray[i] = false;
                            }

                            BitArray locNewBitArray = new BitArray(locBitArray);

                            if (locBitArray != null && locNewBitArray != null)
                            {
                                for (int i = 0; i < 8; i++)
                                    locBitArray[i + BitOffs] = locNewBitArray[i];
                            }

                            // BitArray.CopyTo packs bit 0 into the least significant bit of bt[0].
                            locBitArray.CopyTo(bt, 0);
                            break;
                        case 9:
                            // A single byte is written, holding the encoded value.
                            bt = new byte[1];
                            bt[0] = Convert.ToByte(EncodedVal);
                            break;
                    }
                    if (bt != null)
                    {
                        // Copies bt byte by byte from the field start; for multi-byte types
                        // BitConverter uses the platform's byte order, which is little-endian on
                        // x86 and x64.
                        for (int i = 0; i < bt.Length; i++) Device.Cfg[ByteOffs + i + ConnectionClassLibrary.ConnectionConfig.HeaderLen] = bt[i];
                    }
                }
                else
                {

                    // Bit fields are merged. The current bytes from Device.Cfg go into
                    // locCfgBitArray and the new value into locBitArray. The lowest BitLength bits
                    // of the new value then replace positions BitOffs onwards, and the result is
                    // written back. Example, type 5: stored byte 0xF0, BitOffs 1, BitLength 2,
                    // EncodedVal 2 (binary 10) sets bit 1 to 0 and bit 2 to 1, giving 0xF4.
                    BitArray locCfgBitArray = null;
                    BitArray locBitArray = null;
                    byte[] tempByteArray = new byte[1];
                    switch (PType)
                    {
                        case 1:
                            // Reading the stored value and converting it back with GetBytes
                            // returns the same two bytes, so both arrays cover 16 bits and CopyTo
                            // writes exactly two bytes back.
                            locCfgBitArray = new BitArray(BitConverter.GetBytes(BitConverter.ToInt16(Device.Cfg, ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen)));
                            locBitArray = new BitArray(BitConverter.GetBytes(Convert.ToInt16(EncodedVal)));

                            break;

                        case 7:
                            locCfgBitArray = new BitArray(BitConverter.GetBytes(BitConverter.ToUInt16(Device.Cfg, ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen)));
                            locBitArray = new BitArray(BitConverter.GetBytes(Convert.ToUInt16(EncodedVal)));
                            break;

                        // Single-byte types read and write one byte; Convert.ToByte rounds
                        // EncodedVal into 0..255.
                        case 2:
                        case 3:
                        case 5:
                        case 6:
                        case 9:                            
                            tempByteArray[0] = Device.Cfg[ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen];
                            locCfgBitArray = new BitArray(tempByteArray);
                            tempByteArray[0] = Convert.ToByte(EncodedVal);
                            locBitArray = new BitArray(tempByteArray);
                            break;

                        case 4:
                            locCfgBitArray = new BitArray(BitConverter.GetBytes(BitConverter.ToInt32(Device.Cfg, ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen)));
                            locBitArray = new BitArray(BitConverter.GetBytes(Convert.ToInt32(EncodedVal)));
                            break;

                        // Selector bit fields set a one-hot pattern directly inside
                        // BitOffs..BitOffs+BitLength-1 of the stored byte, leaving bits outside
                        // that range as they were.
                        case 8:
                        case 10:// (SLP)Selectboolean config from bit to numerical data
                            tempByteArray[0] = Device.Cfg[ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen];
                            locCfgBitArray = new BitArray(tempByteArray);

                            // The selector index is shifted to an absolute bit position. For type
                            // 8 with BitOffs 2, BitLength 3 and EncodedVal 2, the position is 3
                            // and bits 2..4 become 0,1,0. For type 10 with the same input, the
                            // position is 4 and they become 0,0,1. EncodedVal keeps the shifted
                            // value afterwards.
                            if (PType == 8)
                                EncodedVal = EncodedVal + BitOffs - 1;
                            else
                                EncodedVal = EncodedVal + BitOffs;
                            
                            for (int i = BitOffs; i < BitLength + BitOffs; i++)
                            {
                                if (i == EncodedVal)
                                    locCfgBitArray[i] = true;
                                else
                                    locCfgBitArray[i] = false;
                            }
                            // A null value array makes the merge loop below skip, because the
                            // pattern is already in locCfgBitArray.
                            locBitArray = null;
                            break;
                    }

                    if (locCfgBitArray != null && locBitArray != null)
                    {
                        // Bit i of the new value lands at position BitOffs + i of the stored
                        // bytes.
                        for (int i = 0; i < BitLength; i++) locCfgBitArray[i + BitOffs] = locBitArray[i];
                    }
                    // Writes back as many bytes as were read: 1, 2 or 4.
                    locCfgBitArray.CopyTo(Device.Cfg, ByteOffs + ConnectionClassLibrary.ConnectionConfig.HeaderLen);

                }
            }
            
            /// <summary>
            /// K1 and K2 form a pair; this returns the partner, searched among the parent's visible
            /// parameters. It gives null for any other name or when the partner is not visible.
            /// </summary>
            public Parameter GetDependAddiererFactorParameter()
            {
                Parameter locParameter = null;
                string P_InvName;
                if (Name == "K1")
                {
                    P_InvName = "K2";
                }
                else if (Name == "K2")
                {
                    P_InvName = "K1";
                }
                else
                    return null;

                locParameter = this.Parent.ActiveParameters.Find(item => item.Name == P_InvName);
                return locParameter;
            }
            /// <summary>
            /// For the "Addierer" function, keeps the pair summing to 100. When this Val is 30, the
            /// partner is set to 70, written into Device.Cfg, then re-read and decoded so its Val
            /// reflects the stored bytes.
            /// </summary>
            public void SetDependAddiererFactorValue()
            {
                if (this.Function == "Addierer")
                {
                    Parameter locParameter = this.GetDependAddiererFactorParameter();
                    if (locParameter == null) return;

          
                    // Nothing is written when the partner already holds the complement.
                    if (locParameter.Val != (100 - this.Val))
                    {
                        locParameter.Val = (100 - this.Val);
                        locParameter.Save();
                        locParameter.LoadValue(Device.Cfg);
                        locParameter.DecodeParamValue(Device.Cfg, false, false);
                    }
                }
            }
            /// <summary>
            /// Rewrites matching PMT_ID entries in the owning PEX document from oldParameterID to
            /// this parameter's current PMT_ID, so overrides loaded by LoadPeXML follow a renamed
            /// parameter. Returns without change when there is no parent, no document or an empty
            /// one.
            /// </summary>
            private void SaveSACLimitInPeXML(string oldParameterID)
            {
                XmlDocument locPeXml = null;
                if (this.Parent == null)
                    return;
                else
                    locPeXml = this.Parent.ParentClass.MyParentClass.peXml;

                if (locPeXml == null) return;
                if (locPeXml.InnerText == "") return;
                foreach (XmlNode locNode in locPeXml["PEX"].ChildNodes)
                {
                    if (locNode.Name == "Parameter" && locNode["PMT_ID"] != null)
                    {
                        if (locNode["PMT_ID"].InnerText.ToUpper() == oldParameterID.ToUpper())
                        {
                            // Matching above ignores case, but Replace is case-sensitive.
                            locNode["PMT_ID"].InnerText = locNode["PMT_ID"].InnerText.Replace(oldParameterID, this.PMT_ID);
                        }
                    }
                }            
            }
            
            /// <summary>
            /// Re-binds this parameter to the field node and category node that carry its current
            /// Name, and re-reads its byte offset, bit offset and bit length.
            /// SetDependSACLimitValues calls it after renaming a parameter.
            /// </summary>
            private void ReloadSACLimitXmlInfo()
            {
                Element locParentElement = this.Parent;
                foreach (XmlNode locXmlNode in locParentElement.XML_FieldsWithID.ChildNodes)
                {
                    if (locXmlNode.ChildNodes.Count > 0)
                    {
                        // Keeps only entries whose first child holds at most one node, such as a
                        // leaf like <ByteOffs>12</ByteOffs> with its single text node.
                        if (locXmlNode.ChildNodes[0].ChildNodes.Count <= 1)
                        {
                            // The category child found by this name always carries that same
                            // element name, so in effect this matches the field child whose name
                            // equals this.Name, provided the category has an entry for it.
                            if (locParentElement.XML_Category[locXmlNode.Name] != null
                                && this.Name == locParentElement.XML_Category[locXmlNode.Name].Name)
                            {
                                this.XML_FieldsWithID = locXmlNode;
                                this.XML_Category = locParentElement.XML_Category[locXmlNode.Name];
                                int.TryParse(this.XML_FieldsWithID["ByteOffs"].InnerText, out this.ByteOffs);
                                int.TryParse(this.XML_FieldsWithID["BitOffs"].InnerText, out this.BitOffs);
                                int.TryParse(this.XML_FieldsWithID["BitLength"].InnerText, out this.BitLength);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Switches the SAC limit parameters between two field sets according to the Resolution
            /// value. A Val of 0 maps the "…High" parameters back to LimitMin, LimitMax and
            /// LimitHyst with NormConstFactor 0. Any other value maps the plain ones to the "…High"
            /// names with factor 0.1.
            /// </summary>
            public void SetDependSACLimitValues()
            {
                if (this.Function == "SAC")
                {
                    if(this.Name == "Resolution")
                    {
                        Parameter locParameter = null;
                        double locMinConstFactor = 0;
                        // Keys are the names looked up among the parent's visible parameters;
                        // values are the new names.
                        Dictionary<string, string> locParamName_dic = new  Dictionary<string, string>();
                        // selected 1
                        if (0.0 == this.Val)
                        {
                            locParamName_dic.Add("LimitMinHigh", "LimitMin");
                            locParamName_dic.Add("LimitMaxHigh", "LimitMax");
                            locParamName_dic.Add("LimitHystHigh", "LimitHyst");
                            locMinConstFactor = 0;
                            
                        }
                        else// seleted 0.1
                        {
                            locParamName_dic.Add("LimitMin", "LimitMinHigh");
                            locParamName_dic.Add("LimitMax", "LimitMaxHigh");
                            locParamName_dic.Add("LimitHyst", "LimitHystHigh");
                            locMinConstFactor = 0.1;
                        }

                        foreach (KeyValuePair<string, string> parameterName  in locParamName_dic)
                        {
                            locParameter = this.Parent.ActiveParameters.Find(item => item.Name == parameterName.Key);
                            
                            if (locParameter != null)
                            {
                                // The old ID is kept before renaming so the PEX document can be
                                // updated from it.
                                string oldParameterID = locParameter.PMT_ID;
                                locParameter.Name = parameterName.Value;
                                locParameter.NormConstFactor = locMinConstFactor;                                
                                string locNewPMTID = locParameter.PMT_ID.Replace(parameterName.Key, parameterName.Value);
                                // Rebinding runs after the rename so the lookup uses the new Name.
                                // The PEX update, value load and decode follow in that order, each
                                // relying on the new offsets.
                                locParameter.ReloadSACLimitXmlInfo();
                                locParameter.SaveSACLimitInPeXML(oldParameterID);
                                locParameter.LoadValue(Device.Cfg);
                                locParameter.DecodeParamValue(Device.Cfg, false, false);    
                            }
                            
                        }
                    }
                }
            }
        }

        #endregion

        #region Class Element

        public partial class Element : IDisposable
        {
            #region deklaration

            /// <summary>
            /// Tree view node showing this element; Find compares against it, and IsPMTActive
            /// restyles or removes it.
            /// </summary>
            public TreeNode Tree_Node;
            /// <summary>
            /// Enclosing element, null at the top; many properties walk up through it.
            /// </summary>
            public Element Parent;
            /// <summary>
            /// Owning DataClass, source of the case flags, the axis group list and the default tree
            /// font.
            /// </summary>
            public DataClass ParentClass;
            /// <summary>
            /// Compared case-insensitively with "Timer" and "Supervision" to redirect axis group
            /// and axis lookups; it must be non-null, because it is upper-cased unconditionally.
            /// </summary>
            public string MasterCategory;
            /// <summary>
            /// Field node: its element name is this element's Name, and its Id, Axis and peripheral
            /// attributes are read from it.
            /// </summary>
            public XmlNode XML_FieldsWithID;
            public XmlNode XML_Category;
            #endregion

           /// <summary>
           /// Returns the raw peripheral bytes of an ACHSBG element from the given buffer, using
           /// its peripheral offset and length; every other element gets null.
           /// </summary>
           public byte[] Achs_PeripherieStruct(byte[] Configuration)
            {
                BinFileHandler locBinFile = new BinFileHandler(Configuration);
                if (Name.ToUpper() == "ACHSBG")
                    return locBinFile.Getbytes(PeripherieByteOffset, PeripherieByteLength);
                else
                    return null;
            }

            /// <summary>
            /// Depth-first search for the element shown by a tree node. Children are tried in
            /// order, and once a match is found the remaining children are skipped, so the first
            /// match wins; null when nothing matches.
            /// </summary>
            public Element Find(TreeNode TNode)
            {
                Element locElement = null;
                if (Tree_Node == TNode)
                    locElement = this;
                else
                    foreach (Element e in Childs) if (locElement == null) locElement = e.Find(TNode);
                return locElement;
            }

            /// <summary>
            /// Disposes only this element's own parameters.
            /// </summary>
            public void Dispose()
            {
                foreach (Parameter param in Parameters) param.Dispose();
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Index taken from the "Id" attribute. A missing attribute gives -1; text that is not
            /// an integer gives 0, because TryParse zeroes its out argument.
            /// </summary>
            public Int32 ID
            {
                get
                {
                    int ret = -1;
                    if (XML_FieldsWithID.Attributes["Id"] != null) int.TryParse(XML_FieldsWithID.Attributes["Id"].InnerText, out ret);
                    return ret;
                }
            }
            /// <summary>
            /// Display text. Unless the element is a Timer, it appends the one-based index when
            /// NameID is set, so Axis with ID 0 shows "Axis-1". Sensor elements also get, in
            /// parentheses, the encoder name from each encoder combination record whose axis
            /// configuration ID equals the axis's AxisCfgId.
            /// </summary>
            public String Title
            {
                get
                {
                    string ret = Name;
                    if (Name.ToUpper() != "Timer".ToUpper())
                        if (this.NameID) ret += "-" + (ID + 1).ToString();
                    if (Name.ToUpper() == "Sensor".ToUpper())
                        if (MyAxis != null)
                        {
                            double val = 0;
                            if (MyAxis.GetParameterValue("AxisCfgId", out val))
                            {
                                for (int i = 0; i < Device.encCombTable.m_NbrOfCombinations; i++)
                                {
                                    if (val == Device.encCombTable.m_CombRecords[i].m_AxisCfgID)
                                    {
                                        Config.IF_PARAMETER_TABLE_CSharp parameterEncTable = new Config.IF_PARAMETER_TABLE_CSharp();
                                        // ID 0 takes encoder A and ID 1 takes encoder B; other IDs
                                        // keep a default-constructed table.
                                        if (ID == 0) parameterEncTable = Config.GetParamTable(Device.encCombTable.m_CombRecords[i].m_EncA);
                                        if (ID == 1) parameterEncTable = Config.GetParamTable(Device.encCombTable.m_CombRecords[i].m_EncB);
                                        ret += " (" + parameterEncTable.m_pEncoderName + ")";
                                    }
                                }
                            }
                        }
                    return ret;
                }
            }

            /// <summary>
            /// Element name of the field node, or null when none is attached; members that call
            /// Name.ToUpper() need it to be non-null.
            /// </summary>
            public String Name
            {
                get
                {
                    if (XML_FieldsWithID != null)
                        return XML_FieldsWithID.Name;
                    else
                        return null;
                }
            }

            /// <summary>
            /// Axis group index. An ACHSBG element returns its own ID. An element without an axis
            /// number climbs to its parent. Otherwise two axes share a group, so axis 3 is in group
            /// 3 / 2 = 1. With no axis and no parent, integer division truncates -1 / 2 to 0.
            /// </summary>
            public int GetAchsBGID
            {
                get
                {
                    if (Name.ToUpper() == "ACHSBG".ToUpper())
                        return MyAchsBG.ID;
                    else if (GetAxisID == -1 && HasParent)
                        return Parent.GetAchsBGID;// up to the same level
                    else
                        return GetAxisID / 2;
                }
            }

            /// <summary>
            /// Position of the axis inside its group: axis 3 gives 1, axis 2 gives 0.
            /// </summary>
            public int GetInternalAxisID
            {
                get
                {
                    return (GetAxisID % 2);
                }
            }

            /// <summary>
            /// Global axis number, taken from the first source that applies: for an Axis element,
            /// group ID times 2 plus its own ID (group 1, ID 1 gives 3); else an "Axis" parameter
            /// value, truncated; else an "Axis" attribute; else the parent's value. Timer elements
            /// are always forced to 0.
            /// </summary>
            public int GetAxisID
            {
                get
                {
                    double ret_val;
                    int theAxisValue = -1;
                    if (Name.ToUpper() == "Axis".ToUpper())//get axis element
                    {
                        theAxisValue = MyAchsBG.ID * 2 + ID;
                    }
                    else if (this.ParameterExists("Axis"))
                    {
                        if (GetParameterValue("Axis", out ret_val)) theAxisValue = (int)ret_val;
                    }
                    else if (XML_FieldsWithID != null && XML_FieldsWithID.Attributes["Axis"] != null)
                    {
                        // ACHSBG elements ignore the attribute and keep -1.
                        if (Name.ToUpper() != "ACHSBG".ToUpper()) int.TryParse(XML_FieldsWithID.Attributes["Axis"].InnerText, out theAxisValue);
                    }
                    else if (HasParent)
                        theAxisValue = Parent.GetAxisID;
                    //Time parameter belongs to AchsBG1 group
                    if (MasterCategory.ToUpper() == "Timer".ToUpper())
                    {
                        theAxisValue = 0;
                    }

                    return theAxisValue;
                }

            }

            /// <summary>
            /// True when this element has an enclosing element.
            /// </summary>
            public bool HasParent
            {
                get
                {
                    return Parent == null ? false : true;
                }
            }

            /// <summary>
            /// Exact, case-sensitive name match over every own parameter, visible or not.
            /// </summary>
            public bool ParameterExists(string ParamName)
            {
                foreach (Parameter p in Parameters)
                    if (ParamName == p.Name)
                        return true;
                return false;
            }

            /// <summary>
            /// Returns the stored EncodedVal of the first parameter with the name, rather than the
            /// decoded Val; 0 and false when absent.
            /// </summary>
            public bool GetParameterConfigurationValue(string ParamName, out double value)
            {
                if (ParameterExists(ParamName))
                {
                    foreach (Parameter p in Parameters)
                        if (ParamName == p.Name)
                        {
                            value = p.EncodedVal;
                            return true;
                        }
                }
                value = 0;
                return false;
            }
            
            /// <summary>
            /// Returns the decoded Val of the first parameter with the name; 0 and false when
            /// absent.
            /// </summary>
            public bool GetParameterValue(string ParamName, out double value)
            {
                if (ParameterExists(ParamName))
                {
                    foreach (Parameter p in Parameters)
                        if (ParamName == p.Name)
                        {
                            value = p.Val;
                            return true;
                        }
                }
                value = 0;
                return false;
            }

            /// <summary>
            /// An ACHSBG element reads its own attribute, and every other element inherits the
            /// value of its axis group; 0 when neither is available.
            /// </summary>
            public int PeripherieByteOffset
            {
                get
                {
                    int theOffset = 0;
                    if (Name.ToUpper() == "ACHSBG")
                    {
                        if (XML_FieldsWithID.Attributes["PeripherieByteOffset"] != null)
                            int.TryParse(XML_FieldsWithID.Attributes["PeripherieByteOffset"].InnerText, out theOffset);
                    }
                    else
                    {
                        if (MyAchsBG != null) theOffset = MyAchsBG.PeripherieByteOffset;
                    }
                    return theOffset;
                }
            }

            public int PeripherieByteLength
            {
                get
                {
                    int theLength = 0;
                    if (Name.ToUpper() == "ACHSBG")
                    {
                        if (XML_FieldsWithID.Attributes["PeripherieByteLength"] != null)
                            int.TryParse(XML_FieldsWithID.Attributes["PeripherieByteLength"].InnerText, out theLength);
                    }
                    else
                    {
                        if (MyAchsBG != null) theLength = MyAchsBG.PeripherieByteLength;
                    }
                    return theLength;
                }
            }

            /// <summary>
            /// Cycle time: Cycle_Time divided by 1000, so 8 gives 0.008, the same as the fixed
            /// fallback. Compact devices always use that fallback; Timer elements read device entry
            /// 0, and others read the entry one past their group ID.
            /// </summary>
            public Double Cycletime
            {
                get
                {
                    if (this.ParentClass.CompactCase)
                        return 0.008;
                    else
                    {
                        if (MasterCategory.ToUpper() == "Timer".ToUpper())
                            return (Device.SMX100.device[0].Cycle_Time) / 1000.0;
                        else if (MyAchsBG != null)
                            return (Device.SMX100.device[MyAchsBG.ID + 1].Cycle_Time) / 1000.0;                            
                        else
                            return 0.008;
                    }
                }
            }
            
            /// <summary>
            /// Unit setting of this element's axis. The case flags are tried in the order compact,
            /// modular, dcs, and the first one whose group and axis are both found wins; compact
            /// and dcs read the same structure. Returns 0 otherwise.
            /// </summary>
            public Int16 Einheit
            {
                get
                {

 
                    if (this.ParentClass.CompactCase)
                    {
                        if (MyAchsBG != null && MyAxis != null)
                            return Device.SMX.Config.AchsBG[MyAchsBG.ID].Peripherie.Axis[MyAxis.ID].Einheit;
                    }

                    if (ParentClass.ModularCase)
                    {
                        if (MyAchsBG != null && MyAxis != null)
                            return Device.SMX100.AchsBG[MyAchsBG.ID].Axis[MyAxis.ID].Einheit;
                    }

                    if (ParentClass.dcsCase)
                    {
                        if (MyAchsBG != null && MyAxis != null)
                            return Device.SMX.Config.AchsBG[MyAchsBG.ID].Peripherie.Axis[MyAxis.ID].Einheit;
                    }
                    return 0;
                }

            }

            /// <summary>
            /// Axis group of this element: itself if named ACHSBG, else the parent's group.
            /// Supervision elements are redirected to the group whose ID equals GetAchsBGID, and
            /// Timer elements to group 0, when such a group exists.
            /// </summary>
            public Element MyAchsBG
            {
                get
                {
                    Element locElement = null;
                    if (Name.ToUpper() == "AchsBG".ToUpper()) locElement = this; else if (HasParent) locElement = Parent.MyAchsBG;
                    if (MasterCategory.ToUpper() == "Supervision".ToUpper())
                        if (ParentClass.AchsBG.AchsBGs.Exists(item => item.ID == GetAchsBGID)) locElement = ParentClass.AchsBG.AchsBGs.Find(item => item.ID == GetAchsBGID);

                    if (MasterCategory.ToUpper() == "Timer".ToUpper())
                    {
                        if (ParentClass.AchsBG.AchsBGs.Exists(item => item.ID == 0))
                            locElement = ParentClass.AchsBG.AchsBGs.Find(item => item.ID == 0);
                    }
                    return locElement;
                }
            }

            /// <summary>
            /// Axis of this element: itself if named Axis, else the parent's axis. Supervision
            /// elements pick the Axis child of group GetAchsBGID whose ID equals GetInternalAxisID;
            /// Timer elements pick axis 0 of group 0.
            /// </summary>
            public Element MyAxis
            {
                get
                {
                    Element locElement = null;
                    if (Name.ToUpper() == "Axis".ToUpper())
                        locElement = this;
                    else
                        if (HasParent)
                            locElement = Parent.MyAxis;

                    if (MasterCategory.ToUpper() == "Supervision".ToUpper())
                        if (ParentClass.AchsBG.AchsBGs.Exists(item => item.ID == GetAchsBGID))
                        {
                            Element Achsbg = ParentClass.AchsBG.AchsBGs.Find(item => item.ID == GetAchsBGID);
                            if (Achsbg.Childs.Exists(item => item.ID == GetInternalAxisID && item.Name == "Axis"))
                                locElement = Achsbg.Childs.Find(item => item.ID == GetInternalAxisID && item.Name == "Axis");
                        }

                    if (MasterCategory.ToUpper() == "Timer".ToUpper())
                    {
                        if (ParentClass.AchsBG.AchsBGs.Exists(item => item.ID == 0))
                        {
                            Element Achsbg = ParentClass.AchsBG.AchsBGs.Find(item => item.ID == 0);
                            if (Achsbg.Childs.Exists(item => item.ID == 0 && item.Name == "Axis"))
                                locElement = Achsbg.Childs.Find(item => item.ID == 0 && item.Name == "Axis");
                        }
                    }
                    return locElement;
                }
            }

            /// <summary>
            /// Visible parameters of this element. For a Sensor with an axis, a parameter is listed
            /// only when an encoder record matching the axis's AxisCfgId names its DefParamName as
            /// visible. If the axis has no AxisCfgId the list is empty, and a parameter appears
            /// once per matching record.
            /// </summary>
            public List<Parameter> ActiveParameters
            {
                get
                {
                    List<Parameter> locListParameter = new List<Parameter>();
                    foreach (Parameter p in Parameters)
                    {
                        if (Name.ToUpper() == "Sensor".ToUpper() && MyAxis != null)
                        {
                            double val = 0;
                            if (MyAxis.GetParameterValue("AxisCfgId", out val))
                            {
                                for (int i = 0; i < Device.encCombTable.m_NbrOfCombinations; i++)
                                {
                                    if (val == Device.encCombTable.m_CombRecords[i].m_AxisCfgID)
                                    {
                                        Config.IF_PARAMETER_TABLE_CSharp par = new Config.IF_PARAMETER_TABLE_CSharp();
                                        if (ID == 0) par = Config.GetParamTable(Device.encCombTable.m_CombRecords[i].m_EncA);
                                        if (ID == 1) par = Config.GetParamTable(Device.encCombTable.m_CombRecords[i].m_EncB);
                                        foreach (Config.IF_PARAMETER_RECORD_CSharp k in par.m_Records)
                                            if (k.m_Visibility && p.DefParamName == k.m_pParName)
                                                if (p.Visible)
                                                    locListParameter.Add(p);
                                    }
                                }
                            }
                        }
                        else if (p.Visible) locListParameter.Add(p);
                    }
                    return locListParameter;
                }
            }

            /// <summary>
            /// Counts listed parameters, or with SelectedOnly only those marked Active by
            /// LoadPeXML, summed recursively over all children.
            /// </summary>
            public int ParametersCounter(bool SelectedOnly = false)
            {
                int ret = 0;

                if (SelectedOnly)
                    ret = ActiveParameters.FindAll(item => item.Active).Count;
                else
                    ret = ActiveParameters.Count;

                foreach (Element e in Childs) ret += e.ParametersCounter(SelectedOnly);


                return ret;
            }

            /// <summary>
            /// Every parameter of this element, visible or not, followed by those of each child
            /// subtree in order.
            /// </summary>
            public List<Parameter> TotalParameters
            {
                get
                {
                    List<Parameter> locParamList = new List<Parameter>();
                    foreach (Parameter param in Parameters)
                    {
                        locParamList.Add(param);
                    }                   
                    foreach (Element elem in Childs) locParamList.AddRange(elem.TotalParameters);
                    return locParamList;
                }
            }

            /// <summary>
            /// Like TotalParameters but limited to each element's ActiveParameters.
            /// </summary>
            public List<Parameter> TotalActiveParameters
            {
                get
                {
                    List<Parameter> locParamList = new List<Parameter>();
                    locParamList.AddRange(this.ActiveParameters);
                    foreach (Element elem in Childs)
                        locParamList.AddRange(elem.TotalActiveParameters);

                    return locParamList;
                }
            }

            /// <summary>
            /// Reads the lowest bit of the byte named by General_flags/ByteOffs in the given
            /// buffer; false when the node is missing or the offset is not an integer.
            /// </summary>
            public bool GetGeneral_flags(byte[] Configuration)
            {
                if (XML_FieldsWithID["General_flags"] == null) return false;
                if (XML_FieldsWithID["General_flags"]["ByteOffs"] == null) return false;
                int offs;
                if (int.TryParse(XML_FieldsWithID["General_flags"]["ByteOffs"].InnerText, out offs))
                {
                    BinFileHandler bs = new BinFileHandler(Configuration);
                    return bs.GetOffsetBit(offs, 0, 1).ToBool();
                }
                else return false;
            }

            /// <summary>
            /// Position factor from the axis's decoded parameter; 0 without an axis or parameter.
            /// </summary>
            public double FaktorPos
            {
                get
                {
                    double d = 0;
                    if (MyAxis != null) MyAxis.GetParameterValue("FaktorPos", out d);
                    return d;
                }
            }

            /// <summary>
            /// Speed factor from the axis's decoded parameter; 0 without an axis or parameter.
            /// </summary>
            public double FaktorSpeed
            {
                get
                {
                    double d = 0;
                    if (MyAxis != null) MyAxis.GetParameterValue("FaktorSpeed", out d);
                    return d;
                }
            }

            /// <summary>
            /// True when any own parameter or any descendant is marked Active. Every child is
            /// evaluated, so each descendant's tree node also gets restyled or removed. In the
            /// Export form active nodes turn bold and inactive ones regular. In any other form
            /// inactive nodes are removed from the tree.
            /// </summary>
            public bool IsPMTActive
            {
                get
                {
                    bool ret = false;
                    foreach (Element e in Childs) if (e.IsPMTActive) ret = true;
                    foreach (Parameter p in Parameters) if (p.Active) ret = true;
                    if (Tree_Node != null)
                    {
                        // Gives the node an explicit font so the Bold check below has one to read.
                        if (Tree_Node.NodeFont == null) Tree_Node.NodeFont = new System.Drawing.Font(ParentClass.DefaultTreeviewFont, System.Drawing.FontStyle.Regular);
                        if (Config.FormCase == Config.ShowingCase.Export)
                        {
                            bool wasbold=Tree_Node.NodeFont.Bold;
                            if (ret) Tree_Node.NodeFont = new Font(Tree_Node.NodeFont, FontStyle.Bold);
                            else Tree_Node.NodeFont = new Font(Tree_Node.NodeFont, FontStyle.Regular);

                            //Force repaint after change
                            if (Tree_Node.NodeFont.Bold!=wasbold) Tree_Node.Text = Tree_Node.Text;
                        }

                        else if (!ret)
                        {
                            Tree_Node.Remove();
                        }
                    }
                    return ret;
                }
            }
        }

        #endregion
    }
}
