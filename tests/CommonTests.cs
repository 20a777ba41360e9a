using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Threading;

using Microsoft.Win32;
using SyteVia.API.Types;
using SyteVia.Stubs.MiscService;
using Xunit;

namespace SyteVia.Tests
{
    using Common = SyteVia.API.Utility.Common;

    /// <summary>
    /// Runs against the MiscService endpoint of App.config; the registry and licence folder are the machine's.
    /// </summary>
    public class CommonTests
    {
        private const string ApiKey = "test-api-key";
        private const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\SyteViaTestApp.exe";

        /// <summary>
        /// DoCallBack takes a parameterless delegate, so the key is read from the constant inside
        /// the new domain.
        /// </summary>
        private static void IsApplicationInstalled()
        {
            Common.IsApplicationInstalled(ApiKey);
        }

        [Fact]
        public void FailedServiceCallIsRetriedFiveTimesThenThrows()
        {
            // An HTTP server without the service: every request is answered 404 and counted.
            int requests = 0;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8732/");
            listener.Start();
            // The loop ends when listener.Stop makes GetContext throw; the empty catch lets the
            // background thread exit quietly.
            new Thread(delegate ()
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        Interlocked.Increment(ref requests);
                        context.Response.StatusCode = 404;
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();

            // Common keeps the service's answer for the life of the process: a new domain has none.
            AppDomain domain = AppDomain.CreateDomain("retry", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Assert.Throws<EndpointNotFoundException>(() => domain.DoCallBack(IsApplicationInstalled));
                // Six requests are one first call plus five retries, after which the
                // EndpointNotFoundException reaches the caller.
                Assert.Equal(6, requests);
            }
            finally
            {
                AppDomain.Unload(domain);
                listener.Stop();
            }
        }

        [Fact]
        public void InstalledApplicationWithALicenceIsRegisteredButNotValid()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A fresh product name keeps the licence folder unique, so no existing licence is
            // touched.
            string product = Guid.NewGuid().ToString();
            string licenceFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SyteVia Tests", product);
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(licenceFolder);
            string dataFile = Path.Combine(folder, "applications.txt");
            // Two applications are listed for the key, but only SyteViaTestApp gets an executable
            // and, further on, an App Paths entry.
            File.WriteAllText(dataFile, ApiKey + " SyteViaTestApp\n" + ApiKey + " SyteViaMissingApp\n");
            File.WriteAllText(Path.Combine(folder, "SyteViaTestApp.exe"), "");
            File.WriteAllText(Path.Combine(folder, "config.dat"),
                "<config><distributorName>SyteVia Tests</distributorName><productName>" + product + "</productName></config>");
            File.WriteAllText(Path.Combine(licenceFolder, "license.dat"),
                "<config><registrationKey>" + Guid.NewGuid() + "</registrationKey></config>");

            ServiceHost host = MiscService.Open("http://localhost:8732/MiscService", dataFile);
            try
            {
                // Listed by the service, but not yet in the registry.
                Assert.False(Common.IsApplicationInstalled(ApiKey));

                // Installing means an App Paths entry whose default value points at the
                // executable.
                Registry.LocalMachine.CreateSubKey(AppPaths).SetValue("", Path.Combine(folder, "SyteViaTestApp.exe"));

                // Registered is expected without RegistrationValid, because of the expired answer.
                Assert.Equal(ApplicationInstallationStatuses.Installed | ApplicationInstallationStatuses.Registered,
                    Common.GetApplicationInstallationStatus(ApiKey));
                Assert.True(Common.IsApplicationInstalled(ApiKey));
                Assert.True(Common.IsApplicationInstalledAndRegistered(ApiKey));
                Assert.False(Common.IsApplicationInstalledAndRegisteredAndValid(ApiKey));
            }
            finally
            {
                host.Close();
                // false lets cleanup pass when the key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(AppPaths, false);
                Directory.Delete(folder, true);
                Directory.Delete(licenceFolder, true);
            }
        }
    }
}
