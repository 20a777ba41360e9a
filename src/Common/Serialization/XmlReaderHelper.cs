using System.Xml;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// Reads one settings element at a time from an XmlReader.
    /// </summary>
    public class XmlReaderHelper
    {
        private readonly XmlReader _reader;

        public XmlReaderHelper(XmlReader reader)
        {
            _reader = reader;
        }

        public string LocalName
        {
            get { return _reader.LocalName; }
        }

        /// <summary>
        /// Returns the text of the current element and moves past its end.
        /// </summary>
        public string ReadElementAsString()
        {
            return _reader.ReadElementContentAsString();
        }

        public void Skip()
        {
            _reader.Skip();
        }
    }
}
