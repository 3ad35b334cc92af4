namespace Common.Forms
{
    /// <summary>
    /// Журнал событий (_Journal).
    /// </summary>
    public static class JournalForm
    {
        /// <summary>
        /// Таблица журнала событий (описание CommonTables\JournalTables); фильтр подключает вызывающий.
        /// </summary>
        public static MyDataGridComplex GetLogGridComplex()
        {
            MyDataGridComplex cmplxJournal = new MyDataGridComplex();
            cmplxJournal.AliaseName = @"CommonTables\JournalTables";
            return cmplxJournal;
        }
    }
}
