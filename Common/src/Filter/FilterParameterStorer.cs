/*
 * Keeps filter element values in memory, keyed by filter name, so a BaseFilterComponent can get
 * back its earlier selections. SaveFilterState reads each element's objects into a per-filter
 * table. RestoreFilterState writes them back by element name and then refreshes the filter, and
 * RemoveRecord forgets a filter. Passing bSaveBeforeClean makes the filter save itself again
 * whenever it raises FilterCleaning.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Common.Filter
{
    public class FilterParameterStorer
    {
        /// <summary>
        /// Static, so every instance reads and writes the same table, which maps filter name to a
        /// Hashtable of element name to object[].
        /// </summary>
        static Hashtable FilterNames;

        public FilterParameterStorer()
        {
            if(FilterNames == null)
                FilterNames = new Hashtable();
        }

        /// <summary>
        /// Запоминает состояние фильтра и удаляет старое сохраннное состояние,
        /// если таковое было.
        /// </summary>
        public void SaveFilterState(BaseFilterComponent ctrl)
        {
            if (ctrl != null && ctrl.FilterElementCollection.Count > 0 && ctrl.FilterName != null)
            {
                // Any earlier snapshot for the same name is dropped first, because Hashtable.Add
                // throws on an existing key.
                if (FilterNames.Contains(ctrl.FilterName))
                    FilterNames.Remove(ctrl.FilterName);
                    
                Hashtable hsTmp = new Hashtable();

                foreach (Filter.FilterElements.FilterElementBase tmpFE in ctrl.FilterElementCollection)
                {
                    object[] obj; string[] sObj; string sWhere;
                    tmpFE.TryGetObjects(true, out obj, out sObj, out sWhere);
                    // Two elements with the same Name would make this Add throw.
                    hsTmp.Add(tmpFE.Name, obj);
                }

                FilterNames.Add(ctrl.FilterName, hsTmp);
            }
        }

        /// <summary>
        /// Восстаналивает состояние фильтра из старого сохраннного состояния,
        /// если таковое было.
        /// </summary>
        public void RestoreFilterState(BaseFilterComponent ctrl, bool bSaveBeforeClean)
        {
            if (ctrl != null && ctrl.FilterName != null && FilterNames.Contains(ctrl.FilterName))
            {
                bool bIsReady = ctrl.IsReady;
                // IsReady is held false while values are written and then set back to whatever it
                // was.
                ctrl.IsReady = false;

                foreach (DictionaryEntry DE in (Hashtable)FilterNames[ctrl.FilterName])
                {
                    // Saved entries whose element no longer exists in the collection are skipped.
                    if(ctrl.FilterElementCollection[DE.Key.ToString()] != null)
                    ctrl.FilterElementCollection[DE.Key.ToString()].TrySetObjects((object[])DE.Value);   
                }

                ctrl.IsReady = bIsReady;
                
            }

            if (bSaveBeforeClean) 
                ctrl.FilterCleaning += new FilterCleaningDelegate(ctrl_FilterCleaning);
            
            // Runs whether or not a snapshot was found.
            ctrl.UpdateFilter(FilterChangeSourceEnum.FromCode);            
        }

        /// <summary>
        /// Remove record (if it present) for this filter name
        /// </summary>
        public void RemoveRecord(BaseFilterComponent ctrl)
        {
            if (ctrl.FilterName!=null && FilterNames.Contains(ctrl.FilterName))                
                FilterNames.Remove(ctrl.FilterName);
        }

        void ctrl_FilterCleaning(object sender, object Param)
        {
            SaveFilterState((BaseFilterComponent)sender);
        }
    }
}
