using System.Collections.Generic;

namespace SafePmt.Model.Interfaces
{
    /// <summary>
    /// Данные — содержит годные для сериализации данные листов
    /// </summary>
    public interface IPmtData
    {
        /// <summary>
        /// Sheets in output order.
        /// </summary>
        List<PmtExportableSheet> ExportableSheets { get; set; }

        /// <summary>
        /// A computed view with no setter. The implementation builds a new list on every read.
        /// </summary>
        List<PmtExportableProperty> ExportableProperties { get; }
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
        /// таблица смещений для чтения по сокетам
        /// </summary>
        PmtOffsetTable PMTOffsetTable { get; set; }
    }

    /// <summary>
    /// Логическое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для логического свойства
    /// </summary>
    public interface IPmtExportablePropertyBoolean : IPmtExportableProperty
    {
        /// <summary>
        /// Three states: null means unknown. The exporting constructors treat null as false.
        /// </summary>
        bool? IsCustomValueProvided { get; set; }
        /// <summary>
        /// Инициализированное значение свойства
        /// </summary> 
        bool ValueBool { get; set; }
        /// <summary>
        /// Значение, выставленное пользователем. Может принимать только те значения, которые подходят по типу
        /// </summary>
        bool CustomValue { get; set; }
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
        /// Кеш с минимальным значением свойства. Используется для хранения минимального возможного значения поля
        /// </summary>
        T MinimumCache { get; set; }
        /// <summary>
        /// Кеш с максимальным значением свойства. Используется для хранения максимального возможного значения поля
        /// </summary>
        T MaximumCache { get; set; }
        /// <summary>
        /// Оригинальное значение из PLC
        /// </summary>
        T OriginalValue { get; set; }
        /// <summary>
        /// Значение, выставленное пользователем
        /// </summary>
        T CustomValue { get; set; }
        /// <summary>
        /// Указывает, имеется ли у свойства пользовательское значение (может ли объект вернуть значение через метод <see cref="PmtExportableProperty.TryGetCustomValue"/>
        /// Используется для проверки не-null Custom значения (Value и UserMinValue, UserMaxValue)
        /// </summary>
        bool? IsCustomValueProvided { get; set; }

    }

    /// <summary>
    /// Перечислимое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для перечислимого свойства
    /// </summary>
    public interface IPmtExportablePropertyEnum : IPmtExportableProperty
    {
        /// <summary>
        /// Original value in stored form.
        /// </summary>
        string ValueEnum { get; set; }
        /// <summary>
        /// Значение, выставленное пользователем. Может принимать только те значения, которые подходят по типу
        /// <para/> Сейчас:
        /// <para/> На вход приходит индекс значения, а сохраняется enumValue
        /// </summary>
        string CustomValue { get; set; }

        /// <summary>
        /// Stored values for the selection.
        /// </summary>
        List<string> Values { get; set; }

        /// <summary>
        /// Text shown for each stored value.
        /// </summary>
        List<string> DisplayValues { get; set; }

        /// <summary>
        /// Three states. Null is exported as false.
        /// </summary>
        bool? IsCustomValueProvided { get; set; }
    }

    /// <summary>
    /// Строковое свойство — содержит ссылку в библиотеке, описание данных и возможное пользовательское значение для строкового свойства
    /// </summary>
    public interface IPmtExportablePropertyString : IPmtExportableProperty
    {
        /// <summary>
        /// Three states. Null is exported as false.
        /// </summary>
        bool? IsCustomValueProvided { get; set; }
        /// <summary>
        /// Original text value.
        /// </summary>
        string ValueString { get; set; }
        /// <summary>
        /// Значение, которое выставил пользователь. Может принимать только те значения, которые подходят по типу
        /// </summary>
        string CustomValue { get; set; }
    }
}
