/*
 * Holds the application's settings as read/write properties over private fields, whose
 * initializers supply the defaults: capture endpoints, trigger thresholds and colors, refresh
 * behaviour, website filters, and saved layouts for grids, the main form, a split container and a
 * list view. Colors and the text encoding can't be written as they are, so they are marked
 * XmlIgnore and paired with string properties. Each color becomes a name or an ARGB integer, and
 * an encoding name is mapped to an Encoding object. A few getters adjust what they return: the
 * inspector view, the web listen port and the current encoding. The constructor adds the defaults
 * that depend on the running application.
 */
using System;
using System.Text;
using System.Drawing;
using Daldevel.Utils;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using Daldevel.Private.Business.Options;

namespace Daldevel.TcpSpy.Business
{
    /// <summary>
    /// Every property not marked XmlIgnore has both a getter and a setter, which XmlSerializer
    /// needs in order to write a value out and read it back. CurrentEncoding has only a getter and
    /// is reached through CurrentEncodingString.
    /// </summary>
    public class Option
    {
        #region Variables


        /// <summary>
        /// Column layouts for the comparison grids, one instance per grid. Each starts empty and is
        /// replaced as a whole through its setter, never merged.
        /// </summary>
        private DataGridColumnInfos fCompareCallsDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fCompareDurationDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fCompareBytesInDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fCompareBytesOutDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fCompareAllDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fCompareSummaryDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fConnectionViewDataGridInfos = new DataGridColumnInfos();
        /// <summary>
        /// Stored choice for the connection inspector. InspectorConnectionView may return something
        /// else, depending on the version.
        /// </summary>
        private InspectorConnection fInspectorConnectionView = InspectorConnection.DetailledRequest;

        private bool fCheckForUpdateAtStartup = true;
        /// <summary>
        /// Stays null until CurrentEncodingString is assigned, because the field initializer below
        /// does not run that setter. Until then, CurrentEncoding reports UTF-8, which agrees with
        /// the default name "UTF8".
        /// </summary>
        private Encoding fCurrentEncoding;
        private string fCurrentEncodingString = "UTF8";
        private KeepData fCurrentKeepData = KeepData.All;
        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value, as do fImageSizeMode,
        /// fRefreshMode and fWebProfileType.
        /// </summary>
        private LogType fCurrentLogType;
        private string fDestinationIP = "127.0.0.1";
        private int fDestinationPort = 80;
        private bool fDisableWebCache = false;
        /// <summary>
        /// The duration, received and sent thresholds all start at 0, and fEnableTriggers starts
        /// false.
        /// </summary>
        private int fDurationTrigger;
        /// <summary>
        /// Default trigger colors are Blue for duration, Red for received data and Green for sent
        /// data. Each is persisted through its matching ColorString property.
        /// </summary>
        private Color fDurationTriggerColor = Color.Blue;
        /// <summary>
        /// Starts as an empty array rather than null. The setter still accepts any array, null
        /// included.
        /// </summary>
        private string[] fExcludedWebSites = new string[0];
        private bool fExplorerBarIsVisible = true;
        private int fExplorerWidth = 120;
        private FormInfo fFrmMainInfo = new FormInfo();
        private SplitContainerInfo fSummaryInspectorSplitContainer = new SplitContainerInfo();
        private bool fFlattenWebMethodName = true;
        private bool fEnableTriggers = false;
        private bool fForceGCOnClear = false;
        /// <summary>
        /// 4 * 1024 = 4096.
        /// </summary>
        private int fHexSize = 4 * 1024;
        private PictureBoxSizeMode fImageSizeMode;
        /// <summary>
        /// Persisted through ImageBackColorColorString, like the other colors.
        /// </summary>
        private Color fImageBackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
        /// <summary>
        /// By default the included list holds one entry and the excluded list is empty.
        /// </summary>
        private string[] fIncludedWebSites = new string[] { "tracedsite.example" };
        private int fMaxConnection = 1;
        private MruInfo fMRU = new MruInfo();
        /// <summary>
        /// Left unset here and filled in by the constructor, because the default depends on where
        /// the executable is.
        /// </summary>
        private string fOutputFileName;
        private ProfileType fProfileType = ProfileType.WebSite;
        private int fReceivedDataTrigger;
        private Color fReceivedDataTriggerColor = Color.Red;
        /// <summary>
        /// Refresh defaults: interval 1000 and max count 100. RefreshMode starts at its enum's zero
        /// value.
        /// </summary>
        private int fRefreshInterval = 1000;
        private int fRefreshMaxCount = 100;
        private RefreshMode fRefreshMode;
        /// <summary>
        /// Registration values start as empty strings, not null.
        /// </summary>
        private string fRegistrationSerial = "";
        private string fRegistrationName = "";
        private DataGridColumnInfos fRequestDetailsDataGridInfos = new DataGridColumnInfos();
        private bool fScrollToEnd;
        private int fSentDataTrigger;
        private Color fSentDataTriggerColor = Color.Green;
        private bool fShowMemUsage = true;
        private string fSourceIP = "127.0.0.1";
        private int fSourcePort = 8080;
        private ListViewInfo fSummaryInspectorListView = new ListViewInfo();
        private bool fStartImmediatly = true;
        private DataGridColumnInfos fWebContentDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fWebContentDetailsDataGridInfos = new DataGridColumnInfos();
        /// <summary>
        /// Same default as fSourcePort. The WebListenPort getter also falls back to 8080 when this
        /// holds zero or less.
        /// </summary>
        private int fWebListenPort = 8080;
        private DataGridColumnInfos fWebMethodDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fWebMethodDetailsDataGridInfos = new DataGridColumnInfos();
        private WebProfileType fWebProfileType;
        private DataGridColumnInfos fWebUrlDataGridInfos = new DataGridColumnInfos();
        private DataGridColumnInfos fWebUrlDetailsDataGridInfos = new DataGridColumnInfos();
        private int fXmlIndentation = 4;
        private bool fWordWrap = true;


