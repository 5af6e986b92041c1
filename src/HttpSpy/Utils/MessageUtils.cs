using System;
using System.Text;
using HttpSpy.Proxy;

namespace HttpSpy.Utils
{
	public class MessageUtils
	{
		/// <summary>
		/// True when the message has a body whose content type is text: text/*, XML, JSON,
		/// JavaScript or a posted form.
		/// </summary>
		public static bool ContentIsText(HttpMessage msg)
		{
			byte[] data = msg.Body.RawData;
			if (data == null || data.Length == 0)
				return false;
			string type = msg.Header.GetValue("content-type");
			if (type == null)
				return false;
			type = type.ToLowerInvariant();
			return type.StartsWith("text/") || type.Contains("xml") || type.Contains("json")
				|| type.Contains("javascript") || type.Contains("x-www-form-urlencoded");
		}

		/// <summary>
		/// The message as the content viewer shows it: the top line, the headers, a blank line
		/// and the body, lines ending with '\n'. The body is decoded as text when it is text and
		/// not shown as hex, else it is a hex dump; ShowChunked keeps the chunk framing.
		/// </summary>
		public static string GetText(HttpMessage msg, bool showAsHex, bool showChunked)
		{
			StringBuilder text = new StringBuilder();
			text.Append(msg.TopLine).Append('\n');
			foreach (string line in msg.Header)
				text.Append(line).Append('\n');
			text.Append('\n');
			byte[] body = msg.Body.GetData(showChunked);
			if (body == null || body.Length == 0)
				return text.ToString();
			if (!showAsHex && ContentIsText(msg))
				return text.Append(Encoding.ASCII.GetString(body).Replace("\r\n", "\n")).ToString();
			for (int row = 0; row < body.Length; row += 16)
			{
				StringBuilder ascii = new StringBuilder();
				text.Append(row.ToString("X8")).Append("  ");
				for (int i = row; i < row + 16; i++)
				{
					text.Append(i < body.Length ? body[i].ToString("X2") + " " : "   ");
					if (i < body.Length)
						ascii.Append(body[i] >= 32 && body[i] < 127 ? (char)body[i] : '.');
				}
				text.Append(' ').Append(ascii).Append('\n');
			}
			return text.ToString();
		}
	}
}
