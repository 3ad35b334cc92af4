namespace Torsalin.Common.Collections
{
    /// <summary>
    /// Метод проверки эллемента коллекции
    /// по определенному условию
    /// </summary>
    /// <param name="item">Обрабатываемый эллемент</param>
    /// <returns>Результат проверки на условие</returns>
    public delegate bool FindCondition(object item);
}
