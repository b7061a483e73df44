/*
 * Models normalization data for XML as a list of variables and a list of definitions. Each
 * variable pairs a name with a formula. Each definition locates a raw value by ToC header, struct
 * index, class ID, byte offset and bit length. The class ID is kept only as a hex string attribute
 * and is read or written as a ushort through a converting property. Every type pairs a full
 * constructor with the public parameterless one XmlSerializer needs.
 */
using SafePmt.Model.Normalization.Interfaces;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SafePmt.Model.Normalization
{
    /// <summary>
    /// Данные — Содержит данные для Нормализации Свойств
    /// </summary>
    [XmlType(TypeName = "Normalization")]
    public class NormalizationData : INormalizationData
    {
        /// <summary>
        /// Written as a Variables element holding one Variable element per item.
        /// </summary>
        [XmlArray("Variables", Namespace = "")]
        public List<NormalizationVariable> Variables { get; set; }
        /// <summary>
        /// Written as a Definitions element holding one Definition element per item.
        /// </summary>
        [XmlArray("Definitions", Namespace = "")]
        public List<NormalizationDefinition> Definitions { get; set; }

        /// <summary>
        /// Keeps the caller's list references without copying them.
        /// </summary>
        public NormalizationData(List<NormalizationVariable> variables, List<NormalizationDefinition> definitions)
        {
            Variables = variables;
            Definitions = definitions;
        }

        /// <summary>
        /// Both lists stay null; XmlSerializer needs this constructor.
        /// </summary>
        public NormalizationData()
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
        public ushort StructIndex { get; set; }
        /// <summary>
        /// Идентификатор класса
        /// </summary>
        [XmlIgnore]
        public ushort ClassID 
        {
            get 
            {
                var classId = 0;
                // Example: 0x00FF parses to 255. Null or empty text gives 0, and text that is not
                // hex or is above 0xFFFF makes Convert.ToUInt16 throw.
                if (!string.IsNullOrEmpty(ClassIdHex))
                    classId = System.Convert.ToUInt16(ClassIdHex, 16);

                return (ushort)classId;
            }
            set
            {
                // Pads to four digits so every ushort fits, e.g. 255 is stored as 0x00FF.
                ClassIdHex = $"0x{value:X4}";
            }
        }
        /// <summary>
        /// Смещение
        /// </summary>
        [XmlAttribute(AttributeName = "Offset")]
        public ushort Offset { get; set; }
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

        public NormalizationDefinition(string name, int toCHeader, ushort structIndex, ushort classID, ushort offset, int bitLength)
        {
            Name = name;
            ToCHeader = toCHeader;
            StructIndex = structIndex;
            // Set through the property so ClassIdHex holds the formatted text the serializer
            // writes.
            ClassID = classID;
            Offset = offset;
            BitLength = bitLength;
        }

        /// <summary>
        /// For XmlSerializer; ClassID reads 0 until ClassIdHex is set.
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
        /// Needed by XmlSerializer to create instances when reading.
        /// </summary>
        public NormalizationVariable()
        {
        }
    }
}
