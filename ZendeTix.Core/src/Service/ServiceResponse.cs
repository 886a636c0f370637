using System;
using System.Runtime.Serialization;

namespace ZendeTix.Core.Service
{
    /// <summary>
    /// Service response.
    /// </summary>
    [DataContract]
    public class ServiceResponse
    {
        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public object Message { get; private set; }
        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Exception { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this instance is cancelled.
        /// </summary>
        /// <value><c>true</c> if this instance is cancelled; otherwise, <c>false</c>.</value>
        public bool IsCancelled { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceResponse"/> class.
        /// </summary>
        /// <param name="respMessage">Resp message.</param>
        /// <param name="ex">Ex.</param>
        public ServiceResponse(object respMessage, Exception ex)
        {
            // Message and Exception can both be set: a failed parse may return partial content
            // together with its exception.
            Message = respMessage;
            Exception = ex;
            // This form never marks a response cancelled. Every ServiceResponse built in
            // ServiceClient passes false or uses this form, so IsCancelled stays false there.
            IsCancelled = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceResponse"/> class.
        /// </summary>
        /// <param name="respMessage">Resp message.</param>
        /// <param name="ex">Ex.</param>
        /// <param name="isCancelled">If set to <c>true</c> is cancelled.</param>
        public ServiceResponse(object respMessage, Exception ex, bool isCancelled)
        {
            Message = respMessage;
            Exception = ex;
            IsCancelled = isCancelled;
        }
    }
}
