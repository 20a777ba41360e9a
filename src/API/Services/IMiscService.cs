using System.ServiceModel;

using SyteVia.API.Services.Messages;

namespace SyteVia.API.Services
{
    /// <summary>
    /// Name fixes the contract name on the wire, so renaming the interface doesn't change it.
    /// </summary>
    [ServiceContract(Name = "MiscService")]
    public interface IMiscService
    {
        [OperationContract]
        WhiteLabelMetaData[] GetWhiteLabelMetaData(string apiKey);

        [OperationContract]
        UserAccountInfoResponse GetUserAccountInfo(string apiKey, string registrationKey);
    }
}
