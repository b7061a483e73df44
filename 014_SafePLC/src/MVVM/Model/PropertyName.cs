/*
 * Two types share this file. PropertyName is a value-less property whose Id, display name and
 * export name are all the key "IDS_Name"; any two instances compare equal, and it stays visible
 * and enabled. PMTExportParameter holds named offset-table entries read from one XML element.
 * Parse turns each attribute into an integer function, or into the normalization string function.
 * Evaluate fills those functions' inputs for a logical element and stores the integer results,
 * which the ushort getters then read; they report 0 until Evaluate has stored the key.
 */
using System;
using System.Collections.Generic;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.Core.Interfaces;
using SafePmt.Export.Model.Interfaces;
using SafePmt.Model;
using SafePmt.Model.Interfaces;

namespace SafePLC.MVVM.Model
{
    sealed class PropertyName : ITreeViewBaseProperty, ICopyPastable, IPmtExportableProperty
    {
        private string _id;
        public string Id
        {
            get { return _id; }
        }

        public string DisplayName
        {
            get { return "IDS_Name"; }
        }

        public PropertyGridCategory PropertyGridCategory { get; set; }
        public IIdentifiable Owner { get; set; }
        public bool IsDummy { get; set; }
        public bool IsReadOnly { get; set; }
        public DynamicPropertyDescriptor PropertyDescriptor { get; set; }
        public bool IsExportable => false;
        public bool IsSelectedForExport { get; set; }
        public string Description { get; set; }
        public PmtOffsetTable PMTOffsetTable { get; set; }
        public PmtExportableProperty ExportDto => new PmtExportableProperty(this);

        public string CategoryName =>
            PropertyGridCategory != null ? PropertyGridCategory.DisplayName : string.Empty;

        public string UserName { get; set; }
        public string ExportableName
        {
            get { return DisplayName; }
            set { throw new NotImplementedException(); }
        }

        public string ExportDescription { get; set; }

        public PropertyName(IIdentifiable owner, PropertyGridCategory category)
        {
            // The Id is a constant rather than a GUID. IsEqual is therefore true between any two
            // PropertyName instances, and GetEmpty returns an equal copy.
            _id = "IDS_Name";
            PropertyGridCategory = category;
            Owner = owner;
            ExportDescription = "Name property";
        }
        
        public bool IsEqual(ITreeViewBaseProperty treeViewBaseProperty)
        {
            return treeViewBaseProperty.Id == Id;
        }

        public void ResetValue()
        {
        }

        public ITreeViewBaseProperty GetEmpty()
        {
            return new PropertyName(Owner , PropertyGridCategory);
        }

        public void OnPaste(object pasted)
        {
        }

        public object OnCopy()
        {
            return null;
        }

        public bool Visible()
        {
            return true;
        }

        public bool Enable()
        {
            return true;
        }
    }
    /// <summary>
    /// Offset-table data for one export parameter. _offsetTableRaw keeps every attribute's text by
    /// name, _offsetTableFunction the parsed integer functions, and _offsetTableValue their last
    /// evaluated results. The string fields are the attribute names the getters look up.
    /// </summary>
    class PMTExportParameter : BaseFunction, IPmtOffsetTable
    {
        public string Name { get; set; }
        private string _TOCIndex = "PMTIndex";
        private string _index = "Index";
        private string _classId = "ClassId";
        private string _offset = "Offset";
        private string _encoding = "Encoding";
        private string _normalization = "Normalization";
        private Dictionary<string, string> _offsetTableRaw = new Dictionary<string, string>();
        private Dictionary<string, ushort> _offsetTableValue = new Dictionary<string, ushort>();
        private Dictionary<string, IntFunction> _offsetTableFunction = new Dictionary<string, IntFunction>();
        private StringFunction _normFunction = new StringFunction();

        public ushort TOCIndex
        {
            get
            {
                // TryGetValue leaves val at 0 when the key is missing. A parameter without a
                // PMTIndex attribute, or one not yet evaluated, reports 0, and the getters below
                // behave the same.
                ushort val;
                _offsetTableValue.TryGetValue(_TOCIndex, out val);
                return val;
            }
            set { }
        }

        public ushort EntryClassID
        {
            get
            {
                ushort val;
                _offsetTableValue.TryGetValue(_classId, out val);
                return val;
            }
            set { }
        }
            

