using System.Runtime.Serialization;

namespace ZendeTix.Core.Service
{
    /// <summary>
    /// Service response message.
    /// </summary>
    [DataContract]
    public class ServiceResponseMessage
    {
        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        /// <value>The body.</value>
        [DataMember(Name = "Body")]
        public object Body { get; set; }
    }
}
