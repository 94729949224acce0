/*
 * Base exception of the library: CollectionException derives from it, and Reflection.SetDataMember
 * throws it.
 */
using System;

namespace NORDEREN.Sys
{
    /// <summary>
    /// Basis-Exception für NORDEREN-Funktionen.
    /// </summary>
    [Serializable()]
    public class BJException : Exception
    {
        public BJException()
        {
        }

        public BJException(string message)
            : base(message)
        {
        }

        public BJException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected BJException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
