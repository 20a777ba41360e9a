using System;
using System.IO;

using SyteVia.API.Configuration;
using SyteVia.API.Utility;

namespace Example
{
    /// <summary>
    /// Settings of this example: api.config.dat beside it.
    /// </summary>
    public class ExampleConfig : APIConfig
    {
        public ExampleConfig()
            : base(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "api.config.dat"))
        {
        }
    }

    public static class Program
    {
        /// <summary>
        /// Prints what MiscService and this machine say of the applications of the configured API key.
        /// </summary>
        public static void Main()
        {
            ExampleConfig config = new ExampleConfig();
            config.Load();

            Console.WriteLine("Status: " + Common.GetApplicationInstallationStatus(config.APIKey));
            Console.WriteLine("Installed: " + Common.IsApplicationInstalled(config.APIKey));
            Console.WriteLine("Installed and registered: " + Common.IsApplicationInstalledAndRegistered(config.APIKey));
            Console.WriteLine("Installed, registered and valid: " + Common.IsApplicationInstalledAndRegisteredAndValid(config.APIKey));
        }
    }
}
