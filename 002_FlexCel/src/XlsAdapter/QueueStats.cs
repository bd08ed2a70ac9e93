/*
 * Reads and writes length-prefixed strings held in byte arrays. A string record starts with a
 * character count, which is one byte, two bytes or supplied by the caller. An option byte follows:
 * bit 0 selects one byte per character or UTF-16 through Encoding.Unicode, and bits 3 and 2
 * announce extra two- and four-byte fields before the text. AsSubstitute and EmitEquality size a
 * record, EmitEquality also decodes it, and Benefits continues a string across a chain of records.
 * AddLeaseId writes a decoded string back after a copied prefix.
 */
using System;
using System.Text;

namespace FlexCel.XlsAdapter
{
	internal static class QueueStats
	{

		/// <summary>
		/// Returns the record's byte length: the header bytes read, plus the count shifted left by
		/// bit 0, plus four bytes per unit of the bit 3 field, plus the bit 2 field as it is.
		/// Example: a one-byte count of 5 and option byte 0x01 give 2 + (5 &lt;&lt; 1) = 12.
		/// </summary>
		internal static long AsSubstitute(bool IsNestedPublic, byte[] Forename, int PaintBrushes, bool ColumnTemplate, long AliasToken)
		{
			int i = PaintBrushes;
			long ArrayName = 0;
			// When ColumnTemplate is set, no count bytes are read, so the option byte sits at
			// PaintBrushes.
			if (ColumnTemplate) ArrayName = AliasToken;
			else if (IsNestedPublic)
			{
				ArrayName = FlexCel.Core.HexFixture.ApplyWith(Forename, i);
				i += 2;
			}
			else
			{
				ArrayName = Forename[i];
				i++;
			}
			byte IsDocumentType = Forename[i];
			i++;

			byte Bytesize = (byte)(IsDocumentType & 0x01);
			long length_exponent = 0;
			if ((IsDocumentType & 0x08) == 8)
			{
				length_exponent = FlexCel.Core.HexFixture.ApplyWith(Forename, i);
				i += 2;
			}
			long length_significand = 0;
			if ((IsDocumentType & 0x04) == 4)
			{
				length_significand = FlexCel.Core.HexFixture.TryAddArity(Forename, i);
				i += 4;
			}
			return i - PaintBrushes + (ArrayName << Bytesize) + (length_exponent << 2) + length_significand;
		}

