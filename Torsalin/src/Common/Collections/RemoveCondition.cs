namespace Torsalin.Common.Collections
{
    /// <summary>
    /// Метод проверки эллемента коллекции на возможность
    /// быть удаленным
    /// </summary>
    /// <param name="item">Обрабатываемый эллемент</param>
    /// <returns>true - эллемент можно удалить, false - нельзя</returns>
    public delegate bool RemoveCondition(object item);
}
