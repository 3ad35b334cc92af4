using System;
using System.Collections;

namespace Common
{
    /// <summary>
    /// Операция над записью (nOperationType в _Journal, id в _JournalOperation)
    /// </summary>
    public enum LogAboutEditing
    {
        AddedRecord = 1,
        EditedRecord = 2,
        RemovedRecord = 3
    }

    /// <summary>
    /// Группа записи журнала (nRecordGroup в _Journal)
    /// </summary>
    public enum RecordCategoriesEnum
    {
        System = 1
    }

    /// <summary>
    /// Операция ГИС; в _Journal.nOperationType пишется со смещением 50
    /// </summary>
    public enum GISOperationEnum
    {
    }

    /// <summary>
    /// Подготовка значений "таблица, ключ, значение" к записи в Store; не null - значения уже подготовлены.
    /// </summary>
    public delegate string FormatKeyValuesForLogStoreDelegate(string cTable, Hashtable Vals);

    /// <summary>
    /// Разбор строки Store в значения "таблица, ключ, значение".
    /// </summary>
    public delegate Hashtable DecodeLogStoreForKeyValuesDelegate(string cTable, string cString);
}

namespace Common.Logging
{
    /// <summary>
    /// Набор текстов сообщений журнала, ключи - значения перечисления LogMessageEnumType
    /// </summary>
    public interface ILogMessageInformationStorer
    {
        Type LogMessageEnumType { get; }
        Hashtable LogMessageText { get; }
    }
}
