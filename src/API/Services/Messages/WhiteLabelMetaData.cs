using System.Runtime.Serialization;

namespace SyteVia.API.Services.Messages
{
    /// <summary>
    /// An application that MiscService lists for an API key.
    /// </summary>
    [DataContract]
    public class WhiteLabelMetaData
    {
        [DataMember]
        public string ProcessName { get; set; }
    }
}
