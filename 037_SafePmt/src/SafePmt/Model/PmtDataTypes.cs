using SafePmt.Export.Model.Interfaces;
using SafePmt.Model.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SafePmt.Model
{
    /// <summary>
    /// Базовое свойство — содержит ссылку на свойство в библиотеке, описание данных свойства и возможное пользовательское значение
    /// </summary>
    public class PmtExportableProperty : IPmtExportableProperty
    {
        #region Константны
        /// <summary>
        /// These strings match the ElementName values used for OriginalValue and CustomValue
        /// elements in the subclasses. Keep them the same.
        /// </summary>
        public const string OriginalValueName = "OriginalValue";
        public const string CustomValueName = "Value";
        #endregion

        #region Свойства
        /// <summary>
        /// Id — идентификатор свойства из Библиотеки PLC
        /// </summary>
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        /// <summary>
        /// Категория — имя категории, к которой относится свойство. Здесь может быть пустое значение
        /// </summary>
        [XmlAttribute(AttributeName = "Category")]
        public string CategoryName { get; set; }

        /// <summary>
        /// Имя — имя свойства, определенное пользователем для конкретного экземпляра
        /// </summary>
        [XmlElement(ElementName = "UserName")]
        public string UserName { get; set; }

        /// <summary>
        /// XmlSerializer looks up ShouldSerialize plus the property name. If this returns false,
        /// the UserName element is left out when null or empty.
        /// </summary>
        public bool ShouldSerializeUserName()
        {
            return !string.IsNullOrEmpty(UserName);
        }

        /// <summary>
        /// Описание — свойство, определенное пользователем для конкретного экземпляра
        /// </summary>
        [XmlElement(ElementName = "Description")]
        public string ExportDescription { get; set; }
        /// <summary>
        /// The name must be ShouldSerialize plus the member name for XmlSerializer to use it.
        /// </summary>
        public bool ShouldSerializeDescription()
        {
            return !string.IsNullOrEmpty(ExportDescription);
        }

        /// <summary>
        /// Обозначение — свойство для совместимости, блок свойств ExportProperties, уточняющее программу для объекта
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string ExportableName { get; set; }

        /// <summary>
        /// таблица смещений для доступа по сокетам
        /// </summary>
        public PmtOffsetTable PMTOffsetTable { get; set; }
        /// <summary>
        /// Активность — флаг того, используется ли свойство в объекте или нет
        /// </summary>
        [XmlIgnore]
        public bool IsActived { get; set; }


        /// <summary>
        /// Возвращает пользовательское значение свойства, если имеется
        /// </summary>
        /// <returns>Значение свойства или null, если значения нет, или возникли ошибки при его получении</returns>
        public virtual object TryGetCustomValue()
        {
            // The base type holds no value, so it always reports "none".
            return null;
        }


        /// <summary>
        /// Задает пользовательское значение свойства
        /// </summary>
        /// <param name="newCustomValue">Новое пользовательское значение</param>
        /// <returns>Успех операции</returns>
        public virtual bool TrySetCustomValue(object newCustomValue)
        {
            // The base type always refuses to store a value.
            return false;
        }


        /// <summary>
        /// Указывает, имеется ли у свойства пользовательское значение (может ли объект вернуть значение через метод <see cref="TryGetCustomValue"/>)
        /// </summary>
        [XmlElement(ElementName = "IsCustomValueProvided")]
        public bool? IsCustomValueProvided { get; set; }
        /// <summary>
        /// Логика - отсутствует
        /// <para>Этот подход же применялся в старых десериализаторах и скорее всего тут также работает</para>
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeIsCustomValueProvided()
        {
            // Writes the element only when it holds true or false. Null leaves the element out
            // entirely.
            return IsCustomValueProvided.HasValue;
        }
        #endregion

        #region Конструкторы

        /// <summary>
        /// Copies shared fields only. The offset table is shared by reference, not cloned, and a
        /// null source throws NullReferenceException.
        /// </summary>
        public PmtExportableProperty(IPmtExportableProperty source)
        {
            Id = source.Id;
            UserName = source.UserName;
            ExportDescription = source.ExportDescription;
            CategoryName = source.CategoryName;
            ExportableName = source.ExportableName;
            // The same PmtOffsetTable instance is now reachable from both objects.
            PMTOffsetTable = source.PMTOffsetTable;
        }

        //не удалять - нужен для сериализации
        public PmtExportableProperty() { }

        #endregion
    }

    /// <summary>
    /// Числовое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для числового свойства
    /// </summary>
    public class PmtExportablePropertyNumeric<T> : PmtExportableProperty, IExportablePropertyNumeric<T>
    {
        #region Свойства

        /// <summary>
        /// Еденица измерения — имя еденицы измерения, связанной со свойством
        /// </summary>
        [XmlElement(ElementName = "Unit")]
        public string Unit { get; set; }
        /// <summary>
        /// The Unit element is left out when it is null or empty.
        /// </summary>
        public bool ShouldSerializeUnit()
        {
            return !string.IsNullOrEmpty(Unit);
        }

        /// <summary>
        /// Минимальное пользовательское значение (тег отсутствует, если значения не существует)
        /// </summary>
        [XmlElement(ElementName = "UserMinValue")]
        public T UserMinValue { get; set; }
        /// <summary>
        /// For nullable T, a missing limit leaves the element out. For a non-nullable T this is
        /// always true.
        /// </summary>
        public bool ShouldSerializeUserMinValue()
        {
            return UserMinValue != null;
        }

        /// <summary>
        /// Максимальное пользовательское значение (тег отсутствует, если значения не существует)
        /// </summary>
        [XmlElement(ElementName = "UserMaxValue")]
        public T UserMaxValue { get; set; }
        /// <summary>
        /// Same rule as UserMinValue: the element is left out only when the value is null.
        /// </summary>
        public bool ShouldSerializeUserMaxValue()
        {
            return UserMaxValue != null;
        }

        /// <summary>
        /// Оригинальное значение из PLC
        /// </summary>
        [XmlElement(ElementName = "OriginalValue")]
        public T OriginalValue { get; set; }

        /// <summary>
        /// Текущее значение пользователя (тег свойства отсутствует, если значения не существует)
        /// </summary>
        [XmlElement(ElementName = "Value")]
        public T CustomValue { get; set; }

        /// <summary>
        /// Never written to XML. It is used only as the fallback limit in the copying constructor.
        /// </summary>
        public T MinimumCache { get; set; }
        /// <summary>
        /// Логика — отсутсвует
        /// <para>Этот подход же применялся в старых десериализаторах и скорее всего тут также работает</para>
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeMinimumCache()
        {
            // Always false, so the cache value never reaches the file.
            return false;
        }
        public T MaximumCache { get; set; }
        /// <summary>
        /// Логика — отсутсвует
        /// <para>Этот подход же применялся в старых десериализаторах и скорее всего тут также работает</para>
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeMaximumCache()
        {
            // Always false, so the cache value never reaches the file.
            return false;
        }

        #endregion

        #region Конструкторы

        public PmtExportablePropertyNumeric(IPmtExportableProperty source)
            : base(source)
        {
            // If the source is not numeric of the same T, for example int? against double?, only
            // the base fields are copied.
            if (!(source is IExportablePropertyNumeric<T> numericSource))
                return;

            Unit = numericSource.Unit;
            // Exports the user limit when there is one, and the cached minimum otherwise. For
            // example, null with a cache of 0 exports 0.
            UserMinValue = numericSource.UserMinValue == null ? numericSource.MinimumCache : numericSource.UserMinValue;
            // Same fallback for the upper limit, using MaximumCache.
            UserMaxValue = numericSource.UserMaxValue == null ? numericSource.MaximumCache : numericSource.UserMaxValue;
            OriginalValue = numericSource.OriginalValue;
            CustomValue = numericSource.CustomValue;
            // Null becomes false, so the exported flag is always true or false and the element is
            // always written.
            IsCustomValueProvided = numericSource.IsCustomValueProvided == true;
        }

        //не удалять - нужен для сериализации
        public PmtExportablePropertyNumeric() { }

        #endregion

        #region Методы

        /// <summary>
        /// Can return null for a nullable T even when IsCustomValueProvided is true.
        /// </summary>
        public override object TryGetCustomValue()
        {
            return CustomValue;
        }

        public override bool TrySetCustomValue(object newCustomValue)
        {
            // Null counts as an explicit value: the flag is set and the value is cleared to
            // default(T), which is null for nullable T.
            if (newCustomValue == null)
            {
                IsCustomValueProvided = true;
                CustomValue = default(T);
                return true;
            }

            // Needs an exact type match after boxing. An int passed to a double? property is
            // rejected and nothing changes.
            if (!(newCustomValue is T newValue))
            {
                return false;
            }

            // The flag is set only after the type check passes, so a failed call leaves the state
            // unchanged.
            IsCustomValueProvided = true;
            CustomValue = newValue;
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Логическое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для логического свойства
    /// </summary>
    public class PmtExportablePropertyBoolean : PmtExportableProperty, IPmtExportablePropertyBoolean
    {
        #region Свойства

        /// <summary>
        /// The original value is written as the OriginalValue element, matching OriginalValueName.
        /// </summary>
        [XmlElement(ElementName = "OriginalValue")]
        public bool ValueBool { get; set; }

        /// <summary>
        /// Written as Value only when a custom value has been provided.
        /// </summary>
        [XmlElement(ElementName = "Value")]
        public bool CustomValue { get; set; }

        public bool ShouldSerializeCustomValue()
        {
            // Null or false leaves out Value, so false as "not provided" is never confused with a
            // user's false.
            return IsCustomValueProvided == true;
        }
        #endregion

        #region Конструкторы

        public PmtExportablePropertyBoolean(IPmtExportableProperty source)
            : base(source)
        {
            // A source of a different kind keeps only the base fields and the default false
            // values.
            if (!(source is IPmtExportablePropertyBoolean boolSource))
                return;

            ValueBool = boolSource.ValueBool;
            CustomValue = boolSource.CustomValue;
            // Null becomes false.
            IsCustomValueProvided = boolSource.IsCustomValueProvided == true;
        }

        //не удалять - нужен для сериализации
        public PmtExportablePropertyBoolean() { }

        #endregion

        #region Методы

        public override object TryGetCustomValue()
        {
            // Always returns a boxed bool, never null, even when no custom value was provided.
            return CustomValue;
        }

        public override bool TrySetCustomValue(object newCustomValue)
        {
            // Anything that is not a bool, null included, becomes a null bool? and is rejected.
            bool? newValue = newCustomValue as bool?;

            if (!newValue.HasValue)
            {
                return false;
            }

            // The value is set before the flag. Both change only when the input is a bool.
            CustomValue = newValue.Value;
            IsCustomValueProvided = true;
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Перечислимое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для перечислимого свойства
    /// </summary>
    public class PmtExportablePropertyEnum : PmtExportableProperty, IPmtExportablePropertyEnum
    {
        #region Свойства

        /// <summary>
        /// Original value in stored form, written as OriginalValue.
        /// </summary>
        [XmlElement(ElementName = "OriginalValue")]
        public string ValueEnum { get; set; }

        [XmlElement(ElementName = "Value")]
        public string CustomValue { get; set; }

        /// <summary>
        /// Value is written only when the flag is true.
        /// </summary>
        public bool ShouldSerializeCustomValue()
        {
            return IsCustomValueProvided == true;
        }

        /// <summary>
        /// With no XmlArray, the list is wrapped in a "Values" element and each item is also named
        /// "Values".
        /// </summary>
        [XmlArrayItem("Values")]
        public List<string> Values { get; set; }

        /// <summary>
        /// Wrapper and items are both named "DisplayValues".
        /// </summary>
        [XmlArrayItem("DisplayValues")]
        public List<string> DisplayValues { get; set; }

        #endregion

        #region Конструкторы

        public PmtExportablePropertyEnum(IPmtExportableProperty source)
            : base(source)
        {
            if (!(source is IPmtExportablePropertyEnum enumSource))
                return;

            ValueEnum = enumSource.ValueEnum;
            // The lists are shared with the source, not copied.
            Values = enumSource.Values;
            DisplayValues = enumSource.DisplayValues;
            CustomValue = enumSource.CustomValue;
            IsCustomValueProvided = enumSource.IsCustomValueProvided == true;
        }

        //не удалять - нужен для сериализации
        public PmtExportablePropertyEnum() { }

        #endregion

        #region Методы

        public override object TryGetCustomValue()
        {
            return CustomValue;
        }

        /// <summary>
        /// Any string is accepted, including one not in Values. Null and non-string input are
        /// rejected.
        /// </summary>
        public override bool TrySetCustomValue(object newCustomValue)
        {
            if (!(newCustomValue is string newValue))
            {
                return false;
            }

            CustomValue = newValue;
            IsCustomValueProvided = true;
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Строковое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для строкового свойства
    /// </summary>
    public class PmtExportablePropertyString : PmtExportableProperty, IPmtExportablePropertyString
    {
        #region Свойства

        [XmlElement(ElementName = "OriginalValue")]
        public string ValueString { get; set; }

        public PmtExportablePropertyString(IPmtExportableProperty source)
            : base(source)
        {
            // A source of a different kind keeps only the base fields.
            if (!(source is IPmtExportablePropertyString stringSource))
                return;

            ValueString = stringSource.ValueString;
            CustomValue = stringSource.CustomValue;
            // Null becomes false.
            IsCustomValueProvided = stringSource.IsCustomValueProvided == true;
        }

        [XmlElement(ElementName = "Value")]
        public string CustomValue { get; set; }

        /// <summary>
        /// Value is written only when a custom value was provided.
        /// </summary>
        public bool ShouldSerializeCustomValue()
        {
            return IsCustomValueProvided == true;
        }

        #endregion

        #region Конструкторы

        //не удалять - нужен для сериализации
        public PmtExportablePropertyString() { }

        #endregion

        #region Методы

        public override object TryGetCustomValue()
        {
            return CustomValue;
        }

        /// <summary>
        /// Null and non-string input are rejected and nothing changes.
        /// </summary>
        public override bool TrySetCustomValue(object newCustomValue)
        {
            if (!(newCustomValue is string newValue))
            {
                return false;
            }

            CustomValue = newValue;
            IsCustomValueProvided = true;
            return true;
        }

        #endregion
    }



    /// <summary>
    /// Лист — содержит информацию о логических объектах на листе и исходящем соединителе
    /// </summary>
    public class PmtExportableSheet
    {
        /// <summary>
        /// Имя листа
        /// </summary>
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Идентификатор исходящей ноды, определенный в проекте
        /// </summary>
        [XmlAttribute(AttributeName = "NodeId")]
        public string NodeId { get; set; }
        /// <summary>
        /// Список логических объектов
        /// </summary>
        [XmlElement("LogicalElement", typeof(PmtExportableLogicalElement), Namespace = "")]
        public List<PmtExportableLogicalElement> LogicalElements { get; set; }

        #region Конструкторы

        /// <summary>
        /// Keeps the caller's list. Passing null means no LogicalElement children are written.
        /// </summary>
        public PmtExportableSheet(string nodeId, string name, List<PmtExportableLogicalElement> pmtExportableLogicalElements)
        {
            NodeId = nodeId;
            Name = name;
            LogicalElements = pmtExportableLogicalElements;
        }

        //не удалять - нужен для сериализации
        public PmtExportableSheet()
        {
            // Starts with an empty list, so a sheet built for XmlSerializer never has null
            // elements.
            LogicalElements = new List<PmtExportableLogicalElement>();
        }
        #endregion

    }

    /// <summary>
    /// Данные — Содержит данные, необходимые для создания файла .pmt для последующей выгрузки в CPT
    /// </summary>
    [XmlRoot(Namespace = "", ElementName = "DataScheme")]
    public class PmtData : IPmtData
    {
        /// <summary>
        /// No wrapper: each sheet is written as a "Sheet" element directly under DataScheme.
        /// </summary>
        [XmlElement("Sheet", typeof(PmtExportableSheet), Namespace = "")]
        public List<PmtExportableSheet> ExportableSheets { get; set; }

        /// <summary>
        /// Keeps the caller's list. Null makes ExportableProperties throw.
        /// </summary>
        public PmtData(List<PmtExportableSheet> exportableSheets)
        {
            ExportableSheets = exportableSheets;
        }

        /// <summary>
        /// Computed, so it must not take part in XML. The ShouldSerialize method below also turns
        /// it off.
        /// </summary>
        [XmlIgnore]
        public List<PmtExportableProperty> ExportableProperties
        {
            get
            {
                var list = new List<PmtExportableProperty>();
                // Only the first sheet is used, and any later sheets are ignored. A null
                // ExportableSheets throws ArgumentNullException here.
                if (ExportableSheets.Any())
                {
                    var sheet = ExportableSheets.First();
                    // Skips elements whose LibraryId equals the sheet NodeId. A sheet with null
                    // LogicalElements throws.
                    foreach (var le in sheet.LogicalElements.Where(le => le.LibraryId != sheet.NodeId))
                    {
                        // An element with a null property list throws ArgumentNullException.
                        list.AddRange(le.ExportableProperties);
                    }
                }
                // Returns a new list each time, so adding to it changes nothing in the data.
                return list;
            }
        }

        public bool ShouldSerializeExportableProperties()
        {
            return false;
        }

        #region Конструкторы

        //не удалять - нужен для сериализации
        public PmtData()
        {
            // Starts with an empty sheet list, so ExportableProperties is safe to read after
            // deserializing.
            ExportableSheets = new List<PmtExportableSheet>();
        }

        #endregion



    }

    /// <summary>
    /// Смещения аргументов структуры DynamicClass
    /// Экспортируется в Pmt
    /// </summary>
    public class PmtOffsetTable : IPmtOffsetTable
    {
        /// <summary>
        /// Имя - для простоты восприятия файла. На целевые функции экспорта не влияет
        /// </summary>
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Индекс в таблице контента TOC
        /// </summary>
        [XmlElement(ElementName = "TOCIndex")]
        public ushort TOCIndex { get; set; }

        /// <summary>
        /// идентификатор класса структуры
        /// </summary>
        [XmlElement(ElementName = "EntryClassID")]
        public ushort EntryClassID { get; set; }

        /// <summary>
        /// Индекс структуры 
        /// </summary>
        [XmlElement(ElementName = "EntryIndex")]
        public ushort EntryIndex { get; set; }

        /// <summary>
        /// Смещение в байтах внутри структуры
        /// </summary>
        [XmlElement(ElementName = "ByteOffset")]
        public ushort ByteOffset { get; set; }

        /// <summary>
        /// Способ кодировки значения
        /// </summary>
        [XmlElement(ElementName = "Encoding")]
        public ushort Encoding { get; set; }

        /// <summary>
        /// Уникальное имя определения для нормализации свойств
        /// </summary>
        [XmlElement(ElementName = "Normalization")]
        public string Normalization { get; set; }


        /// <summary>
        /// Copies every field by value, because they are all strings or ushort. A null source
        /// throws.
        /// </summary>
        public PmtOffsetTable(IPmtOffsetTable source)
        {
            Name = source.Name;
            TOCIndex = source.TOCIndex;
            EntryClassID = source.EntryClassID;
            EntryIndex = source.EntryIndex;
            ByteOffset = source.ByteOffset;
            Encoding = source.Encoding;
            Normalization = source.Normalization;
        }

        //не удалят! Нужен для сериализации
        public PmtOffsetTable()
        { }
    }

    /// <summary>
    /// Логический объект — Содержит описание логического объекта
    /// </summary>
    public class PmtExportableLogicalElement
    {
        /// <summary>
        /// XmlSerializer picks the element name from the runtime type of each item. Items of a type
        /// not listed here make serialization fail.
        /// </summary>
        [XmlElement("IntProperty", typeof(PmtExportablePropertyNumeric<int?>), Namespace = "")]
        [XmlElement("UIntProperty", typeof(PmtExportablePropertyNumeric<uint?>), Namespace = "")]
        [XmlElement("DoubleProperty", typeof(PmtExportablePropertyNumeric<double?>), Namespace = "")]
        [XmlElement("BoolProperty", typeof(PmtExportablePropertyBoolean), Namespace = "")]
        [XmlElement("EnumProperty", typeof(PmtExportablePropertyEnum), Namespace = "")]
        [XmlElement("StringProperty", typeof(PmtExportablePropertyString), Namespace = "")]
        [XmlElement("BaseProperty", typeof(PmtExportableProperty), Namespace = "")]
        public List<PmtExportableProperty> ExportableProperties { get; set; }

        /// <summary>
        /// Объект из библиотеки
        /// </summary>
        [XmlAttribute(AttributeName = "LibraryId")]
        public string LibraryId { get; set; }
        /// <summary>
        /// Объект из проекта
        /// </summary>
        [XmlAttribute(AttributeName = "ModelId")]
        public string Id { get; set; }
        /// <summary>
        /// Имя
        /// </summary>
        [XmlAttribute(AttributeName = "DisplayName")]
        public string DisplayName { get; set; }

        #region Конструкторы
        /// <summary>
        /// The arguments are given as library, model, name but assigned in a different order.
        /// Passing the IDs in the wrong order swaps the LibraryId and ModelId attributes.
        /// </summary>
        public PmtExportableLogicalElement(string libraryId, string modelId, string name, List<PmtExportableProperty> pmtExportableProperties)
        {
            Id = modelId;
            LibraryId = libraryId;
            DisplayName = name;
            ExportableProperties = pmtExportableProperties;
        }

        //не удалять - нужен для сериализации
        public PmtExportableLogicalElement()
        {
        }
        #endregion

    }

}
