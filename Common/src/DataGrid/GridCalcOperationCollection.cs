/*
 * Keeps GridCalcOperation entries in an ordered list that can be searched, replaced or removed by
 * ColumnName through the string indexer.
 */
using System;
using System.Collections;

namespace Common.DataGrid
{
    public class GridCalcOperationCollection : CollectionBase
    {
        public GridCalcOperation this[string ColumnName] 
        {
            // Linear scan that returns the first exact ColumnName match, or null when none
            // matches.
            get
            {
                foreach(GridCalcOperation gc in this)
                {
                    if(gc.ColumnName == ColumnName)
                    {
                        return gc;
                    }
                }
				
                return null;
            }

            set
            {
                // Replaces the first match in place, keeping its position, or appends when none
                // exists; the value's own ColumnName is not checked against the key.
                GridCalcOperation	old = this[ColumnName];
                if(old != null)
                {
                    List[List.IndexOf(old)] = value;
                }
                else
                {
                    List.Add(value);
                }
            }
        }

		public void Add(GridCalcOperation oper)
		{
			List.Add(oper); 
		}

        public void RemoveAt(int i)
        {
            List.RemoveAt(i);
        }

        public void Remove(string ColumnName)
        {
            // Removes only the first match, and an unknown name is ignored.
            if(this[ColumnName] != null)
            {
                List.Remove(this[ColumnName]);
            }
        }

        public void Remove(GridCalcOperation Elem)
        {
            List.Remove(Elem);
        }
    }
}
