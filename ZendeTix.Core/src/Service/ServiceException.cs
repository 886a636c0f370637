using System;

namespace ZendeTix.Core.Service
{
    /// <summary>
    /// Service exception.
    /// </summary>
    public class ServiceException : Exception
    {
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>The error code.</value>
        public ServiceExceptionCode ErrorCode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceException"/> class.
        /// </summary>
        public ServiceException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceException"/> class.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        public ServiceException(ServiceExceptionCode errorCode)
            : base(errorCode.ToString())
        {
            // The message is the code's enum name, so Message and ErrorCode always agree when
            // built from a code.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceException"/> class.
        /// </summary>
        /// <param name="errorCode">Error code.</param>
        /// <param name="innerException">Inner exception.</param>
        public ServiceException(ServiceExceptionCode errorCode, Exception innerException)
            : base(errorCode.ToString(), innerException)
        {
            // Same pairing of code and message, with the underlying failure kept as
            // InnerException.
            ErrorCode = errorCode;
        }
    }
}
