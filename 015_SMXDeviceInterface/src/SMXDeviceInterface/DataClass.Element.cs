/*
 * Builds a tree of configuration elements from XML field descriptions and a binary configuration,
 * and converts each parameter between its stored, encoded value and the value shown in the UI. The
 * Element constructor walks the XML nodes recursively. It turns nested fields into child Elements
 * and leaf fields into Parameter objects, decodes their values, and then links itself into its
 * parent's Childs list and TreeNode. SupervisionCategory and AchsBGCategory create the top-level
 * Elements from Device.Cfg, keep the ones that pass their filters, and arrange their tree nodes.
 * Decoding and encoding apply the same normalisation steps in opposite directions, and
 * NormParameterValue passes a peripheral struct to dllsp100NormCheck. The Modular/Compact methods
 * copy adder, analog, axis and encoder fields between the smx100_cfg and smx_cfg struct layouts
 * using pinned marshalling.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
namespace SMXDeviceInterface
{
    public partial class DataClass:IDisposable
    {
        public partial class Element:IDisposable
        {
            #region Variables & Properties
            /// <summary>
            /// Sub-elements built with this element as parent. Each child appends itself at the end
            /// of its own constructor, so the list fills in construction order and never holds
            /// children that returned early because of their general flags.
            /// </summary>
            public List<Element> Childs = new List<Element>();
            /// <summary>
            /// Stays false when the constructor returns early after GetGeneral_flags fails. Callers
            /// such as SupervisionCategory test it to drop those half-built elements.
            /// </summary>
            public bool General_flags = false;
            /// <summary>
            /// Set true as soon as one used parameter is kept. AchsBGCategory later overwrites it
            /// for axis groups based on their children.
            /// </summary>
            public bool Active = false;
            /// <summary>
            /// When true, the tree text gets a "-n" suffix built from ID+1.
            /// </summary>
            public bool NameID = true;
            /// <summary>
            /// Holds only Parameter objects whose IsUsed was true after LoadPeXML. Unused ones are
            /// disposed and never stored.
            /// </summary>
            public ArrayList Parameters = new ArrayList(); 
            #endregion

            /// <summary>
            /// Takes the category node that describes the fields, the node holding this instance's
            /// values, and an optional parent. It reads the configuration bytes to decide whether
            /// the element is kept and to decode every parameter. MasterCat is used only for
            /// elements without a parent.
            /// </summary>
            public Element(XmlNode XMLCategory,XmlNode Xml_node,Element MyParent, byte[] Configuration,DataClass P,string MasterCat = "", bool addNameID = true)
            {
                NameID = addNameID;
                ParentClass = P;
                if (MyParent != null)
                {
                    Parent = MyParent;
                    // Children inherit the master category of their parent instead of using the
                    // MasterCat argument.
                    MasterCategory = MyParent.MasterCategory;
                }
                else
                    MasterCategory = MasterCat;
                XML_FieldsWithID = Xml_node;
                XML_Category = XMLCategory;
                string Text = Name;
                // For example, Name "SLS" with ID 0 gives the text "SLS-1", while the node's Name
                // key is "0" and its ImageKey is "SLS".
                if(NameID)
                    Text = Text + "-"+(ID+1).ToString() ;
                Tree_Node = new TreeNode(Text);
                Tree_Node.Name = ID.ToString();
                Tree_Node.ImageKey = Name;
                // A failed general-flags check disposes the element and returns before any
                // parameter is read. The object still reaches the caller, but General_flags stays
                // false and it is never added to a parent. The exemption tests the MasterCat
                // argument, which recursive calls leave empty, so it only spares top-level
                // elements created with the ACHSBG category name (compared case-insensitively).
                if (!GetGeneral_flags(Configuration))
                {
                    if (!MasterCat.ToUpper().Equals("ACHSBG"))
                    {
                        Dispose();
                        return;
                    }
                }
                General_flags = true;

                // Only XML fields with children are considered. A field whose first child has more
                // than one node is treated as a nested structure and becomes a child Element; any
                // other field becomes a single Parameter.
                foreach (XmlNode child in XML_FieldsWithID.ChildNodes)
                {
                    if (child.ChildNodes.Count > 0)
                    {
                        if (child.ChildNodes[0].ChildNodes.Count > 1)
                        {
                            // A nested field without an entry of the same name in the category
                            // node is skipped silently. When an entry exists, the new Element is
                            // not stored here because it links itself into Childs when its
                            // constructor finishes.
                            if (XML_Category[child.Name] != null)
                            new Element(XML_Category[child.Name], child, this,Configuration, ParentClass);
                        }
                        else
                        {
                            // The Parameter is checked for IsUsed only after LoadPeXML has read
                            // the peXml data of the owning top-level object, so the order of these
                            // two calls matters.
                            Parameter p = new Parameter(this,XML_Category[child.Name], child, Configuration);
                            p.LoadPeXML(ParentClass.MyParentClass.peXml);
                            if (p.IsUsed)
                            {
                                Parameters.Add(p);
                                Active = true;
                            }
                            else
                                p.Dispose();
                        }

                    }
                }
                // Both flags are true here, so on construction each kept parameter gets its
                // default value and its min/max range from the configuration.
                DecodeParamValue(Configuration, true, true);

                foreach (Parameter p in Parameters)
                    p.LoadPeXML(ParentClass.MyParentClass.peXml);

                // Linking happens last, so a parent only ever sees fully built children. Top-level
                // elements have no parent and are attached by the category classes.
                if (Parent != null)
                {
                    Parent.Childs.Add(this);
                    Parent.Tree_Node.Nodes.Add(Tree_Node);
                }
            }
            //reset the value depending on the configuration 
            public void Reload(byte[] Configuration)
            {
                // Reloads depth-first: all child elements first, then this element's own
                // parameters are reset from the given configuration.
                foreach (Element ele in Childs)
                    ele.Reload(Configuration);
                foreach (Parameter p in Parameters)
                    p.Reset(Configuration);
            }
            //update the value of the control depending of the registred parameters
            public void DecodeParamValue(byte[] Configuration, bool ChangeDefault, bool ChangeMinMax)
            {
                // Decodes every kept parameter with the same flags. See the per-parameter overload
                // for the steps.
                foreach (Parameter p in Parameters)
                    DecodeParamValue(p, Configuration, ChangeDefault, ChangeMinMax);
            }
            /// copy the struct into an object 
            private static T CopyStruct<T>(object obj)
            {
                // Pins the boxed struct and reads its bytes back as T, so the source value's
                // memory layout must match T field for field. GCHandle.Alloc with Pinned throws
                // for values that are not blittable.
                GCHandle handle = GCHandle.Alloc(obj, GCHandleType.Pinned);
                T data = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
                handle.Free();

                return data;
            }
            //Convert a modular configuration into a compact peripherie struct configurationarray
            public byte[] ModularToCompact_Cfg(byte[] peripherieStruct_buf)
            {
                // Builds a compact smx_cfg peripheral struct from a modular smx100_cfg axis-group
                // buffer and returns it as a new byte array of the compact struct's size.
                // peripherieStruct_buf must hold at least the size of SMXAchsbaugruppe_TYP,
                // because PtrToStructure reads that many bytes.
                smx_cfg.SMXConfigPeripherie_TYP P_Struct = new smx_cfg.SMXConfigPeripherie_TYP();
                // The compact struct is read from a zero-filled buffer, so every field that is not
                // copied below stays zero in the result.
                byte[] buffer = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(smx_cfg.SMXConfigPeripherie_TYP))];

                for (int i = 0; i < buffer.Length; ++i)
                { buffer[i] = 0; }

                GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                P_Struct = (smx_cfg.SMXConfigPeripherie_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx_cfg.SMXConfigPeripherie_TYP));
                h.Free();

                //Converting the modular configuration into a compact configuration
                smx100_cfg.SMXAchsbaugruppe_TYP mod_peripherieStruct = new smx100_cfg.SMXAchsbaugruppe_TYP();
                h = GCHandle.Alloc(peripherieStruct_buf, GCHandleType.Pinned);
                mod_peripherieStruct = (smx100_cfg.SMXAchsbaugruppe_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx100_cfg.SMXAchsbaugruppe_TYP));
                h.Free();

                //We have only one adder in the field BG 
                for (int n = 0; n < 1; n++)
                {
                    // Only adder index 0 is carried over, and only its flags, class ID, K1 and K2.
                    P_Struct.Addierer[n].General_flags = mod_peripherieStruct.Addierer[n].General_flags;
                    P_Struct.Addierer[n].KlassenID = mod_peripherieStruct.Addierer[n].KlassenID;
                    P_Struct.Addierer[n].K1 = mod_peripherieStruct.Addierer[n].K1;
                    P_Struct.Addierer[n].K2 = mod_peripherieStruct.Addierer[n].K2;
                }
                //analog struction have same structur in both
                for (int n = 0; n < 4; n++)
                {
                    // The analog entries are copied whole through CopyStruct because both layouts
                    // match. There are four of them.
                    P_Struct.Analog[n] = CopyStruct<smx_cfg.ANALOG_TYP>(mod_peripherieStruct.Analog[n]);
                }
                //convert the axis struction
                for (int n = 0; n < 2; n++)
                {
                    // Both axes are copied field by field. Their two encoder structs are copied
                    // whole through CopyStruct.
                    P_Struct.Axis[n].KlassenID = mod_peripherieStruct.Axis[n].KlassenID;
                    P_Struct.Axis[n].General_flags = mod_peripherieStruct.Axis[n].General_flags;
                    P_Struct.Axis[n].Modes = mod_peripherieStruct.Axis[n].Modes;
                    P_Struct.Axis[n].AxisCfgId = mod_peripherieStruct.Axis[n].AxisCfgId;
                    P_Struct.Axis[n].Messlaenge = mod_peripherieStruct.Axis[n].Messlaenge;
                    P_Struct.Axis[n].Mittel_Filter = mod_peripherieStruct.Axis[n].Mittel_Filter;
                    P_Struct.Axis[n].free1 = mod_peripherieStruct.Axis[n].free1;
                    P_Struct.Axis[n].free2 = mod_peripherieStruct.Axis[n].free2;
                    P_Struct.Axis[n].free3 = mod_peripherieStruct.Axis[n].free3;
                    P_Struct.Axis[n].FaktorPos = mod_peripherieStruct.Axis[n].FaktorPos;
                    P_Struct.Axis[n].FaktorSpeed = mod_peripherieStruct.Axis[n].FaktorSpeed;
                    P_Struct.Axis[n].MaxSpeed = mod_peripherieStruct.Axis[n].MaxSpeed;
                    P_Struct.Axis[n].Abschaltschwelle_Pos = mod_peripherieStruct.Axis[n].Abschaltschwelle_Pos;
                    P_Struct.Axis[n].Abschaltschwelle_Speed = mod_peripherieStruct.Axis[n].Abschaltschwelle_Speed;
                    P_Struct.Axis[n].Einheit = mod_peripherieStruct.Axis[n].Einheit;
                    //convert the geber struction
                    for (int Enc = 0; Enc < 2; Enc++)
                    {
                        P_Struct.Axis[n].Geber[Enc] = CopyStruct<smx_cfg.GEBER_TYP>(mod_peripherieStruct.Axis[n].Geber[Enc]);
                    }
                }
                // The struct is written into unmanaged memory of the compact size and copied back
                // into buffer, which is then returned. The unmanaged block is freed before
                // returning.
                IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(buffer.Length);
                System.Runtime.InteropServices.Marshal.StructureToPtr(P_Struct, p, true);
                System.Runtime.InteropServices.Marshal.Copy(p, buffer, 0, buffer.Length);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
                return buffer;
            }
            // convert a compact configuration into a peripherie struct axis
            public byte[] CompactToModularAxis_Cfg(byte[] peripherieStruct_buf, byte[] peripherieStruct_Ori)
            {
                //struct P_Struct
                smx100_cfg.SMXAchsbaugruppe_TYP P_Struct = new smx100_cfg.SMXAchsbaugruppe_TYP();
                //Converting the compact configuration into a modular configuration
                GCHandle h = GCHandle.Alloc(peripherieStruct_Ori, GCHandleType.Pinned);
                // Starts from the original modular bytes, so fields outside the two axes (adders,
                // analog entries and so on) keep their original values. modular_Struct holds the
                // compact smx_cfg layout read from peripherieStruct_buf. The result is written
                // back into peripherieStruct_Ori itself, and that same array is returned, so the
                // caller's array changes in place.
                P_Struct = (smx100_cfg.SMXAchsbaugruppe_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx100_cfg.SMXAchsbaugruppe_TYP));
                h.Free();

                //creation of new buffer to store the modified cfg
                byte[] buffer_mod = new byte[peripherieStruct_Ori.Length];
                peripherieStruct_Ori.CopyTo(buffer_mod, 0);
                //creation of the compact struct
                smx_cfg.SMXConfigPeripherie_TYP modular_Struct = new smx_cfg.SMXConfigPeripherie_TYP();

                //converting the compact config into a modular config
                h = GCHandle.Alloc(peripherieStruct_buf, GCHandleType.Pinned);
                modular_Struct = (smx_cfg.SMXConfigPeripherie_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx_cfg.SMXConfigPeripherie_TYP));
                h.Free();
                //Axis convert compact into a peripherie struct axis
                for (int n = 0; n < 2; n++)
                {
                    // Each of the two axes gets every scalar field from the compact struct, then
                    // both of its encoder structs are copied whole into smx100_cfg.GEBER_TYP.
                    P_Struct.Axis[n].KlassenID = modular_Struct.Axis[n].KlassenID;
                    P_Struct.Axis[n].General_flags = modular_Struct.Axis[n].General_flags;
                    P_Struct.Axis[n].Modes = modular_Struct.Axis[n].Modes;
                    P_Struct.Axis[n].AxisCfgId = modular_Struct.Axis[n].AxisCfgId;
                    P_Struct.Axis[n].Messlaenge = modular_Struct.Axis[n].Messlaenge;
                    P_Struct.Axis[n].Mittel_Filter = modular_Struct.Axis[n].Mittel_Filter;
                    P_Struct.Axis[n].free1 = modular_Struct.Axis[n].free1;
                    P_Struct.Axis[n].free2 = modular_Struct.Axis[n].free2;
                    P_Struct.Axis[n].free3 = modular_Struct.Axis[n].free3;
                    P_Struct.Axis[n].FaktorPos = modular_Struct.Axis[n].FaktorPos;
                    P_Struct.Axis[n].FaktorSpeed = modular_Struct.Axis[n].FaktorSpeed;
                    P_Struct.Axis[n].MaxSpeed = modular_Struct.Axis[n].MaxSpeed;
                    P_Struct.Axis[n].Abschaltschwelle_Pos = modular_Struct.Axis[n].Abschaltschwelle_Pos;
                    P_Struct.Axis[n].Abschaltschwelle_Speed = modular_Struct.Axis[n].Abschaltschwelle_Speed;
                    P_Struct.Axis[n].Einheit = modular_Struct.Axis[n].Einheit;
                    //Converting the compact encoder into a modular peripherie encoder
                    for (int Enc = 0; Enc < 2; Enc++)
                    { P_Struct.Axis[n].Geber[Enc] = CopyStruct<smx100_cfg.GEBER_TYP>(modular_Struct.Axis[n].Geber[Enc]); }

                }

                // StructureToPtr writes the full modular struct into a block sized to
                // peripherieStruct_Ori, so that array must be at least as large as
                // SMXAchsbaugruppe_TYP.
                IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal(peripherieStruct_Ori.Length);
                System.Runtime.InteropServices.Marshal.StructureToPtr(P_Struct, p, true);
                System.Runtime.InteropServices.Marshal.Copy(p, peripherieStruct_Ori, 0, peripherieStruct_Ori.Length);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
                return peripherieStruct_Ori;
            }
            //Update the controls depending of the type f the control and the value of the loaded parameters 
            public void DecodeParamValue(Parameter P, byte[] Configuration, bool ChangeDefault, bool ChangeMinMax)
            {
                // Turns the stored value in P.Val into the displayed value. The order is:
                // normalisation by NormStyle, then NormConstFactor, then rounding.
                // EncodeParamValue applies the inverse steps in the matching order. The range
                // starts at 0/0 and is only widened per function when ChangeMinMax is set.
                Config.Range_typ R;
                R.min = 0.0;
                R.max = 0.0;
                int rueck = 0;
                short zwangs = 1;

                // With NormStyle FaktorPos and an axis FaktorPos of 1000, a stored 5000 is shown
                // as 5. FaktorSpeed works the same way. Both steps are skipped when there is no
                // axis element or the axis lacks the parameter.
                if (P.NormStyle != null)
                {
                    if (P.NormStyle.ToUpper().Equals("FaktorPos".ToUpper()) && MyAxis != null)
                    {
                        double DoubleResult = 0;
                        if (MyAxis.GetParameterValue("FaktorPos", out DoubleResult))
                            P.Val = P.Val / DoubleResult;                                                    
                    }
                    if (P.NormStyle.ToUpper().Equals("FaktorSpeed".ToUpper())&& MyAxis != null)
                    {
                        double DoubleResult = 0;
                        if (MyAxis.GetParameterValue("FaktorSpeed", out DoubleResult))
                            P.Val = P.Val / DoubleResult;                      
                    }
                    // For Timer parameters the stored count is multiplied by 8, so 125 becomes
                    // 1000. For any other function it is scaled by Cycletime*1000; with Cycletime
                    // 0.004, a stored 25 becomes 100.
                    if (P.NormStyle.ToUpper().Equals("MULTIPLY_SMX_ZYKLUSZEIT_MS".ToUpper()))
                    {
                        if (P.Function.ToUpper().Equals("Timer".ToUpper()))
                            P.Val = P.Val * 8;
                        else
                            P.Val = P.Val * Cycletime * 1000;
                    }
                    // The value becomes AccMax divided by itself, which is its own inverse. With
                    // AccMax 100, a stored 4 is shown as 25, and encoding 25 gives 4 again.
                    if (P.NormStyle.ToUpper().Equals("NormAccMax".ToUpper()))
                    {
                        if (ParameterExists("AccMax"))
                        {
                            double DoubleResult = 0;
                            if (GetParameterConfigurationValue("AccMax", out DoubleResult))
                                P.Val = DoubleResult / P.Val;      
                        }
                    }
                 
                }
                // A factor of zero means no constant scaling.
                if (P.NormConstFactor != 0)
                {
                    P.Val = P.Val * P.NormConstFactor;
                }
                // RoundFkt -1 disables rounding. Otherwise midpoints round away from zero, so with
                // 0 digits 2.5 becomes 3 and -2.5 becomes -3.
                if (P.RoundFkt != -1)
                {
                    P.Val = Math.Round(P.Val, P.RoundFkt, MidpointRounding.AwayFromZero);
                }
                if (ParameterExists("Acc"))
                {
                    Double DoubleResult;
                    if (GetParameterValue("Acc", out DoubleResult))
                        zwangs = (short)DoubleResult;
                }
                // For LimitSpeed under SOS or ZSC, a nonzero FastChannel in the same parent sets
                // zwangs to 0.
                if (P.Parent != null && ("SOS".Equals(P.Parent.Name.ToUpper()) || "ZSC".Equals(P.Parent.Name.ToUpper()))) 
                {
                    if (P.Name.ToUpper().Equals("LimitSpeed".ToUpper()))
                    {
                        double ZswDouble = 0;
                        P.Parent.GetParameterValue("FastChannel", out ZswDouble);
                        if (ZswDouble != 0)
                            zwangs = 0;
                    }
                }
                // Sensor parameters pass their FunctionID as zwangs instead.
                if (P.Parent != null && "SENSOR".Equals(P.Parent.Name.ToUpper()))
                {
                    zwangs = (short)P.FunctionID;
                }
           
                R.def = P.Val;
                try
                {
                     
                    // The peripheral buffer starts zeroed at compact size. In the compact case it
                    // is replaced by the axis group's struct when MyAchsBG is set, or otherwise by
                    // the configuration slice at PeripherieByteOffset when both offset and length
                    // are nonzero.
                    smx_cfg.SMXConfigPeripherie_TYP P_Struct = new smx_cfg.SMXConfigPeripherie_TYP();
                    byte[] periherieStruct_buf = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(smx_cfg.SMXConfigPeripherie_TYP))];
                    for (int i = 0; i < periherieStruct_buf.Length; ++i)
                        periherieStruct_buf[i] = 0;
                    GCHandle h = GCHandle.Alloc(periherieStruct_buf, GCHandleType.Pinned);
                    P_Struct = (smx_cfg.SMXConfigPeripherie_TYP)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(smx_cfg.SMXConfigPeripherie_TYP));
                    h.Free();

                    BinFileHandler BFH = new BinFileHandler(Configuration);
                    if (ParentClass.CompactCase)
                    {
                        if (MyAchsBG == null)
                        {
                            if (PeripherieByteOffset != 0 && PeripherieByteLength != 0)
                            { periherieStruct_buf =  BFH.Getbytes(PeripherieByteOffset, PeripherieByteLength); }
                        }
                        else
                        {
                            MyAchsBG.Achs_PeripherieStruct(Configuration).CopyTo(periherieStruct_buf, 0);
                        }
                    }
                
                    // In the modular case the modular-sized buffer is filled from the same sources
                    // and then converted to compact layout with ModularToCompact_Cfg. The compact
                    // and modular checks are independent, so both run when both flags are set.
                    if (ParentClass.ModularCase)
                    {
                        byte[] mod_peripherieStruct_buf = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(smx100_cfg.SMXAchsbaugruppe_TYP))];
                        for (int i = 0; i < mod_peripherieStruct_buf.Length; ++i)
                            mod_peripherieStruct_buf[i] = 0;
                        if (MyAchsBG == null)
                        {
                            if (PeripherieByteOffset != 0 && PeripherieByteLength != 0)
                            { mod_peripherieStruct_buf = BFH.Getbytes(PeripherieByteOffset, PeripherieByteLength); }
                        }
                        else
                        {
                            MyAchsBG.Achs_PeripherieStruct(Configuration).CopyTo(mod_peripherieStruct_buf, 0);
                        }
                       periherieStruct_buf =  ModularToCompact_Cfg(mod_peripherieStruct_buf);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building the buffer is only shown as a message, and
                    // decoding continues with the range logic below.
                    AlneZo.DiMessageHelper.ShowMessage(ex.Message);
                }
                // Min and max first take the zero range, so any function not listed below ends
                // with min equal to max and has its min/max display turned off at the end.
                if (ChangeMinMax)
                {
                    P.DefMaxVal = P.MaxVal = R.max;
                    P.DefMinVal = P.MinVal = R.min;
                    string d;
                    switch ((d = P.Function))
                    {
                        // Timer values range from Cycletime*1000 up to the fixed upper bound.
                        case "Timer":
                            P.DefMinVal = P.MinVal = Cycletime * 1000;
                            P.DefMaxVal = P.MaxVal = 31999992;
                            break;
                        case "Sensor":                            
                        {
                            // Looks up the encoder combination whose AxisCfgId matches the axis
                            // parameter. Element ID 0 uses the table of encoder A and ID 1 uses
                            // encoder B. The record whose name equals DefParamName supplies the
                            // range, and min/max is enabled only when that range is not a single
                            // value.
                            double AxisCfgId= 0;
                            if (MyAxis != null && MyAxis.GetParameterValue("AxisCfgId", out AxisCfgId))
                            {
                                for (int i = 0; i < Device.encCombTable.m_NbrOfCombinations; i++)
                                {
                                
                                    if (AxisCfgId == Device.encCombTable.m_CombRecords[i].m_AxisCfgID)
                                    {
                                        Config.IF_PARAMETER_TABLE_CSharp t = new Config.IF_PARAMETER_TABLE_CSharp();
                                        if (ID == 0)
                                            t = Config.GetParamTable(Device.encCombTable.m_CombRecords[i].m_EncA);
                                        if (ID == 1)
                                            t = Config.GetParamTable(Device.encCombTable.m_CombRecords[i].m_EncB);

                                        foreach (var record in t.m_Records)
                                        {                                    
                                            if (P.DefParamName == record.m_pParName)
                                            {
                                                P.MinVal = P.DefMinVal = record.m_numMin;
                                                P.MaxVal = P.DefMaxVal = record.m_numMax;
                                                if(P.DefMaxVal != P.DefMinVal)
                                                    P.IsMinMaxUsed = P.MinMaxShow = true;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                            break;
                        // The adder range is fixed at 0 to 100 with min/max checking off.
                        case "Addierer":
                            P.DefMinVal = P.MinVal = 0.0;
                            P.DefMaxVal = P.MaxVal = 100;
                            P.IsMinMaxUsed = false;
                            break;
                        // Analog parameters get fixed ranges by name. InMin and InMax allow -10000
                        // to 10000, and the threshold and filters have their checking switched
                        // off.
                        case "Analog":
                            {
                                switch (P.Name.ToUpper())
                                {
                                    case "INMIN":
                                        P.MaxVal = P.DefMaxVal = 10000;
                                        P.MinVal = P.DefMinVal = -10000;
                                        break;
                                    case "INMAX":
                                        P.MaxVal = P.DefMaxVal = 10000;
                                        P.MinVal = P.DefMinVal = -10000;
                                        break;
                                    case "USCHWELLE":
                                        P.MaxVal = P.DefMaxVal = 100;
                                        P.MinVal = P.DefMinVal = 0;
                                        P.IsMinMaxUsed = false;
                                        break;
                                    case "FILTER_IN":
                                        P.MaxVal = P.DefMaxVal = 8;
                                        P.MinVal = P.DefMinVal = 1;
                                        P.IsMinMaxUsed = false;
                                        break;
                                    case "FILTER_OUT":
                                        P.MaxVal = P.DefMaxVal = 8;
                                        P.MinVal = P.DefMinVal = 1;
                                        P.IsMinMaxUsed = false;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                      
                        default:
                            break;
                    }
                }
                // Whenever min equals max, including the 0/0 default, both the min/max check and
                // its display are turned off.
                if (P.DefMaxVal == P.DefMinVal)
                { P.IsMinMaxUsed = P.MinMaxShow = false; }
                // With ChangeDefault the freshly decoded value also becomes the parameter's
                // default.
                if (ChangeDefault) P.DefVal = P.Val;
            }
            //update the value of the config bin file depending of the current UI values
            public void EncodeParamValue()
            {
                // Encodes every parameter. The return values are discarded, and the results stay
                // in each parameter's EncodedVal.
                foreach (Parameter P in Parameters)
                    EncodeParamValue(P);
            }

            /// <summary>
            /// Produces the encoded value through dllsp100NormCheck using the axis group's
            /// peripheral struct. The value is returned unchanged, equal to P.Val, when the parent
            /// has no axis group or that group's struct is null.
            /// </summary>
            public double NormParameterValue(Parameter P, byte[] Configuration)
            {
                Config.Range_typ R = new Config.Range_typ();

                P.EncodedVal = P.Val;
                if(P.Parent.MyAchsBG == null || P.Parent.MyAchsBG.Achs_PeripherieStruct(Configuration) == null)
                return P.EncodedVal;  //no axis overhead
                // The norm check always receives a compact-layout buffer: a modular struct is
                // converted first, and a compact one is copied into a compact-sized buffer.
                byte[] peripherieStruct_buf = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(smx_cfg.SMXConfigPeripherie_TYP))];
                if(ParentClass.ModularCase)
                {
                    peripherieStruct_buf = ModularToCompact_Cfg(P.Parent.MyAchsBG.Achs_PeripherieStruct(Configuration));
                }
                else
                    P.Parent.MyAchsBG.Achs_PeripherieStruct(Configuration).CopyTo(peripherieStruct_buf, 0); 
                R.min = 0.0;
                R.max = 0.0;
                int rueck = 0;
                double zwangs = 1;               
              

                string t;
                // zwangs depends on the parent's name. AccDiffMax under SEL/ELC/SLP/OLC takes the
                // parent's AccMax, FehlerDist under SLS/MSC uses 2, LimitSpeed under SOS/ZSC drops
                // to 0 when FastChannel is nonzero, and Sensor parameters use their FunctionID.
                // Every other case keeps 1.
                switch ((t = P.Parent.Name.ToUpper()))
                {
                    case "SEL":
                    case "ELC":
                    case "SLP":
                    case "OLC":
                        if (P.Name.ToUpper().Equals("AccDiffMax".ToUpper()))
                            P.Parent.GetParameterValue("AccMax", out zwangs);
                        break;
                    case "SLS":
                    case "MSC":
                        if (P.Name.ToUpper().Equals("FehlerDist".ToUpper()))
                            zwangs = 2;
                        break;
                    case "SOS":
                    case "ZSC":
                        if (P.Name.ToUpper().Equals("LimitSpeed".ToUpper()))
                        {
                            double ZswDouble = 0;
                            P.Parent.GetParameterValue("FastChannel", out ZswDouble);
                            if (ZswDouble != 0)
                                zwangs = 0;
                        }
                        break;
                    case  "SENSOR":                    
                            zwangs = P.FunctionID;
                        break;
                    default:
                        break;
                }
                try
                    {
                        // zwangs is cast to short before the call, so a fractional AccMax such as
                        // 2.9 is passed as 2. The checked result in rueck becomes the encoded
                        // value.
                        dllsp100NormCheck((P.NormFkt), peripherieStruct_buf, P.Val , out R, out rueck, P.Parent.Cycletime, P.InternalAxisID, (short)zwangs);
                                           
                        P.EncodedVal = rueck;

                        // For the SAC high limits the norm-check result is replaced by Val divided
                        // by NormConstFactor. LimitHystHigh is first clamped to 20, changing P.Val
                        // itself; with Val 30 and factor 0.5 the value becomes 20 and the encoded
                        // value 40.
                        if ((P.Name == "LimitMinHigh" || P.Name == "LimitMaxHigh" || P.Name == "LimitHystHigh") && P.Function == "SAC" && P.NormConstFactor != 0)
                        {
                            if(P.Name == "LimitHystHigh" && P.Val > 20)
                               P.Val = 20;
                            P.EncodedVal = P.Val / P.NormConstFactor;
                        }
                        //Writing back the overhead for interfaces, because normCheck do it only in moery
                    if (P.Function.ToUpper().Equals("SENSOR"))
                    {
                        //converting the data if modular system is used
                        if (ParentClass.ModularCase)
                            peripherieStruct_buf = CompactToModularAxis_Cfg(peripherieStruct_buf, P.Parent.MyAchsBG.Achs_PeripherieStruct(Configuration));
                        //Writing back the ovserhead into the main configuration
                        System.Array.Copy(peripherieStruct_buf, 0, Device.Cfg, PeripherieByteOffset + ConnectionClassLibrary.ConnectionConfig.HeaderLen, peripherieStruct_buf.Length);
                    }
                    }
                    catch (Exception ex)
                    {
                        // For Sensor parameters, the buffer is written back into Device.Cfg at
                        // this element's PeripherieByteOffset shifted by HeaderLen, after being
                        // converted to modular layout when needed. Any exception from the norm
                        // check or this write-back is only shown as a message, and the method then
                        // returns whatever EncodedVal held at that point.
                        AlneZo.DiMessageHelper.ShowMessage(ex.Message);
                    }
                return P.EncodedVal;
                
            }
            //update the value of the field depending of the value of the paramter
            public double EncodeParamValue(Parameter P)
            {
                // Inverse of DecodeParamValue. It starts from the displayed value, undoes the
                // NormStyle scaling, divides by NormConstFactor, rounds, and then applies
                // per-function adjustments. The result is stored in P.EncodedVal and also
                // returned.
                P.EncodedVal = P.Val;
                if (P.NormStyle != null)
                {
                    // FaktorPos and FaktorSpeed multiply here. With a factor of 1000, a displayed
                    // 5 encodes as 5000.
                    if (P.NormStyle.ToUpper().Equals("FaktorPos".ToUpper()) && MyAxis != null)
                    {
                       double DoubleResult = 0;
                        if (MyAxis.GetParameterValue("FaktorPos", out DoubleResult))
                            P.EncodedVal = P.EncodedVal * DoubleResult;
                    }
                    if (P.NormStyle.ToUpper().Equals("FaktorSpeed".ToUpper()) && MyAxis != null)
                    {
                       double DoubleResult = 0;
                        if (MyAxis.GetParameterValue("FaktorSpeed", out DoubleResult))
                            P.EncodedVal = P.EncodedVal * DoubleResult;
                    }
                    // Timer values are divided by 8, so 1000 encodes as 125. Other functions
                    // divide by Cycletime*1000.
                    if (P.NormStyle.ToUpper().Equals("MULTIPLY_SMX_ZYKLUSZEIT_MS".ToUpper()))
                    {
                        if (P.Function.ToUpper().Equals("Timer".ToUpper()))
                            P.EncodedVal = P.EncodedVal / 8;
                        else
                            P.EncodedVal = P.EncodedVal / (Cycletime * 1000);
                    }
                    // Uses the same AccMax-over-value formula as decoding, because that mapping is
                    // its own inverse.
                    if (P.NormStyle.ToUpper().Equals("NormAccMax".ToUpper()))
                    {
                        if (ParameterExists("AccMax"))
                        {
                            double DoubleResult = 0;
                            if (GetParameterConfigurationValue("AccMax", out DoubleResult))
                                P.EncodedVal = DoubleResult / P.EncodedVal;
                        }
                    }
                }
                // Dividing here reverses the multiplication in DecodeParamValue. A zero factor
                // again means no scaling.
                if (P.NormConstFactor != 0)
                {
                    P.EncodedVal = P.EncodedVal / P.NormConstFactor;
                }
                if (P.RoundFkt != -1)
                {
                    P.EncodedVal = Math.Round(P.EncodedVal, P.RoundFkt, MidpointRounding.AwayFromZero);
                }
                // Function-specific adjustments run after rounding, so their results are not
                // rounded again.
                switch (P.Function)
                {
                    case "SSX":
                        // For SSX and ESS, AccMax is additionally divided by 12.5, so 250 encodes
                        // as 20.
                        if (P.Name.ToUpper().Equals("AccMax".ToUpper()))
                            P.EncodedVal = P.EncodedVal / 12.5;
                        break;
                    case "ESS":
                        if (P.Name.ToUpper().Equals("AccMax".ToUpper()))
                            P.EncodedVal = P.EncodedVal / 12.5;
                        break;
                    case "SAC":
                    case "AMC":
                        double DoubleResult;
                        if (GetParameterValue("Resolution", out DoubleResult) && !P.Name.ToUpper().Equals("Quelle".ToUpper()) && Convert.ToBoolean(DoubleResult))
                            P.EncodedVal = P.EncodedVal * 1;
                        break;
                    case "Addierer":
                        // Adder parameters update their dependent factor value through the
                        // Parameter itself, and EncodedVal is returned as computed above.
                        P.SetDependAddiererFactorValue();
                        break;
                    default:
                        break;
                }
                return P.EncodedVal;
            }
        }
        /// <summary>
        /// Groups the top-level elements of one supervision category. XML_Category and
        /// XML_FieldsWithID must be set before LoadCategoryInfo, which reads both.
        /// </summary>
        public class SupervisionCategory : IDisposable
        {
            #region Variables & Properties
            public TreeNode Tree_Node;
            public XmlNode XML_Category;
            public XmlNode XML_FieldsWithID;
            public List<Element> Elements = new List<Element>();
            public bool Visiblity = false;
            /// <summary>
            /// Sums the counts of all elements, passing SelectedOnly through unchanged.
            /// </summary>
            public int ParametersCounter(bool SelectedOnly = false)
            {
                int Counter = 0;
                foreach (Element ele in Elements)
                    Counter += ele.ParametersCounter(SelectedOnly);
                return Counter;
          }
            /// <summary>
            /// Builds a new list on every read by concatenating each element's parameters in
            /// element order.
            /// </summary>
            public List<Parameter> TotalParameters
            {
                get
                {
                    List<Parameter> L = new List<Parameter>();
                    foreach (Element ele in Elements)
                        L.AddRange(ele.TotalParameters);
                    return L;
                }
            }
            private DataClass ParentClass = null;
            #endregion
            public SupervisionCategory(DataClass P)
            {
                ParentClass = P;
            }

            /// <summary>
            /// Disposes each element. The tree nodes themselves are left as they are.
            /// </summary>
            public void Dispose()
            {
                foreach (Element ele in Elements)
                    ele.Dispose();
                GC.SuppressFinalize(this);
            }
            /// sort the tags
         private static Int32 CompareByTagId(TreeNode x, TreeNode y)
            {
                // Orders nodes by their boxed Int32 Tag in descending order. Tags 0, 1 and 2 sort
                // to 2, 1, 0, and a Tag that is not an Int32 makes the cast throw.
                if (((Int32)x.Tag) < ((Int32)y.Tag))
                {
                    return 1;
                }
                else if (x.Tag.Equals(y.Tag))
                {
                    return 0;
                }
                else if (((Int32)x.Tag) > ((Int32)y.Tag))
                {
                    return -1;
                }
                // Couldn't determine order, so return 0 which
                // will leave it where it is.
                return 0;
            }
            /// load the kategory info from xml file
            public void LoadCategoryInfo()
            {
                // Creates one top-level element per XML field that has a category entry, using
                // Device.Cfg and the category name as master category, and keeps only those whose
                // general flags passed. Each kept element's node is then placed under a group node
                // named after the element. That group sits under an "Axis-n" node when the element
                // belongs to an axis, and under the category node otherwise.
                Tree_Node = new TreeNode(XML_Category.Name);
                Tree_Node.Name = XML_Category.Name;
                Tree_Node.ImageKey = XML_Category.Name;
                foreach (XmlNode child in XML_FieldsWithID.ChildNodes)
                {
                    Element ele = null;
                    if (XML_Category[child.Name] != null)
                        ele = new Element(XML_Category[child.Name], child, null,  Device.Cfg, ParentClass, XML_Category.Name);
                    if (ele!=null)
                    if(ele.General_flags)
                    Elements.Add(ele);
                }
                /// group the elements by axis and insert the axis nodes at the top in id order
                List<TreeNode> TL_Node = new List<System.Windows.Forms.TreeNode>();//list of axis nodes
                foreach (Element ele in Elements)
                {
                    // In the PMT form, elements that are not PMT-active get no tree node but stay
                    // in Elements, so they still count in ParametersCounter and TotalParameters.
                    if (!ele.IsPMTActive && Config.FormCase == Config.ShowingCase.PMT)
                        continue;
                    TreeNode pnode;
                    if (ele.GetAxisID != -1)
                    {
                        // An axis ID of 0 gives "Axis-1". An ID of -1 means the element has no
                        // axis and goes straight under the category node.
                        String AxisName = "Axis-" + (ele.GetAxisID + 1);
                        if (!TL_Node.Exists(item => item.Name == AxisName))
                        {
                            TreeNode Achsnode = new TreeNode(AxisName);
                            Achsnode.Tag = ele.GetAxisID;
                            Achsnode.Name = AxisName;
                            Achsnode.ImageKey = "Axis";
                            TL_Node.Add(Achsnode);
                        }
                        pnode = TL_Node.Find(item => item.Name == AxisName);
                    }
                    else
                        pnode = Tree_Node;
                    // The search covers direct children only, so one group node is created per
                    // element name under each parent node, and later elements with that name reuse
                    // it.
                    if (pnode.Nodes.Find(ele.Name, false).Length == 0)
                    {
                        TreeNode n = new TreeNode(ele.Name);
                        n.Name = ele.Name;
                        n.ImageKey = ele.Name;
                        pnode.Nodes.Add(n);
                    }
                    pnode = pnode.Nodes.Find(ele.Name, false)[0];
                    pnode.Nodes.Add(ele.Tree_Node);
                    Visiblity = true;
                }

                // After the descending sort, each axis node is inserted at index 0, which reverses
                // the order again. Tags 2, 1, 0 end up as Axis-1, Axis-2, Axis-3 ahead of the
                // other category nodes.
                TL_Node.Sort(CompareByTagId);
                foreach (TreeNode CR in TL_Node)
                    Tree_Node.Nodes.Insert(0, CR);             
            }
            /// reset the value of superviesion elements
            public void Reload()
            {
                // Reloads every element from the current Device.Cfg.
                foreach (Element ele in Elements)
                    ele.Reload(Device.Cfg);
            }
            public void RefreshUsedParameters()
            {
                bool IsSelectedBefor = false;//without AchsBG element
                foreach (Element E in Elements)                 
                    IsSelectedBefor = E.IsPMTActive;  
            }
        }
        public partial class AchsBGCategory : IDisposable
        {
            #region Variables & Properties
            /// <summary>
            /// Holds the axis-group elements of one category. Unlike SupervisionCategory, its
            /// XML_FieldsWithID is a list of nodes, and each node is built against the category
            /// node itself.
            /// </summary>
            public TreeNode Tree_Node;
            public XmlNode XML_Category;
            public List<XmlNode> XML_FieldsWithID = new List<XmlNode>();
            public List<Element> AchsBGs = new List<Element>();
            public bool Visiblity = false;

            #endregion
            private DataClass ParentClass = null;
            public AchsBGCategory(DataClass P)
            {
                ParentClass = P;
            }

            public void Dispose()
            {
                foreach (Element ele in AchsBGs)
                    ele.Dispose();
                GC.SuppressFinalize(this);
            }
            /// laod the AchsBG category info from the xml
            public void LoadCategoryInfo()
            {
                // Each node becomes a top-level element with the category name as master category,
                // so an ACHSBG category keeps its elements even when their general flags fail. An
                // element is added to AchsBGs and the tree only if it has children and stays
                // Active after the recount below.
                Tree_Node = new TreeNode(XML_Category.Name);
                Tree_Node.Name = XML_Category.Name;
                Tree_Node.ImageKey = XML_Category.Name;
                foreach (XmlNode child in XML_FieldsWithID)
                {
                    Element ele = new Element(XML_Category, child, null,  Device.Cfg, ParentClass, XML_Category.Name);

                    if (ele != null && ele.Childs.Count != 0)
                    {
                        // Axis children that have no children of their own are marked inactive.
                        // The group is then active only when at least one child is still active;
                        // all earlier Active values are discarded.
                        foreach (Element NAchs in ele.Childs)
                            if (NAchs.Name.ToUpper().Equals("Axis".ToUpper()) && NAchs.Childs.Count == 0)
                                NAchs.Active = false;
                        ele.Active = false;
                        foreach (Element NAchs in ele.Childs)
                            if (NAchs.Active)
                                ele.Active = true;
                    }

                    if (ele != null && ele.Childs.Count != 0)
                    if (ele.Active)
                    {
                        AchsBGs.Add(ele);
                        Tree_Node.Nodes.Add(ele.Tree_Node);
                    }
                }
       
                // The category becomes visible when there are groups and the form is Export or
                // SafePMT, or in any form when one kept group is PMT-active.
                if (AchsBGs.Count > 0 && (Config.FormCase == Config.ShowingCase.Export || Config.FormCase == Config.ShowingCase.SafePMT))
                    Visiblity = true;
                foreach (Element Examine in AchsBGs)
                    if (Examine.IsPMTActive)
                        Visiblity = true;
            }
            /// <summary>
            /// Counts children named Axis (case-insensitive) across every kept group, whether those
            /// axes are active or not. For example, two groups with two axis children each give 4.
            /// </summary>
            public int AxisCount
            {
                get
                {
                    int val = 0;
                    foreach (Element ele in AchsBGs)
                        foreach (Element Axis in ele.Childs)
                            if (Axis.Name.ToUpper().Equals("Axis".ToUpper()))
                                val++;
                    return val;

                }
            }
        }
    }
}
