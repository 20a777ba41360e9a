/*
 * Holds the application's branding, feature switches and link settings, read from an XML file
 * named config.dat that sits beside the running assembly. FromXML reads the whole file as text,
 * passes it through StripVirus.Strip and hands the result to an XmlSerializer. The serializer
 * builds a DDConfig whose field initializers act as defaults for any element the file leaves out.
 * XmlSerializer cannot handle button fonts directly, so each font is exposed twice: as an ignored
 * Font property for callers and as a nested XmlSerializableFont surrogate that carries the font's
 * name, size and style. SetThreadCulture applies the configured culture to the calling thread
 * after loading.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.Threading;
using System.Reflection;
using System.Globalization;

namespace SyteVia.DriverDetective.Common
{
    /// <summary>
    /// The root element is config, and each setting maps to the child element named in its
    /// XmlElement attribute.
    /// </summary>
    [XmlRoot("config")]
    public class DDConfig
    {
        /// <summary>
        /// Sets only the calling thread's CurrentUICulture, so resource lookups follow the setting
        /// while number and date formatting stay on the thread's existing CurrentCulture. It
        /// returns false, leaving the thread unchanged, when no culture is configured or the
        /// CultureInfo constructor rejects the name. It returns true once the culture is applied.
        /// Other threads are not affected, so each thread that needs the culture must call it.
        /// </summary>
        public bool SetThreadCulture()
        {
            if (Culture == null)
                return false;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(Culture);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads from the default config.dat beside the executing assembly.
        /// </summary>
        public static DDConfig FromXML()
        {
            return FromXML(configFile);
        }
        /// <summary>
        /// There are three outcomes. A missing file yields a new DDConfig holding only the
        /// defaults. A readable file yields the deserialized object. Any exception while reading or
        /// parsing yields null, so callers must check for null.
        /// </summary>
        public static DDConfig FromXML(string configPath)
        {
            if (File.Exists(configPath))
            {
                try
                {
                    // The file is read into a string first so that its text can go through
                    // StripVirus.Strip before it is parsed.
                    using (StreamReader reader = new StreamReader(configPath))
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(DDConfig));

                        using (StringReader stringReader = new StringReader(StripVirus.Strip(reader.ReadToEnd())))
                        {
                            // XmlSerializer calls the parameterless constructor first, so field
                            // defaults such as hasSmartClient = true survive for elements absent
                            // from the file. Unknown elements are ignored by default.
                            return (DDConfig)xs.Deserialize(stringReader);
                        }
                    }
                }
                catch (Exception) 
                {
                
                }
            }
            else
            {
                return new DDConfig();
            }
            // Reached only when the try block threw.
            return null;
        }

        /// <summary>
        /// GetExecutingAssembly returns the assembly that contains DDConfig, so this path follows
        /// that assembly's location rather than the current working directory.
        /// </summary>
        private static readonly string configFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "config.dat");
        private static readonly string distributorDefaultConfigFile = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Publisher\\Driver Detective"), "config.dat");
        private static readonly string resellerDefaultConfigFile = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Example Publisher\\Driver Detective"), "config.dat");

        private string _paymentGatewayURL, _supportPageURL, _aboutDialogLinkText, _resellerURL, _askAQuestionText, _affiliateID, _culture, _trackingQS;
        private Font _scanButtonFont, _nextButtonFont;
        /// <summary>
        /// Null means no resellerID element was read, and IsReseller tests exactly this.
        /// </summary>
        private int? _resellerID = null;
        private int? _scanButtonCaptionPadding, _nextButtonCaptionPadding;
        /// <summary>
        /// These four feature switches start true, so a file must set them to false explicitly to
        /// turn them off. Switches declared without an initializer, such as IsTrial or HasSurvey,
        /// start false.
        /// </summary>
        private bool _hasSmartClient = true;
        private bool _hasDriverQuestion = true;
        private bool _hasPaymentGateway = true;
        private bool _hasForgotKey = true;
        /// <summary>
        /// Branding, download and update defaults, used whenever the matching element is missing
        /// from the file.
        /// </summary>
        private string _productName = "Driver Detective";
        private string _publisherName = "Example Publisher";
        private string _distributorName = "Example Publisher";
        private string _distributorURL = "http://www.sytevia.com";
        private string _helpFileName = "DriverDetective";
        private string _productDownloadURL = "http://downloads.sytevia.com/driverdetective/driverdetective.exe";
        private string _supportEmail = "support@helpdesk.example";
        private string _themePack = "ThemePack.Default";
        private string _manifestURL = "http://downloads.sytevia.com/DriverDetective/SmartClient/manifest.xml";
        private string _manifestAppID = "{94ca1830-f62b-11da-974d-0800200c9a66}";
        private string _processName = "SyteVia.DriverDetective.Client";
        private int? _whiteLabelID = null;
        private bool _hasResultCloudLink = true;
        /// <summary>
        /// As a public field, this is also read and written by XmlSerializer, under the element
        /// name _hasKB because it has no XmlElement attribute.
        /// </summary>
        public bool _hasKB = true;

        [XmlElement("culture")]
        public string Culture { get { return _culture; } set { _culture = value; } }
        [XmlElement("resellerID")]
        public int? ResellerID { get { return _resellerID; } set { _resellerID = value; } }
        [XmlElement("affiliateID")]
        public string AffiliateID { get { return _affiliateID; } set { _affiliateID = value; } }
        [XmlElement("resellerURL")]
        public string ResellerURL { get { return _resellerURL; } set { _resellerURL = value; } }
        [XmlElement("hasPaymentGateway")]
        public bool HasPaymentGateway { get { return _hasPaymentGateway; } set { _hasPaymentGateway = value; } }
        [XmlElement("paymentGatewayURL")]
        public string PaymentGatewayURL { get { return _paymentGatewayURL; } set { _paymentGatewayURL = value; } }
        [XmlElement("supportPageURL")]
        public string SupportPageURL { get { return _supportPageURL; } set { _supportPageURL = value; } }
        [XmlElement("hasSmartClient")]
        public bool HasSmartClient { get { return _hasSmartClient; } set { _hasSmartClient = value; } }
        [XmlElement("aboutDialogLinkText")]
        public string AboutDialogLinkText { get { return _aboutDialogLinkText; } set { _aboutDialogLinkText = value; } }
        [XmlElement("askAQuestionText")]
        public string AskAQuestionText { get { return _askAQuestionText; } set { _askAQuestionText = value; } }
        [XmlElement("hasDriverQuestion")]
        public bool HasDriverQuestion { get { return _hasDriverQuestion; } set { _hasDriverQuestion = value; } }
        [XmlElement("hasForgotKey")]
        public bool HasForgotKey { get { return _hasForgotKey; } set { _hasForgotKey = value; } }
        [XmlElement("trackingQS")]
        public string TrackingQS { get { return _trackingQS; } set { _trackingQS = value; } }
        private bool _isTrial = false;
        [XmlElement("isTrial")]
        public bool IsTrial { get { return _isTrial; } set { _isTrial = value; } }
        [XmlElement("distributorName")]
        public string DistributorName { get { return _distributorName; } set { _distributorName = value; } }
        [XmlElement("publisherName")]
        public string PublisherName { get { return _publisherName; } set { _publisherName = value; } }
        [XmlElement("productName")]
        public string ProductName { get { return _productName; } set { _productName = value; } }
        [XmlElement("distributorURL")]
        public string DistributorURL { get { return _distributorURL; } set { _distributorURL = value; } }
        [XmlElement("helpFileName")]
        public string HelpFileName { get { return _helpFileName; } set { _helpFileName = value; } }
        [XmlElement("processName")]
        public string ProcessName { get { return _processName; } set { _processName = value; } }
        [XmlElement("productDownloadURL")]
        public string ProductDownloadURL { get { return _productDownloadURL; } set { _productDownloadURL = value; } }
        [XmlElement("supportEmail")]
        public string SupportEmail { get { return _supportEmail; } set { _supportEmail = value; } }
        [XmlElement("themePack")]
        public string ThemePack { get { return _themePack; } set { _themePack = value; } }
        [XmlElement("manifestURL")]
        public string ManifestURL { get { return _manifestURL; } set { _manifestURL = value; } }
        [XmlElement("manifestApplicationID")]
        public string ManifestApplicationID { get { return _manifestAppID; } set { _manifestAppID = value; } }
        [XmlElement("whiteLabelID")]
        public int? WhiteLabelID { get { return _whiteLabelID; } set { _whiteLabelID = value; } }
        [XmlElement("scanButtonText")]
        public string ScanButtonText { get; set; }
        [XmlElement("nextButtonText")]
        public string NextButtonText { get; set; }
        /// <summary>
        /// Font has no parameterless constructor, so it cannot pass through XmlSerializer. It is
        /// ignored here and carried by ScanButtonFontXml instead.
        /// </summary>
        [XmlIgnore]
        public Font ScanButtonFont { get; set; }
        /// <summary>
        /// The getter builds a new XmlSerializableFont from ScanButtonFont, and the setter converts
        /// the deserialized surrogate back into a Font. For example, a scanButtonFont element with
        /// fontName Arial, fontSize 9 and fontStyle Bold sets ScanButtonFont to a 9-point bold
        /// Arial.
        /// </summary>
        [XmlElement("scanButtonFont")]
        public XmlSerializableFont ScanButtonFontXml
        {
            get { return XmlSerializableFont.FromFont(this.ScanButtonFont); }
            set { this.ScanButtonFont = value.ToFont(); }
        }
        [XmlIgnore]
        public Font NextButtonFont { get; set; }
        /// <summary>
        /// Same surrogate pattern as ScanButtonFontXml, applied to NextButtonFont.
        /// </summary>
        [XmlElement("nextButtonFont")]
        public XmlSerializableFont NextButtonFontXml
        {
            get { return XmlSerializableFont.FromFont(this.NextButtonFont); }
            set { this.NextButtonFont = value.ToFont(); }
        }
        [XmlElement("nextButtonCaptionPadding")]
        public int? NextButtonCaptionPadding { get { return _nextButtonCaptionPadding; } set { _nextButtonCaptionPadding = value; } }
        [XmlElement("scanButtonCaptionPadding")]
        public int? ScanButtonCaptionPadding { get { return _scanButtonCaptionPadding; } set { _scanButtonCaptionPadding = value; } }

        /// <summary>
        /// The serializer ignores these derived flags. Each follows whether its underlying value is
        /// present; for example, IsReseller becomes true as soon as a resellerID element supplies a
        /// number.
        /// </summary>
        [XmlIgnore]
        public bool IsReseller { get { return ResellerID.HasValue; } }
        [XmlIgnore]
        public bool IsWhiteLabel { get { return WhiteLabelID.HasValue; } }
        /// <summary>
        /// True whenever an affiliateID element was read, whatever its text.
        /// </summary>
        [XmlIgnore]
        public bool IsAffiliate { get { return AffiliateID != null; } }
        [XmlElement("hasSurvey")]
        public bool HasSurvey { get; set; }
        private bool _hasResultsMarketing;
        [XmlElement("hasResultsMarketing")]
        public bool HasResultsMarketing { get { return _hasResultsMarketing; } set { _hasResultsMarketing = value; } }
        [XmlElement("hasResultCloudLink")]
        public bool HasResultCloudLink { get { return _hasResultCloudLink; } set { _hasResultCloudLink = value; } }
        [XmlElement("hasNorton")]
        public bool HasNorton { get; set; }
        [XmlElement("showDriverBuddy")]
        public bool ShowDriverBuddy { get; set; }

        /// <summary>
        /// A plain data class that XmlSerializer can handle. It stores the three values the Font
        /// constructor in ToFont needs.
        /// </summary>
        public class XmlSerializableFont
        {
            private string _fontName;
            private float _fontSize;
            private FontStyle _fontStyle;

            [XmlElement("fontName")]
            public string FontName
            {
                get
                {
                    return this._fontName;
                }
                set
                {
                    this._fontName = value;
                }
            }

            [XmlElement("fontSize")]
            public float FontSize
            {
                get
                {
                    return this._fontSize;
                }
                set
                {
                    this._fontSize = value;
                }
            }

            /// <summary>
            /// When in XML, this is a string, ie "Regular"
            /// </summary>
            [XmlElement("fontStyle")]
            public FontStyle FontStyle
            {
                // FontStyle is a flags enum, so a combined style is written and read as
                // space-separated names, such as "Bold Italic".
                get
                {
                    return this._fontStyle;
                }
                set
                {
                    this._fontStyle = value;
                }
            }

            /// <summary>
            /// Copies the name, size and style from an existing Font. Other properties, such as the
            /// unit and character set, are not kept. The font must not be null, because its members
            /// are read directly.
            /// </summary>
            public static XmlSerializableFont FromFont(Font font)
            {
                XmlSerializableFont xmlFont = new XmlSerializableFont();
                xmlFont.FontName = font.Name;
                xmlFont.FontSize = font.Size;
                xmlFont.FontStyle = font.Style;
                return xmlFont;
            }

            /// <summary>
            /// Instance shortcut for the static ToFont, used by the FontXml property setters.
            /// </summary>
            public Font ToFont()
            {
                return ToFont(this);
            }

            /// <summary>
            /// Builds a new Font from the stored values, using the constructor that measures size
            /// in points. The caller receives a disposable Font that wraps a GDI+ handle.
            /// </summary>
            public static Font ToFont(XmlSerializableFont xmlSerializableFont)
            {
                Font font = new Font(xmlSerializableFont.FontName, xmlSerializableFont.FontSize, xmlSerializableFont.FontStyle);
                return font;
            }
        }
    }
}
