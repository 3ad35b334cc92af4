/*
 * Records a table's sync state: its last sync date, its last data modification date and a list of
 * changed elements of any type. The list starts empty and can be reassigned only inside this
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torsalin.Common.DataBase
{/// <summary>
/// Информация о синхронизируемой таблице
/// </summary>
  [DataContract]
  [RegisterAsKnownType]
  public class SyncTableInfo
  {
    /// <summary>
    /// Имя синхронизируемой таблице
    /// </summary>
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public DateTime LastSyncDate { get; set; }
    [DataMember]
    public DateTime LastModifyDataDate { get; set; }
    [DataMember]
    public List<object> ChangedElements { get; internal set;}
    
    public SyncTableInfo()
    {
      ChangedElements = new List<object>();
    }
    
  }
}