        public ushort EntryIndex
        {
            get
            {
                ushort val;
                _offsetTableValue.TryGetValue(_index, out val);
                return val;
            }
            set { }
        }
        

        public ushort ByteOffset
        {
            get
            {
                ushort val;
                _offsetTableValue.TryGetValue(_offset, out val);
                return val;
            }
            set { }
        }

        public ushort Encoding
        {
            get
            {
                ushort val;
                _offsetTableValue.TryGetValue(_encoding, out val);
                return val;
            }
            set { }
        }
        public string Normalization
        {
            get
            {
                // The error text is discarded, so a failed normalization evaluation is not visible
                // through this getter.
                var error = "";
                return _normFunction.GetStringValue(ref error);
            }
            set { }
        }

        /// <summary>
        /// Must run before the getters report evaluated numbers. The normalization function only
        /// gets its inputs filled. Each integer function is bound to its raw attribute text and
        /// logicalElementVM, evaluated, narrowed to ushort and stored under the attribute name. All
        /// functions share one error string.
        /// </summary>
        public void Evaluate(MVVM.ViewModel.Document.Base.LogicalElementVM logicalElementVM, ref string error)
        {
            MVVM.ViewModel.Document.PropertyToEvaluate evaluable;
            // Looks for an attribute named exactly "Normalization".
            if (_offsetTableRaw.ContainsKey(_normalization))
            {
                evaluable = new MVVM.ViewModel.Document.PropertyToEvaluate(logicalElementVM, _offsetTableRaw[_normalization]);
                MVVM.ViewModel.Document.PropertyEvaluator.Current.FillInputsOfPropertyFunction(evaluable, _normFunction);
            }

            foreach(var funct in _offsetTableFunction)
            {
                evaluable = new MVVM.ViewModel.Document.PropertyToEvaluate(logicalElementVM, _offsetTableRaw[funct.Key]);
                MVVM.ViewModel.Document.PropertyEvaluator.Current.FillInputsOfPropertyFunction(evaluable, funct.Value);

                var value = (ushort)funct.Value.GetIntValue(ref error);
                // Inserts on the first evaluation and overwrites on later ones, so evaluating
                // against another element replaces the stored values.
                if (!_offsetTableValue.ContainsKey(funct.Key))
                {
                    _offsetTableValue.Add(funct.Key, value);
                }
                else
                {
                    _offsetTableValue[funct.Key] = value;
                }
            }

            return;
        }

        /// <summary>
        /// Returns null; numeric results are read through GetValue(string) and the typed getters.
        /// </summary>
        public override object GetValue(ref string error)
        {
            return null;
        }

        /// <summary>
        /// Looks up any evaluated attribute by name: GetValue("Offset") equals ByteOffset. Unknown
        /// or unevaluated names give 0.
        /// </summary>
        public ushort GetValue(string name)
        {
            ushort val;
            _offsetTableValue.TryGetValue(name, out val);
            return val;
        }

        /// <summary>
        /// Builds a parameter from one element: the element text becomes Name and each attribute
        /// becomes an entry. Returns null when the element text is empty, before any attribute is
        /// read. Parse errors go into error, and the parameter is still returned.
        /// </summary>
        public static PMTExportParameter Parse(System.Xml.Linq.XElement parentNode, ref string error)
        {
            var param = new PMTExportParameter();
            param.NodeLocationInfo = SafePLC.Core.Xml.XElementExtension.GetLocationInfo(parentNode);
            if (string.IsNullOrEmpty(parentNode.Value))
            {
                return null;
            }

            param.Name = parentNode.Value;
            foreach (System.Xml.Linq.XAttribute attr in parentNode.Attributes())
            {
                var name = attr.Name.LocalName;
                param._offsetTableRaw.Add(name, attr.Value);
                // This is a substring match, so any attribute name containing "Normalization"
                // replaces _normFunction, and the last such attribute wins. Every other attribute
                // becomes an integer function under its own name. Evaluate later finds that
                // attribute's raw text under the same key.
                if(!name.Contains(param._normalization))
                {
                    param._offsetTableFunction.Add(name, IntFunction.Parse(attr.Value, ref error));
                }
                else
                {
                    param._normFunction = StringFunction.Parse(attr.Value, ref error);
                }
            }

            return param;
        }
    }
}
