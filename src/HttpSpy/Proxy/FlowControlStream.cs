/*
 * Sends each Read and Write through FlowController, which calls back into BaseRead and BaseWrite
 * for the actual socket I/O.
 */
using System.Net.Sockets;
using System.IO;

namespace HttpSpy.Proxy
{
	/// <summary>
	/// Network stream whose reads and writes are paced by the FlowController.
	/// </summary>
	public class FlowControlStream : NetworkStream
	{
        /// <summary>
        /// Passing true makes the stream own the socket, so closing the stream also closes it.
        /// </summary>
        public FlowControlStream(Socket socket) : base(socket, FileAccess.ReadWrite, true)
        {
        }

		public override int Read(byte[] buffer, int offset, int count)
		{
			return FlowController.FlowRead(this, buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			FlowController.FlowWrite(this, buffer, offset, count);
		}

		/// <summary>
		/// Calls base.Read directly, because calling Read here would route back into FlowController
		/// again.
		/// </summary>
		protected internal int BaseRead(byte[] buffer, int offset, int count)
		{
			return base.Read(buffer, offset, count);
		}

		protected internal void BaseWrite(byte[] buffer, int offset, int count)
		{
			base.Write(buffer, offset, count);
		}
	}
}