        #endregion

        #region Constructors

        /// <summary>
        /// If an XmlSerializer creates an Option, it calls this constructor before assigning any
        /// stored values. So this body and the field initializers decide every value that the saved
        /// XML leaves out.
        /// </summary>
        public Option()
        {
            // Puts the log next to the running program. For example, an executable at
            // C:\Tools\app.exe gives C:\Tools\data.log.
            fOutputFileName = Path.Combine( Path.GetDirectoryName(Application.ExecutablePath), "data.log");

            // Works because fSummaryInspectorListView was already created by its field
            // initializer, which runs before this body.
            SummaryInspectorListView.View = System.Windows.Forms.View.Details;
        }

        #endregion

        #region Properties

        public bool CheckForUpdateAtStartup
        {
            get { return fCheckForUpdateAtStartup; }
            set { fCheckForUpdateAtStartup = value; }
        }

        public DataGridColumnInfos CompareAllDataGridInfos
        {
            get { return fCompareAllDataGridInfos; }
            set { fCompareAllDataGridInfos = value; }
        }

        public DataGridColumnInfos CompareCallsDataGridInfos
        {
            get { return fCompareCallsDataGridInfos; }
            set { fCompareCallsDataGridInfos = value; }
        }

        public DataGridColumnInfos CompareDurationDataGridInfos
        {
            get { return fCompareDurationDataGridInfos; }
            set { fCompareDurationDataGridInfos = value; }
        }

        public DataGridColumnInfos CompareBytesInDataGridInfos
        {
            get { return fCompareBytesInDataGridInfos; }
            set { fCompareBytesInDataGridInfos = value; }
        }

        public DataGridColumnInfos CompareBytesOutDataGridInfos
        {
            get { return fCompareBytesOutDataGridInfos; }
            set { fCompareBytesOutDataGridInfos = value; }
        }

        public DataGridColumnInfos CompareSummaryDataGridInfos
        {
            get { return fCompareSummaryDataGridInfos; }
            set { fCompareSummaryDataGridInfos = value; }
        }

