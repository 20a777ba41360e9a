using System;

namespace SyteVia.API.Types
{
    /// <summary>
    /// Each flag is set only when the one before it is.
    /// </summary>
    [Flags]
    public enum ApplicationInstallationStatuses
    {
        None = 0,
        Installed = 1,
        Registered = 2,
        RegistrationValid = 4
    }
}
