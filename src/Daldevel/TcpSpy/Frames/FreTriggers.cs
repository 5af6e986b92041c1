/*
 * Edits the trigger options: the balloon switch, three thresholds (bytes out, bytes in and
 * duration) and a colour per threshold. Each colour is held as the ForeColor of its button. Any
 * user edit to a value or colour writes all seven options through SaveOptions, while the checkbox
 * writes only its own option. LoadOptions fills the controls with fLoading set, so the change
 * events it raises do not write half-loaded values back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Daldevel.Private.Frames;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames
{
    /// <summary>
    /// The Triggers view: the thresholds over which the grid colours bytes and durations, and
    /// over which the tray shows a balloon when triggers are enabled. A value of 0 turns a
    /// threshold off. Each change takes effect at once.
    /// </summary>
    public class FreTriggers : FreBase
    {
        private CheckBox chkEnableTriggers;
        private NumericUpDown nudSent;
        private NumericUpDown nudReceived;
        private NumericUpDown nudDuration;
        private Button butSentColor;
        private Button butReceivedColor;
        private Button butDurationColor;
        /// <summary>
        /// True while LoadOptions fills the controls; the change handlers do nothing then.
        /// </summary>
        private bool fLoading;

        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            chkEnableTriggers = new CheckBox();
            chkEnableTriggers.Text = "Show a balloon when a trigger is reached";
            chkEnableTriggers.AutoSize = true;
            chkEnableTriggers.Location = new Point(12, 12);
            chkEnableTriggers.CheckedChanged += delegate { if (!fLoading) Core.Options.EnableTriggers = chkEnableTriggers.Checked; };
            Controls.Add(chkEnableTriggers);
            nudSent = AddRow(44, "Bytes out >=", out butSentColor);
            nudReceived = AddRow(76, "Bytes in >=", out butReceivedColor);
            nudDuration = AddRow(108, "Duration (ms) >=", out butDurationColor);
        }

        /// <summary>
        /// Lays out one row at aTop: a label, a value box and a colour button. The value box keeps
        /// the default minimum of 0 and has a maximum of int.MaxValue, so the (int) casts in
        /// SaveOptions always fit.
        /// </summary>
        private NumericUpDown AddRow(int aTop, string aText, out Button aColorButton)
        {
            Label lLabel = new Label();
            lLabel.Text = aText;
            lLabel.Location = new Point(12, aTop + 3);
            lLabel.AutoSize = true;
            NumericUpDown lValue = new NumericUpDown();
            lValue.Maximum = int.MaxValue;
            lValue.Location = new Point(130, aTop);
            lValue.Width = 100;
            lValue.ValueChanged += delegate { if (!fLoading) SaveOptions(); };
            Button lColor = new Button();
            lColor.Text = "Color...";
            lColor.Location = new Point(240, aTop - 1);
            // The dialog opens on the button's current colour; cancelling leaves both the colour
            // and the options unchanged.
            lColor.Click += delegate
            {
                using (ColorDialog lDialog = new ColorDialog())
                {
                    lDialog.Color = lColor.ForeColor;
                    if (lDialog.ShowDialog() == DialogResult.OK)
                    {
                        lColor.ForeColor = lDialog.Color;
                        SaveOptions();
                    }
                }
            };
            Controls.Add(lLabel);
            Controls.Add(lValue);
            Controls.Add(lColor);
            aColorButton = lColor;
            return lValue;
        }

        public override void LoadOptions()
        {
            fLoading = true;
            try
            {
                chkEnableTriggers.Checked = Core.Options.EnableTriggers;
                // Negative stored thresholds are raised to 0, because a NumericUpDown throws on a
                // value below its minimum; e.g. -5 shows as 0.
                nudSent.Value = Math.Max(0, Core.Options.SentDataTrigger);
                nudReceived.Value = Math.Max(0, Core.Options.ReceivedDataTrigger);
                nudDuration.Value = Math.Max(0, Core.Options.DurationTrigger);
                butSentColor.ForeColor = Core.Options.SentDataTriggerColor;
                butReceivedColor.ForeColor = Core.Options.ReceivedDataTriggerColor;
                butDurationColor.ForeColor = Core.Options.DurationTriggerColor;
            }
            finally
            {
                // Cleared in finally so that a failed load does not leave the change handlers
                // switched off.
                fLoading = false;
            }
        }

        public override void SaveOptions()
        {
            Core.Options.EnableTriggers = chkEnableTriggers.Checked;
            Core.Options.SentDataTrigger = (int)nudSent.Value;
            Core.Options.ReceivedDataTrigger = (int)nudReceived.Value;
            Core.Options.DurationTrigger = (int)nudDuration.Value;
            Core.Options.SentDataTriggerColor = butSentColor.ForeColor;
            Core.Options.ReceivedDataTriggerColor = butReceivedColor.ForeColor;
            Core.Options.DurationTriggerColor = butDurationColor.ForeColor;
        }

        public override void SetControlStates()
        {
            Visible = Core.View == UIView.Triggers;
        }
    }
}
