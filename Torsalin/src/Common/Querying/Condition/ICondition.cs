using System;

namespace Torsalin.Common.Querying.Condition
{
    /// <summary>
    /// Интерфейс отвечающий за проверку условия фильтра
    /// </summary>
    public interface ICondition
    {
        /// <summary>
        /// Проверка уловия
        /// </summary>
        /// <param name="value">Значение проверки</param>
        /// <returns>false - условие не удовлетворено, true - условие удовлетворено</returns>
        bool IsSatisfied(Object value);
    }
}
