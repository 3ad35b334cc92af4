namespace Interfaces
{
    #region ISystemExecuteStates

    /// <summary>
    /// Описывает состояние системы
    /// </summary>
    public enum States
    {
        /// <summary>
        /// В системе проходит загрузка модулей?
        /// </summary>
        beginstoped,
        /// <summary>
        /// Система остановлена
        /// </summary>
        stoped,
        /// <summary>
        /// В данный момент основной алгоритм работает
        /// </summary>
        runing,
        /// <summary>
        /// Изменяется состояние TIM/TIS, все модули в режиме ожидания
        /// </summary>
        pausing
    }

    #endregion
}
