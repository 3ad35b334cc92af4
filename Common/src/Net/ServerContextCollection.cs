using System.Collections;

namespace Common.Net
{
    /// <summary>
    /// The inherited List.Contains, IndexOf and Remove rely on Equals; the string indexer and
    /// Contains(string) match items by Sign.
    /// </summary>
    public class ServerContextCollection : CollectionBase
    {
/// <summary>
/// Индексатор
/// </summary>
        public ServerContext this[int index]
        {
            get { return (ServerContext)List[index]; }
            set { List[index] = value; }
        }
        /// <summary>
        /// Проиндексированный адрес сервера 
        /// </summary>
        /// <param name="Sign">Адрес</param>
        /// <returns>Настройка соватующая адресу</returns>
        public ServerContext this[string Sign]
        {
            // Linear scan that returns the first match, or null when there is none.
            get
            {
                foreach (ServerContext t in this)
                {
                    if (t.Sign == Sign)
                        return t;
                }

                return null;
            }
        }
        /// <summary>
        /// Добавление в конец заначения
        /// </summary>
        /// <param name="value">Добавляемое значение</param>
        /// <returns>Номер позиции устанавленного значения</returns>
        public int Add(ServerContext value)
        {
            return (List.Add(value));
        }
        /// <summary>
        /// Возвращает позицию указаннного значения в колекции
        /// </summary>
        /// <param name="value">Элемент, позицию которого нужно определить</param>
        /// <returns>Номер позиции</returns>
        public int IndexOf(ServerContext value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, ServerContext value)
        {
            List.Insert(index, value);
        }

        public void Remove(ServerContext value)
        {
            List.Remove(value);
        }

        public void Remove(int i)
        {
            // Removes the first item equal by Sign to the one at index i. With duplicate signs,
            // that item can sit before index i.
            List.Remove(this[i]);
        }

        public bool Contains(ServerContext value)
        {
            return (List.Contains(value));
        }

        public bool Contains(string Sign)
        {
            foreach (var item in this)
            {
                if (((ServerContext)item).Sign == Sign)
                    return true;
            }
            return false;
        }

        protected override void OnClear()
        {
            base.OnClear();
        }
    }
}