        public DataGridColumnInfos ConnectionViewDataGridInfos
        {
            get { return fConnectionViewDataGridInfos; }
            set { fConnectionViewDataGridInfos = value; }
        }

        public InspectorConnection InspectorConnectionView
        {
            get 
            {
                // In the free version the getter always reports AllConnection, whatever was
                // stored. XmlSerializer reads through this getter, so saving in that version
                // writes AllConnection, although the setter still keeps the value assigned.
                if (Daldevel.TcpSpy.Manager.Core.Version == VersionType.Free)
                    return InspectorConnection.AllConnection;
                else
                    return fInspectorConnectionView; 
            }
            set { fInspectorConnectionView = value; }
        }

        /// <summary>
        /// Read-only and excluded from XML. Change it by setting CurrentEncodingString.
        /// </summary>
        [XmlIgnore]
        public Encoding CurrentEncoding
        {
            get
            {
                // Covers an Option whose encoding name was never assigned.
                if( fCurrentEncoding == null )
                    return Encoding.UTF8;

                return fCurrentEncoding;
            }
        }


        public string CurrentEncodingString
        {
            get { return fCurrentEncodingString; }
            set
            {
                // Stores the name as given, then maps it by exact, case-sensitive comparison. For
                // example, "UTF32" selects Encoding.UTF32, while "utf8", an empty string or null
                // match nothing and select Encoding.Default.
                fCurrentEncodingString = value;

                if (fCurrentEncodingString == "ASCII")
                    fCurrentEncoding = Encoding.ASCII;
                else if (fCurrentEncodingString == "BigEndianUnicode")
                    fCurrentEncoding = Encoding.BigEndianUnicode;
                else if (fCurrentEncodingString == "Unicode")
                    fCurrentEncoding = Encoding.Unicode;
                else if (fCurrentEncodingString == "UTF8")
                    fCurrentEncoding = Encoding.UTF8;
                else if (fCurrentEncodingString == "UTF7")
                    fCurrentEncoding = Encoding.UTF7;
                else if (fCurrentEncodingString == "UTF32")
                    fCurrentEncoding = Encoding.UTF32;
                else
                    fCurrentEncoding = Encoding.Default;
            }
        }

        public KeepData CurrentKeepData
        {
            get { return fCurrentKeepData; }
            set { fCurrentKeepData = value; }
        }

        public LogType CurrentLogType
        {
            get { return fCurrentLogType; }
            set { fCurrentLogType = value; }
        }

        public string DestinationIP
        {
            get { return fDestinationIP; }
            set { fDestinationIP = value; }
        }

        public int DestinationPort
        {
            get { return fDestinationPort; }
            set { fDestinationPort = value; }
        }

        public bool DisableWebCache
        {
            get { return fDisableWebCache; }
            set { fDisableWebCache = value; }
        }

        public int DurationTrigger
        {
            get { return fDurationTrigger; }
            set { fDurationTrigger = value; }
        }

        /// <summary>
        /// Excluded from XML. DurationTriggerColorString carries it instead.
        /// </summary>
        [XmlIgnore]
        public Color DurationTriggerColor
        {
            get { return fDurationTriggerColor; }
            set { fDurationTriggerColor = value; }
        }


        /// <summary>
        /// Its property name becomes the XML element name, as with the other ColorString
        /// properties. Renaming it means values already saved under the old name no longer load
        /// into it.
        /// </summary>
        public string DurationTriggerColorString
        {
            get
            {
                // A named color is written by name, so Color.Blue gives "Blue". Any other color is
                // written as its ARGB value in decimal, so Color.FromArgb(255, 1, 2, 3), which is
                // 0xFF010203, gives "-16711165".
                if (fDurationTriggerColor.IsNamedColor)
                    return fDurationTriggerColor.Name;
                return fDurationTriggerColor.ToArgb().ToString();
            }
            set
            {
                int lColor;

                // Integer text is read as ARGB and anything else as a color name. So "-16711165"
                // restores the same color, and "Blue" gives Color.Blue.
                if (int.TryParse(value, out lColor))
                    fDurationTriggerColor = Color.FromArgb(lColor);
                else
                    fDurationTriggerColor = Color.FromName(value);
            }
        }

