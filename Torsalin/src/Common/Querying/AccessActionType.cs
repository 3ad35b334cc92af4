/*
 * Numbers the access actions Create to Delete as 1 to 4, with None as 0, and each Description
 * attribute holds Russian display text.
 */
using System.ComponentModel;

namespace Torsalin.Common.Querying
{
    public enum AccessActionType
    {
        [Description("Не задано.")]
        None = 0,
        [Description("Создание.")]
        Create = 1,
        [Description("Чтение.")]
        Read = 2,
        [Description("Изменение.")]
        Update = 3,
        [Description("Удаление.")]
        Delete = 4
    }
}
