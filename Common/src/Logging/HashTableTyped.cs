/*
 * Hashtable whose hiding indexer and Add overload take only T keys, while values stay untyped
 * objects.
 */
using System.Collections;

namespace Common.Logging
{
    public class HashTableTyped<T> : Hashtable
    {
        public HashTableTyped() : base()
        {
        }

        /// <summary>
        /// Hides rather than overrides, so code holding this as a plain Hashtable uses the base
        /// indexer and any key type.
        /// </summary>
        public new object this[T key]
        {
            get { return base[key]; }
            set { base[key] = value; }
        }

        public void Add(T key, object value)
        {
            base.Add(key, value);
        }
    }
}
