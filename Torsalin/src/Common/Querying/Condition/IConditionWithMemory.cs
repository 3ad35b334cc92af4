using System;

namespace Torsalin.Common.Querying.Condition
{
    /// <summary>
    /// Условие, хранящее состояние между проверками; подписка освобождает его при отмене.
    /// </summary>
    public interface IConditionWithMemory : ICondition, IDisposable
    {
    }
}
