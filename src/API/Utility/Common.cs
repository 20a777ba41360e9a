/*
 * Answers whether the applications described by a key's metadata are installed, registered and
 * hold an unexpired registration. Data moves from GetApplications (service metadata, kept in a
 * static field) to each application's App Paths registry entry, then to the config.dat beside that
 * executable, then to the licence files those configs name. Each licence's registration key is
 * finally checked with the account service. Every service client attaches the same Retry handler
 * before its first call. The public checks rethrow SoapException and CommunicationException and
 * turn any other exception into a negative result.
 */
namespace SyteVia.API.Utility
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;
    using System.Web.Services.Protocols;

    using SyteVia.API.Common.Communication;
    using SyteVia.API.Services.ClientRetry;
    using SyteVia.API.Services.Messages;
    using SyteVia.API.Types;
    using SyteVia.Common;
    using SyteVia.DriverDetective.Client.Util;
    using SyteVia.DriverDetective.Common;

    using Microsoft.Win32;

    /// <summary>
    /// Utility class for commonly used functions.
    /// </summary>
    public static class Common
    {
        #region Member Variables

        /// <summary>
        /// Cache shared by every caller in the process; it is reused only once it holds a non-empty
        /// array, so a null or empty answer is requested again on the next call.
        /// </summary>
        private static WhiteLabelMetaData[] applications;

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Builds the result flag by flag: Installed when any licence file exists, Registered when
        /// a licence has a non-empty key, and RegistrationValid when the service reports that key
        /// unexpired. For example, with two licences, where the first has an empty key and the
        /// second an unexpired account, the result is Installed | Registered | RegistrationValid.
        /// With no licence files the result is None.
        /// </summary>
        public static ApplicationInstallationStatuses GetApplicationInstallationStatus(string apiKey)
        {
            MiscServiceClientRetry miscServiceClient;
            // Starting from None means flags set before a swallowed exception are still returned.
            ApplicationInstallationStatuses retVal = ApplicationInstallationStatuses.None;

            try
            {
                LicenseFile[] licenseFiles = GetLicenseFiles(apiKey);

                if (licenseFiles != null && licenseFiles.Length != 0)
                {
                    retVal |= ApplicationInstallationStatuses.Installed;

                    using (miscServiceClient = new MiscServiceClientRetry())
                    {
                        // Attached before any call, so failed calls are retried quietly through
                        // MiscServiceClient_Retry and do not prompt the user.
                        miscServiceClient.Retry += new RetryEventHandler(MiscServiceClient_Retry);

                        foreach (LicenseFile licenseFile in licenseFiles)
                        {
                            // The inner try isolates each licence, so an ordinary error on one
                            // licence lets the next be tried, while service faults and connection
                            // failures still reach the caller.
                            try
                            {
                                // Registered is set before the lookup, so it stays set even when
                                // every lookup fails or reports expiry.
                                if (licenseFile.RegistrationKey != Guid.Empty)
                                {
                                    retVal |= ApplicationInstallationStatuses.Registered;

                                    UserAccountInfoResponse response =
                                        miscServiceClient.GetUserAccountInfo(apiKey, licenseFile.RegistrationKey.ToString());

                                    if (response != null && !response.IsExpired)
                                    {
                                        retVal |= ApplicationInstallationStatuses.RegistrationValid;
                                        // Stops at the first valid registration; later licences
                                        // are not queried.
                                        break;
                                    }
                                }
                            }
                            catch (SoapException)
                            {
                                throw;
                            }
                            catch (CommunicationException)
                            {
                                throw;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                return retVal;
            }
            catch (SoapException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception)
            {
            }

            // Reached only when a swallowed exception ended the try early; the flags gathered
            // until then are returned.
            return retVal;
        }

        /// <summary>
        /// Determines whether the application is installed.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>
        ///     <c>true</c> if [is application installed] [the specified API key]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsApplicationInstalled(string apiKey)
        {
            // Uses the registry check alone: true when at least one application from the metadata
            // has an App Paths entry with a non-empty default value. No licence file or config.dat
            // is needed.
            try
            {
                WhiteLabelMetaData[] applications = GetInstalledApplications(apiKey);

                if (applications != null && applications.Length > 0)
                    return true;
            }
            catch (SoapException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception)
            {
            }

            // Also returned when fetching the metadata threw anything other than the two rethrown
            // types.
            return false;
        }

        /// <summary>
        /// Determines whether the application is installed and registered.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>
        ///     <c>true</c> if [is application installed and registered] [the specified API key]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsApplicationInstalledAndRegistered(string apiKey)
        {
            // A purely local check: true as soon as any licence file has a non-empty registration
            // key. No service call is made, so an expired registration still counts.
            try
            {
                LicenseFile[] licenseFiles = GetLicenseFiles(apiKey);

                if (licenseFiles != null && licenseFiles.Length != 0)
                {
                    foreach (LicenseFile licenseFile in licenseFiles)
                    {
                        if (licenseFile.RegistrationKey != Guid.Empty)
                            return true;
                    }
                }
            }
            catch (SoapException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Determines whether the application is installed, registered, and the registration is valid.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>
        ///     <c>true</c> if [is application installed and registered and valid] [the specified API key]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsApplicationInstalledAndRegisteredAndValid(string apiKey)
        {
            MiscServiceClientRetry miscServiceClient;

            try
            {
                // Uses the same rule as the RegistrationValid flag of
                // GetApplicationInstallationStatus: true for the first licence whose key the
                // service reports as unexpired. Licences with empty keys, or whose lookup throws
                // an ordinary exception, are skipped.
                LicenseFile[] licenseFiles = GetLicenseFiles(apiKey);

                if (licenseFiles == null || licenseFiles.Length == 0)
                    return false;

                using (miscServiceClient = new MiscServiceClientRetry())
                {
                    miscServiceClient.Retry += new RetryEventHandler(MiscServiceClient_Retry);

                    foreach (LicenseFile licenseFile in licenseFiles)
                    {
                        try
                        {
                            if (licenseFile.RegistrationKey != Guid.Empty)
                            {
                                UserAccountInfoResponse response =
                                    miscServiceClient.GetUserAccountInfo(apiKey, licenseFile.RegistrationKey.ToString());

                                if (response != null && !response.IsExpired)
                                    return true;
                            }
                        }
                        catch (SoapException)
                        {
                            throw;
                        }
                        catch (CommunicationException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // A later licence may still be valid, so an ordinary lookup error does
                            // not end the search.
                            continue;
                        }
                    }
                }
            }
            catch (SoapException)
            {
                throw;
            }
            catch (CommunicationException)
            {
                throw;
            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the applications.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>The applications.</returns>
        private static WhiteLabelMetaData[] GetApplications(string apiKey)
        {
            MiscServiceClientRetry miscServiceClient;

            // The cached array is returned without contacting the service, and the apiKey passed
            // now is not compared with the one that filled the cache.
            if (applications != null && applications.Length > 0)
            {
                return applications;
            }

            using (miscServiceClient = new MiscServiceClientRetry())
            {
                miscServiceClient.Retry += new RetryEventHandler(MiscServiceClient_Retry);

                // Stores and returns in one step. A null or empty result is stored too, but it
                // fails the check above, so the next call asks the service again.
                return applications = miscServiceClient.GetWhiteLabelMetaData(apiKey);
            }
        }

        /// <summary>
        /// Handles the Retry event of the MiscService client.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="RetryEventArgs"/> instance containing the event data.</param>
        private static void MiscServiceClient_Retry(object sender, RetryEventArgs e)
        {
            //Don't show the remote site error message.
            e.SilentRetry = true;

            // Allows up to five retries spaced 500 ms apart.
            e.MaxRetryCount = 5;
            e.RetryDelayTimeSpan = TimeSpan.FromMilliseconds(500);

            // The settings above take effect only once the shared manager receives these
            // arguments.
            ClientRetryManager.Instance.AutoRetryAndShowMessage(e);
        }

        /// <summary>
        /// Gets the installed applications.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>The installed applications.</returns>
        private static WhiteLabelMetaData[] GetInstalledApplications(string apiKey)
        {
            // Keeps only the applications whose executable is registered under the App Paths key
            // of HKEY_LOCAL_MACHINE.
            WhiteLabelMetaData[] applications = GetApplications(apiKey);

            if (applications == null)
                return null;

            List<WhiteLabelMetaData> installedApplications = new List<WhiteLabelMetaData>();

            foreach (WhiteLabelMetaData application in applications)
            {
                try
                {
                    // ProcessName gets .exe appended if it is missing, so "Tool" is looked up as
                    // App Paths\Tool.exe. An empty process name becomes an empty string, and
                    // Path.Combine then yields the App Paths key itself.
                    string path = Path.Combine("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths",
                        AddExeExtension(application.ProcessName));
                    // The key is opened read-only and disposed after the read. A missing key gives
                    // null and the application is skipped. Errors such as access denied are swallowed
                    // for each application.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false))
                    {
                        // The default value conventionally holds the executable's path. Here only
                        // its presence is tested, not whether the file exists.
                        if (key != null && !string.IsNullOrEmpty(SafeValue.String(key.GetValue(""))))
                            installedApplications.Add(application);
                    }
                }
                catch
                {
                }
            }

            // An empty list becomes null rather than an empty array, and callers test for null.
            if (installedApplications.Count > 0)
                return installedApplications.ToArray();

            return null;
        }

        /// <summary>
        /// Gets the DD config files.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>The DD config files.</returns>
        private static DDConfig[] GetDDConfigFiles(string apiKey)
        {
            // Repeats the App Paths lookup of GetInstalledApplications, then reads config.dat from
            // the folder of the registered executable.
            WhiteLabelMetaData[] applications = GetApplications(apiKey);

            if (applications == null)
                return null;

            List<DDConfig> ddConfigs = new List<DDConfig>();

            foreach (WhiteLabelMetaData application in applications)
            {
                try
                {
                    string path = Path.Combine("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths",
                        AddExeExtension(application.ProcessName));
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false))
                    {
                        if (key != null)
                        {
                            string applicationPath = SafeValue.String(key.GetValue(""));
                            if (!string.IsNullOrEmpty(applicationPath))
                            {
                                FileInfo applicationData = new FileInfo(applicationPath);

                                // A registered path whose file no longer exists is skipped.
                                if (applicationData.Exists)
                                {
                                    // For example, a default value of C:\Apps\Tool\Tool.exe leads
                                    // to C:\Apps\Tool\config.dat.
                                    string ddConfigPath = Path.Combine(applicationData.Directory.FullName, "config.dat");

                                    if (File.Exists(ddConfigPath))
                                    {
                                        // A parse exception is swallowed by the catch below and
                                        // skips only this application; a null result is also
                                        // dropped.
                                        DDConfig ddConfig = DDConfig.FromXML(ddConfigPath);
                                        if (ddConfig != null)
                                            ddConfigs.Add(ddConfig);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            if (ddConfigs.Count > 0)
                return ddConfigs.ToArray();

            // As in GetInstalledApplications, no configs means null.
            return null;
        }

        /// <summary>
        /// Gets the license files.
        /// </summary>
        /// <param name="apiKey">The API key.</param>
        /// <returns>The aggregated license with all data</returns>
        private static LicenseFile[] GetLicenseFiles(string apiKey)
        {
            // Service exceptions raised while fetching metadata pass through here to the public
            // methods, which decide whether to rethrow.
            DDConfig[] ddConfigs = GetDDConfigFiles(apiKey);

            if (ddConfigs == null || ddConfigs.Length == 0)
                return null;

            List<LicenseFile> licenseFiles = new List<LicenseFile>();

            foreach (DDConfig ddConfig in ddConfigs)
            {
                try
                {
                    // The distributor and product names from the config identify the licence. It
                    // is kept only when LicenseFileExists is true, and a constructor exception
                    // skips just this config.
                    LicenseFile licenseFile = new LicenseFile(ddConfig.DistributorName, ddConfig.ProductName);
                    if (licenseFile.LicenseFileExists)
                        licenseFiles.Add(licenseFile);
                }
                catch
                {
                }
            }

            if (licenseFiles.Count > 0)
                return licenseFiles.ToArray();

            // Null here is what the public methods treat as "not installed".
            return null;
        }

        /// <summary>
        /// Removes the exe extension.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private static string RemoveExeExtension(string fileName)
        {
            // Null or empty input returns an empty string.
            const string exeExtension = ".exe";

            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            // The lowercase copy makes the match case-insensitive, but the cut is made on the
            // original, so "TOOL.EXE" gives "TOOL".
            if (fileName.ToLower().EndsWith(exeExtension))
                return fileName.Substring(0, fileName.Length - exeExtension.Length);

            return fileName;
        }

        /// <summary>
        /// Adds the exe extension.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        private static string AddExeExtension(string fileName)
        {
            const string exeExtension = ".exe";

            // Null or empty input returns an empty string, not ".exe", which makes the registry
            // path fall back to the App Paths key itself.
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;

            // The check ignores case, so "Tool.EXE" is returned as it is and "Tool" becomes
            // "Tool.exe"; the extension is never doubled.
            if (fileName.ToLower().EndsWith(exeExtension))
                return fileName;

            return fileName + exeExtension;
        }

        /// <summary>
        /// Gets the main part of the name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        private static string GetMainPart(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            // Appending .exe first guarantees at least one dot after the base name, so
            // "Tool.Setup" becomes "Tool.Setup.exe".
            name = AddExeExtension(name);

            try
            {
                // Returns the text before the second dot. "Tool.Setup.exe" has dots at 4 and 10
                // and gives "Tool.Setup". "Tool.exe" has only one dot and is returned whole.
                int startPos = name.IndexOf(".");
                // A name starting with a dot gives startPos 0, so ".cfg" is returned as ".cfg.exe"
                // without cutting.
                if (startPos > 0)
                {
                    startPos = name.IndexOf(".", startPos + 1);
                    if (startPos > 0)
                        return name.Substring(0, startPos);
                }
            }
            catch
            {
            }

            return name;
        }

        #endregion

        #endregion
    }
}