		/// <summary>
		/// Stops at the first character above 255 and returns false, leaving the bytes before it
		/// already written.
		/// </summary>
		internal static bool StreamCopyTo(string Localities, byte[] NamespaceURI, int LastExpr)
		{
			for (int i = 0; i < Localities.Length; i++)
			{
				if (Localities[i] <= 255)
				{
                    NamespaceURI[i + LastExpr] = (byte)Localities[i];
				}
				else
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Writes '?' for each character above 255 and keeps going; the result tells whether every
		/// character fit.
		/// </summary>
		internal static bool DoCheckin(string KeepFileOpen, byte[] ElementMethod, int RemovedItems)
		{
			bool NestedTest = true;
			for (int i = 0; i < KeepFileOpen.Length; i++)
			{
				if (KeepFileOpen[i] <= 255)
				{
					ElementMethod[i + RemovedItems] = (byte)KeepFileOpen[i];
				}
				else
				{
					ElementMethod[i + RemovedItems] = (byte)'?';
					NestedTest = false;
				}
			}
			return NestedTest;
		}

		internal static bool InvokeToString(string JobRunTime)
		{

			for (int i = 0; i < JobRunTime.Length; i++)
			{
				if (JobRunTime[i] > 255) return true;
			}
			return false;

		}

		/// <summary>
		/// Maps each byte to the char with the same code. The count is cut to the bytes that
		/// remain, so asking for 10 at offset 95 of a 100-byte array reads 5.
		/// </summary>
		internal static string ThrowFormat(byte[] LastIndexSize, int ViewState, int ImageLinks)
		{
			if (ImageLinks + ViewState > LastIndexSize.Length) ImageLinks = LastIndexSize.Length - ViewState;

			StringBuilder stb = new StringBuilder(ImageLinks);
			stb.Length = ImageLinks;
			for (int i = 0; i < ImageLinks; i++)
			{
				stb[i] = (char)LastIndexSize[i + ViewState];
			}
			return stb.ToString();
		}



		/// <summary>
		/// Walks the header the same way as AsSubstitute, but each flag field is read only if the
		/// array still holds its bytes, and the text is decoded as well.
		/// </summary>
		internal static void EmitEquality(bool IntroSent, byte[] InvalidEmail, int Variadic, bool BottomFrames, long OptionTwo, out string IsImportant, out long IsCaptured)
		{

			int i = Variadic;

			long ArrayName = 0;
			if (BottomFrames) ArrayName = OptionTwo;
			else if (IntroSent)
			{
				ArrayName = FlexCel.Core.HexFixture.ApplyWith(InvalidEmail, i);
				i += 2;
			}
			else
			{
				ArrayName = InvalidEmail[i];
				i++;
			}

			//if there's no more data, it is an empty string.
			if (i >= InvalidEmail.Length)
			{
				IsImportant = "";
				// The size then covers only the count bytes.
				IsCaptured = i - Variadic;
				return;
			}


			byte IsDocumentType = InvalidEmail[i];
			i++;
			byte Bytesize = (byte)(IsDocumentType & 0x01);
			long length_exponent = 0;
			if ((IsDocumentType & 0x08) == 8 && InvalidEmail.Length > i + 1)
			{
				length_exponent = FlexCel.Core.HexFixture.ApplyWith(InvalidEmail, i);
				i += 2;
			}
			long length_significand = 0;
			if ((IsDocumentType & 0x04) == 4 && InvalidEmail.Length > i + 1)
			{
				length_significand = FlexCel.Core.HexFixture.TryAddArity(InvalidEmail, i);
				i += 4;
			}
			IsCaptured = i - Variadic + (ArrayName << Bytesize) + (length_exponent << 2) + length_significand;

			// The text begins after the optional flag fields, and two-byte text spans twice
			// ArrayName bytes.
			if (Bytesize == 0)
			{
				IsImportant = ThrowFormat(InvalidEmail, i, (int)ArrayName);
			}
			else
			{
				IsImportant = Encoding.Unicode.GetString(InvalidEmail, i, (int)ArrayName * 2);
			}
		}


		/// <summary>
		/// Appends characters to ChildRules until it holds IsUndecided of them, reading
		/// InputDateTime's data from AllModes and moving to DefaultBlendOp when the data runs out.
		/// Both refs are left just past the text that was read.
		/// </summary>
		static internal void Benefits(ref InPlaceControl InputDateTime, ref int AllModes, StringBuilder ChildRules, byte IsDocumentType, ref byte ResolvedLinkTo, int IsUndecided)
		{
			byte SessionCacheSize = IsDocumentType;
			int byte_length = InputDateTime.SourceIds - AllModes;
			if (byte_length < 0) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
			if (byte_length == 0 && IsUndecided > 0)
			{
				// In the next record, byte 0 is a new option byte, so reading resumes at 1 and the
				// character width can change.
				AllModes = 1;

				if (InputDateTime.DefaultBlendOp == null) XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
				InputDateTime = InputDateTime.DefaultBlendOp;
				SessionCacheSize = InputDateTime.IsWarnEnabled[0];
				// A switch to two-byte characters is reported back through ResolvedLinkTo, and
				// nothing here clears that bit.
				if ((SessionCacheSize & 0x01) == 1 && (ResolvedLinkTo & 0x01) == 0) ResolvedLinkTo = (byte)(ResolvedLinkTo | 0x01);
			}

			byte_length = InputDateTime.SourceIds - AllModes;
			int BasicSize = 0;
			int Multiple = 0;
			if ((SessionCacheSize & 0x01) == 0) Multiple = 1; else Multiple = 2;
			// Bytes still wanted. Example: 10 characters left at two bytes each is 20; with 12
			// bytes available, 6 characters are taken here and the call recurses into the next
			// record.
			BasicSize = (IsUndecided - ChildRules.Length) * Multiple;


			int ActualCutoff = 0;
			if (BasicSize <= byte_length)
			{
				ActualCutoff = BasicSize;
			}
			else
			{
				ActualCutoff = byte_length;
			}


			if ((SessionCacheSize & 0x01) == 0)
			{
				ChildRules.Append(ThrowFormat(InputDateTime.IsWarnEnabled, AllModes, ActualCutoff));
			}
			else
			{
				ChildRules.Append(Encoding.Unicode.GetString(InputDateTime.IsWarnEnabled, AllModes, ActualCutoff));
			}
			AllModes += ActualCutoff;

			if (BasicSize > byte_length)
			{
				// The recursion depth grows with the number of records the string spans.
				Benefits(ref InputDateTime, ref AllModes, ChildRules, SessionCacheSize, ref ResolvedLinkTo, IsUndecided);
			}
		}

		/// <summary>
		/// With an encoding, the count is in bytes, there is no option byte, and the bytes right
		/// after the count are decoded.
		/// </summary>
		internal static string ResolveMeta(bool SecondsRunning, byte[] SummaryEvents, int DummyProp, Encoding CreatesType)
		{
			if (CreatesType == null)
			{
				string IsImportant;
				long IsCaptured;
				EmitEquality(SecondsRunning, SummaryEvents, DummyProp, false, 0, out IsImportant, out IsCaptured);
				return IsImportant;
			}

			int ByteCount;
			int Offset;
			if (SecondsRunning)
			{
				ByteCount = FlexCel.Core.HexFixture.ApplyWith(SummaryEvents, DummyProp);
				Offset = DummyProp + 2;
			}
			else
			{
				ByteCount = SummaryEvents[DummyProp];
				Offset = DummyProp + 1;
			}
			return CreatesType.GetString(SummaryEvents, Offset, ByteCount);
		}

		internal static string AcceptVisitor(bool HasOperators, byte[] InitialCatalog, int Issuer, int HasUsers, Encoding TrimTo)
		{
			// The count is supplied, so the option byte, or the text when an encoding is given,
			// starts at Issuer.
			if (TrimTo == null)
			{
				string IsImportant;
				long IsCaptured;
				EmitEquality(HasOperators, InitialCatalog, Issuer, true, HasUsers, out IsImportant, out IsCaptured);
				return IsImportant;
			}
			return TrimTo.GetString(InitialCatalog, Issuer, HasUsers);
		}

		internal static byte[] AddressFrom(bool Repeatcount, byte[] MapFunction, int EqualsSign, Encoding ItemLayouts)
		{
			return AddLeaseId(Repeatcount, MapFunction, EqualsSign, EqualsSign, ItemLayouts);
		}

		/// <summary>
		/// Returns a new array holding the first CommentUri bytes, followed by the string at
		/// MessageCount serialized again through MongoException; source bytes after the prefix are
		/// not copied. An empty array is returned unchanged.
		/// </summary>
		internal static byte[] AddLeaseId(bool Website, byte[] EscapedValue, int CommentUri, int MessageCount, Encoding JsonResponses)
		{
			if (EscapedValue.Length == 0) return EscapedValue;

			string EntityRef = ResolveMeta(Website, EscapedValue, MessageCount, JsonResponses);

			MongoException xlsString = new MongoException(MvxStoreSetup.CurrentNSVar, EntityRef, null, false);
			byte[] EventsTable = new byte[CommentUri + xlsString.PutDefault()];
			Array.Copy(EscapedValue, 0, EventsTable, 0, CommentUri);
			xlsString.GetImageUrl(EventsTable, CommentUri);
			return EventsTable;
		}
	}
}
