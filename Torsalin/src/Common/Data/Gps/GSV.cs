/*
 * Holds the satellites reported in GSV data, with lookup by PRN and a count of those reporting a
 * nonzero signal-to-noise value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
  /// <summary>
  /// GSV содержит данные о количестве принимаемых спутников
  /// </summary>
  [DataContract]
  public class GSV
  {

    [DataMember]
    public IList<Satellite> Satellites { get; private set; }

    public GSV()
    {
      Satellites = new List<Satellite>();
    }

    public Satellite GetSatelliteByPRN(string PRN)
    {
      return Satellites.FirstOrDefault(x => x.PRN == PRN);
    }

    public int GetSatelliteInViewCount()
    {
      // A satellite whose SNR is zero is not counted as in view.
      return Satellites.Count(x => x.SNR > 0);
    }
  }
}
