/*
 * Shows the whole request and then the whole response as text, both decoded with the one current
 * encoding whatever charset the headers name.
 */
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;
using Daldevel.TcpSpy.Manager;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The whole request, then the whole response, in the current encoding.
    /// </summary>
    public class FreRawInspector : FreTextInspector
    {
        protected override string GetText(ConnectionView aConnectionView)
        {
            if (aConnectionView.KeepData != KeepData.All)
                return DATA_NOT_AVAILABLE;
            // The two directions are joined by a single CRLF, with no label between them.
            return Core.Options.CurrentEncoding.GetString(BusinessHelper.GetData(aConnectionView.ReceivedData, 0, 0)) + "\r\n"
                + Core.Options.CurrentEncoding.GetString(BusinessHelper.GetData(aConnectionView.SentData, 0, 0));
        }
    }
}
