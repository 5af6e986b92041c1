using Daldevel.TcpSpy.Business;

namespace Daldevel.TcpSpy.Frames.Inspectors
{
    /// <summary>
    /// The request headers, then the response headers.
    /// </summary>
    public class FreHeaderInspector : FreTextInspector
    {
        protected override string GetText(ConnectionView aConnectionView)
        {
            return "Request headers:\r\n" + aConnectionView.ReceivedHeaders + "\r\nResponse headers:\r\n" + aConnectionView.SentHeaders;
        }
    }
}
