using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
  /// <summary>
  /// Координата: широта и долгота в градусах
  /// </summary>
  [DataContract]
  public class Coordinate
  {
    [DataMember]
    public double Latitude { get; set; }

    [DataMember]
    public double Longitude { get; set; }
  }
}
