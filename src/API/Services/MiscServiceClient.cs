using System.ServiceModel;

using SyteVia.API.Services.Messages;

namespace SyteVia.API.Services
{
    /// <summary>
    /// WCF client of MiscService; its endpoint comes from the calling program's config file.
    /// </summary>
    public class MiscServiceClient : ClientBase<IMiscService>, IMiscService
    {
        public WhiteLabelMetaData[] GetWhiteLabelMetaData(string apiKey)
        {
            return Channel.GetWhiteLabelMetaData(apiKey);
        }

        public UserAccountInfoResponse GetUserAccountInfo(string apiKey, string registrationKey)
        {
            return Channel.GetUserAccountInfo(apiKey, registrationKey);
        }
    }
}
