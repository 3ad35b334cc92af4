/*
 * Pairs an entity object with its EntityState as a serializable contract; both values are set once
 * in the constructor and exposed read-only.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using System.Data;
using System.Data.Entity;


namespace Torsalin.Common.Querying
{
    [DataContract]
    [RegisterAsKnownType]
    public class EntityStateEntry
    {
        /// <summary>
        /// DataMember sits on the fields, not the getter-only properties, so both values still
        /// round-trip through serialization.
        /// </summary>
        [DataMember]
        object entity;
        /// <summary>
        /// The states of the entity
        /// </summary>
        [DataMember]
        EntityState state;

        public EntityStateEntry(object entity, EntityState state)
        {
            this.entity = entity;
            this.state = state;
        }

        public object Entity { get { return entity; } }

        public EntityState State { get { return state; } }

    }
}
