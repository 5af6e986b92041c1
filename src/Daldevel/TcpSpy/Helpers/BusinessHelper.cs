/*
 * Static helpers for a capture-and-forward tool. They turn "host:port" text into endpoints through
 * a process-wide DNS cache, and read the HTTP header, URL, content type and SOAPAction from
 * captured bytes. They also join lists of byte chunks, decompress deflate and gzip bodies, render
 * hex dumps, indent XML and resend a request to the configured destination. Most text decoding
 * uses Options.CurrentEncoding, and other Options values steer formatting, so results follow the
 * current settings. PrepareHttpHeader produces the CR-free line array that ExtractWebUrl,
 * ExtractWebContentType and ExtractWebMethodName expect.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.IO.Compression;
using System.Collections.Generic;

using Daldevel.TcpSpy.Manager;
using static Daldevel.TcpSpy.Manager.Core;

namespace Daldevel.TcpSpy.Helpers
{
	internal static class BusinessHelper
	{
		#region Ip / hosts utils
		/// <summary>
		/// Caches resolved addresses, keyed by the exact string passed to GetIPAddress, and shared
		/// by every caller; GetIPAddress only adds entries and nothing here removes them.
		/// </summary>
		static Hashtable fHostNames = new Hashtable();

		/// <summary>
		/// The host comparison is case-sensitive, and any port part is parsed but ignored.
		/// </summary>
		public static bool IsLocalhost(string aHostAndPort)
		{
			int port = 0;
			string host;
			ExtractHostAndPort(aHostAndPort, out host, ref port);
			return string.Compare(host, "localhost", false) == 0 || string.Compare(host, "127.0.0.1", false) == 0 || string.Compare(host, "::1", false) == 0;
		}

		/// <summary>
		/// Text after the first ';' is dropped and the port defaults to 80. Any exception returns
		/// null, including a bad port and an unresolved host, since a null address makes the
		/// IPEndPoint constructor throw.
		/// </summary>
		public static IPEndPoint GetIPEndPointFromHostPortString(string aHostAndPort)
		{
			if (aHostAndPort == null || aHostAndPort.Trim().Equals(string.Empty))
			{
				return null;
			}
			else if (aHostAndPort.IndexOf(';') > -1)
			{
				aHostAndPort = aHostAndPort.Substring(0, aHostAndPort.IndexOf(';'));
			}

			try
			{
				int port = 80;
				string host;
				ExtractHostAndPort(aHostAndPort, out host, ref port);
				return new IPEndPoint(GetIPAddress(host), port);
			}
			catch (Exception) { }

			return null;
		}

		/// <summary>
		/// Text starting with a digit is first tried as a literal address and is not cached. Other
		/// text is looked up in fHostNames, then resolved with three DNS calls in turn, and the
		/// result is cached. Failure is logged and returns null.
		/// </summary>
		public static IPAddress GetIPAddress(string aDestinationIP)
		{
			IPAddress lIPAddress = null;

			if (!string.IsNullOrEmpty(aDestinationIP) && aDestinationIP.Length > 0 && char.IsDigit(aDestinationIP[0]))
			{
				try
				{
					lIPAddress = IPAddress.Parse(aDestinationIP);
				}
				catch { }
			}

			if (lIPAddress == null)
			{
				lIPAddress = fHostNames[aDestinationIP] as IPAddress;

				if (lIPAddress == null)
				{
					string host = aDestinationIP;

					IPHostEntry destHost;
					try
					{
						destHost = Dns.GetHostEntry(host);
					}
					catch (SocketException)
					{
						try
						{
							destHost = Dns.Resolve(host);
						}
						catch (SocketException)
						{
							try
							{
								destHost = Dns.GetHostByName(host);
							}
							catch
							{
								ConnectionManager.OnLogMessage(string.Format("Error: Unable to resolve {0}.", host));
								return null;
							}
						}
					}

					int lAddressIndex = 0;
					// When DNS returns several addresses, the one whose text equals the input
					// wins; otherwise the first is used.
					if (destHost.AddressList.Length > 1)
					{
						for (int i = 0; i < destHost.AddressList.Length; i++)
						{
							if (destHost.AddressList[i].ToString() == host)
							{
								lAddressIndex = i;
								break;
							}
						}
					}

					lIPAddress = destHost.AddressList[lAddressIndex];

					fHostNames[aDestinationIP] = lIPAddress;
				}
			}

			return lIPAddress;
		}

		/// <summary>
		/// aPort stays unchanged when no port is found. A colon counts as the separator only if it
		/// comes after the last ']', so an IPv6 literal must be bracketed: "[::1]:8080" gives host
		/// "::1" and port 8080. A non-numeric port throws from int.Parse.
		/// </summary>
		public static void ExtractHostAndPort(string aHostPort, out string aHost, ref int aPort)
		{
			int portPos = aHostPort.LastIndexOf(":");

			if (portPos > -1 && portPos > aHostPort.LastIndexOf("]"))
			{
				aPort = int.Parse(aHostPort.Substring(portPos + 1));
				aHost = aHostPort.Substring(0, portPos);
			}
			else
			{
				aHost = aHostPort;
			}

			if (aHost.StartsWith("[") && aHost.EndsWith("]"))
			{
				aHost = aHost.Substring(1, aHost.Length - 2);
			}
		}
		#endregion

		#region Network parsing utils

		/// <summary>
		/// Decodes at most the first 2048 bytes. It returns the header including its terminating
		/// blank line, or "" when no CRLFCRLF appears within those bytes.
		/// </summary>
		public static string ExtractHttpHeader(byte[] aReceivedData)
		{
			if (aReceivedData == null || aReceivedData.Length == 0)
			{
				return "";
			}

			Encoding lEncoding = Options.CurrentEncoding;
			byte[] lReceivedData;

			// Prevent converting is too much data
			if (aReceivedData.Length > 2048)
			{
				lReceivedData = new byte[2048];
				Array.Copy(aReceivedData, lReceivedData, 2048);
				aReceivedData = lReceivedData;
			}

			string lHttpHeader = lEncoding.GetString(aReceivedData);

			int endIndex = lHttpHeader.IndexOf("\r\n\r\n");
			if (endIndex < 0)
			{
				return "";
			}

			return lHttpHeader.Substring(0, endIndex) + "\r\n\r\n";
		}

		/// <summary>
		/// Because the header ends in CRLFCRLF, the array ends with two empty strings. Input
		/// without a header yields a single empty string.
		/// </summary>
		public static string[] PrepareHttpHeader(byte[] aReceivedData)
		{
			string lHttpHeader = ExtractHttpHeader(aReceivedData);

			lHttpHeader = lHttpHeader.Replace("\r\n", "\n");
			return lHttpHeader.Split('\n');
		}

		#endregion

		#region Network data utils

		/// <summary>
		/// aStart and aLength count chunks, not bytes, and aLength &lt;= 0 means all chunks from
		/// aStart. Chunks of 3 and 5 bytes give one 8-byte array.
		/// </summary>
		public static byte[] GetData(List<byte[]> aDataList, int aStart, int aLength)
		{
			if (aStart < 0) aStart = 0;
			if (aLength <= 0) aLength = aDataList.Count - aStart;

			int lTotalLenght = 0;
			for (int i = 0; i < aLength; i++)
			{
				lTotalLenght += aDataList[aStart + i].Length;
			}

			byte[] lData = new byte[lTotalLenght];

			int lCurrentPointer = 0;
			for (int i = 0; i < aLength; i++)
			{
				Array.Copy(aDataList[aStart + i], 0, lData, lCurrentPointer, aDataList[aStart + i].Length);

				lCurrentPointer += aDataList[aStart + i].Length;
			}

			return lData;
		}

		/// <summary>
		/// aSize counts bytes. Whole chunks are added until the total reaches aSize, then the
		/// result is cut to aSize. For chunks of 4, 4 and 4 and aSize 6, two chunks (8 bytes) are
		/// joined and 6 are returned. If aSize is never reached, all remaining bytes are returned.
		/// </summary>
		public static byte[] GetDataSize(this List<byte[]> aDataList, int aStart, int aSize)
		{
			if (aStart < 0) aStart = 0;

			int lTotalLenght = 0;
			int lEndCount = aDataList.Count - aStart;

			for (int i = 0; i < aDataList.Count - aStart; i++)
			{
				lTotalLenght += aDataList[aStart + i].Length;

				if (lTotalLenght >= aSize)
				{
					lEndCount = i + 1;
					break;
				}
			}

			byte[] lData = new byte[lTotalLenght];

			int lCurrentPointer = 0;
			for (int i = 0; i < lEndCount; i++)
			{
				Array.Copy(aDataList[aStart + i], 0, lData, lCurrentPointer, aDataList[aStart + i].Length);

				lCurrentPointer += aDataList[aStart + i].Length;
			}

			return SubByteArray(lData, 0, Math.Min(aSize, lTotalLenght));
		}

		/// <summary>
		/// Each chunk is decoded on its own as UTF-8, not with Options.CurrentEncoding.
		/// </summary>
		public static string GetDataString(List<byte[]> aDataList, int aStart, int aLength)
		{
			if (aStart < 0) aStart = 0;
			if (aLength <= 0) aLength = aDataList.Count - aStart;

			StringBuilder lData = new StringBuilder();
			for (int i = 0; i < aLength; i++)
			{
				lData.Append(Encoding.UTF8.GetString(aDataList[aStart + i]));
			}

			return lData.ToString();
		}

		/// <summary>
		/// The DeflateStream leaves the MemoryStream open so the outer using owns it. Each block of
		/// up to 4096 decompressed bytes is decoded separately.
		/// </summary>
		public static string DeflateDecompressAsString(byte[] aData)
		{
			if (aData == null || aData.Length == 0)
			{
				return "";
			}

			using (MemoryStream lMemoryStream = new MemoryStream())
			{
				lMemoryStream.Write(aData, 0, aData.Length);
				lMemoryStream.Position = 0;

				Encoding lEncoding = Options.CurrentEncoding;

				using (DeflateStream lZipStream = new DeflateStream(lMemoryStream, CompressionMode.Decompress, true))
				{
					int lCount = 4096;
					byte[] lBytes = new byte[lCount];

					StringBuilder lStringBuilder = new StringBuilder();
					while ((lCount = lZipStream.Read(lBytes, 0, lBytes.Length)) > 0)
					{
						lStringBuilder.Append(lEncoding.GetString(lBytes, 0, lCount));
					}

					return lStringBuilder.ToString();
				}
			}
		}

		/// <summary>
		/// Works like DeflateDecompressAsString but reads gzip framing.
		/// </summary>
		public static string GzipDecompressAsString(byte[] aData)
		{
			if (aData == null || aData.Length == 0)
			{
				return "";
			}

			using (MemoryStream lMemoryStream = new MemoryStream())
			{
				lMemoryStream.Write(aData, 0, aData.Length);
				lMemoryStream.Position = 0;

				Encoding lEncoding = Options.CurrentEncoding;

				using (GZipStream lZipStream = new GZipStream(lMemoryStream, CompressionMode.Decompress, true))
				{
					int lCount = 4096;
					byte[] lBytes = new byte[lCount];

					StringBuilder lStringBuilder = new StringBuilder();
					while ((lCount = lZipStream.Read(lBytes, 0, lBytes.Length)) > 0)
					{
						lStringBuilder.Append(lEncoding.GetString(lBytes, 0, lCount));
					}

					return lStringBuilder.ToString();
				}
			}
		}

		public static byte[] SubByteArray(byte[] aSource, int aStart, int aLenght)
		{
			// The length is clamped to the bytes after aStart, so a request past the end yields an
			// empty array.
			aLenght = Math.Min(aSource.Length - aStart, aLenght);
			byte[] lByteArray = new byte[aLenght];
			if (aLenght > 0)
			{
				Array.Copy(aSource, aStart, lByteArray, 0, aLenght);
			}

			return lByteArray;
		}

		public static byte[] ConcatByteArray(byte[] aData, byte[] aContent)
		{
			byte[] lData = new byte[aData.Length + aContent.Length];

			aData.CopyTo(lData, 0);
			aContent.CopyTo(lData, aData.Length);

			return lData;
		}

		/// <summary>
		/// A negative aDataLength means the whole array. Each row holds a 4-digit hex offset, up to
		/// 16 "XX " byte cells, then '|' and a text column. In that column, bytes of 128 or more
		/// and characters that are not letters, digits or punctuation, space included, show as '.'.
		/// </summary>
		public static string BytesToHexString(byte[] aData, int aDataLength)
		{
			int lRow = 0;
			int lCurrentPointer = 0;

			if (aData == null)
			{
				return "";
			}

			if (aDataLength < 0)
			{
				aDataLength = aData.Length;
			}
			else
			{
				aDataLength = Math.Min(aData.Length, aDataLength);
			}

			StringBuilder lData = new StringBuilder();

			while (lCurrentPointer != aDataLength)
			{
				int addr = lRow * 0x10;

				lData.Append(String.Format("{0} ", addr.ToString("X4")));
				StringBuilder lAscii = new StringBuilder();

				int i;
				for (i = 0; i < 0x10; i++) // 16 (0x10) bytes by line
				{
					if (aData[lCurrentPointer] < 128)
					{
						char c = (char)aData[lCurrentPointer];
						if (char.IsLetterOrDigit(c) || char.IsPunctuation(c))
						{
							lAscii.Append(char.ToString(c));
						}
						else
						{
							lAscii.Append(".");
						}
					}
					else
					{
						lAscii.Append(".");
					}

					lData.Append(String.Format("{0} ", aData[lCurrentPointer++].ToString("X2")));

					if (lCurrentPointer == aDataLength)
					{
						break;
					}
				}

				// A break leaves i at the index of the last byte written, so 15 - i blank 3-char
				// cells keep the text column aligned. With 20 bytes, the second row breaks at i =
				// 3 and gets 12 blank cells.
				if (i < 0x10)
				{
					for (int x = i + 1; x < 0x10; x++)
					{
						lData.Append("   ");
					}
				}

				// Put data in ASCII format
				lData.Append(String.Format("|{0}\n", lAscii));

				lRow++;
			}

			return lData.ToString();
		}

		public static string FormatXml(string aString)
		{
			XmlDocument lXmlDocument = new XmlDocument();
			// With a null resolver, external DTDs and entities are not fetched while loading.
			// Invalid XML throws from LoadXml.
			lXmlDocument.XmlResolver = null;
			lXmlDocument.LoadXml(aString);

			MemoryStream lMemoryStream = new MemoryStream();
			try
			{
				XmlTextWriter lXmlTextWriter = new XmlTextWriter(lMemoryStream, Encoding.UTF8);

				try
				{
					lXmlTextWriter.Formatting = Formatting.Indented;
					lXmlTextWriter.Indentation = Options.XmlIndentation;
					lXmlTextWriter.IndentChar = ' ';
					lXmlDocument.Save(lXmlTextWriter);

					lMemoryStream.Position = 0;

					StreamReader lStreamReader = new StreamReader(lMemoryStream);
					try
					{
						return lStreamReader.ReadToEnd();
					}
					finally
					{
						lStreamReader.Close();
					}
				}
				finally
				{
					lXmlTextWriter.Close();
				}
			}
			finally
			{
				lMemoryStream.Close();
			}
		}

		/// <summary>
		/// Returns "" if Options.DestinationIP cannot be resolved. Connection errors propagate to
		/// the caller. The response is read until the peer closes the connection, when Receive
		/// returns 0, and each read of up to 2048 bytes is decoded on its own.
		/// </summary>
		public static string ReSubmit(string aRequest)
		{
			IPAddress lIPAddress = GetIPAddress(Options.DestinationIP);

			if (lIPAddress == null)
			{
				return "";
			}

			IPEndPoint lDestination = new IPEndPoint(lIPAddress, Options.DestinationPort);

			using (Socket lSocket = new Socket(lDestination.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
			{
				lSocket.Connect(lDestination);

				try
				{
					byte[] lRequestBytes = Options.CurrentEncoding.GetBytes(aRequest);
					byte[] lReadBytes = new byte[2048];

					lSocket.Send(lRequestBytes, lRequestBytes.Length, SocketFlags.None);

					StringBuilder lBuilder = new StringBuilder();

					int lCount;
					do
					{
						lCount = lSocket.Receive(lReadBytes, lReadBytes.Length, SocketFlags.None);
						lBuilder.Append(Options.CurrentEncoding.GetString(lReadBytes, 0, lCount));
					}
					while (lCount > 0);

					return lBuilder.ToString();
				}
				finally
				{
					lSocket.Close();
				}
			}
		}

		/// <summary>
		/// Returns the text before the first space after trimming, or "" if there is no space.
		/// </summary>
		private static string ExtractUrl(string aLine)
		{
			aLine = aLine.Trim();
			int posSpace = aLine.IndexOf(" ");
			if (posSpace > -1)
			{
				return aLine.Substring(0, posSpace);
			}

			return "";
		}

		/// <summary>
		/// Only GET and POST request lines are handled; others give "". For "GET /a.html HTTP/1.1",
		/// the text after "GET" trims to "/a.html HTTP/1.1", which yields "/a.html".
		/// </summary>
		public static string ExtractWebUrl(string[] aPreparedHeaders)
		{
			if (aPreparedHeaders.Length > 0)
			{
				string lLine = aPreparedHeaders[0];
				if (lLine.StartsWith("GET", StringComparison.InvariantCultureIgnoreCase))
				{
					return ExtractUrl(lLine.Substring(3));
				}
				else if (lLine.StartsWith("POST", StringComparison.InvariantCultureIgnoreCase))
				{
					return ExtractUrl(lLine.Substring(4));
				}
			}

			return "";
		}

		/// <summary>
		/// Only the first Content-Type line is used, and its charset is discarded.
		/// </summary>
		public static string ExtractWebContentType(string[] aPreparedHeaders)
		{
			foreach (string lLine in aPreparedHeaders)
			{
				if (lLine.StartsWith("Content-Type:", StringComparison.InvariantCultureIgnoreCase))
				{
					string lCharset;
					return ExtractWebContentType(lLine, out lCharset);
				}
			}

			return "";
		}

		/// <summary>
		/// 13 is the length of "Content-Type:". For "Content-Type: text/xml; charset=utf-8",
		/// aCharSet becomes "utf-8". The type is cut at "charset=", trimmed and stripped of its
		/// trailing ';', giving "text/xml". Quotes are removed only at the two ends of the value.
		/// </summary>
		public static string ExtractWebContentType(this string aLine, out string aCharSet)
		{
			aCharSet = "";

			if (!aLine.StartsWith("Content-Type:", StringComparison.InvariantCultureIgnoreCase))
			{
				return "";
			}

			string lContentType = aLine.Substring(13, aLine.Length - 13).Trim().TrimEnd('"');
			string lContentTypeValue = lContentType.TrimStart('"');

			int charSetPosition = lContentTypeValue.IndexOf("charset=", StringComparison.InvariantCultureIgnoreCase);
			if (charSetPosition > -1)
			{
				aCharSet = lContentTypeValue.Substring(charSetPosition + 8, lContentTypeValue.Length - charSetPosition - 8);
				lContentTypeValue = lContentTypeValue.Substring(0, charSetPosition).Trim();
			}

			return lContentTypeValue.Trim().TrimEnd(';');
		}

		public static string ExtractWebMethodName(string[] aPreparedHeaders)
		{
			foreach (string lLine in aPreparedHeaders)
			{
				if (lLine.StartsWith("SOAPAction:", StringComparison.InvariantCultureIgnoreCase))
				{
					return ExtractSoapAction(lLine);
				}
			}

			return "";
		}

		public static string ExtractSoapAction(this string aLine)
		{
			if (!aLine.StartsWith("SOAPAction:", StringComparison.InvariantCultureIgnoreCase))
			{
				return "";
			}

			string lSoapAction = aLine.Substring(11, aLine.Length - 11).Trim().TrimEnd('"');
			string lSoapActionValue = lSoapAction.TrimStart('"');

			if (Options.FlattenWebMethodName)
			{
				try
				{
					Uri lUrl = new Uri(lSoapActionValue);
					lSoapActionValue = lUrl.LocalPath.TrimStart('/');
				}
				catch
				{
				}
			}

			return lSoapActionValue;
		}

		/// <summary>
		/// Matches only the HTTP/1.1 status line, case-insensitively, within the first 2048 bytes.
		/// </summary>
		public static bool IsHttp100Continue(byte[] aBytes)
		{
			string lHeader = Options.CurrentEncoding.GetString(aBytes, 0, Math.Min(aBytes.Length, 2048));
			return lHeader.StartsWith("HTTP/1.1 100 Continue", StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Replaces every match of pattern, ignoring case, by comparing uppercased copies while
		/// copying characters from the original.
		/// </summary>
		public static string ReplaceEx(string original, string pattern, string replacement)
		{
			int count, position0, position1;
			count = position0 = position1 = 0;
			string upperString = original.ToUpper();
			string upperPattern = pattern.ToUpper();
			// The buffer is sized for the most matches possible, Length / pattern.Length, each
			// growing by the length difference. For "aXbX", "x" and "yy", inc is 4, the buffer
			// holds 8 chars and the result is "ayybyy".
			int inc = (original.Length / pattern.Length) * (replacement.Length - pattern.Length);
			char[] chars = new char[original.Length + Math.Max(0, inc)];
			while ((position1 = upperString.IndexOf(upperPattern, position0)) != -1)
			{
				for (int i = position0; i < position1; ++i)
				{
					chars[count++] = original[i];
				}
				for (int i = 0; i < replacement.Length; ++i)
				{
					chars[count++] = replacement[i];
				}
				position0 = position1 + pattern.Length;
			}
			// position0 stays 0 only when nothing matched, because every match moves it past the
			// pattern.
			if (position0 == 0)
			{
				return original;
			}

			for (int i = position0; i < original.Length; ++i)
			{
				chars[count++] = original[i];
			}

			return new string(chars, 0, count);
		}

		#endregion

		/// <summary>
		/// Any parse failure gives 0 and false. HexNumber does not accept a "0x" prefix or a sign.
		/// </summary>
		public static bool TryHexParse(string aInput, out int aOutput)
		{
			try
			{
				aOutput = Int32.Parse(aInput, System.Globalization.NumberStyles.HexNumber);
				return true;
			}
			catch
			{
				aOutput = 0;
				return false;
			}
		}

		/// <summary>
		/// Overflow and bad format both give 0 and false rather than throwing.
		/// </summary>
		public static bool TryIntParse(string aInput, out int aOutput)
		{
			try
			{
				aOutput = Int32.Parse(aInput);
				return true;
			}
			catch
			{
				aOutput = 0;
				return false;
			}
		}

		public static bool TryLongParse(string aInput, out long aOutput)
		{
			try
			{
				aOutput = Int64.Parse(aInput);
				return true;
			}
			catch
			{
				aOutput = 0;
				return false;
			}
		}

		public static bool TryUIntParse(string aInput, out uint aOutput)
		{
			try
			{
				aOutput = UInt32.Parse(aInput);
				return true;
			}
			catch
			{
				aOutput = 0;
				return false;
			}
		}
	}
}
