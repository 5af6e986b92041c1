// Stand-in for the ICSharpCode.TextEditor control, whose package is not served here: a
// read-only text viewer with the members that GuiHelper.InitializeTextEditorControl sets.
// Highlighting, markers and folding are not drawn.
using System.Windows.Forms;

namespace ICSharpCode.TextEditor
{
    public class TextEditorControl : RichTextBox
    {
        public TextEditorControl()
        {
            WordWrap = false;
        }

        public bool ShowMatchingBracket { get; set; }

        public bool IsReadOnly
        {
            get { return ReadOnly; }
            set { ReadOnly = value; }
        }

        public bool ShowInvalidLines { get; set; }

        public bool ShowEOLMarkers { get; set; }

        public bool ShowTabs { get; set; }

        public bool ShowSpaces { get; set; }

        public bool EnableFolding { get; set; }
    }
}
