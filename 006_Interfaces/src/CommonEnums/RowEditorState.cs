namespace Interfaces.CommonEnums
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
        None = 5
    }
}
