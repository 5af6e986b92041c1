using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Daldevel.Private.Business.Options
{
    /// <summary>
    /// The recent-files list. The menu given to UpdateControls is kept and refilled whenever the
    /// list changes; a click raises OnOpen with the clicked item, whose Text is the file path.
    /// </summary>
    public class MruInfo
    {
        public const int MAX_FILES = 10;

        private List<string> fFiles = new List<string>();
        private ToolStripMenuItem fMenu;

        public event EventHandler OnOpen;

        public List<string> Files
        {
            get { return fFiles; }
            set { fFiles = value; }
        }

        /// <summary>
        /// Puts the file at the top of the list.
        /// </summary>
        public void OpenFile(string aFile)
        {
            if (String.IsNullOrEmpty(aFile))
                return;
            fFiles.RemoveAll(delegate(string f) { return String.Equals(f, aFile, StringComparison.OrdinalIgnoreCase); });
            fFiles.Insert(0, aFile);
            if (fFiles.Count > MAX_FILES)
                fFiles.RemoveRange(MAX_FILES, fFiles.Count - MAX_FILES);
            UpdateControls(fMenu);
        }

        /// <summary>
        /// A closed session file is the most recent one.
        /// </summary>
        public void CloseFile(string aFile)
        {
            OpenFile(aFile);
        }

        public void UpdateControls(ToolStripMenuItem aMenu)
        {
            fMenu = aMenu;
            if (aMenu == null)
                return;
            aMenu.DropDownItems.Clear();
            foreach (string lFile in fFiles)
            {
                ToolStripMenuItem lItem = new ToolStripMenuItem(lFile);
                lItem.Click += delegate(object sender, EventArgs e)
                {
                    if (OnOpen != null)
                        OnOpen(sender, e);
                };
                aMenu.DropDownItems.Add(lItem);
            }
            aMenu.Enabled = fFiles.Count > 0;
        }
    }
}