        public bool EnableTriggers
        {
            get { return fEnableTriggers; }
            set { fEnableTriggers = value; }
        }

        public string[] ExcludedWebSites
        {
            get { return fExcludedWebSites; }
            set { fExcludedWebSites = value; }
        }

        public bool ExplorerBarIsVisible
        {
            get { return fExplorerBarIsVisible; }
            set { fExplorerBarIsVisible = value; }
        }

        public int ExplorerWidth
        {
            get { return fExplorerWidth; }
            set { fExplorerWidth = value; }
        }

        public bool FlattenWebMethodName
        {
            get { return fFlattenWebMethodName; }
            set { fFlattenWebMethodName = value; }
        }

        public bool ForceGCOnClear
        {
            get { return fForceGCOnClear; }
            set { fForceGCOnClear = value; }
        }

        public FormInfo FrmMainInfo
        {
            get { return fFrmMainInfo; }
            set { fFrmMainInfo = value; }
        }

        public int HexSize
        {
            get { return fHexSize; }
            set { fHexSize = value; }
        }

        [XmlIgnore]
        public Color ImageBackColor
        {
            get { return fImageBackColor; }
            set { fImageBackColor = value; }
        }

        /// <summary>
        /// Same name-or-ARGB scheme as DurationTriggerColorString, applied to ImageBackColor.
        /// </summary>
        public string ImageBackColorColorString
        {
            get
            {
                if (fImageBackColor.IsNamedColor)
                    return fImageBackColor.Name;
                return fImageBackColor.ToArgb().ToString();
            }
            set
            {
                int lColor;

                if (int.TryParse(value, out lColor))
                    fImageBackColor = Color.FromArgb(lColor);
                else
                    fImageBackColor = Color.FromName(value);
            }
        }

        public PictureBoxSizeMode ImageSizeMode
        {
            get { return fImageSizeMode; }
            set { fImageSizeMode = value; }
        }

        public string[] IncludedWebSites
        {
            get { return fIncludedWebSites; }
            set { fIncludedWebSites = value; }
        }

        public int MaxConnection
        {
            get { return fMaxConnection; }
            set { fMaxConnection = value; }
        }

        public MruInfo MRU
        {
            get { return fMRU; }
            set { fMRU = value; }
        }

        public string OutputFileName
        {
            get { return fOutputFileName; }
            set { fOutputFileName = value; }
        }

        public ProfileType ProfileType
        {
            get { return fProfileType; }
            set { fProfileType = value; }
        }

        public int ReceivedDataTrigger
        {
            get { return fReceivedDataTrigger; }
            set { fReceivedDataTrigger = value; }
        }

        [XmlIgnore]
        public Color ReceivedDataTriggerColor
        {
            get { return fReceivedDataTriggerColor; }
            set { fReceivedDataTriggerColor = value; }
        }


        /// <summary>
        /// Same name-or-ARGB scheme as DurationTriggerColorString, applied to
        /// ReceivedDataTriggerColor.
        /// </summary>
        public string ReceivedDataTriggerColorString
        {
            get
            {
                if (fReceivedDataTriggerColor.IsNamedColor)
                    return fReceivedDataTriggerColor.Name;
                return fReceivedDataTriggerColor.ToArgb().ToString();
            }
            set
            {
                int lColor;

                if (int.TryParse(value, out lColor))
                    fReceivedDataTriggerColor = Color.FromArgb(int.Parse(value));
                else
                    fReceivedDataTriggerColor = Color.FromName(value);
            }
        }

        public int RefreshInterval
        {
            get { return fRefreshInterval; }
            set { fRefreshInterval = value; }
        }

        public int RefreshMaxCount
        {
            get { return fRefreshMaxCount; }
            set { fRefreshMaxCount = value; }
        }

        public RefreshMode RefreshMode
        {
            get { return fRefreshMode; }
            set { fRefreshMode = value; }
        }

        public string RegistrationSerial
        {
            get { return fRegistrationSerial; }
            set { fRegistrationSerial = value; }
        }

