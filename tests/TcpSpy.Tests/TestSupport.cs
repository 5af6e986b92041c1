/*
 * Shared fixtures for the tests: a fresh default options and monitoring session, event wiring
 * between the static ConnectionManager and a session, and synthetic captures. It also dismisses
 * forms and message boxes, finds free ports, polls for conditions, and provides TestHttpServer, an
 * HTTP server on loopback that answers one request per connection. Core.Options, Core.Sessions and
 * ConnectionManager's events are static, so the assembly attribute turns off parallel test runs so
 * that no two tests use them at the same time. Tests call NewMonitoringSession first, then either
 * Wire with a running ConnectionManager or Capture to feed events directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.TcpSpy.Business;
using Daldevel.TcpSpy.Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TcpSpy.Tests
{
    /// <summary>
    /// Fresh default options, a monitoring session wired to ConnectionManager's events as FrmMain
    /// wires them, and a small HTTP/1.1 server on a loopback port.
    /// </summary>
    public static class TestSupport
    {
        public static ProfileSession NewMonitoringSession()
        {
            // Reloading resets any options that earlier tests changed.
            Core.LoadOptions();
            // A unique log file per test keeps logged output from mixing between tests.
            Core.Options.OutputFileName = Path.Combine(Path.GetTempPath(), "tcpspy-test-" + Guid.NewGuid() + ".log");
            Core.Sessions.Clear();
            ProfileSession lSession = new ProfileSession("test");
            Core.Sessions.Add(lSession);
            return lSession;
        }

        /// <summary>
        /// Hands the events to the session as FrmMain does, under one lock; dispose to detach.
        /// </summary>
        public static IDisposable Wire(ProfileSession aSession, List<string> aMessages)
        {
            // One lock serialises the three session calls, since the events can come from several
            // connection threads at once.
            object lLock = new object();
            EventHandler<ConnectionStatusEventArgs> lOpened = (s, e) => { lock (lLock) aSession.ConnectionOpenned(e); };
            EventHandler<ConnectionStatusEventArgs> lChanged = (s, e) => { lock (lLock) aSession.ConnectionStatusChanged(e); };
            EventHandler<ConnectionStatusEventArgs> lClosed = (s, e) => { lock (lLock) aSession.ConnectionClosed(e); };
            EventHandler<WriteMessageEventArgs> lMessage = (s, e) => { lock (aMessages) aMessages.Add(e.Message); };
            ConnectionManager.ConnectionOpened += lOpened;
            ConnectionManager.ConnectionStatusChanged += lChanged;
            ConnectionManager.ConnectionClosed += lClosed;
            ConnectionManager.LogMessage += lMessage;
            // Failures to connect go into the same list as the log messages, so tests can look for
            // them there.
            ConnectionManager.UnableToConnect += lMessage;
            // The closure holds the very delegate instances that were added, so each -= removes
            // exactly those.
            return new Unwire(delegate
            {
                ConnectionManager.ConnectionOpened -= lOpened;
                ConnectionManager.ConnectionStatusChanged -= lChanged;
                ConnectionManager.ConnectionClosed -= lClosed;
                ConnectionManager.LogMessage -= lMessage;
                ConnectionManager.UnableToConnect -= lMessage;
            });
        }

        private class Unwire : IDisposable
        {
            private readonly Action fAction;
            public Unwire(Action aAction) { fAction = aAction; }
            public void Dispose() { fAction(); }
        }

        /// <summary>
        /// One closed connection carrying one request and its response, given to the session as
        /// the capture engines hand them on.
        /// </summary>
        public static ConnectionView Capture(ProfileSession aSession, string aRequest, string aResponse)
        {
            Guid lId = Guid.NewGuid();
            DateTime lStart = DateTime.Now;
            // Code page 28591 (ISO-8859-1) gives one byte per character, so the byte counts equal
            // the string lengths.
            byte[] lRequest = Encoding.GetEncoding(28591).GetBytes(aRequest);
            byte[] lResponse = Encoding.GetEncoding(28591).GetBytes(aResponse);
            // The same source and id tie the four events to one connection, in the order open,
            // received, sent, closed.
            aSession.ConnectionOpenned(new ConnectionStatusEventArgs("127.0.0.1:5000", lId, Guid.Empty, 0, 0, lStart, lStart));
            aSession.ConnectionStatusChanged(new ReceivedDataEventArgs("127.0.0.1:5000", lId, lRequest.Length, 0, lStart, lRequest));
            aSession.ConnectionStatusChanged(new SentDataEventArgs("127.0.0.1:5000", lId, lRequest.Length, lResponse.Length, lStart, lResponse));
            // The result is the view that ConnectionClosed returns for the closed connection.
            return aSession.ConnectionClosed(new ConnectionStatusEventArgs("127.0.0.1:5000", lId, Guid.Empty, lRequest.Length, lResponse.Length, lStart, DateTime.Now));
        }

        public static string Response(string aContentType, string aBody)
        {
            // Content-Length is the body's character count, which matches its byte count under a
            // one-byte-per-character encoding.
            return "HTTP/1.1 200 OK\r\nContent-Type: " + aContentType + "\r\nContent-Length: " + aBody.Length + "\r\n\r\n" + aBody;
        }

        public static T Find<T>(System.Windows.Forms.Control aParent, string aName) where T : System.Windows.Forms.Control
        {
            // The search covers all descendants; with no control of that name, indexing the empty
            // result throws.
            return (T)aParent.Controls.Find(aName, true)[0];
        }

        /// <summary>
        /// Runs the action, closing each message box it shows; returns their captions.
        /// </summary>
        public static List<string> CloseMessageBoxes(Action aAction)
        {
            // Forms are matched when their type name contains "MessageBox".
            return CloseForms(f => f.GetType().Name.Contains("MessageBox"), aAction);
        }

        /// <summary>
        /// Runs the action, closing each form that it opens and that matches; returns their
        /// captions.
        /// </summary>
        public static List<string> CloseForms(Func<System.Windows.Forms.Form, bool> aMatch, Action aAction)
        {
            List<string> lTexts = new List<string>();
            // A Windows Forms timer ticks only while the calling thread pumps messages. The action
            // must therefore run a message loop, such as a modal dialog or DoEvents, for any form
            // to be closed.
            using (System.Windows.Forms.Timer lTimer = new System.Windows.Forms.Timer())
            {
                lTimer.Interval = 100;
                lTimer.Tick += delegate
                {
                    // The matches are copied with ToList first because closing a form removes it
                    // from OpenForms during the loop.
                    foreach (System.Windows.Forms.Form lForm in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(aMatch).ToList())
                    {
                        lTexts.Add(lForm.Text);
                        lForm.Close();
                    }
                };
                lTimer.Start();
                aAction();
            }
            return lTexts;
        }

        public static int FreePort()
        {
            // Port 0 asks the system for an unused port, and the listener is stopped so the caller
            // can bind that port.
            TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            return lPort;
        }

        /// <summary>
        /// Waits up to five seconds for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> aCondition)
        {
            // 100 tries at 50 ms each give the five seconds; the condition is checked once more
            // after the last sleep.
            for (int i = 0; i < 100 && !aCondition(); i++)
                Thread.Sleep(50);
            return aCondition();
        }
    }

    /// <summary>
    /// An HTTP/1.1 server on a loopback port: each request gets the body from the handler with
    /// its content type, and the server closes the connection after answering.
    /// </summary>
    public sealed class TestHttpServer : IDisposable
    {
        private readonly TcpListener fListener;
        private readonly Func<string, string, KeyValuePair<string, byte[]>> fHandler;
        /// <summary>
        /// Each request is stored as its head followed by its body, under a lock on the list.
        /// </summary>
        public readonly List<string> Requests = new List<string>();

        public TestHttpServer(Func<string, string, KeyValuePair<string, byte[]>> aHandler, int aPort = 0)
        {
            fHandler = aHandler;
            fListener = new TcpListener(IPAddress.Loopback, aPort);
            fListener.Start();
            // A background thread does not keep the process alive after the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)fListener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            while (true)
            {
                Socket lClient;
                // Once Dispose stops the listener, AcceptSocket throws and the serving loop ends.
                try { lClient = fListener.AcceptSocket(); }
                catch (Exception) { return; }
                // The stream owns the socket, so disposing it closes the connection after one
                // answer.
                using (NetworkStream lStream = new NetworkStream(lClient, true))
                {
                    try
                    {
                        string lHead = ReadHead(lStream);
                        int lLength = 0;
                        // Header names are compared ignoring case. 15 is the length of
                        // "Content-Length:", and a missing header leaves a zero-length body.
                        foreach (string lLine in lHead.Split(new[] { "\r\n" }, StringSplitOptions.None))
                            if (lLine.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                                lLength = int.Parse(lLine.Substring(15).Trim());
                        byte[] lBody = new byte[lLength];
                        // Read may return fewer bytes than asked, so the loop continues until the
                        // whole body is in.
                        for (int lRead = 0; lRead < lLength; )
                            lRead += lStream.Read(lBody, lRead, lLength - lRead);
                        // The request line is the text before the first CRLF; it is handed to the
                        // handler together with the body.
                        string lRequestLine = lHead.Substring(0, lHead.IndexOf("\r\n"));
                        lock (Requests) Requests.Add(lHead + Encoding.ASCII.GetString(lBody));
                        KeyValuePair<string, byte[]> lAnswer = fHandler(lRequestLine, Encoding.ASCII.GetString(lBody));
                        // The reply announces Connection: close, matching the server closing the
                        // socket after this one answer.
                        byte[] lHeader = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + lAnswer.Key + "\r\nContent-Length: " + lAnswer.Value.Length + "\r\nConnection: close\r\n\r\n");
                        lStream.Write(lHeader, 0, lHeader.Length);
                        lStream.Write(lAnswer.Value, 0, lAnswer.Value.Length);
                    }
                    catch (IOException) { }
                }
            }
        }

        private static string ReadHead(Stream aStream)
        {
            StringBuilder lHead = new StringBuilder();
            // Reading one byte at a time stops right after the blank line, so the body stays in
            // the stream for the caller.
            while (!lHead.ToString().EndsWith("\r\n\r\n"))
            {
                int lByte = aStream.ReadByte();
                // The stream ending before the blank line is reported as an IOException, which
                // Serve catches.
                if (lByte < 0) throw new IOException("closed");
                lHead.Append((char)lByte);
            }
            return lHead.ToString();
        }

        public void Dispose()
        {
            // Stopping the listener makes the pending AcceptSocket throw, which ends Serve's
            // thread.
            fListener.Stop();
        }
    }
}
