using System;
using System.Text.RegularExpressions;
using AutoProxy;
using System.Collections;
using System.Net.Sockets;

namespace HttpSpy.Proxy
{
    /// <summary>
    /// Connector which chooses its proxies by running a proxy auto-config script.
    /// </summary>
    public class ScriptProxyConnector : DirectConnector
    {
        protected CAutoProxy m_AutoProxy;

        /// <summary>
        /// Initialises the connector with the auto proxy which runs the script
        /// </summary>
        /// <param name="autoProxy"></param>
        public ScriptProxyConnector(CAutoProxy autoProxy) : base()
        {
            m_AutoProxy = autoProxy;
        }

        /// <summary>
        /// Create a new instance of this connector
        /// </summary>
        /// <returns></returns>
        public override Connector Clone()
        {
            // The clone shares the same auto proxy instance and so runs the same script.
            return new ScriptProxyConnector(m_AutoProxy);
        }

        /// <summary>
        /// Connects to the specified host through the proxies returned by the script's FindProxyForURL function
        /// </summary>
        /// <param name="uri">The host to connect to</param>
        /// <returns>A socket which is connected to the specified host</returns>
        public override Socket MakeConnection(Uri uri)
        {
            // Run the FindProxyForURL function from the javascript
            string proxyList = m_AutoProxy.FindProxyForURL(uri.AbsoluteUri, uri.Scheme + Uri.SchemeDelimiter + uri.Host);

            // Parse the returned proxy list and create classes for each proxy found (good pun ;)
            IList proxies = ParseProxyList(proxyList);

            // Keeps the latest failure so that, when every listed route fails, the caller sees the
            // error of the last route tried.
            SocketException lastError = null;

            // Routes are tried in the order the script listed them; the first that connects wins.
            foreach (Connector connector in proxies)
            {
                try
                {
                    // Try to connect through this proxy, if it is direct, socks or proxy, we don't care
                    Socket socket = connector.MakeConnection(uri);

                    // Update the properties of this class
                    m_ConnectionType = connector.ConnectionType;
                    // Copies the winning connector's state so this connector reports the route
                    // actually used.
                    m_Target = connector.Target;

                    // Return the socket, we succesfully connected
                    return socket;
                }

                catch (SocketException e)
                {
                    // This proxy failed, remember the error and try the next
                    lastError = e;
                }
            }

            // Every connector failed, so report the last error
            if (lastError != null)
                throw lastError;

            // No connectors were listed, so we just do a normal connection
            return base.MakeConnection(uri);
        }

        /// <summary>
        /// Parses a string of multiple proxies a returns a list of Connectors, one for each address specified in the list
        /// </summary>
        /// <param name="s">The list of proxies</param>
        /// <returns>List of Connectors</returns>
        protected IList ParseProxyList(string s)
        {
            // Non-generic list of Connector objects, in script order.
            ArrayList proxyStubs = new ArrayList();

            if (s != null)
            {
                // Lean regular expression for matching proxy strings 
                Regex rx = new Regex("(PROXY|SOCKS|DIRECT)(?:\\s+([a-zA-Z\\-0-9.]+(?::\\d+)?))?\\s*(?:$|;)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

                MatchCollection mc = rx.Matches(s);

                foreach (Match m in mc)
                {
                    // Contains proxy info
                    string type = null, proxyInfo = null;

                    // Get captured groups
                    GroupCollection gc = m.Groups;

                    // Retrieve proxy string or keyword (direct)
                    if (gc.Count > 1)
                    {
                        // Upper-casing lets the switch below accept any casing the
                        // case-insensitive pattern matched.
                        type = gc[1].Value.ToUpper();
                    }

                    // Conditionally retrieve remote host
                    if (gc.Count > 2)
                    {
                        // An unmatched optional group gives an empty string, which the checks below
                        // skip like a missing host.
                        proxyInfo = gc[2].Value;
                    }

                    // Unrecognised types add nothing; an empty or null script result gives an
                    // empty list, which makes MakeConnection connect directly.
                    switch (type)
                    {
                        case "DIRECT":
                            proxyStubs.Add(new DirectConnector());
                            continue;
                        case "PROXY":
                            if (!string.IsNullOrEmpty(proxyInfo))
                                proxyStubs.Add(new HttpProxyConnector(proxyInfo));
                            continue;
                        case "SOCKS":
                            if (!string.IsNullOrEmpty(proxyInfo))
                                proxyStubs.Add(new SocksProxyConnector(proxyInfo));
                            continue;
                    }
                }
            }

            return proxyStubs;
        }
    }
}
