namespace Torsalin.Common.Net
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Сетевые библиотечные функции.
    /// </summary>
    [DataContract]
    public class NetLib
    {
        /// <summary>
        /// Проверка доступности сетевой службы по указанному ip-адресу с таймаутом
        /// по умолчанию в 10 секунд.
        /// </summary>
        /// <param name="fullAddress">Проверяемый адрес в формате IP:PORT.</param>
        /// <returns>1 - адрес доступен; 0 - адрес недоступен.</returns>
        public static bool CheckAddressAvailability(string fullAddress)
        {
            // The single-argument check delegates to AddressChecker's own static method; the
            // overload below builds and disposes a checker itself.
            return AddressChecker.CheckAddressAvailability(fullAddress);
        }

        /// <summary>
        /// Проверка доступности сетевой службы по указанному ip-адресу с таймаутом.
        /// </summary>
        /// <param name="fullAddress">Проверяемый адрес в формате IP:PORT.</param>
        /// <param name="timeout">Время таймаута на обработку ошибок, в мс.</param>
        /// <returns>1 - адрес доступен; 0 - адрес недоступен.</returns>
        public static bool CheckAddressAvailability(string fullAddress, int timeout)
        {
            bool res = false;
            // The checker is disposed even if Check throws; the exception itself still reaches the
            // caller.
            using (AddressChecker addressChecker = new AddressChecker(fullAddress, timeout))
            {
                res = addressChecker.Check();
            }

            return res;
        }
    }
}
