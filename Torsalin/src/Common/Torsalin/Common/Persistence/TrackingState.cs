namespace Torsalin.Common.Persistence
{
    /// <summary>
    /// Unchanged is the zero member, so a fresh value reads as Unchanged, not Added.
    /// </summary>
    public enum TrackingState
    {
        /// <summary>
        /// Без изменений
        /// </summary>
        Unchanged,
        /// <summary>
        /// Новая запись
        /// </summary>
        Added,
        /// <summary>
        /// Измененная запись
        /// </summary>
        Modified,
        /// <summary>
        /// Запись подлежащая удалению
        /// </summary>
        Deleted
    }
}
