namespace ZendeTix.Core.Common
{
    /// <summary>
    /// Plain data carrier, not an Exception. The stack trace and inner exception are stored as
    /// text, so the object can be serialized.
    /// </summary>
    public class AppException
    {
        /// <summary>
        /// Gets or sets the user message.
        /// </summary>
        /// <value>The user message.</value>
        public string UserMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the stack trace.
        /// </summary>
        /// <value>The stack trace.</value>
        public string StackTrace
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the inner exception.
        /// </summary>
        /// <value>The inner exception.</value>
        public string InnerException
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>The level.</value>
        public ExceptionLevel Level
        {
            get;
            set;
        }
    }
}
