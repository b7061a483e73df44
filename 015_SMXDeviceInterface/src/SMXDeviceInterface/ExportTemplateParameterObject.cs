/*
 * Declares two field-only data holders with no behaviour: one gathers a parameter's XML nodes,
 * display texts, optional limits, dependencies and enumeration values; the other holds four
 * integers per dependency. All fields are internal, so only this assembly can set them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SMXDeviceInterface
{
    public class ExportTemplateParameterObject
    {
        internal string parameterName;
        internal XmlNode node;
        internal string DispText;
        internal string DispText_EN;
        internal string DispText_DE;
        internal XmlNode Formula;
        internal XmlNode Normalization;
        internal XmlNode Denormalization;
        /// <summary>
        /// Nullable, so an absent limit stays distinct from zero.
        /// </summary>
        internal double? Minimum;
        internal double? Maximum;
        internal XmlNode MinimumNode;
        internal XmlNode MaximumNode;
        internal XmlNode Unit;
        internal string Descr;
        internal List<ExportDependency> Dependencies;
        internal Dictionary<int, string> EnumTypeValues;
        internal string EnumTypeValue;
    }

    public class ExportDependency
    {
        internal int Offset;
        internal int Len;
        internal int Index;
        internal int Classid;
    }
}
