// Stand-in for the MiscService server, which can't be had here: it serves the library's own
// MiscService contract from a data file, and refuses every licence.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;

using SyteVia.API.Services;
using SyteVia.API.Services.Messages;

namespace SyteVia.Stubs.MiscService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class MiscService : IMiscService
    {
        private readonly string _dataFile;

        /// <summary>
        /// dataFile lists one application a line: the API key, a space, the process name.
        /// </summary>
        public MiscService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public WhiteLabelMetaData[] GetWhiteLabelMetaData(string apiKey)
        {
            return File.ReadAllLines(_dataFile)
                .Select(line => line.Split(new[] { ' ' }, 2))
                .Where(fields => fields.Length == 2 && fields[0] == apiKey)
                .Select(fields => new WhiteLabelMetaData { ProcessName = fields[1].Trim() })
                .ToArray();
        }

        /// <summary>
        /// The licence check stays in force: every account is answered as expired.
        /// </summary>
        public UserAccountInfoResponse GetUserAccountInfo(string apiKey, string registrationKey)
        {
            return new UserAccountInfoResponse { IsExpired = true };
        }

        /// <summary>
        /// Hosts the service at url on basicHttpBinding.
        /// </summary>
        public static ServiceHost Open(string url, string dataFile)
        {
            ServiceHost host = new ServiceHost(new MiscService(dataFile), new Uri(url));
            host.AddServiceEndpoint(typeof(IMiscService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }
    }
}
