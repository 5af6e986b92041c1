using System;
using System.Windows.Forms;

namespace Daldevel.ToolBox.Component
{
    /// <summary>
    /// Shows the wait cursor until disposed. It touches no control, so any thread may use it.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor fPrevious;

        public WaitCursor()
        {
            fPrevious = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = fPrevious;
        }
    }
}
