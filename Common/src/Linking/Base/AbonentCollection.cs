/*
 * Loads every row of _Abonent into Abonent objects and links each one to an AbonentGroup by its
 * nGroupID. Loading happens at construction when VDB reports a working connection; otherwise it
 * waits for VDB.ConnectedToServer.
 */
using System;
using System.Collections.ObjectModel;
using DataBaseSQLite;

namespace Linking.Base {
    public class AbonentCollection: Collection<Abonent> {
        private AbonentGroupCollection Groups = new AbonentGroupCollection();

        public AbonentCollection() {
            if (VDB.IsConnectionOK) {
                this.LoadData();
            } else {
                VDB.ConnectedToServer += new EventHandler(this.VDB_ConnectedToServer);
            }
        }

        private void VDB_ConnectedToServer(object sender, EventArgs e) {
            this.LoadData();
        }

        private void LoadData() {
            // The Count check keeps a repeated ConnectedToServer event from adding the rows a
            // second time.
            if (Count == 0) {
                if (Groups.Count == 0) {
                    // The group list loads itself in its own constructor; this call covers the
                    // case where it is still empty.
                    Groups.LoadData();
                }
                MyDataTable t = VDB.SQLExec("select * from _Abonent");
                if ((t != null) && (t.Rows.Count > 0)) {
                    for (int i = 0; i < t.Rows.Count; i++) {
                        Linking.Base.Abonent Abonent = new Linking.Base.Abonent();
                        Abonent.ID = t.GC(i, "id").ToString();
                        Abonent.Name = t.GC(i, "cName").ToString();
                        Abonent.AbonentInfo = t.GC(i, "cAbonInfo").ToString();
                        Abonent.Number = t.GC(i, "cVip").ToString();
                        // Enum.Parse takes the nAboType text; a numeric text gives the enum value
                        // with that number.
                        Abonent.AbonentType = (AbonentTypeEnum) Enum.Parse(typeof(AbonentTypeEnum), t.GC(i, "nAboType").ToString());
                        // Groups' indexer returns null for an unknown id, so the subscriber is
                        // then left without a group.
                        Abonent.Group = Groups[t.GC(i, "nGroupID").ToString()];
                        Add(Abonent);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search on Number that returns the first match, or null when nothing matches.
        /// </summary>
        public Abonent this[string cVip] {
            get {
                foreach(Abonent RetVal in this) {
                    if (RetVal.Number == cVip) {
                        return RetVal;
                    }
                }
                return null;
            }
        }
    }
}
