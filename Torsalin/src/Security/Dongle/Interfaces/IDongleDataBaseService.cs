using System.Collections.Generic;
using Data.Dongle.Model;

namespace Torsalin.Security.Dongle.Interfaces
{
    /// <summary>
    /// Сервис по работе с данными хранимыми в базе
    /// </summary>
    public interface IDongleDataBaseService
    {
        /// <summary>
        /// Возвращает данные по флешке с базы
        /// </summary>
        /// <param name="DongleId">
        /// Идентификатор флешки
        /// </param>
        /// <returns></returns>
        DongleData Get(string DongleId);

        /// <summary>
        /// Возвращает список данных по флешкам с базы
        /// </summary>
        /// <returns></returns>
        IList<DongleData> GetList();

        /// <summary>
        /// Записывает данные в базу
        /// </summary>
        /// <param name="data"></param>
        void Save(DongleData data);

        /// <summary>
        /// Удаляет данные по флешке из базы
        /// </summary>
        /// <param Name="Id"></param>
        void Remove(string Id);
    }
}
