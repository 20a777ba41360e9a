/*
 * Wraps an XmlWriter for the settings classes: each WriteElement call writes one element that
 * holds the value as escaped text.
 */
using System.Xml;

namespace SyteVia.Common.Serialization
{
    /// <summary>
    /// Writes settings elements to an XmlWriter.
    /// </summary>
    public class XmlWriterHelper
    {
        private readonly XmlWriter _writer;

        public XmlWriterHelper(XmlWriter writer)
        {
            _writer = writer;
        }

        public void WriteElement(string name, string value)
        {
            _writer.WriteElementString(name, value);
        }
    }
}
