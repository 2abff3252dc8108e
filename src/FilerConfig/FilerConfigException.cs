/*
 * An exception, visible only inside its assembly, that carries a message and optionally the
 * exception that caused it.
 */
using System;
using System.Runtime.Serialization;

namespace odct.FilerConfig
{
    class FilerConfigException : Exception
    {
        public FilerConfigException() { }
        public FilerConfigException(String message) : base(message) { }
        public FilerConfigException(String message, Exception inner)
            : base(message, inner)
        { }
        public FilerConfigException
        (SerializationInfo info, StreamingContext context) { }
    }
}
