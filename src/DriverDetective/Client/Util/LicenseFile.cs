using System;
using System.IO;

using SyteVia.Common.Client;
using SyteVia.Common.Serialization;

namespace SyteVia.DriverDetective.Client.Util
{
    /// <summary>
    /// A product's licence file, license.dat in the machine-wide folder of its distributor and
    /// product; its registrationKey element holds the registration key. It is only read here.
    /// </summary>
    public class LicenseFile : ClientStaticConfig
    {
        private const string LICENSE_FILE = "license.dat";

        private Guid _registrationKey = Guid.Empty;

        public LicenseFile(string distributorName, string productName)
            : base(distributorName, productName, LICENSE_FILE)
        {
            if (LicenseFileExists)
                Load();
        }

        public bool LicenseFileExists
        {
            get { return File.Exists(FileName); }
        }

        /// <summary>
        /// Guid.Empty where the file holds no key.
        /// </summary>
        public Guid RegistrationKey
        {
            get { return _registrationKey; }
        }

        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            if (helper.LocalName != "registrationKey")
            {
                base.ReadXmlItem(helper);
                return;
            }
            // An empty element holds no key: RegistrationKey stays Guid.Empty.
            string registrationKey = helper.ReadElementAsString();
            if (registrationKey.Length != 0)
                _registrationKey = new Guid(registrationKey);
        }
    }
}
