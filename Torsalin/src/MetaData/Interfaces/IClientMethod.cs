using Torsalin.MetaData.Configuration;

namespace Torsalin.MetaData.Interfaces
{
    /// <summary>
    /// Команда на форме карточки.
    /// </summary>
    public interface IClientMethod
    {
        /// <summary>
        /// Имя метода.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Подпись метода.
        /// </summary>
        string Caption { get; set; }

        /// <summary>
        /// Иконка.
        /// </summary>
        string Icon { get; set; }

        /// <summary>
        /// Тип вызова метода.
        /// </summary>
        string Type { get; set; }

        /// <summary>
        /// Название сервиса.
        /// </summary>
        string Service { get; set; }

        /// <summary>
        /// Метод сервиса.
        /// </summary>
        string Method { get; set; }

        /// <summary>
        /// Дополнительная информация о методе.
        /// Контент конфигурации.
        /// </summary>
        string ExtraData { get; set; }

        /// <summary>
        /// Количество объектов, котором можно выполнить метод.
        /// </summary>
        ItemsCountEnum ItemsCount { get; set; }
    }
}
