using System;
using System.IO;
using System.Windows.Forms;
using Daldevel.Private.Frames;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// Base of the inspector tabs: holds the row they show and saves what they show.
    /// </summary>
    public class FreBaseInspector : FreBase
    {
        protected const string DATA_NOT_AVAILABLE = "Data not available, check your options";

        private ConnectionView fConnectionView;

        protected ConnectionView ConnectionView
        {
            get { return fConnectionView; }
        }

        public virtual void LoadConnectionView(ConnectionView aConnectionView)
        {
            fConnectionView = aConnectionView;
        }

        /// <summary>
        /// The bytes the inspector shows: by default the text of its first text box, in the
        /// current encoding.
        /// </summary>
        protected virtual byte[] GetShownData()
        {
            TextBoxBase lTextBox = FindTextBox(this);
            return lTextBox == null ? null : Core.Options.CurrentEncoding.GetBytes(lTextBox.Text);
        }

        private static TextBoxBase FindTextBox(Control aParent)
        {
            foreach (Control lControl in aParent.Controls)
            {
                TextBoxBase lTextBox = lControl as TextBoxBase ?? FindTextBox(lControl);
                if (lTextBox != null)
                    return lTextBox;
            }
            return null;
        }

        /// <summary>
        /// Adds "Save as..." to the menu: it writes what the inspector shows to a file.
        /// </summary>
        protected void InitializeSaveMenus(ContextMenuStrip aMenu)
        {
            ToolStripMenuItem lSave = new ToolStripMenuItem("Save as...");
            lSave.Click += delegate
            {
                byte[] lData = GetShownData();
                if (lData == null)
                    return;
                string lFileName = GuiHelper.SaveFile("All files (*.*)|*.*", "");
                if (!String.IsNullOrEmpty(lFileName))
                    File.WriteAllBytes(lFileName, lData);
            };
            aMenu.Items.Add(lSave);
            aMenu.Opening += delegate { lSave.Enabled = fConnectionView != null; };
        }
    }
}
