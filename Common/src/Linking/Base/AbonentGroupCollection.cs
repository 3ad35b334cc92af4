/*
 * Loads every row of _AbonentGroup into AbonentGroup objects, either right away when VDB reports a
 * working connection or on VDB.ConnectedToServer.
 */
using System;
using System.Collections.ObjectModel;
using DataBaseSQLite;

namespace Linking.Base {
    public class AbonentGroupCollection: Collection<AbonentGroup> {
        public AbonentGroupCollection() {
            if (VDB.IsConnectionOK) {
                this.LoadData();
            } else {
                VDB.ConnectedToServer += new EventHandler(this.VDB_ConnectedToServer);
            }
        }

        private void VDB_ConnectedToServer(object sender, EventArgs e) {
            this.LoadData();
        }

        public void LoadData() {
            // Loads only into an empty list, so repeated calls, including from AbonentCollection,
            // do not add the rows twice.
            if (Count == 0) {
                MyDataTable t = VDB.SQLExec("select * from _AbonentGroup");
                if ((t != null) && (t.Rows.Count > 0)) {
                    for (int i = 0; i < t.Rows.Count; i++) {
                        // bMoving is cast straight to bool, so the column value has to come back
                        // as a boxed boolean.
                        AbonentGroup TO = new AbonentGroup(t.GC(i, "id").ToString(), t.GC(i, "cName").ToString(), (bool)t.GC(i, "bMoving"));
                        Add(TO);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by ID that returns the first match, or null.
        /// </summary>
        public AbonentGroup this[string ID] {
            get {
                foreach(AbonentGroup RetVal in this) {
                    if (RetVal.ID == ID) {
                        return RetVal;
                    }
                }
                return null;
            }
        }
    }
}
