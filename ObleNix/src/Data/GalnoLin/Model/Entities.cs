/*
 * Plain row classes for the server's reference tables, which GetObjectsResponse lists as known
 * types so they can come back inside its List<object>. They carry no serialization attributes, so
 * each is serialized by its public read-write properties. A property's name is therefore its wire
 * name, and renaming one breaks matching with the server. Keys and links between tables are
 * strings, and only Ter also carries a related object.
 */
namespace Data.GalnoLin.Model.Old
{
    /// <summary>Строка справочника сервера ИАС «Okrug».</summary>
    public class Okrug
    {
        /// <summary>
        /// Keys are strings, and other classes hold string fields of the same type, such as
        /// Ter.id_okrug or Org.id_ter.
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// Numbers and flags are nullable here and throughout, so a value the server leaves out
        /// stays null instead of becoming 0 or false.
        /// </summary>
        public int? year { get; set; }
        public string cod { get; set; }
        public bool? act { get; set; }
        public int? nSort { get; set; }
        public string name { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Ter».</summary>
    public class Ter
    {
        public string id { get; set; }
        /// <summary>
        /// String id kept alongside the ALO object below; nothing here keeps the two consistent.
        /// </summary>
        public string id_alo { get; set; }
        public string id_okrug { get; set; }
        public int? year { get; set; }
        public string cod { get; set; }
        public bool? act { get; set; }
        public decimal? nPl { get; set; }
        public string name { get; set; }
        public decimal? PlAviaZone { get; set; }

        /// <summary>Авиаотделение субъекта (id_alo).</summary>
        public ALO ALO { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «ALO».</summary>
    public class ALO
    {
        public string id { get; set; }
        public string cod { get; set; }
        public string name { get; set; }
        public string sokr { get; set; }
        /// <summary>
        /// Links are plain strings; a value here is not checked against any Ter row.
        /// </summary>
        public string id_ter { get; set; }
        public int? year { get; set; }
        public string loc { get; set; }
        public string poas { get; set; }
        public bool? act { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Lesnichestva».</summary>
    public class Lesnichestva
    {
        public string id { get; set; }
        public string name { get; set; }
        public string id_ter { get; set; }
        public string kod_OIV { get; set; }
        public string kod_LV { get; set; }
        public string kod_LV_unikalniy { get; set; }
        public int? year { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «KatDolg».</summary>
    public class KatDolg
    {
        /// <summary>
        /// Casing differs between classes (Year here but year in Okrug, cName here but name
        /// elsewhere). Serialization matches names exactly, so keep each as written.
        /// </summary>
        public string id { get; set; }
        public string cName { get; set; }
        public string cod { get; set; }
        public string Sokr { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «KatDolgTable1».</summary>
    public class KatDolgTable1
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «KatDolgTable2».</summary>
    public class KatDolgTable2
    {
        public string id { get; set; }
        public string id_KatDolg { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Dolg».</summary>
    public class Dolg
    {
        public string id { get; set; }
        public string cName { get; set; }
        /// <summary>
        /// Dolg holds three separate string links: id_katdolg, id_KatDolgTable1 and
        /// id_KatDolgTable2. None is required or checked here.
        /// </summary>
        public string id_katdolg { get; set; }
        public int? nDolgOrSpec { get; set; }
        public string cod1c { get; set; }
        public string id_KatDolgTable1 { get; set; }
        public string id_KatDolgTable2 { get; set; }
        public string cod { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «ParachuteProp».</summary>
    public class ParachuteProp
    {
        /// <summary>
        /// The key here is ParachutePropId, not id, and District and Marka follow the same
        /// PascalCase style.
        /// </summary>
        public string ParachutePropId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool? IsActive { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Prinad».</summary>
    public class Prinad
    {
        public string id { get; set; }
        public string name { get; set; }
        public string name_god { get; set; }
        public string cod { get; set; }
        public int? year { get; set; }
        public bool? act { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Prich».</summary>
    public class Prich
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? year { get; set; }
        public bool? act { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Zona».</summary>
    public class Zona
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? year { get; set; }
        public bool? act { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Org».</summary>
    public class Org
    {
        public string id { get; set; }
        public string name { get; set; }
        public int? year { get; set; }
        /// <summary>
        /// Contact fields are free-text strings with no format check.
        /// </summary>
        public string email { get; set; }
        public string id_ter { get; set; }
        public string id_prinad { get; set; }
        public string okpo { get; set; }
        public string fio { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        public string teletype { get; set; }
        public string prim { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «District».</summary>
    public class District
    {
        public string DistrictId { get; set; }
        public string Name { get; set; }
        public int? Year { get; set; }
        public string Code { get; set; }
        public string TerId { get; set; }
        public bool? IsActive { get; set; }
    }

    /// <summary>Строка справочника сервера ИАС «Marka».</summary>
    public class Marka
    {
        public string MarkaId { get; set; }
        public string Name { get; set; }
        public int? Year { get; set; }
        public string MarkaCode { get; set; }
        public string AircraftKindId { get; set; }
        public bool? IsActive { get; set; }
    }
}
