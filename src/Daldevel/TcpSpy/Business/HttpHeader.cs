/*
 * Parses the text of a captured HTTP header into observable properties, and extracts that header
 * text from raw captured bytes. ExtractHeader decodes the start of the data and cuts it at the
 * first blank line. When an interim 100 Continue block is involved, it joins the next block to
 * that header. Assigning the result to Value runs Parse, which resets the parsed fields and then
 * reads the status or request line and a fixed set of header lines. Every property setter raises
 * PropertyChanged only when its value changes, so Parse's assignments through properties notify
 * listeners while its direct field resets do not.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldevel.TcpSpy.Helpers;
using System.ComponentModel;
using static Daldevel.TcpSpy.Manager.Core;

namespace Daldevel.TcpSpy.Business
{
    public class HttpHeader : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at -1 before any header is parsed; Parse sets it to 0, and a Content-Length line
        /// then replaces that.
        /// </summary>
        private int fContentLength = -1;
        private string fContentType = "";
        private string fCharSet;
        private int fHttpCode;
        private HttpConnection fConnection;
        private string fCookie;
        private HttpType fHttpType;
        private string fUrl = "";
        private string fValue;
        private string fWebMethodName = "";

        /// <summary>
        /// Reads the number before the first space in the text after "HTTP/1.1": " 200 OK" trims to
        /// "200 OK" and yields 200. It returns 0 when no space follows the code, as in " 200", or
        /// when that text is not an integer.
        /// </summary>
        private static int ExtractCode(string aLine)
        {
            aLine = aLine.Trim();
            var space = aLine.IndexOf(" ");
            if(space > -1) {
                try {
                    return int.Parse(aLine.Substring(0, space));
                }
                catch {
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the text up to the first space after the method name: " /a.asmx HTTP/1.1" gives
        /// "/a.asmx", and a line with no space after the path gives "".
        /// </summary>
        private static string ExtractUrl(string aLine)
        {
            aLine = aLine.Trim();
            var space = aLine.IndexOf(" ");
            return (space > -1) ? aLine.Substring(0, space) : "";
        }

        public string CharSet
        {
            get { return fCharSet; }
            set
            {
                if (fCharSet == value) {
                    return;
                }
                fCharSet = value;
                NotifyPropertyChanged("CharSet");
            }
        }

        public int HttpCode
        {
            get { return fHttpCode; }
            set
            {
                if (fHttpCode == value) {
                    return;
                }
                fHttpCode = value;
                NotifyPropertyChanged("HttpCode");
            }
        }

        public string Cookie
        {
            get { return fCookie; }
            set
            {
                if (fCookie == value) {
                    return;
                }
                fCookie = value;
                NotifyPropertyChanged("Cookie");
            }
        }

        public int ContentLength
        {
            get { return fContentLength; }
            set
            {
                if (fContentLength == value) {
                    return;
                }
                fContentLength = value;
                NotifyPropertyChanged("ContentLength");
            }
        }

        public string ContentType
        {
            get { return fContentType; }
            set
            {
                if (fContentType == value) {
                    return;
                }
                fContentType = value;
                NotifyPropertyChanged("ContentType");
            }
        }

        public HttpConnection Connection
        {
            get { return fConnection; }
            set
            {
                if (fConnection == value) {
                    return;
                }
                fConnection = value;
                NotifyPropertyChanged("Connection");
            }
        }

        /// <summary>
        /// Counts the characters of the raw header text, or gives 0 when none is set.
        /// </summary>
        public int HeaderLength
        {
            get { return string.IsNullOrEmpty(fValue) ? 0 : fValue.Length; }
        }

        public HttpType HttpType
        {
            get { return fHttpType; }
            set
            {
                if (fHttpType == value) {
                    return;
                }
                fHttpType = value;
                NotifyPropertyChanged("HttpType");
            }
        }

        public string Url
        {
            get { return fUrl; }
            set
            {
                if (fUrl == value) {
                    return;
                }
                fUrl = value;
                NotifyPropertyChanged("Url");
            }
        }

        public string Value
        {
            get { return fValue; }
            set
            {
                if (fValue == value) {
                    return;
                }
                fValue = value;
                NotifyPropertyChanged("Value");
                // Runs after listeners have been told about Value, so their handlers still see the
                // previously parsed properties.
                Parse();
            }
        }

        public string WebMethodName
        {
            get { return fWebMethodName; }
            set
            {
                if (fWebMethodName == value) {
                    return;
                }    
                fWebMethodName = value;
                NotifyPropertyChanged("WebMethodName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string aPropertyName)
        {
            // Reads the delegate once so the null check and the call use the same subscriber list,
            // even if another thread unsubscribes in between.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(aPropertyName));
            }
        }

        private void Parse()
        {
            // These resets go to the fields, so they raise no change events; only ContentLength is
            // reset through its property. Url and WebMethodName are not reset here and keep
            // earlier values unless the new header sets them.
            fCharSet = "";
            fHttpCode = 0;
            fContentType = "";
            fConnection = HttpConnection.None;
            fHttpType = HttpType.None;
            fCookie = "";
            ContentLength = 0;

            var lines = fValue.Replace("\r\n", "\n").Split('\n');

            if (lines.Length == 0) {
                return;
            }

            var line = lines[0];
            // Only an HTTP/1.1 status line counts as a response, and only GET and POST count as
            // requests. Any other first line leaves the reset values and skips the header lines.
            if (line.StartsWith("HTTP/1.1", StringComparison.InvariantCultureIgnoreCase)) {
                HttpType = HttpType.Response;
                // Substring(8) drops "HTTP/1.1", and Substring(3) or Substring(4) drops the method
                // name, leaving text that starts with the space before the code or path.
                HttpCode = ExtractCode(line.Substring(8));
            }
            else if (line.StartsWith("GET", StringComparison.InvariantCultureIgnoreCase)) {
                HttpType = HttpType.Get;
                Url = ExtractUrl(line.Substring(3));
            }
            else if (line.StartsWith("POST", StringComparison.InvariantCultureIgnoreCase)) {
                HttpType = HttpType.Post;
                Url = ExtractUrl(line.Substring(4));
            }
            else {
                return;
            }

            for (var lineIndex = 1; lineIndex < lines.Length; lineIndex++) {
                line = lines[lineIndex];
                // Header names are matched at the start of a line, ignoring case. Lines matching
                // none are ignored, and a repeated header overwrites the earlier value.
                if (line.StartsWith("Content-Type:", StringComparison.InvariantCultureIgnoreCase)) {
                    
                    string charSet;
                    var contentType = line.ExtractWebContentType(out charSet);
                    // Empty results leave the reset "" values in place.
                    if (!string.IsNullOrEmpty(contentType)) {
                        ContentType = contentType;
                    }

                    if (!string.IsNullOrEmpty(charSet)) {
                        CharSet = charSet;
                    }
                    
                }
                else if (line.StartsWith("Cookie:", StringComparison.InvariantCultureIgnoreCase)) {
                    // The text after "Cookie:" is kept as is, including its leading space.
                    Cookie = line.Substring(7);
                }
                else if (line.StartsWith("Content-Length:", StringComparison.InvariantCultureIgnoreCase)) {
                    // For "Content-Length: 42" the text " 42" parses to 42. A non-numeric value
                    // makes int.Parse throw, and the exception leaves the Value setter.
                    ContentLength = int.Parse(line.Substring(15));
                }
                else if (line.StartsWith("Connection:", StringComparison.InvariantCultureIgnoreCase)) {
                    var connection = line.Substring(11).Trim();
                    // Values other than close and keep-alive leave Connection at None.
                    if (string.Equals(connection, "close", StringComparison.InvariantCultureIgnoreCase)) {
                        Connection = HttpConnection.Close;
                    }
                    else if (string.Equals(connection, "keep-alive", StringComparison.InvariantCultureIgnoreCase)) {
                        Connection = HttpConnection.KeepAlive;
                    }
                }
                else if (line.StartsWith("SoapAction:", StringComparison.InvariantCultureIgnoreCase)) {
                    WebMethodName = line.ExtractSoapAction();
                }
                else if (HttpType == HttpType.Response && line.StartsWith("HTTP/1.1", StringComparison.InvariantCultureIgnoreCase)) {
                    // The final status line that follows an interim 100 Continue block.
                    HttpCode = ExtractCode(line.Substring(8));
                }
            }    
    }

        public static string ExtractHeader(byte[] aData)
        {
            return ExtractHeader(new List<byte[]>() { aData });
        }

        public static string ExtractHeader(List<byte[]> aData)
        {
            var header = "";
            // Decodes the bytes returned by GetDataSize(0, 2048) with the current encoding, so a
            // header that ends beyond those bytes is not found.
            var datastr = Options.CurrentEncoding.GetString(aData.GetDataSize(0, 2048));
            var indexEoh = datastr.IndexOf("\r\n\r\n");
            // Requires a non-empty header before the first blank line, or else "" is returned. The
            // terminating blank line is appended back.
            if (indexEoh > 0) {
                header = datastr.Substring(0, indexEoh) + "\r\n\r\n";
                datastr = datastr.Substring(indexEoh + 4);
                // An interim 100 Continue block after a request header, or before the final
                // response header, makes one header with the block next to it.
                if (datastr.StartsWith("HTTP/1.1 100 Continue") || header.StartsWith("HTTP/1.1 100 Continue")) {
                    // For "HTTP/1.1 100 Continue\r\n\r\nHTTP/1.1 200 OK\r\n...\r\n\r\n" both
                    // blocks are joined, and Parse then reads 100 from the first line and 200 from
                    // the later status line. After a request header the 100 block is joined too,
                    // but Parse ignores its status line there. Only one further block is joined.
                    indexEoh = datastr.IndexOf("\r\n\r\n");
                    if (indexEoh > 0) {
                        header = header + datastr.Substring(0, indexEoh) + "\r\n\r\n";
                    }
                }
            }
            return header;
        }
    }
}
