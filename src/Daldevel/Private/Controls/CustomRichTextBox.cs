/*
 * Remembers the last BackColor set and writes it back to the base control after each ReadOnly
 * change, replacing whatever color the base control chose for the new state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Daldevel.Private.Controls
{
    /// <summary>
    /// A read-only text viewer that keeps its BackColor when ReadOnly.
    /// </summary>
    public class CustomRichTextBox : RichTextBox
    {
        /// <summary>
        /// This is the color used until BackColor is set.
        /// </summary>
        private Color fBackColor = SystemColors.Window;

        public override Color BackColor
        {
            get { return fBackColor; }
            set
            {
                fBackColor = value;
                base.BackColor = value;
            }
        }

        protected override void OnReadOnlyChanged(System.EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            base.BackColor = fBackColor;
        }
    }
}
