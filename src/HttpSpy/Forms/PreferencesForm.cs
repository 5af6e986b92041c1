/*
 * Shows a modal preferences dialog for the listening address and port, the upstream proxy choice
 * and two recording limits, and reports whether any connection setting changed. The caller sets
 * the public properties first. Their setters raise a shared changed flag whenever a connection
 * value differs, and the Load handler copies every value into the controls and then clears that
 * flag. On OK the numeric boxes are parsed and range-checked, each value is written back through
 * the same setters, and the flag decides whether a restart notice appears before the dialog
 * closes; Cancel closes without copying anything back.
 */
using System;
using System.Drawing;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace HttpSpy.Forms
{
    /// <summary>
    /// Settings live in the m_ fields below, not in the controls; the controls only mirror them
    /// between Load and a successful OK click.
    /// </summary>
    public class PreferencesForm : System.Windows.Forms.Form
    {
        protected Button m_CancelButton;
        protected Button m_OKButton;
        protected TextBox m_PortEdit;
        protected CheckBox m_AutoInternetExplorerCheckbox;
        protected TextBox m_MessageCountEdit;
        protected TextBox m_ContentLengthEdit;
        protected Label m_PortLabel;
        protected Label m_AddressLabel;
        protected ComboBox m_AddressCombo;
        protected TabControl tabControl1;
        protected TabPage m_TabPage1;
        protected TabPage m_TabPage2;
        protected TabPage m_TabPage3;
        protected Label m_Label1;
        protected Label m_Label2;
        protected Label m_Label3;
        protected Label m_Label4;
        protected Label m_Label5;
        protected Label m_Label6;
        protected GroupBox m_GroupBox1;
        protected GroupBox m_GroupBox2;
        protected GroupBox m_GroupBox3;
        protected TextBox m_ManualBypassTextBox;
        protected CheckBox m_ManualBypassLocalCheckBox;
        protected TextBox m_ManualPortTextBox;
        protected TextBox m_ManualAddressTextBox;
        protected TextBox m_ScriptTextBox;
        protected RadioButton m_UseNoProxyRadio;
        protected RadioButton m_UseInternetExplorerRadio;
        protected RadioButton m_UseScriptRadio;
        protected RadioButton m_UseManualProxyRadio;
        /// <summary>
        /// Backing values for the properties; the connection-related ones, from here through
        /// m_ChainedProxyBypassLocal, are changed only by setters that also raise
        /// m_ConnectionSettingsChanged.
        /// </summary>
        protected IPAddress m_BindAddress = null;
        protected int m_BindPort = 0;
        protected bool m_AutoInternetExplorer = false;
        /// <summary>
        /// Default choice, so a caller that never sets ChainedProxyType gets
        /// m_UseInternetExplorerRadio checked in Load.
        /// </summary>
        protected PROXY_SETTINGS m_ChainedProxyType = PROXY_SETTINGS.COPY_INTERNET_EXPLORER;
        protected string m_ChainedProxyScript = null;
        protected string m_ChainedProxyPlainAddress = null;
        protected int m_ChainedProxyPlainPort = 0;
        protected string m_ChainedProxyBypass = null;
        protected bool m_ChainedProxyBypassLocal = false;
        /// <summary>
        /// The two recording limits have plain setters that leave m_ConnectionSettingsChanged
        /// untouched, so changing them never triggers the restart notice.
        /// </summary>
        protected int m_MaxMessageCount = 0;
        protected int m_MaxContentLength = 0;
        /// <summary>
        /// Set by any connection setter whose new value differs from the stored one; cleared only
        /// at the end of PreferencesForm_Load.
        /// </summary>
        protected bool m_ConnectionSettingsChanged = false;
        protected System.ComponentModel.Container components = null;

        public IPAddress BindAddress
        {
            get
            {
                return m_BindAddress;
            }
            set
            {
                // object.Equals accepts null on either side and compares IPAddress values, so
                // assigning an equal but distinct IPAddress object does not count as a change.
                if (!object.Equals(m_BindAddress, value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_BindAddress = value;
                }
            }
        }

        public int BindPort
        {
            get
            {
                return m_BindPort;
            }
            set
            {
                if (!m_BindPort.Equals(value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_BindPort = value;
                }
            }
        }

        public bool AutoInternetExplorer
        {
            get
            {
                return m_AutoInternetExplorer;
            }
            set
            {
                if (!m_AutoInternetExplorer.Equals(value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_AutoInternetExplorer = value;
                }
            }
        }

        public PROXY_SETTINGS ChainedProxyType
        {
            get
            {
                return m_ChainedProxyType;
            }
            set
            {
                if (!m_ChainedProxyType.Equals(value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_ChainedProxyType = value;
                }
            }
        }

        public string ChainedProxyScript
        {
            get
            {
                return m_ChainedProxyScript;
            }
            set
            {
                // string.Equals treats two nulls as equal and compares exactly, so null and an
                // empty string count as different values here.
                if (!string.Equals(m_ChainedProxyScript, value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_ChainedProxyScript = value;
                }
            }
        }

        public string ChainedProxyPlainAddress
        {
            get
            {
                return m_ChainedProxyPlainAddress;
            }
            set
            {
                if (!string.Equals(m_ChainedProxyPlainAddress, value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_ChainedProxyPlainAddress = value;
                }
            }
        }

        public int ChainedProxyPlainPort
        {
            get
            {
                return m_ChainedProxyPlainPort;
            }
            set
            {
                if (!m_ChainedProxyPlainPort.Equals(value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_ChainedProxyPlainPort = value;
                }
            }
        }

        public string ChainedProxyBypass
        {
            get
            {
                return m_ChainedProxyBypass;
            }
            set
            {
                if (!string.Equals(m_ChainedProxyBypass, value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_ChainedProxyBypass = value;
                }
            }
        }

        public bool ChainedProxyBypassLocal
        {
            get
            {
                return m_ChainedProxyBypassLocal;
            }
            set
            {
                if (!m_ChainedProxyBypassLocal.Equals(value))
                {
                    m_ConnectionSettingsChanged = true;
                    m_ChainedProxyBypassLocal = value;
                }
            }
        }

        public int MaxMessageCount
        {
            get
            {
                return m_MaxMessageCount;
            }
            set
            {
                m_MaxMessageCount = value;
            }
        }

        public int MaxContentLength
        {
            get
            {
                return m_MaxContentLength;
            }
            set
            {
                m_MaxContentLength = value;
            }
        }

        /// <summary>
        /// Read-only; it reflects only changes confirmed by OK, because Load clears it after the
        /// caller's initial assignments.
        /// </summary>
        public bool ConnectionSettingsChanged
        {
            get
            {
                return m_ConnectionSettingsChanged;
            }
        }

        public PreferencesForm()
        {
            // Must run first, because the style edits below read each box's Handle, which needs
            // the native control to exist.
            this.InitializeComponent();

            // GWL_STYLE (-16) | ES_NUMBER (0x2000)
            WinUser.SetWindowLong(m_PortEdit.Handle, -16, 
              WinUser.GetWindowLong(m_PortEdit.Handle, -16) 
              | 0x2000);
            WinUser.SetWindowLong(m_MessageCountEdit.Handle, -16,
              WinUser.GetWindowLong(m_MessageCountEdit.Handle, -16)
              | 0x2000);
            WinUser.SetWindowLong(m_ContentLengthEdit.Handle, -16,
              WinUser.GetWindowLong(m_ContentLengthEdit.Handle, -16)
              | 0x2000);

            // True for OS version 5.1 and later: 5.1 passes the second test and 6.0 the first,
            // while 5.0 and any 4.x fail both.
            if ((Environment.OSVersion.Version.Major > 5) ||
              ((Environment.OSVersion.Version.Major > 4) &&
              (Environment.OSVersion.Version.Minor > 0)))
            {
                // FlatStyle.System hands the drawing of these buttons and boxes to the operating
                // system instead of Windows Forms.
                m_AutoInternetExplorerCheckbox.FlatStyle = FlatStyle.System;
                m_ManualBypassLocalCheckBox.FlatStyle = FlatStyle.System;
                m_UseManualProxyRadio.FlatStyle = FlatStyle.System;
                m_UseScriptRadio.FlatStyle = FlatStyle.System;
                m_UseInternetExplorerRadio.FlatStyle = FlatStyle.System;
                m_UseNoProxyRadio.FlatStyle = FlatStyle.System;
                m_OKButton.FlatStyle = FlatStyle.System;
                m_CancelButton.FlatStyle = FlatStyle.System;
            }

            // Loopback is added first and index 0 is selected, so the list starts with loopback
            // chosen, followed by the host's own addresses.
            m_AddressCombo.Items.Add(IPAddress.Loopback);
            // Resolution errors are not caught here, so they propagate to whoever creates the
            // form.
            IPHostEntry host = Dns.GetHostByName(Dns.GetHostName());
            foreach (IPAddress addr in host.AddressList)
            {
                m_AddressCombo.Items.Add(addr);
            }
            m_AddressCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Standard Windows Forms disposal: components are released only on an explicit dispose,
        /// then the base class frees the controls and window.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the Server, Chained proxy and Memory tabs plus OK and Cancel, wiring OK to
        /// OKButton_Click and the form's Load to PreferencesForm_Load. The OK button's DialogResult
        /// is None, so a click does not close the form by itself; only OKButton_Click closes it
        /// after validation, while Cancel closes directly. Default texts set here, such as 8085,
        /// are replaced in Load.
        /// </summary>
        protected void InitializeComponent()
        {
            this.m_CancelButton = new System.Windows.Forms.Button();
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_PortEdit = new System.Windows.Forms.TextBox();
            this.m_Label5 = new System.Windows.Forms.Label();
            this.m_Label6 = new System.Windows.Forms.Label();
            this.m_AutoInternetExplorerCheckbox = new System.Windows.Forms.CheckBox();
            this.m_MessageCountEdit = new System.Windows.Forms.TextBox();
            this.m_ContentLengthEdit = new System.Windows.Forms.TextBox();
            this.m_AddressCombo = new System.Windows.Forms.ComboBox();
            this.m_AddressLabel = new System.Windows.Forms.Label();
            this.m_PortLabel = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.m_TabPage1 = new System.Windows.Forms.TabPage();
            this.m_TabPage2 = new System.Windows.Forms.TabPage();
            this.m_GroupBox3 = new System.Windows.Forms.GroupBox();
            this.m_GroupBox2 = new System.Windows.Forms.GroupBox();
            this.m_GroupBox1 = new System.Windows.Forms.GroupBox();
            this.m_Label4 = new System.Windows.Forms.Label();
            this.m_ManualBypassTextBox = new System.Windows.Forms.TextBox();
            this.m_ManualBypassLocalCheckBox = new System.Windows.Forms.CheckBox();
            this.m_Label3 = new System.Windows.Forms.Label();
            this.m_ManualPortTextBox = new System.Windows.Forms.TextBox();
            this.m_Label2 = new System.Windows.Forms.Label();
            this.m_ManualAddressTextBox = new System.Windows.Forms.TextBox();
            this.m_UseManualProxyRadio = new System.Windows.Forms.RadioButton();
            this.m_Label1 = new System.Windows.Forms.Label();
            this.m_ScriptTextBox = new System.Windows.Forms.TextBox();
            this.m_UseScriptRadio = new System.Windows.Forms.RadioButton();
            this.m_UseInternetExplorerRadio = new System.Windows.Forms.RadioButton();
            this.m_UseNoProxyRadio = new System.Windows.Forms.RadioButton();
            this.m_TabPage3 = new System.Windows.Forms.TabPage();
            this.tabControl1.SuspendLayout();
            this.m_TabPage1.SuspendLayout();
            this.m_TabPage2.SuspendLayout();
            this.m_TabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_CancelButton
            // 
            this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CancelButton.Location = new System.Drawing.Point(225, 320);
            this.m_CancelButton.Name = "m_CancelButton";
            this.m_CancelButton.TabIndex = 2;
            this.m_CancelButton.Text = "Cancel";
            // 
            // m_OKButton
            // 
            this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.m_OKButton.Location = new System.Drawing.Point(140, 320);
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.TabIndex = 1;
            this.m_OKButton.Text = "OK";
            this.m_OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // m_PortEdit
            // 
            this.m_PortEdit.Location = new System.Drawing.Point(225, 30);
            this.m_PortEdit.MaxLength = 5;
            this.m_PortEdit.Name = "m_PortEdit";
            this.m_PortEdit.Size = new System.Drawing.Size(50, 20);
            this.m_PortEdit.TabIndex = 3;
            this.m_PortEdit.Text = "8085";
            this.m_PortEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_Label5
            // 
            this.m_Label5.Location = new System.Drawing.Point(85, 15);
            this.m_Label5.Name = "m_Label5";
            this.m_Label5.Size = new System.Drawing.Size(110, 14);
            this.m_Label5.TabIndex = 4;
            this.m_Label5.Text = "Max Message Count";
            this.m_Label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_Label6
            // 
            this.m_Label6.Location = new System.Drawing.Point(10, 40);
            this.m_Label6.Name = "m_Label6";
            this.m_Label6.Size = new System.Drawing.Size(185, 20);
            this.m_Label6.TabIndex = 5;
            this.m_Label6.Text = "Max Content Body Bytes Recorded";
            this.m_Label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_AutoInternetExplorerCheckbox
            // 
            this.m_AutoInternetExplorerCheckbox.Location = new System.Drawing.Point(10, 56);
            this.m_AutoInternetExplorerCheckbox.Name = "m_AutoInternetExplorerCheckbox";
            this.m_AutoInternetExplorerCheckbox.Size = new System.Drawing.Size(265, 40);
            this.m_AutoInternetExplorerCheckbox.TabIndex = 4;
            this.m_AutoInternetExplorerCheckbox.Text = "Automaticly configure Internet Explorer to send requests through HttpSpy";
            // 
            // m_MessageCountEdit
            // 
            this.m_MessageCountEdit.Location = new System.Drawing.Point(205, 15);
            this.m_MessageCountEdit.MaxLength = 7;
            this.m_MessageCountEdit.Name = "m_MessageCountEdit";
            this.m_MessageCountEdit.Size = new System.Drawing.Size(50, 20);
            this.m_MessageCountEdit.TabIndex = 7;
            this.m_MessageCountEdit.Text = "1000";
            this.m_MessageCountEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_ContentLengthEdit
            // 
            this.m_ContentLengthEdit.Location = new System.Drawing.Point(205, 45);
            this.m_ContentLengthEdit.MaxLength = 7;
            this.m_ContentLengthEdit.Name = "m_ContentLengthEdit";
            this.m_ContentLengthEdit.Size = new System.Drawing.Size(50, 20);
            this.m_ContentLengthEdit.TabIndex = 8;
            this.m_ContentLengthEdit.Text = "500000";
            this.m_ContentLengthEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_AddressCombo
            // 
            this.m_AddressCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_AddressCombo.Location = new System.Drawing.Point(10, 30);
            this.m_AddressCombo.Name = "m_AddressCombo";
            this.m_AddressCombo.Size = new System.Drawing.Size(210, 21);
            this.m_AddressCombo.TabIndex = 2;
            // 
            // m_AddressLabel
            // 
            this.m_AddressLabel.Location = new System.Drawing.Point(10, 10);
            this.m_AddressLabel.Name = "m_AddressLabel";
            this.m_AddressLabel.Size = new System.Drawing.Size(100, 15);
            this.m_AddressLabel.TabIndex = 0;
            this.m_AddressLabel.Text = "Local bind address";
            // 
            // m_PortLabel
            // 
            this.m_PortLabel.Location = new System.Drawing.Point(225, 10);
            this.m_PortLabel.Name = "m_PortLabel";
            this.m_PortLabel.Size = new System.Drawing.Size(30, 14);
            this.m_PortLabel.TabIndex = 1;
            this.m_PortLabel.Text = "Port";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.m_TabPage1);
            this.tabControl1.Controls.Add(this.m_TabPage2);
            this.tabControl1.Controls.Add(this.m_TabPage3);
            this.tabControl1.Location = new System.Drawing.Point(5, 5);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(295, 307);
            this.tabControl1.TabIndex = 0;
            // 
            // m_TabPage1
            // 
            this.m_TabPage1.Controls.Add(this.m_PortEdit);
            this.m_TabPage1.Controls.Add(this.m_AddressLabel);
            this.m_TabPage1.Controls.Add(this.m_AutoInternetExplorerCheckbox);
            this.m_TabPage1.Controls.Add(this.m_PortLabel);
            this.m_TabPage1.Controls.Add(this.m_AddressCombo);
            this.m_TabPage1.Location = new System.Drawing.Point(4, 22);
            this.m_TabPage1.Name = "m_TabPage1";
            this.m_TabPage1.Size = new System.Drawing.Size(287, 281);
            this.m_TabPage1.TabIndex = 0;
            this.m_TabPage1.Text = "Server";
            // 
            // m_TabPage2
            // 
            this.m_TabPage2.Controls.Add(this.m_GroupBox3);
            this.m_TabPage2.Controls.Add(this.m_GroupBox2);
            this.m_TabPage2.Controls.Add(this.m_GroupBox1);
            this.m_TabPage2.Controls.Add(this.m_Label4);
            this.m_TabPage2.Controls.Add(this.m_ManualBypassTextBox);
            this.m_TabPage2.Controls.Add(this.m_ManualBypassLocalCheckBox);
            this.m_TabPage2.Controls.Add(this.m_Label3);
            this.m_TabPage2.Controls.Add(this.m_ManualPortTextBox);
            this.m_TabPage2.Controls.Add(this.m_Label2);
            this.m_TabPage2.Controls.Add(this.m_ManualAddressTextBox);
            this.m_TabPage2.Controls.Add(this.m_UseManualProxyRadio);
            this.m_TabPage2.Controls.Add(this.m_Label1);
            this.m_TabPage2.Controls.Add(this.m_ScriptTextBox);
            this.m_TabPage2.Controls.Add(this.m_UseScriptRadio);
            this.m_TabPage2.Controls.Add(this.m_UseInternetExplorerRadio);
            this.m_TabPage2.Controls.Add(this.m_UseNoProxyRadio);
            this.m_TabPage2.Location = new System.Drawing.Point(4, 22);
            this.m_TabPage2.Name = "m_TabPage2";
            this.m_TabPage2.Size = new System.Drawing.Size(287, 281);
            this.m_TabPage2.TabIndex = 1;
            this.m_TabPage2.Text = "Chained proxy";
            // 
            // m_GroupBox3
            // 
            this.m_GroupBox3.Location = new System.Drawing.Point(7, 121);
            this.m_GroupBox3.Name = "m_GroupBox3";
            this.m_GroupBox3.Size = new System.Drawing.Size(272, 8);
            this.m_GroupBox3.TabIndex = 27;
            this.m_GroupBox3.TabStop = false;
            // 
            // m_GroupBox2
            // 
            this.m_GroupBox2.Location = new System.Drawing.Point(8, 27);
            this.m_GroupBox2.Name = "m_GroupBox2";
            this.m_GroupBox2.Size = new System.Drawing.Size(272, 8);
            this.m_GroupBox2.TabIndex = 26;
            this.m_GroupBox2.TabStop = false;
            // 
            // m_GroupBox1
            // 
            this.m_GroupBox1.Location = new System.Drawing.Point(8, 63);
            this.m_GroupBox1.Name = "m_GroupBox1";
            this.m_GroupBox1.Size = new System.Drawing.Size(272, 8);
            this.m_GroupBox1.TabIndex = 25;
            this.m_GroupBox1.TabStop = false;
            // 
            // m_Label4
            // 
            this.m_Label4.Location = new System.Drawing.Point(24, 191);
            this.m_Label4.Name = "m_Label4";
            this.m_Label4.Size = new System.Drawing.Size(176, 16);
            this.m_Label4.TabIndex = 10;
            this.m_Label4.Text = "Bypass addresses beginning with:";
            // 
            // m_ManualBypassTextBox
            // 
            this.m_ManualBypassTextBox.Location = new System.Drawing.Point(25, 207);
            this.m_ManualBypassTextBox.Multiline = true;
            this.m_ManualBypassTextBox.Name = "m_ManualBypassTextBox";
            this.m_ManualBypassTextBox.Size = new System.Drawing.Size(250, 40);
            this.m_ManualBypassTextBox.TabIndex = 11;
            this.m_ManualBypassTextBox.Text = "";
            // 
            // m_ManualBypassLocalCheckBox
            // 
            this.m_ManualBypassLocalCheckBox.Location = new System.Drawing.Point(25, 255);
            this.m_ManualBypassLocalCheckBox.Name = "m_ManualBypassLocalCheckBox";
            this.m_ManualBypassLocalCheckBox.Size = new System.Drawing.Size(210, 16);
            this.m_ManualBypassLocalCheckBox.TabIndex = 12;
            this.m_ManualBypassLocalCheckBox.Text = "Bypass proxy server for local address";
            // 
            // m_Label3
            // 
            this.m_Label3.Location = new System.Drawing.Point(209, 159);
            this.m_Label3.Name = "m_Label3";
            this.m_Label3.Size = new System.Drawing.Size(25, 20);
            this.m_Label3.TabIndex = 8;
            this.m_Label3.Text = "Port";
            this.m_Label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_ManualPortTextBox
            // 
            this.m_ManualPortTextBox.Location = new System.Drawing.Point(235, 159);
            this.m_ManualPortTextBox.Name = "m_ManualPortTextBox";
            this.m_ManualPortTextBox.Size = new System.Drawing.Size(40, 20);
            this.m_ManualPortTextBox.TabIndex = 9;
            this.m_ManualPortTextBox.Text = "";
            // 
            // m_Label2
            // 
            this.m_Label2.Location = new System.Drawing.Point(25, 159);
            this.m_Label2.Name = "m_Label2";
            this.m_Label2.Size = new System.Drawing.Size(50, 20);
            this.m_Label2.TabIndex = 6;
            this.m_Label2.Text = "Address";
            this.m_Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_ManualAddressTextBox
            // 
            this.m_ManualAddressTextBox.Location = new System.Drawing.Point(75, 159);
            this.m_ManualAddressTextBox.Name = "m_ManualAddressTextBox";
            this.m_ManualAddressTextBox.Size = new System.Drawing.Size(125, 20);
            this.m_ManualAddressTextBox.TabIndex = 7;
            this.m_ManualAddressTextBox.Text = "";
            // 
            // m_UseManualProxyRadio
            // 
            this.m_UseManualProxyRadio.Location = new System.Drawing.Point(10, 135);
            this.m_UseManualProxyRadio.Name = "m_UseManualProxyRadio";
            this.m_UseManualProxyRadio.Size = new System.Drawing.Size(104, 16);
            this.m_UseManualProxyRadio.TabIndex = 5;
            this.m_UseManualProxyRadio.Text = "Manual settings";
            // 
            // m_Label1
            // 
            this.m_Label1.Location = new System.Drawing.Point(25, 99);
            this.m_Label1.Name = "m_Label1";
            this.m_Label1.Size = new System.Drawing.Size(50, 20);
            this.m_Label1.TabIndex = 3;
            this.m_Label1.Text = "Address";
            this.m_Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_ScriptTextBox
            // 
            this.m_ScriptTextBox.Location = new System.Drawing.Point(75, 99);
            this.m_ScriptTextBox.Name = "m_ScriptTextBox";
            this.m_ScriptTextBox.Size = new System.Drawing.Size(200, 20);
            this.m_ScriptTextBox.TabIndex = 4;
            this.m_ScriptTextBox.Text = "";
            // 
            // m_UseScriptRadio
            // 
            this.m_UseScriptRadio.Location = new System.Drawing.Point(10, 79);
            this.m_UseScriptRadio.Name = "m_UseScriptRadio";
            this.m_UseScriptRadio.Size = new System.Drawing.Size(200, 16);
            this.m_UseScriptRadio.TabIndex = 2;
            this.m_UseScriptRadio.Text = "Use automatic configuration script";
            // 
            // m_UseInternetExplorerRadio
            // 
            this.m_UseInternetExplorerRadio.Location = new System.Drawing.Point(10, 44);
            this.m_UseInternetExplorerRadio.Name = "m_UseInternetExplorerRadio";
            this.m_UseInternetExplorerRadio.Size = new System.Drawing.Size(185, 16);
            this.m_UseInternetExplorerRadio.TabIndex = 1;
            this.m_UseInternetExplorerRadio.Text = "Copy Internet Explorer\'s settings";
            // 
            // m_UseNoProxyRadio
            // 
            this.m_UseNoProxyRadio.Location = new System.Drawing.Point(10, 10);
            this.m_UseNoProxyRadio.Name = "m_UseNoProxyRadio";
            this.m_UseNoProxyRadio.Size = new System.Drawing.Size(104, 16);
            this.m_UseNoProxyRadio.TabIndex = 0;
            this.m_UseNoProxyRadio.Text = "No proxy";
            // 
            // m_TabPage3
            // 
            this.m_TabPage3.Controls.Add(this.m_MessageCountEdit);
            this.m_TabPage3.Controls.Add(this.m_Label5);
            this.m_TabPage3.Controls.Add(this.m_ContentLengthEdit);
            this.m_TabPage3.Controls.Add(this.m_Label6);
            this.m_TabPage3.Location = new System.Drawing.Point(4, 22);
            this.m_TabPage3.Name = "m_TabPage3";
            this.m_TabPage3.Size = new System.Drawing.Size(287, 281);
            this.m_TabPage3.TabIndex = 2;
            this.m_TabPage3.Text = "Memory";
            // 
            // PreferencesForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(309, 352);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.m_OKButton);
            this.Controls.Add(this.m_CancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preferences";
            this.Load += new System.EventHandler(this.PreferencesForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.m_TabPage1.ResumeLayout(false);
            this.m_TabPage2.ResumeLayout(false);
            this.m_TabPage3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs when the dialog is first shown, so callers must set the properties before
        /// ShowDialog.
        /// </summary>
        protected void PreferencesForm_Load(object sender, System.EventArgs e)
        {
            // The combo finds the entry with Equals, so this selects an entry only when the
            // address is loopback or one of the host's own addresses.
            m_AddressCombo.SelectedItem = m_BindAddress;
            m_PortEdit.Text = m_BindPort.ToString();
            m_AutoInternetExplorerCheckbox.Checked = m_AutoInternetExplorer;
            // A value outside these four cases leaves no radio button checked, and OK then leaves
            // ChainedProxyType unchanged.
            switch (m_ChainedProxyType)
            {
                case PROXY_SETTINGS.NO_PROXY:
                    m_UseNoProxyRadio.Checked = true;
                    break;
                case PROXY_SETTINGS.COPY_INTERNET_EXPLORER:
                    m_UseInternetExplorerRadio.Checked = true;
                    break;
                case PROXY_SETTINGS.SCRIPT_PROXY:
                    m_UseScriptRadio.Checked = true;
                    break;
                case PROXY_SETTINGS.PLAIN_PROXY:
                    m_UseManualProxyRadio.Checked = true;
                    break;
            }
            m_ScriptTextBox.Text = m_ChainedProxyScript;
            m_ManualAddressTextBox.Text = m_ChainedProxyPlainAddress;
            m_ManualPortTextBox.Text = m_ChainedProxyPlainPort.ToString();
            m_ManualBypassTextBox.Text = m_ChainedProxyBypass;
            m_ManualBypassLocalCheckBox.Checked = m_ChainedProxyBypassLocal;
            m_MessageCountEdit.Text = m_MaxMessageCount.ToString();
            m_ContentLengthEdit.Text = m_MaxContentLength.ToString();
            // Clearing last discards the flag raised when the caller assigned the initial values,
            // so only OK-confirmed edits can set it again.
            m_ConnectionSettingsChanged = false;
        }

        protected void OKButton_Click(object sender, System.EventArgs e)
        {
            // The numbers are checked first; a bad one keeps the dialog open and changes nothing.
            int bindPort, plainPort, messageCount, contentLength;
            // The range check is needed because the port box accepts up to five digits: 70000
            // parses but exceeds IPEndPoint.MaxPort (65535) and is rejected. The manual port box
            // has no digit-only style, so text such as 80a fails TryParse, as does any empty box.
            // The two limits only need to parse, since their seven-digit boxes cannot exceed the
            // int range.
            if (!int.TryParse(m_PortEdit.Text, out bindPort) || bindPort < IPEndPoint.MinPort || bindPort > IPEndPoint.MaxPort ||
                !int.TryParse(m_ManualPortTextBox.Text, out plainPort) || plainPort < IPEndPoint.MinPort || plainPort > IPEndPoint.MaxPort ||
                !int.TryParse(m_MessageCountEdit.Text, out messageCount) || !int.TryParse(m_ContentLengthEdit.Text, out contentLength))
            {
                MessageBox.Show(this, "The ports must be numbers from 0 to 65535, and the message count and content length whole numbers.",
                  Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Each setter below compares with its stored value, so confirming unchanged values,
            // such as port 8085 over 8085, leaves ConnectionSettingsChanged false.
            BindAddress = (IPAddress)m_AddressCombo.SelectedItem;
            BindPort = bindPort;
            AutoInternetExplorer = m_AutoInternetExplorerCheckbox.Checked;
            // The four radio buttons share one container, so Windows Forms keeps at most one
            // checked and at most one of these assignments applies.
            if (m_UseNoProxyRadio.Checked)
                ChainedProxyType = PROXY_SETTINGS.NO_PROXY;
            if (m_UseInternetExplorerRadio.Checked)
                ChainedProxyType = PROXY_SETTINGS.COPY_INTERNET_EXPLORER;
            if (m_UseScriptRadio.Checked)
                ChainedProxyType = PROXY_SETTINGS.SCRIPT_PROXY;
            if (m_UseManualProxyRadio.Checked)
                ChainedProxyType = PROXY_SETTINGS.PLAIN_PROXY;
            ChainedProxyScript = m_ScriptTextBox.Text;
            ChainedProxyPlainAddress = m_ManualAddressTextBox.Text;
            ChainedProxyPlainPort = plainPort;
            ChainedProxyBypass = m_ManualBypassTextBox.Text;
            ChainedProxyBypassLocal = m_ManualBypassLocalCheckBox.Checked;
            // These limits go through setters that do not touch the change flag.
            MaxMessageCount = messageCount;
            MaxContentLength = contentLength;
            if (ConnectionSettingsChanged)
                MessageBox.Show(this,
                  "Your new connection settings will not take effect until HttpSpy is restarted",
                  "", MessageBoxButtons.OK);
            // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
            DialogResult = DialogResult.OK;
        }
    }
}
