/*
 * Holds a client's culture and smart-client settings and stores them as XML in one file whose path
 * is fixed when the object is built. Load reads the config root's child elements one at a time
 * through the virtual ReadXmlItem, and Save writes them through the virtual WriteXmlElements. A
 * subclass adds a setting by overriding both and passing every other element to the base. CopyFrom
 * moves settings between instances, and the two-argument overload is routed to the one-argument
 * one.
 */
using System;
using System.IO;
using System.Xml;

using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.Common.Client
{
    /// <summary>
    /// Settings kept in an XML file whose root element is config, one child element a setting.
    /// </summary>
    public class ClientStaticConfig : ICloneable
    {
        /// <summary>
        /// Set once by the constructor; Load and Save both read and write this path.
        /// </summary>
        private readonly string _fileName;
        private string _culture;
        private bool _hasSmartClient;

        /// <summary>
        /// The file lies in the machine-wide folder CommonApplicationData/distributorName/productName.
        /// </summary>
        public ClientStaticConfig(string distributorName, string productName, string fileName)
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), distributorName, productName, fileName))
        {
        }

        public ClientStaticConfig(string fileName)
        {
            _fileName = fileName;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public virtual string Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        public virtual bool HasSmartClient
        {
            get { return _hasSmartClient; }
            set { _hasSmartClient = value; }
        }

        #region Cloneable Members
        public object Clone()
        {
            // This is a shallow copy: fields added by subclasses are copied as well, and reference
            // fields stay shared with the original.
            return MemberwiseClone();
        }

        public virtual void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            // The parameters are not used here, so both overloads copy the same settings.
            CopyFrom(o);
        }

        /// <summary>
        /// Copies the base settings itself: subclasses' two-argument overrides call this one, so it
        /// must not call them back.
        /// </summary>
        public virtual void CopyFrom(ICloneable o)
        {
            ClientStaticConfig config = o as ClientStaticConfig;
            if (config != null)
            {
                _culture = config._culture;
                _hasSmartClient = config._hasSmartClient;
            }
        }
        #endregion

        #region Serialization
        public void Load()
        {
            using (XmlReader reader = XmlReader.Create(_fileName))
            {
                XmlReaderHelper helper = new XmlReaderHelper(reader);
                // Moves past the XML declaration and whitespace so that ReadStartElement lands on
                // the root; if the root is not config, an XmlException ends the load.
                reader.MoveToContent();
                reader.ReadStartElement("config");
                // The loop stops at config's end tag. Each ReadXmlItem must consume its whole
                // element, or the reader stays on the same element and the loop never ends.
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    ReadXmlItem(helper);
                }
            }
        }

        public void Save()
        {
            // XmlWriter.Create does not create folders. GetFullPath makes a bare file name resolve
            // to the current directory, since GetDirectoryName would return an empty string for it
            // and CreateDirectory would throw on that.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_fileName)));
            using (XmlWriter writer = XmlWriter.Create(_fileName, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("config");
                WriteXmlElements(new XmlWriterHelper(writer));
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads the element the reader stands on; one it doesn't know is skipped.
        /// </summary>
        protected virtual void ReadXmlItem(XmlReaderHelper helper)
        {
            switch (helper.LocalName)
            {
                case "culture":
                    _culture = helper.ReadElementAsString();
                    break;
                case "hasSmartClient":
                    // XmlConvert accepts true, false, 1 or 0; any other text throws a
                    // FormatException and aborts Load.
                    _hasSmartClient = XmlConvert.ToBoolean(helper.ReadElementAsString());
                    break;
                default:
                    helper.Skip();
                    break;
            }
        }

        protected virtual void WriteXmlElements(XmlWriterHelper helper)
        {
            // A null culture is written as an empty element and loads back as an empty string, not
            // null.
            helper.WriteElement("culture", _culture);
            helper.WriteElement("hasSmartClient", XmlConvert.ToString(_hasSmartClient));
        }
        #endregion
    }
}
