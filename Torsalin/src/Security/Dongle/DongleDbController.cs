/*
 * Links a hardware dongle with records kept by a database service. XML data is encrypted through
 * IDongleCrypter before it is written to either place and decrypted after it is read. CheckDongle
 * reads the dongle, takes its first Id element and looks that record up in the database, caching
 * the result in CurrentDongleData. StartWatchDongle runs a timer that pings the dongle and calls a
 * removal delegate when the ping fails. Services come from ReferenceCollector.RC; failures are
 * logged and rethrown as UIException with a user-facing message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torsalin.Security.Dongle.Interfaces;
using Data.Dongle.Model;
using Torsalin.Interfaces.Logging;
using Torsalin.Exceptions;
using System.Threading;
using Torsalin.Security.Dongle.Client;
using System.Xml.Linq;

namespace Torsalin.Security.Dongle
{
    public class DongleDbController : IDongleController, IDisposable
    {
        /// <summary>
        /// Decrypted data of the database record that matched the last CheckDongle, or null when
        /// there was no match.
        /// </summary>
        public XElement CurrentDongleData { get; set; }


        /// <summary>
        /// Guards only the check-and-set of isPingBusy in the timer callback.
        /// </summary>
        private object pingDongleLock = new object();

        private IDongleWrapper dongleWrapper;
        private IDongleCrypter crypto;

        public DongleDbController()
        {
            dongleWrapper = ReferenceCollector.RC.Get<IDongleWrapper>();
            crypto = ReferenceCollector.RC.Get<IDongleCrypter>();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only stops the watch timer; since the field is nulled, a later StartWatchDongle would
        /// create a new one.
        /// </summary>
        protected virtual void Dispose(bool isdisposing)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        #endregion

        public bool CheckDongle()
        {
            try
            {
                var data = ReadDataFromDongle();
                // First throws when the dongle data has no Id element; that exception is logged
                // and turned into the generic read-failure UIException below.
                var dongle = GetDongleDataFromDB(data.Elements("Id").First().Value);
                if (dongle != null)
                    CurrentDongleData = dongle.Data;
                else
                    CurrentDongleData = null;

                return dongle != null;
            }
            catch (UIException)
            {
                // UIExceptions from the read and lookup methods already carry a specific message,
                // so they pass through unchanged.
                throw;
            }
            catch(Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Не удалось прочитать значение ключа");
            }
        }

        #region Триггер удаления ключа

        private Timer timer;
        private Delegate DongleRemovedDelegate;

        private bool isPingBusy = false;

        public void StartWatchDongle(Delegate DongleRemovedDelegate)
        {
            this.DongleRemovedDelegate = DongleRemovedDelegate;
            if (timer==null)
            {
                // Due time 0 runs the first ping at once; later pings follow every 15000 ms on a
                // thread-pool thread. Later calls only replace the delegate and keep the existing
                // timer.
                timer = new System.Threading.Timer(PingDongleCallbacl, null, 0, 15000);
            }
        }

        public void PingDongleCallbacl(Object state)
        {
            lock (pingDongleLock)
            {
                // Timer callbacks can overlap when a ping is slow; a callback that finds a ping
                // already running returns without pinging.
                if (isPingBusy)
                    return;
                isPingBusy = true;
            }
            if (!dongleWrapper.Ping())
            {
                try
                {
                    if (DongleRemovedDelegate != null)
                        DongleRemovedDelegate.DynamicInvoke();
                }
                catch (Exception ex)
                {
                    ReferenceCollector.RC.Get<ILog>().Error(ex);
                }
            }
            isPingBusy = false;
        }

        #endregion

        public void WriteDataToDongle(XElement data)
        {
            try
            {
                ReferenceCollector.RC.Get<IDongleWrapper>().WriteDongleData(crypto.Encrypt(data));
            }
            catch (Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Ошибка записи данных в ключ!");
            }
        }

        public XElement ReadDataFromDongle()
        {
            try
            {
                var data = ReferenceCollector.RC.Get<IDongleWrapper>().ReadDongleData();
                return crypto.Decrypt(data);
            }
            catch (Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Ошибка чтения данных из ключа!");
            }
        }

        public void WriteDongleToDB(DongleData Data)
        {
            try
            {
                // When Data is null, EncryptedData is left as it is and saved unchanged.
                if (Data.Data != null)
                    Data.EncryptedData= crypto.Encrypt(Data.Data);
                ReferenceCollector.RC.Get<IDongleDataBaseService>().Save(Data);
            }
            catch (Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Ошибка сохранения данных в базу данных!");
            }
        }

        public DongleData GetDongleDataFromDB(string id)
        {
            try
            {
                var dd = ReferenceCollector.RC.Get<IDongleDataBaseService>().Get(id);
                if (dd == null)
                    return null;

                // Fills the plain XML from the stored ciphertext; a record that cannot be
                // decrypted ends in the UIException below.
                dd.Data = crypto.Decrypt(dd.EncryptedData);
                return dd;
            }
            catch (Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Ошибка чтения ключа из базы данных! Возможно, база данных неверна!");
            }
        }
        
        public IList<DongleData> GetDongleDataListFromDb()
        {
            try
            {
                var dd = ReferenceCollector.RC.Get<IDongleDataBaseService>().GetList();
                foreach (var dataRow in dd)
                {
                    // Each row is decrypted in place; a single failing row aborts the whole list
                    // with a UIException.
                    dataRow.Data = crypto.Decrypt(dataRow.EncryptedData);
                }
                return dd;
            }
            catch (Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Ошибка чтения данных из базы данных!");
            }
        }

        public void RemoveDongleFromDb(string id)
        {
            try
            {
                // Failures here are logged and surfaced as a UIException; the service's own
                // exception is not passed on.
                ReferenceCollector.RC.Get<IDongleDataBaseService>().Remove(id);
            }
            catch (Exception ex)
            {
                ReferenceCollector.RC.Get<ILog>().Error(ex);
                throw new UIException("Ошибка удаления ключа!");
            }
        }
    }
}
