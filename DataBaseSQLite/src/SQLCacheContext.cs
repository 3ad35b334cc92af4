/*
 * Caches query results keyed by their SQL text, with entries treated as current for five minutes.
 * Every access locks the cache object, so calls from different threads do not interleave. Writers
 * to a table call SetTableUnactual to drop the cached queries that mention it.
 */
using System.Collections;
using System.Linq;

namespace DataBaseSQLite
{
    public class SQLCacheContext
    {
        private Interfaces.HashTableTypedDouble<string, MyDataTable> Cache = new Interfaces.HashTableTypedDouble<string, MyDataTable>();

        public SQLCacheContext()
        {
            lock (Cache)
            {
                // Value is 300 seconds, five minutes.
                Cache.DataActualitySeconds = 5 * 60;
            }
        }

        public void SetCache(string SQL, MyDataTable Data)
        {
            lock (Cache)
            {
                Cache[SQL] = Data;
            }
        }

        public MyDataTable GetCache(string SQL)
        {
            lock (Cache)
            {
                return Cache[SQL];
            }
        }

        public void SetTableUnactual(string cTableName)
        {
            lock (Cache)
            {
                cTableName = cTableName.ToLower();
                ArrayList keysForRemove = new ArrayList();
                // Keys are matched by case-insensitive substring, so clearing 'order' also drops
                // queries on 'orders'.
                foreach (DictionaryEntry e in (Hashtable)Cache)
                {
                    if (e.Key.ToString().ToLower().Contains(cTableName))
                        keysForRemove.Add(e.Key);
                }

                // Removal happens after enumeration because changing a Hashtable while enumerating
                // it throws.
                foreach (var k in keysForRemove)
                    ((Hashtable)Cache).Remove(k);
            }
        }

        public void ClearAll()
        {
            lock (Cache)
            {
                ((Hashtable)Cache).Clear();
            }
        }
    }
}
