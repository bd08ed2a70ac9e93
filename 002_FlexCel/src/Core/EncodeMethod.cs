/*
 * Chooses the encoding of XML text. StartReaders picks an encoding from a byte order mark or from
 * the pattern of zero bytes at the start, and reports how many BOM bytes to skip. NewLines then
 * decodes the bytes up to the first '>' and passes them to HasValidRule, which looks for an
 * encoding name in the xml declaration. HasValidRule also works on strings that are already
 * decoded: AdjustXml first removes a leading BOM character. An encoding name the platform does not
 * know is replaced in the text by the default encoding's WebName.
 */
using System;
using System.Text;


namespace FlexCel.Core
{
	/// <summary>
	/// Detects the encoding of xml text, from its byte order mark or from its xml declaration.
	/// </summary>
	internal static class EncodeMethod
	{
		/// <summary>
		/// Counts tab, line feed, carriage return, code 16 and space as separators.
		/// </summary>
		private static bool IsSpace(char A)
		{
			switch ((ushort)A)
			{
				case 9:
				case 10:
				case 13:
				case 16:
				case 32:
					return true;
				default:
					return false;
			}
		}

		private static void SkipSpaces(string Xml, ref int i)
		{
			while (i < Xml.Length && IsSpace(Xml[i])) i++;
		}

		private static void NextSpace(string Xml, ref int i)
		{
			while (i < Xml.Length && !IsSpace(Xml[i])) i++;
		}

		/// <summary>
		/// S[i] must be an opening quote. The method returns the text up to the matching quote of
		/// the same kind and sets NextStart to the index of that closing quote. Example: "'utf-8'"
		/// at i = 0 gives utf-8 and NextStart 6. It returns null if the value is not quoted or not
		/// closed.
		/// </summary>
		private static string GetXmlString(string S, int i, out int NextStart)
		{
			NextStart = i + 1;
			if (S[i] != '\"' && S[i] != '\'') return null;

			while (true)
			{
				if (NextStart >= S.Length) return null;
				if (S[NextStart] == S[i])
				{
					return S.Substring(i + 1, NextStart - i - 1);
				}
				NextStart++;
			}
		}

		public static Encoding HasValidRule(ref string aXml, Encoding Result)
		{
			Encoding Default = Result;

			if (string.IsNullOrEmpty(aXml)) return Default;
			AdjustXml(ref aXml, ref Default);
			// The declaration must open the text exactly; leading spaces or text before it make
			// the default win.
			if (!aXml.StartsWith("<?xml", StringComparison.Ordinal)) return Default;
			int i = 5; //after <?xml
			int Total = aXml.Length;
			int State = 0;
			while (i < Total)
			{
				if (aXml[i - 1] == '?' && aXml[i] == '>') return Default;
				SkipSpaces(aXml, ref i);
				// State counts how many letters of "encoding" have matched so far. A mismatch
				// resets it and skips to the next separator, so the word is only recognised at the
				// start of a token.
				if (aXml[i] == "encoding"[State])
				{
					State++;
					if (State == "encoding".Length)
					{
						// Moves past the final 'g'. Spaces are then allowed on both sides of the
						// '='.
						i += 1;
						SkipSpaces(aXml, ref i);
						if (aXml[i] != '=') return Default;
						i += 1;
						SkipSpaces(aXml, ref i);
						int NextStart;
						string EncName = GetXmlString(aXml, i, out NextStart);
						if (string.IsNullOrEmpty(EncName)) return Default;

						try
						{
							return Encoding.GetEncoding(EncName);
						}
						catch (ArgumentException)
						{
							// Keeps everything up to and including the opening quote, writes the
							// default's name, and resumes at the closing quote. For example,
							// encoding="foo" becomes encoding="utf-8" when the default is UTF-8,
							// and the caller sees this through the ref parameter.
							aXml = aXml.Substring(0, i + 1) + Default.WebName + aXml.Substring(NextStart);
							return Default;
						}
					}
					else
					{
						i += 1;
					}
				}
				else
				{
					State = 0;
					i += 1;
					NextSpace(aXml, ref i);
				}
			}

			return Default;
		}

		private static void AdjustXml(ref string aXml, ref Encoding Result)
		{
			if (aXml == null || aXml.Length < 5) return;
			if (aXml[0] == 0 && aXml[1] == '\uFFFE')
			{
				Result = new UTF32Encoding(true, true);
				aXml = aXml.Substring(2);
			}
			else 
				if (aXml[0] == '\uFFFE' && aXml[1] == 0)
				{
					Result = Encoding.UTF32;
					aXml = aXml.Substring(2);
				}
				else 
					if (aXml[0] == '\uFFFE')
					{
						Result = Encoding.BigEndianUnicode;
						aXml = aXml.Substring(1);
					}
					else
						if (aXml[0] == '\uFEFF')
						{
							Result = Encoding.Unicode;
							aXml = aXml.Substring(1);
						}

		}
		/// <summary>
		/// Returns the byte position just past the whole '&gt;' character. Offset adds the trailing
		/// bytes of a little-endian unit: for UTF-16LE a '&gt;' byte at index k gives k+2, for
		/// UTF-32LE it gives k+4, and -1 means no '&gt;' was found.
		/// </summary>
		private static int FindTagEnd(byte[] Data, int Offset)
		{
			for (int i = 1; i < Data.Length; i++)
			{
				if (Data[i] == (byte)'>') return i + 1 + Offset;
			}
			return -1;
		}

