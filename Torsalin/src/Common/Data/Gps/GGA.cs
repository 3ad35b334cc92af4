using System;
using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
  /// <summary>
  /// GGA строка положения и качества определения координат
  /// </summary>
  [DataContract]
  public class GGA
  {
    /// <summary>
    /// Time of fix. Текущее время
    /// </summary>
    [DataMember]
    public DateTime TimeOfFix { get; set; }

    /// <summary>
    /// Долгота и широта
    /// </summary>
    [DataMember]
    public Coordinate Position { get; set; }

    /// <summary>
    /// Качество определения координат
    /// </summary>
    [DataMember]
    public FixQualityEnum FixQuality { get; set; }

    /// <summary>
    /// Число спутников, по которым определены координаты
    /// </summary>
    [DataMember]
    public int SatellitesInUse { get; set; }

    /// <summary>
    /// Высота над уровнем моря в метрах
    /// </summary>
    [DataMember]
    public double Altitude { get; set; }
  }
}
