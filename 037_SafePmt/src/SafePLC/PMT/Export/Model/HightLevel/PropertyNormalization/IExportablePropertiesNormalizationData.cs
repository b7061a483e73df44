using SafePLC.PMT.Export.Model.PropertyNormalization;
using System.Collections.Generic;

namespace SafePLC.PMT.Export.Model.HightLevel.PropertyNormalization
{
    /// <summary>
    /// Данные для нормализации свойств
    /// </summary>
    public interface IExportablePropertiesNormalizationData
    {
        /// <summary>
        /// Переменные
        /// </summary>
        List<NormalizationVariable> Variables { get; set; }
        /// <summary>
        /// Определения
        /// </summary>
        List<NormalizationDefinition> Definitions { get; set; }
    }

    /// <summary>
    /// Определения для нормализации свойств
    /// </summary>
    public interface INormalizationDefinition
    {
        /// <summary>
        /// Название определения
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Заголовок — индекс в контенте таблицы
        /// </summary>
        int ToCHeader { get; set; }

        /// <summary>
        /// Index структуры
        /// </summary>
        int StructIndex { get; set; }

        /// <summary>
        /// Шестнадцатеричный идентификатор класса(GUID) DynamicClass
        /// </summary>
        ushort ClassID { get; set; }

        /// <summary>
        /// Смещение в байтах внутри структуры
        /// </summary>
        int Offset { get; set; }

        /// <summary>
        /// Длина значения в битах
        /// </summary>
        int BitLength { get; set; }
    }

    /// <summary>
    /// Формулы для нормализации свойств
    /// </summary>
    public interface INormalizationVariable
    {
        /// <summary>
        /// Название переменной
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// формула пересчета
        /// </summary>
        string Formula { get; set; }
    }

}
