/*
 * Holds one subscriber: id, name, info text, number, type and group. Whether it is mobile is taken
 * from its group.
 */
namespace Linking.Base {
    public class Abonent {
        private string _id;
        private string _Name;
        private string _AbonentInfo;
        private string _Number;
        private AbonentTypeEnum _AbonentType;
        private AbonentGroup _Group;

        public AbonentTypeEnum AbonentType {
            get {
                return _AbonentType;
            }
            set {
                _AbonentType = value;
            }
        }

        public string Number {
            get {
                return _Number;
            }
            set {
                _Number = value;
            }
        }

        public string AbonentInfo {
            get {
                return _AbonentInfo;
            }
            set {
                _AbonentInfo = value;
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

        public string ID {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }

        public AbonentGroup Group {
            get {
                return _Group;
            }
            set {
                _Group = value;
            }
        }

        public bool IsMobile {
            get {
                // False when no group is assigned; otherwise the group's IsMobile value.
                return (_Group != null) && _Group.IsMobile;
            }
        }
    }

    /// <summary>
    /// Тип абонента (_Abonent.nAboType хранит его номер)
    /// </summary>
    public enum AbonentTypeEnum {
    }
}
