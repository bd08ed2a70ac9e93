using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace FlexCel.Render
{
	/// <summary>
	/// Writes a multipart/related MIME message (an MHTML file): the headers of the message, then each part with its own headers and encoded body, then the closing boundary.
	/// </summary>
	internal class TMimeWriter
	{
		private const int MaxLineLength = 76;
		private readonly string FBoundary;
		private int FColumn;

		/// <summary>
		/// Creates a writer with a new boundary, which no part of the message can contain.
		/// </summary>
		internal TMimeWriter()
		{
			FBoundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
		}

		internal string Boundary { get { return FBoundary; } }

		/// <summary>
		/// Writes the headers of the whole message. The first part that follows is the root of the message.
		/// </summary>
		/// <param name="writer">Where the message is written.</param>
		/// <param name="subject">Subject of the message, or null.</param>
		/// <param name="rootContentType">Mime type of the root part, for example "text/html".</param>
		internal void WriteMessageHeaders(TextWriter writer, string subject, string rootContentType)
		{
			writer.Write("MIME-Version: 1.0\r\n");
			if (subject != null) writer.Write("Subject: " + EncodeHeader(subject) + "\r\n");
			writer.Write("Content-Type: multipart/related; boundary=\"" + FBoundary + "\"; type=\"" + rootContentType + "\"\r\n");
			writer.Write("\r\n");
			writer.Write("This is a multi-part message in MIME format.\r\n");
		}

		/// <summary>
		/// Starts a part: writes the boundary and the headers of the part. Its body follows, encoded as <paramref name="encoding"/> says.
		/// </summary>
		internal void AddPartHeader(TextWriter writer, string contentType, TContentTransferEncoding encoding, Uri contentLocation, string contentId, string charset)
		{
			writer.Write("\r\n--" + FBoundary + "\r\n");
			writer.Write("Content-Type: " + contentType);
			if (charset != null) writer.Write("; charset=\"" + charset + "\"");
			writer.Write("\r\n");
			writer.Write("Content-Transfer-Encoding: " + (encoding == TContentTransferEncoding.Base64 ? "base64" : "quoted-printable") + "\r\n");
			if (contentLocation != null) writer.Write("Content-Location: " + contentLocation.AbsoluteUri + "\r\n");
			if (contentId != null) writer.Write("Content-ID: <" + contentId + ">\r\n");
			writer.Write("\r\n");
			FColumn = 0;
		}

		/// <summary>
		/// Ends the body of a part.
		/// </summary>
		internal void EndPart(TextWriter writer)
		{
			if (FColumn > 0) writer.Write("=\r\n");
			FColumn = 0;
		}

		/// <summary>
		/// Writes the closing boundary of the message. Nothing may follow.
		/// </summary>
		internal void EndMessage(TextWriter writer)
		{
			writer.Write("\r\n--" + FBoundary + "--\r\n");
		}

		/// <summary>
		/// Writes data in base 64, in lines of 76 characters.
		/// </summary>
		internal static void WriteBase64(TextWriter writer, byte[] data)
		{
			string s = Convert.ToBase64String(data);
			for (int i = 0; i < s.Length; i += MaxLineLength)
			{
				writer.Write(s.Substring(i, Math.Min(MaxLineLength, s.Length - i)));
				writer.Write("\r\n");
			}
		}

		/// <summary>
		/// Writes text as quoted-printable, in the encoding of the writer. "\r\n" in the text ends a line; the lines it writes are never longer than 76 characters, with soft breaks ("=" at the end) where the text had none.
		/// Calls may write pieces of one line: the writer keeps the column between them.
		/// </summary>
		internal void WriteQuotedPrintable(TextWriter writer, string s)
		{
			if (s == null) return;
			Encoding enc = writer.Encoding ?? Encoding.UTF8;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n')
				{
					writer.Write("\r\n");
					FColumn = 0;
					i++;
					continue;
				}

				string token;
				bool endOfLine = i + 1 >= s.Length || s[i + 1] == '\r';
				if (c == '=' || c < 32 && c != '\t' || c > 126 || ((c == ' ' || c == '\t') && endOfLine))
				{
					int len = char.IsHighSurrogate(c) && i + 1 < s.Length ? 2 : 1;
					byte[] bytes = enc.GetBytes(s.Substring(i, len));
					i += len - 1;
					StringBuilder sb = new StringBuilder(bytes.Length * 3);
					foreach (byte b in bytes) sb.Append('=').Append(b.ToString("X2", CultureInfo.InvariantCulture));
					token = sb.ToString();
				}
				else token = c.ToString();

				// A soft break keeps the line, with its final "=", at 76 characters.
				if (FColumn + token.Length > MaxLineLength - 1)
				{
					writer.Write("=\r\n");
					FColumn = 0;
				}
				writer.Write(token);
				FColumn += token.Length;
			}
		}

		private static string EncodeHeader(string s)
		{
			foreach (char c in s)
			{
				if (c < 32 || c > 126) return "=?utf-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(s)) + "?=";
			}
			return s;
		}
	}
}
