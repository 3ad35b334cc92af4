namespace Torsalin.Enums
{
    /// <summary>
    /// Lower value means more rights: Developer is -1, Administrator 0, User 1.
    /// </summary>
    public enum UserRole
    {
        /// <summary>
        /// Пользователь.
        /// </summary>
        User = 1,

        /// <summary>
        /// Администратор.
        /// </summary>
        Administrator = 0,

        /// <summary>
        /// Разработчик.
        /// </summary>
        Developer = -1,
    }
}
