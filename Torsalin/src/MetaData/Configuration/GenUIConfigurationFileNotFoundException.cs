/*
 * Marks a missing configuration file; as a GenUIConfigurationException subtype it is caught by
 * handlers of configuration errors in general, yet can also be caught on its own.
 */
using Torsalin.Exceptions;
using System;
using System.Runtime.Serialization;

namespace Torsalin.MetaData.Configuration
{
    [Serializable()]
    public class GenUIConfigurationFileNotFoundException : GenUIConfigurationException
    {
        public GenUIConfigurationFileNotFoundException(string message)
            : base(message)
        {
            
        }

        /// <summary>
        /// Binds to the parent's TorsalinException overload, which performs the cast to Exception
        /// before reaching the base.
        /// </summary>
        public GenUIConfigurationFileNotFoundException(string message, TorsalinException innerEx)
            : base(message, innerEx)
        {

        }

        public GenUIConfigurationFileNotFoundException(string message, Exception innerEx)
            : base(message, innerEx)
        {

        }

        protected GenUIConfigurationFileNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }
}
