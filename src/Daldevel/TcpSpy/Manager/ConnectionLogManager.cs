/*
 * Writes each closed connection to the output file as one text block, but only while the log type
 * includes file output. Each block has a header line with the start time, ID, source and byte
 * counts, then the received and sent data of every request in order, decoded with the current
 * encoding.
 */
using System;
using System.IO;
using System.Text;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Manager
{
    /// <summary>
    /// Appends each closed connection, with the data of its requests, to Options.OutputFileName
    /// when the log type is File or Both.
    /// </summary>
    public static class ConnectionLogManager
    {
        public static bool Enabled
        {
            // Read on each call, so a change of log type takes effect for the next closed
            // connection.
            get { return Core.Options.CurrentLogType == LogType.File || Core.Options.CurrentLogType == LogType.Both; }
        }

        public static void LogConnectionClosed(ConnectionView aConnectionView)
        {
            // When file logging is off, nothing is built or written.
            if (!Enabled)
                return;
            StringBuilder lText = new StringBuilder();
            // The header line gives the start time and the totals. For example, 120 bytes in and
            // 3400 bytes out read "120 bytes received, 3400 bytes sent".
            lText.AppendFormat("===== {0:yyyy-MM-dd HH:mm:ss} Connection {1} from {2}: {3} bytes received, {4} bytes sent", aConnectionView.StartTime, aConnectionView.ConnectionID, aConnectionView.Source, aConnectionView.BytesReceived, aConnectionView.BytesSent).AppendLine();
            foreach (RequestConnectionView lRequest in aConnectionView.Requests)
            {
                // Each request adds a Received section and then a Sent section, each with all of
                // its data decoded as text.
                lText.AppendLine("----- Received").AppendLine(Core.Options.CurrentEncoding.GetString(BusinessHelper.GetData(lRequest.ReceivedData, 0, 0)));
                lText.AppendLine("----- Sent").AppendLine(Core.Options.CurrentEncoding.GetString(BusinessHelper.GetData(lRequest.SentData, 0, 0)));
            }
            // The block is appended to the file, so earlier runs stay in it; File.AppendAllText
            // creates the file when it is missing.
            File.AppendAllText(Core.Options.OutputFileName, lText.ToString());
        }
    }
}
