/*
 * Signals a configuration error as a TorsalinException subtype; each constructor only forwards its
 * message, inner exception or serialization data to the base.
 */
using Torsalin.Exceptions;
using System;
using System.Runtime.Serialization;

namespace Torsalin.MetaData.Configuration
{
    [Serializable()]
    public class GenUIConfigurationException : TorsalinException
    {
        public GenUIConfigurationException(string message)
            : base(message)
        {
            
        }

        /// <summary>
        /// The cast makes this call bind to a base constructor taking Exception rather than to any
        /// overload taking TorsalinException.
        /// </summary>
        public GenUIConfigurationException(string message, TorsalinException innerEx)
            : base(message, (Exception)innerEx)
        {

        }

        public GenUIConfigurationException(string message, Exception innerEx)
            : base(message, innerEx)
        {

        }

        protected GenUIConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
