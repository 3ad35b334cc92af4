/*
 * Carries a table's name, the keys of its changed entities and its last sync time. The key list
 * starts empty and can be reassigned only inside this assembly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Torsalin.Common.DataBase
{
  [DataContract]
  [RegisterAsKnownType]
  public class SyncTableAnalyseResult
  {
    [DataMember]
    public string Name { get; set; }
    
    [DataMember]
    public List<EntityKey> ChangedElements { get; internal set;}
    
    [DataMember]
    public DateTime LastSyncDateTime { get; set; }
    
    public SyncTableAnalyseResult()
    {
      ChangedElements = new List<EntityKey>();
    }
   
  }
}
