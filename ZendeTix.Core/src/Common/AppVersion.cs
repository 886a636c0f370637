using System;
using System.Runtime.Serialization;

namespace ZendeTix.Core.Common
{
    /// <summary>
    /// App version.
    /// </summary>
    [DataContract]
    public class AppVersion
    {
        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        /// <value>The platform.</value>
        [DataMember]
        public string Platform { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        [DataMember]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>The URL.</value>
        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the release date.
        /// </summary>
        /// <value>The release date.</value>
        [DataMember]
        public string ReleaseDate { get; set; }

        /// <summary>
        /// 是否强制更新
        /// </summary>
        /// <value><c>true</c> if force update; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool ForceUpdate { get; set; }
    }
}
