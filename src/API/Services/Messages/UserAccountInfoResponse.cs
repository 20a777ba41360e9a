using System.Runtime.Serialization;

namespace SyteVia.API.Services.Messages
{
    /// <summary>
    /// MiscService's answer for a registration key.
    /// </summary>
    [DataContract]
    public class UserAccountInfoResponse
    {
        [DataMember]
        public bool IsExpired { get; set; }
    }
}
