/*
 * Holds the sender, recipient and subject strings of a message header as data-contract members;
 * all three start null because the empty constructor sets nothing.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Torsalin.Common.Querying
{
    [DataContract]
    [RegisterAsKnownType]
    public class DataMessageHeader
    {
        public DataMessageHeader()
        {
        }

        [DataMember]
        public string MessageFrom
        {
            get;
            set;
        }

        [DataMember]
        public string MessageTo
        {
            get;
            set;
        }

        [DataMember]
        public string MessageSubject
        {
            get;
            set;
        }


    }
}
