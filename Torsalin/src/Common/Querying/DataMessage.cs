/*
 * Holds a message as a header plus a body of any type, both serialized; SecurityObject has no
 * DataMember, so it is left out of serialization.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data.Entity;

namespace Torsalin.Common.Querying
{
    [DataContract]
    [RegisterAsKnownType]
    public class DataMessage
    {
        public DataMessage()
        {
            // The header starts non-null so callers can set its fields at once.
            MessageHeader = new DataMessageHeader();
        }

        [DataMember]
        public DataMessageHeader MessageHeader
        {
            get;
            set;
        }

        [DataMember]
        public object MessageBody
        {
            get;
            set;
        }

        public object SecurityObject
        {
            get;
            set;
        }

       
    }
}
