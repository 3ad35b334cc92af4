namespace Interfaces
{
    /// <summary>
    /// Общие перечисления
    /// </summary>
    public static class CommonEnums
    {
        /// <summary>
        /// Режим редактора строки
        /// </summary>
        public enum RowEditorState : int
        {
            /// <summary>
            /// Update is the zero value, so an uninitialised field of this type reads as Update, not
            /// None.
            /// </summary>
            Update = 0,
            Insert = 1,
            View = 2,
            Delete = 3,
            SetDefaults = 4,
            None = 5,
            // Те же режимы под другими именами
            Edit = Update,
            Modify = Update,
            New = Insert,
            Add = Insert,
            INSERT = Insert,
            Show = View,
            Readonly = View,
            Deleted = Delete,
            Remove = Delete,
            Default = SetDefaults,
            // Заполнение системными значениями
            Custom = 6,
            Clone = 7,
            // Правка копии записи и правка с пометкой удаления (GetSetting[delflag])
            EditCopy = 8,
            EditDel = 9,
            // Поиск
            SERCH = 10
        }
    }
}
