/*
 * Declares GPS data callback delegates and a Hashtable whose string keys are matched without
 * regard to case.
 */
using System;
using System.Collections;
using System.Xml.XPath;

namespace Interfaces
{
    public delegate void BoolSimpleDelegate(Boolean result);
    
    public delegate void GPSDataRecievedDelegate(String Abonent, Byte nMarsh, Byte nBlock, String DataTag, Byte[] bData, Byte[] bFullData);
    public delegate void GPSContourDataRecievedDelegate(String Abonent, String FireNumber, Byte nMarsh, Byte nBlock, String DataTag, Byte[] bData, Byte[] bFullData);
    public delegate void GPSPlacementDataRecived(String Abonent, String Data, String DataTag, Byte[] bFullData);
    public delegate void GPSPointRecieve(String Abonent, Object Data);

    /// <summary>
    /// Add, Contains, ContainsKey, the indexer and Remove all lower string keys with the current
    /// culture's ToLower before they reach the base table. So Add("Name", v) is found by ["NAME"],
    /// while non-string keys pass unchanged. Enumerating Keys yields the lowered strings.
    /// </summary>
    public class DataGridHashTable : Hashtable
    {
        public DataGridHashTable() : base() { }
        /// <summary>
        /// Because keys are lowered first, adding "Name" after "name" counts as a duplicate and
        /// Hashtable.Add throws ArgumentException. Use the indexer to overwrite instead.
        /// </summary>
        public override void Add(object key, object value)
        {
            if (key is String)
                base.Add(Convert.ToString(key).ToLower(), value);
            else
                base.Add(key, value);
        }
        public override bool Contains(object key)
        {
            if (key is String)
                return base.Contains(Convert.ToString(key).ToLower());
            else
                return base.Contains(key);
        }
        public override bool ContainsKey(object key)
        {
            if (key is String)
                return base.ContainsKey(Convert.ToString(key).ToLower());
            else
                return base.ContainsKey(key);
        }
        public override object this[object key]
        {
            get
            {
                if (key is String)
                    return base[Convert.ToString(key).ToLower()];
                else
                    return base[key];
            }
            set
            {
                if (key is String)
                    base[Convert.ToString(key).ToLower()] = value;
                else
                    base[key] = value;
            }
        }
        public override void Remove(object key)
        {
            if (key is String)
                base.Remove(Convert.ToString(key).ToLower());
            else
                base.Remove(key);
        }
    }
}
