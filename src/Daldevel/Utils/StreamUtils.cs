/*
 * Copies streams in 8 KB chunks and builds in-memory compressed or decompressed copies with
 * Deflate or GZip. Each helper reads the input from its current position to its end, leaves the
 * input open and returns a new MemoryStream rewound to 0.
 */
using System.IO;
using System.IO.Compression;

namespace Daldevel.Utils
{
	public static class StreamUtils
	{
		public static void Copy(Stream aFrom, Stream aTo)
		{
			byte[] buffer = new byte[8192];
			while (true)
			{
				int read = aFrom.Read(buffer, 0, buffer.Length);
				
				// Read returning 0 marks the end; nothing is flushed and neither stream's position
				// is reset.
				if (read <= 0)
					return;
				
				aTo.Write(buffer, 0, read);
			}
		}

		public static Stream GetCompressedDeflateGZipStream(Stream aInputStream)
		{
			MemoryStream MemoryStreamOutput = new MemoryStream();

			// Raw Deflate data without a GZip header; leaveOpen keeps the MemoryStream usable
			// after the compressor is closed, which must happen first so the final block is
			// written.
			using (DeflateStream DeflateStreamTmp = new DeflateStream(MemoryStreamOutput, CompressionMode.Compress, true))
			{
				Copy(aInputStream, DeflateStreamTmp);
				DeflateStreamTmp.Close();
			}

			MemoryStreamOutput.Position = 0;
			return MemoryStreamOutput;
		}

		public static Stream GetCompressedGZipStream(Stream aInputStream)
		{
			MemoryStream MemoryStreamOutput = new MemoryStream();

			using (GZipStream GZipStreamTmp = new GZipStream(MemoryStreamOutput, CompressionMode.Compress, true))
			{
				Copy(aInputStream, GZipStreamTmp);
				GZipStreamTmp.Close();
			}

			MemoryStreamOutput.Position = 0;
			return MemoryStreamOutput;
		}

		public static Stream GetUncompressedDeflateStream(Stream aInputStream)
		{
			MemoryStream MemoryStreamOutput = new MemoryStream();

			// leaveOpen true keeps the caller's input stream open after decompression.
			using (DeflateStream DeflateStreamTmp = new DeflateStream(aInputStream, CompressionMode.Decompress, true))
			{
				Copy(DeflateStreamTmp, MemoryStreamOutput);
			}

			MemoryStreamOutput.Position = 0;
			return MemoryStreamOutput;
		}

		public static Stream GetUncompressedGZipStream(Stream aInputStream)
		{
			MemoryStream MemoryStreamOutput = new MemoryStream();

			using (GZipStream GZipStreamTmp = new GZipStream(aInputStream, CompressionMode.Decompress, true))
			{
				Copy(GZipStreamTmp, MemoryStreamOutput);
			}
			
			MemoryStreamOutput.Position = 0;
			return MemoryStreamOutput;
		}
	}
}
