namespace Common.Filter.FilterElements
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Распределенная строка связок.
    /// </summary>
    public class ParsedRelationString
    {
        /// <summary>
        /// Распределенная строка.
        /// </summary>
        public string ParsedString;

        /// <summary>
        /// Связки.
        /// </summary>
        public Collection<SimpleRel> Relations = new Collection<SimpleRel>();

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ParsedRelationString()
        {
        }
    }
}
