/*
 * Describes a log entry serialized with Newtonsoft.Json: a MessageHeader with client, user and
 * event details, plus a free-form string dictionary of parameters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZendeTix.Core
{
    [JsonObject("WriteLog")]
    public class LogMessage
    {
        /// <summary>
        /// Serialized under the JSON name SimpleLog instead of Message.
        /// </summary>
        [JsonProperty("SimpleLog")]
        public MessageHeader Message { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
    }

    public class MessageHeader
    {
        /// <summary>
        /// Records both ServerTime and ClientTime. ClientType, OperatingSystem and LogLevel are
        /// plain integers with no enum tied to them here.
        /// </summary>
        public Guid ID { get; set; }
        public DateTime ServerTime { get; set; }
        public DateTime ClientTime { get; set; }
        public int ClientType { get; set; }
        public int OperatingSystem { get; set; }
        public string Version { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string LogType { get; set; }
        public string LogWriteType { get; set; }
        public int LogLevel { get; set; }
        public string Module { get; set; }
        public string LogEventID { get; set; }
        public string LogEventName { get; set; }
        public string Messages { get; set; }
        public string Remark { get; set; }
        public string HardwareModel { get; set; }
        public string IMEI { get; set; }

    }
}
