/*
 * Shows both directions of a row as hex dumps, in a fixed-width font so the hex columns line up
 * from row to row.
 */
using System.Drawing;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The request and the response as hex rows, each cut at HexSize bytes.
    /// </summary>
    public class FreHexInspector : FreTextInspector
    {
        protected override void DoInitializeComponent()
        {
            base.DoInitializeComponent();
            TextBox.Font = new Font("Courier New", 9F);
        }

        protected override string GetText(ConnectionView aConnectionView)
        {
            // Rows that were not kept in full show the notice instead of a partial dump.
            if (aConnectionView.KeepData != KeepData.All)
                return DATA_NOT_AVAILABLE;
            // Received comes first, then Sent, each dumped whole with GetData(…, 0, 0), the same
            // call the raw inspector and the file log use.
            return "Received:\n" + BusinessHelper.BytesToHexString(BusinessHelper.GetData(aConnectionView.ReceivedData, 0, 0), Core.Options.HexSize)
                + "\nSent:\n" + BusinessHelper.BytesToHexString(BusinessHelper.GetData(aConnectionView.SentData, 0, 0), Core.Options.HexSize);
        }
    }
}
