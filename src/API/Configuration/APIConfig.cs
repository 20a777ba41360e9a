/*
 * Adds an API key to the client's static configuration and carries it through copying and through
 * hand-written XML reading and writing. Culture and HasSmartClient are overridden only to attach
 * XML element names and default values, while their storage stays in the base class.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

using SyteVia.Common.Client;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.API.Configuration
{
  [XmlRoot("config")]
  public abstract class APIConfig : ClientStaticConfig
  {
    private const string STATIC_FILE = "api.config.dat";
    /// <summary>
    /// Resolved once, when the type is initialized, to the file name inside the folder holding the
    /// executing assembly.
    /// </summary>
    private static readonly string STATIC_FILEPATH = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), STATIC_FILE);

    private string _apiKey;

    protected APIConfig(string distributorName, string productName, string fileName) : base(distributorName, productName, fileName)
    {
    }

    protected APIConfig(string fileName) : base(fileName)
    {
    }

    [XmlElement("culture")]
    [DefaultValue("en-US")]
    public override string Culture
    {
      get { return base.Culture; }
      set { base.Culture = value; }
    }

    [DefaultValue(true)]
    [XmlElement("hasSmartClient")]
    public override bool HasSmartClient
    {
      get { return base.HasSmartClient; }
      set { base.HasSmartClient = value; }
    }
    
    [XmlElement("apiKey")]
    public virtual string APIKey
    {
      get { return _apiKey; }
      set { _apiKey = value; }
    }

    #region Cloneable Members
    public override void CopyFrom(ICloneable o, CloneParameters parameters)
    {
      base.CopyFrom(o);
      // The key is taken only when the source is an APIConfig; any other ICloneable gets the base
      // fields alone.
      if (o is APIConfig)
      {
        APIConfig config = (APIConfig) o;
        _apiKey = config._apiKey;
      }
    }
    #endregion

    #region Serialization
    #region XmlSerialization
    protected override void ReadXmlItem(XmlReaderHelper helper)
    {
      switch (helper.LocalName)
      {
        case "apiKey":
          _apiKey = helper.ReadElementAsString();
          break;
        // Every element not named apiKey is passed to the base reader, so the inherited settings
        // still load.
        default:
          base.ReadXmlItem(helper);
          break;
      }
    }

    protected override void WriteXmlElements(XmlWriterHelper helper)
    {
      base.WriteXmlElements(helper);
      // Written after the base elements, so apiKey follows them in the output.
      helper.WriteElement("apiKey", APIKey);
    }
    #endregion
    #endregion
  }

}
