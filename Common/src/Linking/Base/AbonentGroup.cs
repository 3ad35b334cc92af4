/*
 * A subscriber group with an id, a name and a mobile flag.
 */
namespace Linking.Base {
    public class AbonentGroup {
        private string _Name;
        private bool _IsMobile;
        private string _id;

        public string ID {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }

        /// <summary>
        /// Read-only, and set only by the constructor.
        /// </summary>
        public bool IsMobile {
            get {
                return _IsMobile;
            }
        }

        public string Name {
            get {
                return _Name;
            }
            set {
                _Name = value;
            }
        }

        public AbonentGroup(string ID, string Name, bool IsMobile) {
            this.ID = ID;
            this.Name = Name;
            this._IsMobile = IsMobile;
        }
    }
}
