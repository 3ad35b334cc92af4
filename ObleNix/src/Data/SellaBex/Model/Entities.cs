/*
 * Local counterparts of the server's reference rows in Data.GalnoLin.Model.Old: the same fifteen
 * classes with the same property names and types, so a row maps across by matching names. The only
 * difference is Ter, which has no ALO object here and keeps just the id_alo string. Like the
 * server classes, these carry no attributes and no logic. Keys and cross-table links are strings,
 * and missing values are null.
 */
namespace Data.SellaBex.Model
{
    /// <summary>Строка локального справочника «Okrug».</summary>
    public class Okrug
    {
        /// <summary>
        /// Property names match the server Okrug exactly, and renaming one here breaks any copy
        /// that pairs properties by name.
        /// </summary>
        public string id { get; set; }
        public int? year { get; set; }
        public string cod { get; set; }
        public bool? act { get; set; }
        public int? nSort { get; set; }
        public string name { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка локального справочника «Ter».</summary>
    public class Ter
    {
        public string id { get; set; }
        /// <summary>
        /// Only the id is kept; finding the ALO row means matching this value against ALO.id.
        /// </summary>
        public string id_alo { get; set; }
        public string id_okrug { get; set; }
        public int? year { get; set; }
        public string cod { get; set; }
        public bool? act { get; set; }
        /// <summary>
        /// nPl and PlAviaZone are decimal? as on the server, so copying between the two loses no
        /// precision.
        /// </summary>
        public decimal? nPl { get; set; }
        public string name { get; set; }
        public decimal? PlAviaZone { get; set; }
    }

    /// <summary>Строка локального справочника «ALO».</summary>
    public class ALO
    {
        public string id { get; set; }
        public string cod { get; set; }
        public string name { get; set; }
        public string sokr { get; set; }
        public string id_ter { get; set; }
        public int? year { get; set; }
        public string loc { get; set; }
        public string poas { get; set; }
        public bool? act { get; set; }
    }

    /// <summary>Строка локального справочника «Lesnichestva».</summary>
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

    /// <summary>Строка локального справочника «KatDolg».</summary>
    public class KatDolg
    {
        public string id { get; set; }
        public string cName { get; set; }
        public string cod { get; set; }
        /// <summary>
        /// Sokr and Year are capitalised here but sokr and year in Okrug; keep each class's casing
        /// as on the server.
        /// </summary>
        public string Sokr { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка локального справочника «KatDolgTable1».</summary>
    public class KatDolgTable1
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка локального справочника «KatDolgTable2».</summary>
    public class KatDolgTable2
    {
        public string id { get; set; }
        public string id_KatDolg { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка локального справочника «Dolg».</summary>
    public class Dolg
    {
        public string id { get; set; }
        public string cName { get; set; }
        /// <summary>
        /// Three string fields hold other tables' keys, and none is checked here.
        /// </summary>
        public string id_katdolg { get; set; }
        public int? nDolgOrSpec { get; set; }
        public string cod1c { get; set; }
        public string id_KatDolgTable1 { get; set; }
        public string id_KatDolgTable2 { get; set; }
        public string cod { get; set; }
    }

    /// <summary>Строка локального справочника «ParachuteProp».</summary>
    public class ParachuteProp
    {
        /// <summary>
        /// The key property is named ParachutePropId rather than id, and District and Marka use the
        /// same PascalCase style.
        /// </summary>
        public string ParachutePropId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool? IsActive { get; set; }
        public int? Year { get; set; }
    }

    /// <summary>Строка локального справочника «Prinad».</summary>
    public class Prinad
    {
        public string id { get; set; }
        public string name { get; set; }
        public string name_god { get; set; }
        public string cod { get; set; }
        public int? year { get; set; }
        /// <summary>
        /// act is bool?, so an unknown flag is null rather than false, and a filter on act == true
        /// skips those rows.
        /// </summary>
        public bool? act { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка локального справочника «Prich».</summary>
    public class Prich
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? year { get; set; }
        public bool? act { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка локального справочника «Zona».</summary>
    public class Zona
    {
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
        public int? year { get; set; }
        public bool? act { get; set; }
        public string sokr { get; set; }
    }

    /// <summary>Строка локального справочника «Org».</summary>
    public class Org
    {
        public string id { get; set; }
        public string name { get; set; }
        public int? year { get; set; }
        public string email { get; set; }
        public string id_ter { get; set; }
        public string id_prinad { get; set; }
        public string okpo { get; set; }
        /// <summary>
        /// Contact fields are plain strings with no format checks.
        /// </summary>
        public string fio { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        public string teletype { get; set; }
        public string prim { get; set; }
    }

    /// <summary>Строка локального справочника «District».</summary>
    public class District
    {
        public string DistrictId { get; set; }
        public string Name { get; set; }
        public int? Year { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// TerId is a string like Ter.id, named in PascalCase unlike Org.id_ter.
        /// </summary>
        public string TerId { get; set; }
        public bool? IsActive { get; set; }
    }

    /// <summary>Строка локального справочника «Marka».</summary>
    public class Marka
    {
        public string MarkaId { get; set; }
        public string Name { get; set; }
        public int? Year { get; set; }
        public string MarkaCode { get; set; }
        /// <summary>
        /// AircraftKindId is a string id, and no class in this namespace holds a matching key.
        /// </summary>
        public string AircraftKindId { get; set; }
        public bool? IsActive { get; set; }
    }
}
