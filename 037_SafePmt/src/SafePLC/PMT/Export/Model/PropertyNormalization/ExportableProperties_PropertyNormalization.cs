/*
 * Holds normalization data as XML-serializable lists of variables and definitions. Each variable
 * pairs a name with a formula. Each definition locates a value by ToC header, struct index, class
 * ID, byte offset and bit length. The class ID is stored only as a hex string attribute and is
 * exposed as a ushort through a converting property. Each type has a constructor that sets every
 * field and a public parameterless one for XmlSerializer.
 */
using SafePLC.PMT.Export.Model.HightLevel.PropertyNormalization;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SafePLC.PMT.Export.Model.PropertyNormalization
{
    /// <summary>
    /// Данные — Содержит данные для Нормализации Свойств
    /// </summary>
    public class ExportablePropertiesNormalizationData : IExportablePropertiesNormalizationData
    {
        /// <summary>
        /// Items are written as Variable elements, the XmlType name of NormalizationVariable.
        /// </summary>
        [XmlArray("Variables", Namespace = "")]
        public List<NormalizationVariable> Variables { get; set; }
        /// <summary>
        /// Items are written as Definition elements, the XmlType name of NormalizationDefinition.
        /// </summary>
        [XmlArray("Definitions", Namespace = "")]
        public List<NormalizationDefinition> Definitions { get; set; }

        /// <summary>
        /// Keeps the caller's list references, so later changes to those lists show up here.
        /// </summary>
        public ExportablePropertiesNormalizationData(List<NormalizationVariable> variables, List<NormalizationDefinition> definitions)
        {
            Variables = variables;
            Definitions = definitions;
        }

        /// <summary>
        /// Leaves both lists null; XmlSerializer needs this public parameterless constructor to
        /// deserialize.
        /// </summary>
        public ExportablePropertiesNormalizationData()
        {
        }
    }

    /// <summary>
    /// Определение, Содержит определения значений переменных
    /// </summary>
    [XmlType(TypeName = "Definition")]
    public class NormalizationDefinition : INormalizationDefinition
    {
        /// <summary>
        /// Sole storage for the class ID; ClassID converts to and from it.
        /// </summary>
        private string _classIdHex;

        /// <summary>
        /// Название определения
        /// </summary>
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Индекс таблицы TOC
        /// </summary>
        [XmlAttribute(AttributeName = "ToCHeader")]
        public int ToCHeader { get; set; }
        /// <summary>
        /// Индекс структуры
        /// </summary>
        [XmlAttribute(AttributeName = "StructIndex")]
        public int StructIndex { get; set; }
        /// <summary>
        /// Идентификатор класса
        /// </summary>
        [XmlIgnore]
        public ushort ClassID
        {
            get
            {
                var classId = 0;
                // Null or empty text yields 0. Base-16 Convert.ToUInt16 accepts the 0x prefix the
                // setter writes, and throws on non-hex text or values above 0xFFFF.
                if (!string.IsNullOrEmpty(ClassIdHex))
                    classId = System.Convert.ToUInt16(ClassIdHex, 16);

                return (ushort)classId;
            }
            set
            {
                // Always four upper-case hex digits after 0x, e.g. 26 becomes 0x001A, which the
                // getter parses back to 26.
                ClassIdHex = $"0x{value:X4}";
            }
        }
        /// <summary>
        /// Смещение
        /// </summary>
        [XmlAttribute(AttributeName = "Offset")]
        public int Offset { get; set; }
        /// <summary>
        /// Длина чтения
        /// </summary>
        [XmlAttribute(AttributeName = "BitLength")]
        public int BitLength { get; set; }

        /// <summary>
        /// Шестнадцатеричный идентификатор GUID класса DynamicClass
        /// </summary>
        [XmlAttribute(AttributeName = "ClassID")]
        public string ClassIdHex { get => _classIdHex; set => _classIdHex = value; }

        public NormalizationDefinition(string name, int toCHeader, int structIndex, ushort classID, int offset, int bitLength)
        {
            Name = name;
            ToCHeader = toCHeader;
            StructIndex = structIndex;
            // Goes through the ClassID setter, so ClassIdHex is filled and serialized.
            ClassID = classID;
            Offset = offset;
            BitLength = bitLength;
        }

        /// <summary>
        /// Required by XmlSerializer; ClassIdHex stays null, so ClassID reads as 0 until set.
        /// </summary>
        public NormalizationDefinition()
        {
        }
    }

    /// <summary>
    /// Переменная — Содержит информацию о переменных, используемых для нормализации свойств
    /// </summary>
    [XmlType(TypeName = "Variable")]
    public class NormalizationVariable : INormalizationVariable
    {
        /// <summary>
        /// Название переменной
        /// </summary>
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Формула — формула для расчета значения переменной
        /// </summary>
        [XmlAttribute(AttributeName = "Formula")]
        public string Formula { get; set; }
        public NormalizationVariable(string name, string formula)
        {
            Name = name;
            Formula = formula;
        }

        /// <summary>
        /// Required by XmlSerializer to create instances when reading.
        /// </summary>
        public NormalizationVariable()
        {
        }
    }
}