		/// <summary>
		/// Detects encoding from stream, including BOM.
		/// </summary>
		internal static Encoding NewLines(byte[] Data, Encoding Result, out int BOMSize)
		{
			int TextStart;
			Encoding Ret = StartReaders(Data, Result, out TextStart, out BOMSize);

			int TagEndPos = FindTagEnd(Data, TextStart);
			if (TagEndPos > 0)
			{
				// Only the declaration after the BOM is decoded, so HasValidRule can override the
				// BOM guess only when the declaration names an encoding that the platform knows.
				string EncText = Ret.GetString(Data, BOMSize, TagEndPos - BOMSize);
				return HasValidRule(ref EncText, Ret);
			}

			return Ret;
		}

		// This method detects encoding from stream, including BOM
		internal static Encoding StartReaders(byte[] Data, Encoding Result, out int TextStart, out int BOMSize)
		{
			TextStart = 0;
			// Texts shorter than 5 bytes keep the caller's encoding. This length also keeps every
			// fixed index below in range, since the checks read bytes up to index 4.
			if (Data == null || Data.Length < 5)
			{
				BOMSize = 0;
				return Result;
			}

			if (StartsWith(Data, new byte[] { 0x00, 0x00, 0xFE, 0xFF }))
			{
				BOMSize = 4;
				return new UTF32Encoding(true, true);
			}
			else
				if (StartsWith(Data, new byte[] { 0xFF, 0xFE, 0x00, 0x00 }))
				{
					// TextStart is where the ASCII byte lies inside a unit; for little-endian
					// UTF-32 the three zero bytes follow it.
					TextStart = 3;
					BOMSize = 4;
					return Encoding.UTF32;
				}
				else
					if (StartsWith(Data, new byte[] { 0xFE, 0xFF}))
					{
						BOMSize = 2;
						return Encoding.BigEndianUnicode;
					}
					else
						if (StartsWith2Bytes(Data, new byte[] { 0xFF, 0xFE}))
						{
							TextStart = 1;
							BOMSize = 2;
							return Encoding.Unicode;
						}
						else
							if (StartsWith(Data, new byte[] { 0xEF, 0xBB, 0xBF }))
							{
								BOMSize = 3;
								return Encoding.UTF8;
							}

				// Check for UTF-32 encodings without BOM, little- and big-endian.
							else
								if (StartsWith2Bytes(Data, new byte[3] ))
								{
									// Three zero bytes followed by a nonzero byte, such as '<' in
									// big-endian UTF-32 with no BOM.
									BOMSize = 0;
									return new UTF32Encoding(true, true);
								}
								else
									if (BeginsWith(Data, new byte[3] ))
									{
										// A nonzero first byte followed by three zero bytes is
										// read as little-endian UTF-32.
										TextStart = 3;
										BOMSize = 0;
										return Encoding.UTF32;
									}

				// Check for UTF-16 without a BOM.

									else
										if (StartsWith2Bytes(Data, new byte[1] ))
										{
											// One zero byte and then a nonzero byte is read as
											// big-endian UTF-16; the reverse order below means
											// little-endian.
											BOMSize = 0;
											return Encoding.BigEndianUnicode;
										}							
										else
											if (BeginsWith(Data, new byte[1] ))
											{
												TextStart = 1;
												BOMSize = 0;
												return Encoding.Unicode;
											}							
			// No BOM and no zero-byte pattern, so the text is treated as UTF-8.
			BOMSize = 0;
			return Encoding.UTF8;
		}

		/// <summary>
		/// Does no length check of its own; callers rely on Data having at least 5 bytes.
		/// </summary>
		private static bool StartsWith(byte[] aData, byte[] aBom)
		{
			for (int i = 0; i < aBom.Length; i++)
			{
				if (aData[i] != aBom[i]) return false;
			}
			return true;
		}

		private static bool StartsWith2Bytes(byte[] aData, byte[] aBom)
		{
			if (!StartsWith(aData, aBom)) return false;
			// Example: FF FE 00 00 matches the two-byte FF FE, but the zero after it rejects
			// UTF-16 here.
			if (aData[aBom.Length] == 0) return false;	//To ensure we don't detect as unicode if it is actually utf32.
			return true;
		}

		/// <summary>
		/// The first byte must be nonzero and the bytes after it must match aNextChar, which is how
		/// the little-endian layouts are told apart from the big-endian ones.
		/// </summary>
		private static bool BeginsWith(byte[] aData, byte[] aNextChar)
		{
			if (aData[0] == 0) return false;
			for (int i = 0; i < aNextChar.Length; i++)
			{
				if (aData[i + 1] != aNextChar[i]) return false;
			}
			return true;
		}
	}
}
