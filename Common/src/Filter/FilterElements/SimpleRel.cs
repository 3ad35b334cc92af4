namespace Common.Filter.FilterElements
{
    /// <summary>
    /// Простая связка.
    /// </summary>
    public class SimpleRel
    {
        /// <summary>
        /// Функция.
        /// </summary>
        public RelationFunction Function;

        /// <summary>
        /// Значение функции.
        /// </summary>
        public string Source;

        /// <summary>
        /// Подпараметры.
        /// </summary>
        public string SubParameterString;

        /// <summary>
        /// Конструктор с параметрами.
        /// </summary>
        /// <param name="func">Функция.</param>
        /// <param name="Src">Значение функции.</param>
        public SimpleRel(RelationFunction func, string Src)
        {
            // Both constructors leave SubParameterString null. The default constructor also leaves
            // Function at its default value and Source null.
            this.Function = func;
            this.Source = Src;
        }

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public SimpleRel()
        {
        }
    }
}
