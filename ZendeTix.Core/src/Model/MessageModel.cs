/*
 * Data contract with a title and a description, serialized under the lowercase names title and
 * description.
 */
using System.Runtime.Serialization;

namespace ZendeTix.Core.Model
{
    [DataContract()]
    public  class MessageModel
    {
        [DataMember(Name = "title")]
        public string Title { set; get; }

        [DataMember(Name = "description")]
        public string Description { set; get; }
    }
}
