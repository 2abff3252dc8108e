/*
 * Declares the program's own exception types. Each is an internal Exception subclass with the
 * usual four constructors: none, message, message with inner exception, and serialization data. No
 * type adds fields or behavior, so callers tell failures apart only by type in catch clauses.
 * Credentials.VerifyConnection throws OdctNullMessengerException when no messenger has been set.
 */
using System;
using System.Runtime.Serialization;

namespace odct
{
    /// <summary>
    /// Being internal, these types can only be named in catch clauses inside this assembly; outside
    /// code sees them as plain Exception.
    /// </summary>
    class OdctSpiDownloadFailed : Exception
    {
        public OdctSpiDownloadFailed() { }
        public OdctSpiDownloadFailed(String message) : base(message) { }
        /// <summary>
        /// Passing the underlying error to this constructor keeps it as InnerException, so its
        /// stack trace survives the rethrow.
        /// </summary>
        public OdctSpiDownloadFailed(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctSpiDownloadFailed
        (SerializationInfo info, StreamingContext context) { }
    }

    class OdctClusterCounterCollectionFailedException : Exception
    {
        public OdctClusterCounterCollectionFailedException() { }
        public OdctClusterCounterCollectionFailedException(String message) : base(message) { }
        public OdctClusterCounterCollectionFailedException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctClusterCounterCollectionFailedException
        (SerializationInfo info, StreamingContext context) { }
    }

    class OdctSpiProbablyNotConfiguredException : Exception
    {
        public OdctSpiProbablyNotConfiguredException() { }
        public OdctSpiProbablyNotConfiguredException(String message) : base(message) { }
        public OdctSpiProbablyNotConfiguredException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctSpiProbablyNotConfiguredException
        (SerializationInfo info, StreamingContext context) { }
    }

    class OdctSpiWebException : Exception
    {
        public OdctSpiWebException() { }
        public OdctSpiWebException(String message) : base(message) { }
        public OdctSpiWebException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctSpiWebException
        (SerializationInfo info, StreamingContext context) { }
    }

    class OdctSpiOtherException : Exception
    {
        public OdctSpiOtherException() { }
        public OdctSpiOtherException(String message) : base(message) { }
        public OdctSpiOtherException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctSpiOtherException
        (SerializationInfo info, StreamingContext context) { }
    }



    class OdctMissingCredentialsException : Exception
    {
        public OdctMissingCredentialsException() { }
        public OdctMissingCredentialsException(String message) : base(message) { }
        public OdctMissingCredentialsException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctMissingCredentialsException
        (SerializationInfo info, StreamingContext context) { }
    }

    class OdctZapiException : Exception
    {
        public OdctZapiException() { }
        public OdctZapiException(String message) : base(message) { }
        public OdctZapiException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctZapiException
        (SerializationInfo info, StreamingContext context) { }
    }

    /// <summary>
    /// Credentials.VerifyConnection throws this when Verify was given no messenger, before any
    /// request is sent.
    /// </summary>
    class OdctNullMessengerException : Exception
    {
        public OdctNullMessengerException() { }
        public OdctNullMessengerException(String message) : base(message) { }
        public OdctNullMessengerException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctNullMessengerException
        (SerializationInfo info, StreamingContext context) { }
    }
    class OdctCmaplFailureException : Exception
    {
        public OdctCmaplFailureException() { }
        public OdctCmaplFailureException(String message) : base(message) { }
        public OdctCmaplFailureException(String message, Exception inner)
            : base(message, inner)
        { }
        public OdctCmaplFailureException
        (SerializationInfo info, StreamingContext context) { }
    }
}
