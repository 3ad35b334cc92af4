using System.Collections;

namespace Common.Net
{
    /// <summary>
    /// Класс соединения с внешним сервером
    /// </summary>
    public class ServerContext
    {
        /// <summary>
        /// Имя сервера в сети
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Порт к которому идет подключение на внешнем сервере
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// Отметка о том что надо пропускать
        /// </summary>
        public bool Pripisano { get; set; }
        /// <summary>
        /// Номер обработки адреса
        /// </summary>
        public int Status { get; set; } = -1;

        /// <summary>
        /// Identity key built from Name and Port. For example, Name "srv1" and Port 8080 give
        /// "srv1:8080". Equals, GetHashCode and the string indexer all compare this value.
        /// </summary>
        public string Sign { get => Name + ":" + Port; }

        /// <summary>
        /// Two contexts are equal when their Sign matches, whatever their Pripisano and Status.
        /// Objects of any other exact type fall back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj.GetType() == typeof(ServerContext))
                return ((ServerContext)obj).Sign == Sign;
            return base.Equals(obj);
        }

        /// <summary>
        /// The hash follows Sign, so equal contexts hash alike. Changing Name or Port changes the
        /// hash of a context already stored in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            return Sign.GetHashCode();
        }
    }
}
