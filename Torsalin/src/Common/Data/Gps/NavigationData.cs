/*
 * Groups the GGA, RMC and GSV data with the current GPS device configuration as one serializable
 * data contract.
 */
using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
  [DataContract]
  public class NavigationData
  {

    [DataMember]
    public GGA GgaData { get; set; }

    [DataMember]
    public RMC RmcData { get; set; }

    [DataMember]
    public GSV GsvData { get; set; }

    [DataMember]
    public GpsDeviceConfigure CurrentGpsDevice { get; set; }
  }
}
