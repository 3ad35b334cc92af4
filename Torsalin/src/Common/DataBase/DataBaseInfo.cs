using System;
using System.Runtime.Serialization;

namespace Torsalin.Common.DataBase
{
  /// <summary>
  /// Информация о базе данных
  /// </summary>
  [DataContract]
  [RegisterAsKnownType]
  public class DataBaseInfo
  {
    /// <summary>
    /// Имя базы
    /// </summary>
    [DataMember]
    public string Name { get; set; }
    /// <summary>
    /// Размер БД
    /// </summary>
    [DataMember]
    public int Size { get; set; }
    /// <summary>
    /// Дата последнего бэкапа
    /// </summary>
    [DataMember]
    public DateTime LastBackUpDate { get; set; }
    [DataMember]
    public string TablesVersionXml { get; set; }
    
  }
}
