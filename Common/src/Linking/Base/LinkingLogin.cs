/*
 * Holds a login's ID together with the AbonentID it belongs to, as an ILinkingLogin.
 */
using System.Data.SQLite;
using DataBaseSQLite;

namespace Linking.Base {
    public class LinkingLogin: ILinkingLogin {
        private string id;

        public string ID {
            get {
                return id;
            }
            set {
                id = value;
            }
        }

        public string AbonentID { get; set; }
    }
}
