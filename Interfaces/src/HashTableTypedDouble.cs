using System;
using System.Collections;
using System.Windows.Forms;

using System.Threading;
using System.Xml.Serialization;

namespace Interfaces
{
    /// <summary>
    /// Этот класс реализует Hashtable с указанными типами для <key,value>. При этом возможна настройка автоопределения актуальности информации, сохраняемой в 
    /// хэше. Для этого нужно указать в конструкторе класса количество секунд, которые считаются датой устаревания информации. По-умолчанию все данные в хэше
    /// являются неопределенно-актуальными, пока вы не явно нэ укажите класс контроля актуальности, скомпилировав программу с символом __Double__NOT_NEED или
    /// задавая значение свойства DataActualitySeconds во время исполнения программы. Установите значение в -1, если хотите отключить класс контроля актуальности данных.
    /// И, если вы хотите снова сделать его активным, то нужно указать любое значение, отличное от -1, но после завершения программы это значение сбрасывается на 
    /// -1. Поэтому для восстановления нужно будет вызывать данное свойство при каждом запуске вашего клиентского приложения. 
    /// </summary>
    [System.Serializable()]
	public class HashTableTypedDouble<TParam, TResult> : Hashtable
    {
#if !__Double__NOT_NEED

        #region Переменные и свойства класса проверки актуальности данных, хранящихся в хэше

        private int       iSecondActuality = -1;
        private Hashtable hashTimes        = new Hashtable();
        private System.Threading.Timer CheckActualityTimer;

        public int DataActualitySeconds
        {
            get { return iSecondActuality; }
            set
            {
                if (value > 0)
                {
                    if (CheckActualityTimer == null)
                    {
                        Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
                        CheckActualityTimer = new System.Threading.Timer(new TimerCallback(CheckActualityTimer_Tick), null, value * 300, value * 300);
                    }
                    else
                        CheckActualityTimer.Change(value * 300, value * 300);
                }
                else if (CheckActualityTimer != null)
                {
                    CheckActualityTimer.Dispose();
                    CheckActualityTimer = null;
                }
                iSecondActuality = value;
            }
        }
        #region Методы класса проверки актуальности данных, хранящихся в этом хэше
        /// <summary>
        /// Обработка события окончания работы приложения. Вовсе не обязательна, но исключит вероятность неприятных
        /// ошибок при отрицании актуальности хэша автоматически. Вообще говоря ошибки случаются при вызове запущенного
        /// таймера в момент завершения приложения.
        /// </summary>
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (CheckActualityTimer != null)
            {
                iSecondActuality = -1;
                CheckActualityTimer.Dispose();
                CheckActualityTimer = null;
            }
        }
        /// <summary>
        /// Проверка всех записей в хэше на актуальность. По умолчанию она выполняется 3 раза в пределах периода задаваемого в свойстве DataActualitySeconds
        /// </summary>
        private void CheckActualityTimer_Tick(object sender)
        {
            if (iSecondActuality > 0)
            {
                lock (hashTimes.SyncRoot)
                {
                    TimeSpan Actuality = new TimeSpan(0, 0, iSecondActuality);
                    ArrayList listKeyForRemove = new ArrayList();
                    foreach (DictionaryEntry de in this)
                        if (hashTimes.ContainsKey(de.Key))
                        {
                            DateTime SetTime    = (DateTime)hashTimes[de.Key];
                            DateTime CurentTime = DateTime.Now;
                            if (CurentTime.Subtract(SetTime) > Actuality)
                                listKeyForRemove.Add(de.Key);
                        }
                        else
                            hashTimes[de.Key] = DateTime.Now;

                    foreach (object key in listKeyForRemove)
                    {
                        base.Remove(key);
                        hashTimes.Remove(key);
                    }
                }
            }
        }

        public void Dispose()
        {
        }
        #endregion


        #endregion
#endif

        #region Конструкторы класса
        public HashTableTypedDouble(int iSeconds)
        {
            DataActualitySeconds = iSeconds;
        }
        public HashTableTypedDouble()
        {
        }
        #endregion
        #region Методы класса - обертки Hashtable
        public TResult this[TParam key]
        {
            get
            {
                if (base[key] == null) return default(TResult);
                return (TResult)base[key];
            }
            set
            {
                lock (hashTimes.SyncRoot)
                {
                    base[key] = value;
                    hashTimes[key] = DateTime.Now;
                }
            }
        }

        public void Add(TParam key, TResult value)
        {
            lock (hashTimes.SyncRoot)
            {
                hashTimes[key] = DateTime.Now;
                base.Add(key, value);
            }
        }

        
        public override void Remove(object key)
        {
            base.Remove(key);
    #if !__Double__NOT_NEED
            if (hashTimes.ContainsKey(key))
            {
	            lock (hashTimes.SyncRoot)
	            {
	                if (hashTimes.ContainsKey(key))
	                    hashTimes.Remove(key);
	            }
            }
    #endif
        }
        #endregion
    }
}
