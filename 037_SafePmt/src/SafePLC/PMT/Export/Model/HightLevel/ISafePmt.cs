using SafePmt.Model;
using System.Collections.Generic;

namespace SafePLC.PMT.Export.Model.HightLevel
{
    /// <summary>
    /// Базовое свойство — содержит ссылку на свойство в библиотеке, описание данных свойства и возможное пользовательское значение
    /// </summary>
    public interface IPmtExportableProperty
    {
        /// <summary>
        /// Id — идентификатор свойства из Библиотеки PLC
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Имя — имя свойства, определенное пользователем для конкретного экземпляра
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Описание — свойство, определенное пользователем для конкретного экземпляра
        /// </summary>
        string ExportDescription { get; set; }

        /// <summary>
        /// Категория — имя категории, к которой относится свойство. Здесь может быть пустое значение
        /// </summary>
        string CategoryName { get; }

        /// <summary>
        /// Обозначение — свойство для совместимости, блок свойств ExportProperties, уточняющее программу для объекта
        /// </summary>
        string ExportableName { get; set; }

        /// <summary>
        /// таблица смещений для доступа по сокетам
        /// </summary>
        PmtOffsetTable PMTOffsetTable { get; set; }
    }

    /// <summary>
    /// Логическое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для логического свойства
    /// </summary>
    public interface IPmtExportablePropertyBoolean : IPmtExportableProperty
    {
        /// <summary>
        /// Value that was read from the controller.
        /// </summary>
        bool ValueBool { get; set; }
    }

    /// <summary>
    /// Числовое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для числового свойства
    /// </summary>
    public interface IExportablePropertyNumeric<T> : IPmtExportableProperty
    {
        /// <summary>
        /// Еденица измерения — имя еденицы измерения, связанной со свойством
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// Минимальное пользовательское значение (тег отсутствует, если значения не существует)
        /// </summary>
        T UserMinValue { get; set; }

        /// <summary>
        /// Максимальное пользовательское значение (тег отсутствует, если значения не существует)
        /// </summary>
        T UserMaxValue { get; set; }

        /// <summary>
        /// Оригинальное значение из PLC
        /// </summary>
        T OriginalValue { get; set; }
    }

    /// <summary>
    /// Перечислимое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для перечислимого свойства
    /// </summary>
    public interface IPmtExportablePropertyEnum : IPmtExportableProperty
    {
        /// <summary>
        /// Selected entry, in stored form rather than display form.
        /// </summary>
        string ValueEnum { get; set; }

        /// <summary>
        /// Stored values. The shown code does not check that this list lines up with DisplayValues.
        /// </summary>
        List<string> Values { get; set; }

        /// <summary>
        /// Text shown to the user for each stored value.
        /// </summary>
        List<string> DisplayValues { get; set; }
    }

    /// <summary>
    /// Содержит годные для сериализации данные листов
    /// </summary>
    public interface IPmtData
    {
        /// <summary>
        /// Sheets to serialize in the order of the list.
        /// </summary>
        List<PmtExportableSheet> ExportableSheets { get; set; }
    }

    /// <summary>
    /// Создает файл .pmt из данных листов
    /// </summary>
    public interface IPmtDataConverter
    {
        /// <summary>
        /// Writes the given data to the given path.
        /// </summary>
        void CreatePmtFile(IPmtData pmtData, string pathToFile);
    }

    /// <summary>
    /// Таблица смещений для доступа к значению свойства
    /// </summary>
    public interface IPmtOffsetTable
    {
        /// <summary>
        /// Label that makes the file easier to read. It does not affect addressing.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Index into the TOC table.
        /// </summary>
        ushort TOCIndex { get; set; }

        /// <summary>
        /// Class identifier of the entry.
        /// </summary>
        ushort EntryClassID { get; set; }

        /// <summary>
        /// Index of the structure.
        /// </summary>
        ushort EntryIndex { get; set; }

        /// <summary>
        /// Offset in bytes within the structure.
        /// </summary>
        ushort ByteOffset { get; set; }

        /// <summary>
        /// Code for how the value is encoded, not a text encoding.
        /// </summary>
        ushort Encoding { get; set; }

        /// <summary>
        /// Name of the normalization definition that applies to this value.
        /// </summary>
        string Normalization { get; set; }
    }
}
