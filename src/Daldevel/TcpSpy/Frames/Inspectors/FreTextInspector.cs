/*
 * Base of the inspectors that show one text built from the selected row. DoInitializeComponent
 * builds the context menu, asks CreateTextBox for the control, docks it and adds Save as.
 * LoadConnectionView then fills that control with GetText, which each subclass supplies.
 * Subclasses can swap the control by overriding CreateTextBox, and every subclass reaches it
 * through the TextBox property.
 */
using System;
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// An inspector that shows a text built from the selected row, with word wrap and save in
    /// its context menu.
    /// </summary>
    public abstract class FreTextInspector : FreBaseInspector
    {
        private TextBoxBase fText;
        private ContextMenuStrip cmInspector;
        private ToolStripMenuItem mnuWordWrap;

        protected TextBoxBase TextBox
        {
            get { return fText; }
        }

        /// <summary>
        /// Called once from DoInitializeComponent. An override returns another control, which then
        /// gets the same docking, menu and text handling.
        /// </summary>
        protected virtual TextBoxBase CreateTextBox()
        {
            Daldevel.Private.Controls.CustomRichTextBox lText = new Daldevel.Private.Controls.CustomRichTextBox();
            lText.ReadOnly = true;
            lText.BackColor = Consts.DEFAULT_TEXT_BOX_BACKCOLOR;
            return lText;
        }

        /// <summary>
        /// The text shown for a row that is not null.
        /// </summary>
        protected abstract string GetText(ConnectionView aConnectionView);

        /// <summary>
        /// Word wrap and a separator go in first, so Save as, added at the end by
        /// InitializeSaveMenus, comes after them. The menu handlers read fText only when the menu
        /// is clicked or opened, by which time it has been created.
        /// </summary>
        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            cmInspector = new ContextMenuStrip();
            mnuWordWrap = new ToolStripMenuItem("Word wrap");
            mnuWordWrap.Click += delegate { fText.WordWrap = !fText.WordWrap; };
            cmInspector.Items.Add(mnuWordWrap);
            cmInspector.Items.Add(new ToolStripSeparator());
            cmInspector.Opening += delegate { mnuWordWrap.Checked = fText.WordWrap; };
            fText = CreateTextBox();
            fText.Dock = DockStyle.Fill;
            fText.ContextMenuStrip = cmInspector;
            Controls.Add(fText);
            InitializeSaveMenus(cmInspector);
        }

        public override void LoadConnectionView(ConnectionView aConnectionView)
        {
            base.LoadConnectionView(aConnectionView);
            // A null row only clears the text; GetText is never called with null.
            if (aConnectionView == null)
            {
                fText.Text = "";
                return;
            }
            aConnectionView.Analyse();
            // Any exception from GetText, such as an undecodable image or malformed XML, becomes
            // the shown text, so one bad row does not stop the inspector.
            try
            {
                fText.Text = GetText(aConnectionView);
            }
            catch (Exception ex)
            {
                fText.Text = ex.Message;
            }
        }

        public override void SetControlStates()
        {
            // The option sets word wrap each time the control states are applied, and this
            // replaces any toggle made from the menu.
            fText.WordWrap = Core.Options.WordWrap;
        }
    }
}
