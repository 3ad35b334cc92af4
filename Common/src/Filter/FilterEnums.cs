namespace Common.Filter
{
    /// <summary>
    /// Где используется фильтр
    /// </summary>
    public enum FilterTypes
    {
        TableFilter,
        Filter,
        DialogFilter,
        ReportFilter,
        ReportSetFilter,
        Internal
    }

    /// <summary>
    /// Вид элемента фильтра
    /// </summary>
    public enum FilterType
    {
        Single,
        Interval,
        Combo
    }

    /// <summary>
    /// Что возвращает ToString элемента фильтра: только значение, условие "поле = значение"
    /// или то, что видит пользователь
    /// </summary>
    public enum FilterToStringOptions
    {
        OnlyValue = 0,
        ValueOnly = 0,
        Value = 0,
        ValueAndName,
        WhatUserSee
    }

    /// <summary>
    /// Источник изменения фильтра. btn и ButtonOrF5 - одно и то же (кнопка или F5).
    /// </summary>
    public enum FilterChangeSourceEnum
    {
        ButtonOrF5 = 0,
        btn = 0,
        AutoChangeOrLostFocus,
        FromCode
    }

    /// <summary>
    /// Функция связи значения элемента фильтра с внешним значением
    /// </summary>
    public enum RelationFunction
    {
        GetCurrent,
        GetParent,
        GetSetting
    }

    /// <summary>
    /// Кнопки панели фильтра
    /// </summary>
    public enum FilterButtonType
    {
        Refresh,
        Save,
        Cancel,
        Print,
        Preview,
        Custom
    }

    /// <summary>
    /// Где стоят кнопки панели фильтра
    /// </summary>
    public enum ShowFilterStyle
    {
        ButtonIsUnder,
        ButtonIsUp
    }

    /// <summary>
    /// Вид кнопки обновления на панели фильтра
    /// </summary>
    public enum FilterBarButtonEnum
    {
        Refresh,
        Stop
    }

    /// <summary>
    /// Где показывается фильтр формы: своя панель или общая форма фильтра
    /// </summary>
    public enum FilterFormStyleEnum
    {
        TableFilter,
        FilterForm
    }

    namespace FilterElements
    {
        /// <summary>
        /// Состояние построения отчета
        /// </summary>
        public enum ReportState
        {
            Wait,
            Work,
            Done,
            Error
        }
    }
}
