/*
 * Handles dongle work: watching for removal through a delegate, checking presence, reading and
 * writing XML data on the device, and saving, fetching, listing and removing DongleData records in
 * a database by string id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Torsalin.Security.Dongle.Interfaces
{
    public interface IDongleController
    {
        void StartWatchDongle(Delegate DongleRemovedDelegate);

        bool CheckDongle();

        XElement CurrentDongleData { get; set; }

        void WriteDataToDongle(XElement data);

        XElement ReadDataFromDongle();

        void WriteDongleToDB(Data.Dongle.Model.DongleData Data);

        Data.Dongle.Model.DongleData GetDongleDataFromDB(string id);

        IList<Data.Dongle.Model.DongleData> GetDongleDataListFromDb();

        void RemoveDongleFromDb(string id);
    }
}
