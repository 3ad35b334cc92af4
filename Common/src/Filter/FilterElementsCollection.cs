/*
 * A typed list of FilterElementBase items built on CollectionBase. Every member forwards to the
 * inner List and casts items back to FilterElementBase on read. A second indexer finds an element
 * by its Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Filter.FilterElements;

namespace Common.Filter
{
    /// <summary>
    /// Wrapper for collection of FC elements
    /// </summary>
    public class FilterElementsCollection : System.Collections.CollectionBase
    {
        public FilterElementBase this[int index]
        {
            get
            {
                return ((FilterElementBase)List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base behavior; clearing works exactly as in CollectionBase.
        /// </summary>
        protected override void OnClear()
        {
            
            base.OnClear();
            
        }

        public FilterElementBase this[string Name]
        {
            get
            {
                // Scans in order using case-sensitive string equality; the first element whose
                // Name matches is returned, and null when none does, which callers use as a
                // not-found test.
                for (int i = 0; i < List.Count; i++)
                    if (((FilterElementBase)List[i]).Name == Name)
                        return ((FilterElementBase)List[i]);
                
                return null;
            }
        }

        public int Add(FilterElementBase value)
        {
            // Returns the index at which the element was stored, which is the count before the
            // call.
            return (List.Add(value));
        }

        public int IndexOf(FilterElementBase value)
        {
            return (List.IndexOf(value));
        }

        public void Insert(int index, FilterElementBase value)
        {
            List.Insert(index, value);
        }

        public void Remove(FilterElementBase value)
        {
            List.Remove(value);
        }

        public bool Contains(FilterElementBase value)
        {
            return (List.Contains(value));
        }

        #region Constructors
        public FilterElementsCollection()
        {
        }
        #endregion
    }
}
