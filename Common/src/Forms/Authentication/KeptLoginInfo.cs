namespace Common.Forms.Authentication
{
    /// <summary>
    /// Информация о сохраненном входе
    /// </summary>
    public class KeptLoginInfo
    {
        /// <summary>
        /// Имя пользователя
        /// </summary>
        public string Login
        {
            get;
            set;
        }

        /// <summary>
        /// Кодированный пароль
        /// </summary>
        public string EncodedPassword
        {
            // Only the encoded form is kept here. This class does no encoding or decoding.
            get;
            set;
        }
    }
}
