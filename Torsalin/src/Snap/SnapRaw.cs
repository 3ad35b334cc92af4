/*
 * Carries a raw byte payload with integer Source and Dest values as a DataContract for
 * serialization.
 */
#define CODE_ANALYSIS
using System;
using System.Runtime.Serialization;

namespace Torsalin.Snap
{
    [DataContract]
    public class SnapRaw
    {
        /// <summary>
        /// SuppressMessage takes effect only when CODE_ANALYSIS is defined, which the directive at
        /// the top of the file does.
        /// </summary>
        [DataMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public Byte[] Data { get; set; }
        [DataMember]
        public Int32 Source { get; set; }
        [DataMember]
        public Int32 Dest { get; set; }

    }
}
