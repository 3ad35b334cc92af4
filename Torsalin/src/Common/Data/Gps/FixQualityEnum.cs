/*
 * Enumerates GPS fix quality as invalid, plain GPS or differential GPS, serializable through data
 * contracts.
 */
using System.Runtime.Serialization;

namespace Torsalin.Common.Data.Gps
{
    [DataContract]
    public enum FixQualityEnum
    {
        [EnumMember]
        Invalid,
        [EnumMember]
        GPS,
        [EnumMember]
        DGPS
    }
}