        public string RegistrationName
        {
            get { return fRegistrationName; }
            set { fRegistrationName = value; }
        }

        public DataGridColumnInfos RequestDetailsDataGridInfos
        {
            get { return fRequestDetailsDataGridInfos; }
            set { fRequestDetailsDataGridInfos = value; }
        }

        public bool ScrollToEnd
        {
            get { return fScrollToEnd; }
            set { fScrollToEnd = value; }
        }

        public int SentDataTrigger
        {
            get { return fSentDataTrigger; }
            set { fSentDataTrigger = value; }
        }

        [XmlIgnore]
        public Color SentDataTriggerColor
        {
            get { return fSentDataTriggerColor; }
            set { fSentDataTriggerColor = value; }
        }

        /// <summary>
        /// Same name-or-ARGB scheme as DurationTriggerColorString, applied to SentDataTriggerColor.
        /// </summary>
        public string SentDataTriggerColorString
        {
            get
            {
                if (fSentDataTriggerColor.IsNamedColor)
                    return fSentDataTriggerColor.Name;
                return fSentDataTriggerColor.ToArgb().ToString();
            }
            set
            {
                int lColor;

                if (int.TryParse(value, out lColor))
                    fSentDataTriggerColor = Color.FromArgb(lColor);
                else
                    fSentDataTriggerColor = Color.FromName(value);
            }
        }

        public bool ShowMemUsage
        {
            get { return fShowMemUsage; }
            set { fShowMemUsage = value; }
        }

        public string SourceIP
        {
            get { return fSourceIP; }
            set { fSourceIP = value; }
        }

        public int SourcePort
        {
            get { return fSourcePort; }
            set { fSourcePort = value; }
        }

        public ListViewInfo SummaryInspectorListView
        {
            get { return fSummaryInspectorListView; }
            set { fSummaryInspectorListView = value; }
        }

        public bool StartImmediatly
        {
            get { return fStartImmediatly; }
            set { fStartImmediatly = value; }
        }

        public SplitContainerInfo SummaryInspectorSplitContainer
        {
            get { return fSummaryInspectorSplitContainer; }
            set { fSummaryInspectorSplitContainer = value; }
        }

        public int WebListenPort
        {
            // The field keeps whatever was assigned, but readers see 8080 in place of any value of
            // zero or less. For example, 0 or -1 read as 8080, and 9000 reads as 9000.
            get { return fWebListenPort <= 0 ? 8080 : fWebListenPort; }
            set { fWebListenPort = value; }
        }

        public DataGridColumnInfos WebContentDataGridInfos
        {
            get { return fWebContentDataGridInfos; }
            set { fWebContentDataGridInfos = value; }
        }

        public DataGridColumnInfos WebContentDetailsDataGridInfos
        {
            get { return fWebContentDetailsDataGridInfos; }
            set { fWebContentDetailsDataGridInfos = value; }
        }

        public DataGridColumnInfos WebMethodDataGridInfos
        {
            get { return fWebMethodDataGridInfos; }
            set { fWebMethodDataGridInfos = value; }
        }

        public DataGridColumnInfos WebMethodDetailsDataGridInfos
        {
            get { return fWebMethodDetailsDataGridInfos; }
            set { fWebMethodDetailsDataGridInfos = value; }
        }

        public WebProfileType WebProfileType
        {
            get { return fWebProfileType; }
            set { fWebProfileType = value; }
        }

        public DataGridColumnInfos WebUrlDataGridInfos
        {
            get { return fWebUrlDataGridInfos; }
            set { fWebUrlDataGridInfos = value; }
        }

        public DataGridColumnInfos WebUrlDetailsDataGridInfos
        {
            get { return fWebUrlDetailsDataGridInfos; }
            set { fWebUrlDetailsDataGridInfos = value; }
        }

        public bool WordWrap
        {
            get { return fWordWrap; }
            set { fWordWrap = value; }
        }

        public int XmlIndentation
        {
            get { return fXmlIndentation; }
            set { fXmlIndentation = value; }
        }

        #endregion
    }
}
