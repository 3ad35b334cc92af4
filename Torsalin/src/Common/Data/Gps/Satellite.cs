using System;
using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
  /// <summary>
  /// Спутник
  /// </summary>
  [DataContract]
  public class Satellite:ICloneable
  {
    /// <summary>
    /// No of Satellite
    /// </summary>
    [DataMember]
    public string PRN;
    /// <summary>
    /// угол между спутником и горизонталью
    /// </summary>
    [DataMember]
    public byte Elevation;
    /// <summary>
    /// азимут спутника в градусах от 0 до 359
    /// </summary>
    [DataMember]
    public short Azimuth;
    /// <summary>
    /// уровень сигнала спутника
    /// </summary>
    [DataMember]
    public byte SNR;

    public object Clone()
    {
      // All fields are value types or strings, so this member copy shares nothing mutable with the
      // source.
      return new Satellite() { Azimuth = Azimuth, Elevation = Elevation, PRN = PRN, SNR = SNR };
    }
  }
}
