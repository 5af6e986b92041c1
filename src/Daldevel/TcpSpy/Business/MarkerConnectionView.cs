using System;

namespace Daldevel.TcpSpy.Business
{
    /// <summary>
    /// A separator row inserted by the user in the connection list.
    /// </summary>
    public class MarkerConnectionView : ConnectionView
    {
        public MarkerConnectionView()
            : base()
        {
            StartTime = DateTime.Now;
            EndTime = DateTime.Now;
        }
    }
}
