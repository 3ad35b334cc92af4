using System;
using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
  /// <summary>
  /// RMC трока координат и скорости движения
  /// </summary>
  [DataContract]
  public class RMC
  {
    /// <summary>
    /// Status. Valid(Yes/No). Возможные значения 
    /// A=Yes {A}ctive or 
    /// V=No {V}oid.
    /// </summary>

    [DataMember]
    public StatusEnum Status { get; set; }
    /// <summary>
    /// Долгота и широта
    /// </summary>

    [DataMember]
    public Coordinate Position { get; set; }
    /// <summary>
    /// Скорость в узлах. 1 knot=1.85 km
    /// </summary>

    [DataMember]
    public double Speed { get; set; }
    /// <summary>
    /// Направление движения (курс) 
    /// </summary>

    [DataMember]
    public double Course { get; set; }
    /// <summary>
    /// Магнитное отклонение
    /// </summary>

    [DataMember]
    public double MagneticVariation { get; set; }
    /// <summary>
    /// Time of fix. Текущее время
    /// </summary>

    [DataMember]
    public DateTime TimeOfFix { get; set; }
  }
}
