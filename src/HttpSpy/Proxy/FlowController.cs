namespace HttpSpy.Proxy
{
    using System;
    using System.Threading;

    /// <summary>
    /// Latency/bandwidth flow controller
    /// </summary>
    public class FlowController
    {
        static FlowController()
        {
            s_ReadLock = new object();
            s_WriteLock = new object();
            s_FlowControlOn = false;
            s_Disconnect = false;
            // Defaults to 56000 bits/s, which is 7000 bytes/s each way until changed.
            FlowController.SetBitsPerSecond(56000);
        }

        /// <summary>
        /// Set network speed in bits/sec
        /// </summary>
        /// <param name="bitsPerSecond"></param>
        public static void SetBitsPerSecond(int bitsPerSecond)
        {
            SetBitsUpPerSecond(bitsPerSecond);
            SetBitsDownPerSecond(bitsPerSecond);
        }

        /// <summary>
        /// Set upload bandwidth in bits/sec
        /// </summary>
        /// <param name="bitsPerSecond"></param>
        public static void SetBitsUpPerSecond(int bitsPerSecond)
        {
            // Integer division truncates: 100 bits/s gives 12 bytes/s, and anything under 8 gives
            // 0.
            s_BytesUpPerSecond = bitsPerSecond/8;
        }

        /// <summary>
        /// Set download bandwidth in bits/sec
        /// </summary>
        /// <param name="bitsPerSecond"></param>
        public static void SetBitsDownPerSecond(int bitsPerSecond)
        {
            s_BytesDownPerSecond = bitsPerSecond/8;
        }

        /// <summary>
        /// Turn flow control on
        /// </summary>
        /// <param name="on"></param>
        public static void SetFlowControl(bool on)
        {
            s_FlowControlOn = on;
        }

        public static void SetDisconnect(bool on)
        {
            s_Disconnect = on;
        }

        internal static int FlowRead(FlowControlStream stream, byte[] buffer, int offset, int count)
        {
            // Limit the maximum bytes we can read
            count = stream.BaseRead(buffer, offset, Math.Min(s_BytesDownPerSecond, count));

            // Reads are clamped to one second's worth of bytes even when flow control is off; only
            // the sleep depends on the switch.
            if (s_FlowControlOn)
            {
                // The shared lock makes concurrent readers sleep in turn, so the limit applies to
                // all streams together rather than per connection.
                lock (s_ReadLock)
                {
                    // Sleep is proportional to bytes read: 3500 bytes at 7000 bytes/s sleeps 500
                    // ms. A zero rate divides by zero here.
                    Thread.Sleep((count*1000/s_BytesDownPerSecond));
                }
            }

            return count;
        }

        internal static void FlowWrite(FlowControlStream stream, byte[] buffer, int offset, int count)
        {
            if (s_FlowControlOn)
            {
                // Data is sent in chunks of at most one second's budget, each followed by its
                // sleep, so a large write takes about count/rate seconds.
                while (count > 0)
                {
                    // Limit the maximum bytes we write
                    int bytesToWrite = Math.Min(s_BytesUpPerSecond, count);
                    stream.BaseWrite(buffer, offset, bytesToWrite);

                    lock (s_WriteLock)
                    {
                        // 7000 bytes at 7000 bytes/s sleeps 1000 ms; the shared lock serialises
                        // all writers.
                        Thread.Sleep((bytesToWrite*1000/s_BytesUpPerSecond));
                    }

                    offset += bytesToWrite;
                    count -= bytesToWrite;
                }
            }
            else
            {
                stream.BaseWrite(buffer, offset, count);
            }
        }

        /// <summary>
        /// Number of bytes to transfer up per second
        /// </summary>
        protected static int s_BytesUpPerSecond;

        /// <summary>
        /// Number of bytes to transfer down per second
        /// </summary>
        protected static int s_BytesDownPerSecond;

        /// <summary>
        /// Is flow control on or off?
        /// </summary>
        protected static bool s_FlowControlOn;

        protected static bool s_Disconnect;

        /// <summary>
        /// Will block the read stream access thread until a certain amount of time has expired
        /// (number of bytes read, divided with the network speed) (bytes)
        /// </summary>
        protected static object s_ReadLock;

        /// <summary>
        /// Will block the write stream access thread until a certain amount of time has expired
        /// (number of bytes written, divided with the network speed) (bytes)
        /// </summary>
        protected static object s_WriteLock;
    }
}
