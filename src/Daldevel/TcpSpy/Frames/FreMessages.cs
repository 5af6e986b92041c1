/*
 * Keeps a time-stamped list of messages that is visible only in the Messages view. LogMessage
 * appends an entry and scrolls to it, and Clear empties the list.
 */
using System;
using System.Windows.Forms;
using Daldevel.Private.Frames;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames
{
    /// <summary>
    /// The Messages view: one time-stamped line per message.
    /// </summary>
    public class FreMessages : FreBase
    {
        private ListBox lstMessages;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            lstMessages = new ListBox();
            lstMessages.Dock = DockStyle.Fill;
            lstMessages.IntegralHeight = false;
            lstMessages.HorizontalScrollbar = true;
            Controls.Add(lstMessages);
        }

        public void LogMessage(string aMessage)
        {
            // Uses the local clock in 24-hour form, e.g. "14:05:09" followed by the message.
            lstMessages.Items.Add(String.Format("{0:HH:mm:ss} {1}", DateTime.Now, aMessage));
            // Moving TopIndex to the last entry keeps the newest message in view.
            lstMessages.TopIndex = lstMessages.Items.Count - 1;
        }

        public void Clear()
        {
            lstMessages.Items.Clear();
        }

        public override void SetControlStates()
        {
            Visible = Core.View == UIView.Messages;
        }
    }
}
