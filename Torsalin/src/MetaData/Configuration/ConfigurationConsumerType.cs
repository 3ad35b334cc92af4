/*
 * A flags set of the consumers that a configuration targets, serialized by member name.
 */
using System;

namespace Torsalin.MetaData.Configuration
{
    [Flags]
    [System.Runtime.Serialization.DataContract]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
    public enum ConfigurationConsumerType
    {
        /// <summary>
        /// All is 7, the bits of Grid, Card and Report (1 | 2 | 4).
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        All = 7,

        [System.Runtime.Serialization.EnumMember]
        Grid = 1,

        [System.Runtime.Serialization.EnumMember]
        Card = 2,

        /// <summary>
        /// Arrangement is 3, the same bits as Grid | Card.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Arrangement = 3,

        [System.Runtime.Serialization.EnumMember]
        Report = 4
    }
}
