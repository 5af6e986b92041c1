/*
 * Shows the response body as indented XML in a text editor control in place of the rich text box.
 */
using System.Windows.Forms;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;
using ICSharpCode.TextEditor;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The response body as indented XML.
    /// </summary>
    public class FreXmlInspector : FreTextInspector
    {
        /// <summary>
        /// The editor comes in through the base class's creation hook, which docks it and fills it
        /// with GetText.
        /// </summary>
        protected override TextBoxBase CreateTextBox()
        {
            TextEditorControl lEditor = new TextEditorControl();
            GuiHelper.InitializeTextEditorControl(lEditor);
            return lEditor;
        }

        protected override string GetText(ConnectionView aConnectionView)
        {
            if (aConnectionView.KeepData != KeepData.All)
                return DATA_NOT_AVAILABLE;
            // The body is decoded with the current encoding, not the response charset, and then
            // indented. Malformed XML throws, and the base class shows the message.
            return BusinessHelper.FormatXml(Core.Options.CurrentEncoding.GetString(aConnectionView.Sent));
        }
    }
}
