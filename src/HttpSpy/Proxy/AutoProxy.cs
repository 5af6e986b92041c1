using AutoProxy;
using System.Net.Sockets;

namespace HttpSpy.Proxy
{
    /// <summary>
    /// Script proxy connector created without an auto proxy.
    /// </summary>
    public class AutoProxy : ScriptProxyConnector
    {
        /// <summary>
        /// Initialises the connector without an auto proxy
        /// </summary>
        public AutoProxy()
            : base(null)
        {
        }
    }
}
