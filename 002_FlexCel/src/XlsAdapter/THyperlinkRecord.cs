/*
 * Reads, sizes and writes a hyperlink record that binds a cell range to a URL, a local file, a UNC
 * path or a place in the current workbook, and converts it to and from THyperLink. Loading goes
 * through EmptyUrl into SetEntryPoint, which reads the range, an option word and the optional
 * strings, while HandlePrecision picks the link kind. Saving runs BindSkip twice, first with a
 * null writer to total the byte count and then with a real writer, so its counting and writing
 * branches must stay in step. An optional tooltip record travels with the hyperlink, gets the same
 * range on save and is copied along with clones.
 */
using System;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A hyperlink record, linking a range of cells to a url, a file or a place in the workbook.
	/// </summary>
	internal class THyperlinkRecord: TCellRangeRecord, IComparable
	{
		#region Private Members
		/// <summary>
		/// Record id written into the header by OutlineEvent; it is fixed at construction.
		/// </summary>
		private readonly int CachedElements;
		/// <summary>
		/// Kind of link, which decides how RevisionNumber is written and read and which option bits
		/// are set.
		/// </summary>
		private FlexCel.Core.THyperLinkType IterationCode;
		/// <summary>
		/// Description text, stored only when option bit 0x10 is present.
		/// </summary>
		private string RequestMock;
		/// <summary>
		/// Target frame text, stored under option bit 0x80.
		/// </summary>
		private string LogicOr;
		/// <summary>
		/// Text mark, stored under option bit 0x08 and written last.
		/// </summary>
		private string WriteOps;
		/// <summary>
		/// Link target text, whose encoding depends on IterationCode.
		/// </summary>
		private string RevisionNumber;
		/// <summary>
		/// Optional tooltip record, kept in sync with the hint by OrDefault; null when there is no
		/// hint.
		/// </summary>
		internal THLinkTooltipRecord CatchExprs;

		/// <summary>
		/// 16-byte identifier written before a URL target and compared byte for byte when reading.
		/// </summary>
		private static readonly byte[] NoInstruction = new byte[]{0xE0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82, 0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B};
		/// <summary>
		/// 16-byte identifier written before a local file target and compared when reading.
		/// </summary>
		private static readonly byte[] OutputEncoding = new byte[]{0x03, 0x03, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46};


		#endregion

		#region Private Methods

		/// <summary>
		/// Starts with no tooltip, because a tooltip is attached later through OrDefault or the
		/// CatchExprs field.
		/// </summary>
		private THyperlinkRecord(int externalSheet)
		{
			this.CachedElements = externalSheet;
			this.CatchExprs = null;
		}

		private THyperlinkRecord(int externalSheet, byte[] buff): this(externalSheet)
		{
			this.SetEntryPoint(buff);
		}


		#endregion

		#region Internal Methods

		/// <summary>
		/// Builds a record from raw record data; buff must start with the range and hold the option
		/// word at offset 28.
		/// </summary>
		internal static THyperlinkRecord EmptyUrl(int externalSheet, byte[] buff)
		{
			return new THyperlinkRecord(externalSheet, buff);
		}

		internal int RecordId
		{
			get { return this.CachedElements; }
		}

		/// <summary>
		/// Writes the body when entry is non-null and always totals its size in count, so a null
		/// entry gives a dry run. The field order here (description, frame, target, text mark) must
		/// match the read order in SetEntryPoint.
		/// </summary>
		internal void BindSkip(IXlsStreamWriter entry, bool setcount, out int count)
		{
			if (entry != null)
			{
				if (setcount)
				{
					entry.TryGetFilePath(this.FirstRow);
					entry.TryGetFilePath(this.LastRow);
					entry.ToHtml(this.FirstCol);
					entry.ToHtml(this.LastCol);
				}
				entry.AddToTextView(0x79EAC9D0);
				entry.AddToTextView(0x11CEBAF9);
				entry.SetReadRole(0xAA00828C);
				entry.AddToTextView(0x0BA94B00);
				entry.AddToTextView(2);
				entry.SetReadRole(this.DocumentOptions);
			}
			// The 32 bytes stand for the fixed header that SetEntryPoint skips before it reads
			// strings at offset 32. They are counted even when setcount is false and the range is
			// not written.
			count = 8 + 24; //offset to Attrs;

			this.EnumEventProps(entry, this.RequestMock, ref count);
			this.EnumEventProps(entry, this.LogicOr, ref count);

			switch (this.IterationCode)
			{
				case FlexCel.Core.THyperLinkType.URL:
					if (entry != null)
					{
						entry.CreatePush(THyperlinkRecord.NoInstruction, THyperlinkRecord.NoInstruction.Length);
					}
					count += THyperlinkRecord.NoInstruction.Length;
					
					// URL targets use multiplier 1, so the length prefix is in bytes, matching the
					// ReadString call with mult 1 in HandlePrecision.
					this.ReadBinary(entry, this.RevisionNumber, ref count, 1);
					break;

				case FlexCel.Core.THyperLinkType.LocalFile:
					if (entry != null)
					{
						entry.CreatePush(THyperlinkRecord.OutputEncoding, THyperlinkRecord.OutputEncoding.Length);
					}
					count += THyperlinkRecord.OutputEncoding.Length;
					
					this.GetPageDetails(entry, this.RevisionNumber, ref count);
					break;

				case FlexCel.Core.THyperLinkType.UNC:
					// UNC targets are counted in characters, matching the sizeof(char) multiplier
					// used when reading.
					this.EnumEventProps(entry, this.RevisionNumber, ref count);
					break;

				case FlexCel.Core.THyperLinkType.CurrentWorkbook:
					break;

				default:
					// Any other link type cannot be encoded and raises an error instead of writing
					// a partial record.
					XlsMessages.ThrowException(XlsErr.ErrInvalidHyperLinkType, (int)this.IterationCode);
					break;
			}

			this.EnumEventProps(entry, this.WriteOps, ref count);
			//Ending of struct.
		}

		/// <summary>
		/// Returns the body bytes without the cell range, written into a temporary stream.
		/// </summary>
		internal byte[] UnDeleteQuery()
		{
			using (TRecordStreamWriter pack = new TRecordStreamWriter())
			{
				this.ParameterNames(pack, false);
				return pack.HandleRequests(); 
			}
		}

		private void ParameterNames(IXlsStreamWriter entry, bool writeRange)
		{
			int count;
			this.BindSkip(entry, writeRange, out count);
		}

		/// <summary>
		/// Dry run with no writer, returning only the body size.
		/// </summary>
		private int AdjustUrlPath()
		{
			int count;
			this.BindSkip(null, true, out count);
			return count;
		}

		/// <summary>
		/// Builds the option word from the current fields, using the same bits the reader tests:
		/// 0x01 for any external target, 0x08 for a text mark, 0x80 for a frame and 0x100 for UNC.
		/// The description bits include 0x10, which SetEntryPoint checks.
		/// </summary>
		private uint DocumentOptions
		{
			get
			{
				uint flags = 0;
				
				if (this.IterationCode != FlexCel.Core.THyperLinkType.CurrentWorkbook)
				{
					flags |= 0x01;
				}

				if (this.GetAllUsers(this.RevisionNumber))
				{
					flags |= 0x02;
				}

				if (this.WriteOps != null && this.WriteOps.Length > 0)
				{
					flags |= 0x08;
				}
				
				if (this.RequestMock  != null && this.RequestMock.Length > 0)
				{
					flags |= 0x14;
				}
				
				if (this.LogicOr != null && this.LogicOr.Length > 0)
				{
					flags |= 0x80;
				}

				if (this.IterationCode == FlexCel.Core.THyperLinkType.UNC)
				{
					flags |= 0x100;
				}
				
				return flags;
			}
		}

    /// <summary>
    /// URL and UNC links count as absolute and current-workbook links never do. For a local file
    /// the path decides: "C:\a.xls" is rooted and gives true, "..\a.xls" gives false.
    /// </summary>
    private bool GetAllUsers(string text)
    {
      if (this.IterationCode == FlexCel.Core.THyperLinkType.URL
          || this.IterationCode == FlexCel.Core.THyperLinkType.UNC)
      {
        return true;
      }

      if (this.IterationCode == FlexCel.Core.THyperLinkType.CurrentWorkbook)
      {
        return false;
      }

      return System.IO.Path.IsPathRooted(text);
    }

    private void EnumEventProps(IXlsStreamWriter entry, string text, ref int count)
		{
			this.ReadBinary(entry, text, ref count, sizeof(char));
		}

		/// <summary>
		/// Writes a length prefix, the UTF-16 bytes and a terminator, and adds 4 + bytes + 2 to
		/// count. The prefix is (bytes + 2) / multiplier. For "ab", 4 bytes: multiplier 2 gives 3
		/// characters, multiplier 1 gives 6 bytes, and count grows by 10 either way.
		/// </summary>
		private void ReadBinary(IXlsStreamWriter entry, string text, ref int count, int multiplier)
		{
			// Null or empty strings take no space at all, which matches the option bits being left
			// clear for them.
			if (text == null || text.Length == 0) return;

			byte[] name = System.Text.Encoding.Unicode.GetBytes(text);

			if (entry != null)
			{
				entry.SetReadRole((uint)(name.Length + 2) / (uint)multiplier);
			}

			count += sizeof(int);

			if (entry != null)
			{
				entry.CreatePush(name, name.Length);
			}
			count += name.Length;

			if (entry != null)
			{
				entry.ExpandNodes(0); //If the chars are not NULL terminated, the results are unpredictable.
			}

			count += sizeof(char);
		}

		/// <summary>
		/// Writes a local file target. Leading "..\" segments are stripped and stored as a count,
		/// and the rest is stored in a short byte form, followed by an optional UTF-16 form.
		/// </summary>
		private void GetPageDetails(IXlsStreamWriter entry, string text, ref int count)
		{
			int offset = 0;
			const string endPattern = @"..\";
			// For "..\..\a.xls" the loop stops at offset 6, so the relative count written is 2 and
			// the stored text is "a.xls".
			while (offset + endPattern.Length <= text.Length && text.Substring(offset, endPattern.Length) == endPattern)
				offset += endPattern.Length;
			text = text.Substring(offset);
			
			
			// When ReadEvents accepts the text, the UTF-16 copy is added after the short form;
			// otherwise only the short form is written.
			bool isShortname = ! TRecordStrings.ReadEvents(text);
			int unname = 0;
			byte[] name = null;
			if (!isShortname)
			{
				name = System.Text.Encoding.Unicode.GetBytes(text);
				unname = 2 + 2 + 2 + name.Length;  }

			// Size is computed before the null check so the dry run matches. For "a.xls" written
			// in short form only, count grows by 6 + 6 + 24 + 4 = 40.
			count += 2 + 2 + 2 + (text.Length + 1) + 24 + 4 + unname;

			if (entry == null) return;

			entry.ExpandNodes((ushort)(offset / endPattern.Length));
									//Relative count.

			entry.SetReadRole((uint)text.Length + 1);

			// One extra byte leaves room for the terminator after the text.
			byte[] textsel = new byte[text.Length + 1];
			TRecordStrings.Deploy(text, textsel, 0);
			entry.CreatePush(textsel, textsel.Length);
			entry.SetReadRole(0xDEAD0ABF);

			// Twenty zero bytes fill the reserved block that EmptyComment skips as part of its
			// 24-byte jump.
			textsel = new byte[20];
			entry.CreatePush(textsel, textsel.Length);

			if (isShortname)
			{
				entry.AddToTextView(0);
				return;
			}

			// The first value covers the whole extended block, 6 bytes of header plus the name,
			// and the second gives the name length alone.
			entry.SetReadRole((uint)(2 + 2 + 2 + name.Length));
			entry.SetReadRole((uint)name.Length);
			entry.ExpandNodes(3);
			entry.CreatePush(name, name.Length);
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Reads fields in file order, moving i forward past each string that is present; a string
		/// whose option bit is missing becomes empty and takes no bytes.
		/// </summary>
		private void SetEntryPoint(byte[] data)
		{
			this.FirstRow = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0);
			this.LastRow = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2);
			this.FirstCol = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 4);
			this.LastCol = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 6);
			int i = 32;
			int string_options = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 28);
			this.RequestMock  = THyperlinkRecord.ReadString(data, string_options, ref i, 0x10, 2);
			this.LogicOr  = THyperlinkRecord.ReadString(data, string_options, ref i, 0x80, 2);
			this.RevisionNumber  = HandlePrecision(data, string_options, ref i, out this.IterationCode);
			this.WriteOps = THyperlinkRecord.ReadString(data, string_options, ref i, 0x08, 2);
		}

		/// <summary>
		/// Reads a 4-byte length, then length * mult bytes, and drops the last 2 bytes as the
		/// terminator. With length 3 and mult 2, i moves 10 bytes and the string is 4 bytes long,
		/// "ab". A test of 0 always passes, so that read is unconditional.
		/// </summary>
		private static string ReadString(byte[] t, int opt, ref int i, int test, int mult)
		{
			if ((opt & test) != test) return string.Empty;

			int st = i;
			i += 4 + (int)FlexCel.Core.ByteArrayConverter.GetUInt32(t, i) * mult;
			string s = System.Text.Encoding.Unicode.GetString(t, st + 4, i - (st + 4) - 2); //Remove terminating nulls.

			int n = s.IndexOf('\0');
			if (n >= 0) return s.Substring(0, n); //Check terminator again, because dif bytes could encode nulls.
			return s;
		}

		/// <summary>
		/// Rebuilds a local file path: one "..\" for each up-level count, then the short name, or
		/// the UTF-16 name when an extended block follows. Offset i is moved past everything read.
		/// </summary>
		private string EmptyComment(byte[] buff, ref int i)
		{
			System.Text.StringBuilder s = new System.Text.StringBuilder();
	  
			int dots = FlexCel.Core.ByteArrayConverter.GetUInt16(buff, i);
			for (int j = 0; j < dots; j++)
			{
				s.Append(@"..\");
			}
			i += 2;

			int len = (int)FlexCel.Core.ByteArrayConverter.GetUInt32(buff, i);
			// The stored length includes a null terminator, which is dropped here. A length of 0
			// is kept as is.
			if (len > 0) len--; //Last char contains a null terminator.

			string text = TRecordStrings.HttpsRequest(buff, i + 4, len); 
			// The advance counts one byte per short-name character plus the terminator, then skips
			// the 24-byte block that follows.
			i += 4 + len + 1 + 24;
			

			int unname = (int)FlexCel.Core.ByteArrayConverter.GetUInt32(buff, i);
			i += 4;
			if (unname == 0)
			{
				s.Append(text); 
				return s.ToString();
			}

			// When the extended block is present, the short text read above is discarded and only
			// the UTF-16 name follows the "..\" prefix.
			int wideL = (int)FlexCel.Core.ByteArrayConverter.GetUInt32(buff, i);
			i += 4 + 2;
			s.Append(System.Text.Encoding.Unicode.GetString(buff, i, wideL));
			i += wideL;

			return s.ToString();
		}

		/// <summary>
		/// Matches a URL target: external bit set, UNC bit clear, and the URL identifier present at
		/// offset.
		/// </summary>
		private static bool IsValidEmail(byte[] o, int options, int offset)
		{
			return (options & 0x01) == 0x01 &&
				(options & 0x100) == 0 &&
					FlexCel.Core.ByteArrayConverter.BytesAt(NoInstruction, o, offset);
		}

		/// <summary>
		/// Same test as IsValidEmail, but against the local file identifier.
		/// </summary>
		private static bool ParseOrderBy(byte[] o, int options, int offset)
		{
			return (options & 0x01) == 0x01 &&
				(options & 0x100) == 0 &&
					FlexCel.Core.ByteArrayConverter.BytesAt(OutputEncoding, o, offset);
		}

		/// <summary>
		/// UNC is chosen from the option bits alone, so no identifier is compared or skipped.
		/// </summary>
		private static bool AddLayoutInfo(byte[] o, int options, int offset)
		{
			return (options & 0x01) == 0x01 &&
				(options & 0x100) != 0;
		}
		
		/// <summary>
		/// Tries URL, then local file, then UNC, and falls back to current workbook with an empty
		/// target and offset left unchanged.
		/// </summary>
		private string HandlePrecision(byte[] d, int options, ref int offset, out FlexCel.Core.THyperLinkType hyperType)
		{
			if (IsValidEmail(d, options, offset))
			{
				hyperType = FlexCel.Core.THyperLinkType.URL;
				offset += 16;
				return ReadString(d, options, ref offset, 0, 1);
			}

			if (ParseOrderBy(d, options, offset))
			{
				hyperType = FlexCel.Core.THyperLinkType.LocalFile;
				offset += 16;

				return EmptyComment(d, ref offset);
			}

			if (AddLayoutInfo(d, options, offset))
			{
				hyperType = FlexCel.Core.THyperLinkType.UNC;
				return ReadString(d, options, ref offset, 0, sizeof(char));
			}

			hyperType = FlexCel.Core.THyperLinkType.CurrentWorkbook;
			return string.Empty;

		}

		#endregion

		#region Creation
		/// <summary>
		/// Creates a record with id 440 for a new link, taking the range and all link fields from
		/// the arguments.
		/// </summary>
		internal static THyperlinkRecord BindDistinct(FlexCel.Core.TXlsCellRange range, FlexCel.Core.THyperLink link)
		{
			THyperlinkRecord h = new THyperlinkRecord(440) {
				FirstRow = range.Top,
				FirstCol = range.Left,
				LastRow = range.Bottom,
				LastCol = range.Right,
			};
			h.OrDefault(link);
			return h;
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// The header gets the id and the dry-run body size; checked makes either value that does
		/// not fit a ushort throw instead of wrapping. The tooltip is saved after the body with
		/// this record's range copied into it, so a moved link moves its tooltip too.
		/// </summary>
		internal void OutlineEvent(IXlsStreamWriter entry, TSaveData data, int bniName)
		{
			checked
			{
				entry.MakeVariable((ushort)this.CachedElements, (ushort)this.AdjustUrlPath());
			}
			
			this.ParameterNames(entry, true);
			
			if (this.CatchExprs != null)
			{
				this.CatchExprs.ClickPoint = this.FirstRow;
				this.CatchExprs.ActualPos = this.FirstCol;
				this.CatchExprs.CallFilters = this.LastRow;
        this.CatchExprs.StringField = this.LastCol;

        this.CatchExprs.SaveToStream(entry, data, bniName);
			}
		}

		/// <summary>
		/// Writes nothing when the link does not overlap range in both rows and columns.
		/// </summary>
		internal void AddInternal(IXlsStreamWriter entry, TSaveData data, FlexCel.Core.TXlsCellRange range)
		{
      if (this.FirstRow > range.Bottom
          || this.LastRow < range.Top 
          || this.FirstCol > range.Right 
          || this.LastCol < range.Left) return;

			this.OutlineEvent(entry, data, -1);
		}

		/// <summary>
		/// Uses the same overlap test as AddInternal, so the size agrees with what is written.
		/// </summary>
		internal int TestMaxUtc(FlexCel.Core.TXlsCellRange range)
		{
      if (this.FirstRow > range.Bottom
          || this.LastRow < range.Top 
          || this.FirstCol > range.Right 
          || this.LastCol < range.Left) return 0;

			return this.HandleTake();
		}

		/// <summary>
		/// MemberwiseClone shares the tooltip reference, so it is replaced with a copy to keep the
		/// clone independent.
		/// </summary>
		protected THyperlinkRecord Randomize(TCopyContext xfDeltas)
		{
			THyperlinkRecord clone = (THyperlinkRecord)MemberwiseClone();
			
			if (this.CatchExprs != null)
			{
				clone.CatchExprs = (THLinkTooltipRecord)TBaseRecord.CopyOrNull(this.CatchExprs, xfDeltas);
			}

			return clone;
		}

		/// <summary>
		/// Full stream size: body, 4 bytes for the record header, and the tooltip's stream size if
		/// there is one.
		/// </summary>
		internal int HandleTake()
		{
			int count = this.AdjustUrlPath();
			count += sizeof(int);
							
			if (this.CatchExprs != null)
				count += this.CatchExprs.TotalStreamSize();

			return count;
		}

		/// <summary>
		/// Data size without this record's header, plus the tooltip's data size.
		/// </summary>
		internal int RetrieveImpl()
		{
			int count = this.AdjustUrlPath();
							
			if (this.CatchExprs != null)
				count += this.CatchExprs.TotalDataSize();

			return count;
		}

		/// <summary>
		/// Exports the definition of the HyperLink to a THyperLink object
		/// </summary>
		/// <returns>A THyperLink object with the same data as the HyperLink</returns>
		internal FlexCel.Core.THyperLink TestMongoDB(string baseText)
		{
			// Null fields become empty strings, so callers never get null from this export.
			FlexCel.Core.THyperLink res = new FlexCel.Core.THyperLink();
			res.Description = this.representTokens(this.RequestMock);
			res.TargetFrame = this.representTokens(this.LogicOr);
			res.BaseUrl = baseText;
			res.Text = this.representTokens(this.RevisionNumber);
			res.LinkType = this.IterationCode;
			res.TextMark = this.representTokens(this.WriteOps);

			if (this.CatchExprs == null)
			{
				res.Hint = string.Empty;
			}
			else
			{
				res.Hint = this.CatchExprs.kf7bb636e5ded44a682a14a01914cc612;
			}
			
			return res;
		}

		private string representTokens(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			
			return value;
		}

		/// <summary>
		/// A null link is treated as a default THyperLink. An empty hint removes the tooltip;
		/// otherwise the existing tooltip is updated in place or a new one is created.
		/// </summary>
		internal void OrDefault(FlexCel.Core.THyperLink hyperLink)
		{
			if (hyperLink == null) hyperLink = new FlexCel.Core.THyperLink();

			this.IterationCode = hyperLink.LinkType;
			this.RequestMock  = hyperLink.Description;
			this.LogicOr = hyperLink.TargetFrame;
			this.RevisionNumber  = hyperLink.Text;
			this.WriteOps = hyperLink.TextMark;

			if (hyperLink.Hint == null || hyperLink.Hint.Length == 0)
			{
				this.CatchExprs = null;
			}
			else
			{
				if (this.CatchExprs == null)
					this.CatchExprs = THLinkTooltipRecord.RedPng(hyperLink.Hint);
				else
					this.CatchExprs.kf7bb636e5ded44a682a14a01914cc612 = hyperLink.Hint;
			}
		}

		#region Data
		internal FlexCel.Core.TXlsCellRange AddAlias()
		{
			return new FlexCel.Core.TXlsCellRange(this.FirstRow, this.FirstCol, this.LastRow, this.LastCol);
		}

		internal void GetEventProps(FlexCel.Core.TXlsCellRange range)
		{
			this.FirstRow = range.Top;
			this.FirstCol = range.Left;
			this.LastRow = range.Bottom;
			this.LastCol = range.Right;
		}

		#endregion

		/// <summary>
		/// Shifts the range when rows or columns are inserted or removed: i and j are counts of
		/// blocks the size of range, applied only when the link spans within range on the other
		/// axis. Nothing changes unless GotoRemoval is non-negative and equals LoginButton.
		/// </summary>
		internal void GetUserTest(FlexCel.Core.TXlsCellRange range, int i, int j, TCopyContext xfHistory)
		{
			if (xfHistory.GotoRemoval < 0 || xfHistory.LoginButton != xfHistory.GotoRemoval) return;

			if (i != 0 && this.FirstCol >= range.Left && this.LastCol <= range.Right)
			{
				if (this.FirstRow >= range.Top)
				{
					// A negative delta cannot carry the first row above range.Top. With range rows
					// 10 to 14 and i = -1, delta is -5, so FirstRow 12 would reach 7 and is
					// clamped to a delta of -2, ending at 10.
					int delta = i * range.RowCount;

					if (this.FirstRow + delta < range.Top) delta = range.Top - this.FirstRow;
					
					TContinuedRecordData.AdvancePosition(ref this.FirstRow, delta, FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				}

				if (this.LastRow >= range.Top)
				{
					int delta = i * range.RowCount;

					// LastRow is clamped to range.Top - 1 instead. With the same range, LastRow 20
					// moves to 15, while LastRow 12 would reach 7 and is held at 9.
					if (this.LastRow + delta < range.Top - 1) delta = range.Top - 1 - this.LastRow;
					
					TContinuedRecordData.AdvancePosition(ref this.LastRow, delta, FlexCel.Core.FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
				}
			}

			if (j != 0 && this.FirstRow >= range.Top && this.LastRow <= range.Bottom)
			{
				if (this.FirstCol >= range.Left)
				{
					int delta = j * range.ColCount;

					// Columns follow the same rule as rows, using ColCount and clamping to
					// range.Left.
					if (this.FirstCol + delta < range.Left) delta = range.Left - this.FirstCol;
					
					TContinuedRecordData.AdvancePosition(ref this.FirstCol, delta, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
				}

				if (this.LastCol >= range.Left)
				{
					int delta = j * range.ColCount;

					if (this.LastCol + delta < range.Left - 1) delta = range.Left - 1 - this.LastCol;
					
					TContinuedRecordData.AdvancePosition(ref this.LastCol, delta, FlexCel.Core.FlxConsts.Max_Columns, XlsErr.ErrTooManyColumns);
				}
			}
		}

		/// <summary>
		/// Moves this record by i rows and j columns and returns the same instance, not a copy.
		/// </summary>
		internal THyperlinkRecord WriteChunk(int i, int j)
		{
			this.FirstRow += i;
			this.LastRow += i;
			this.FirstCol += j;
			this.LastCol += j;

			return this;
		}
		#endregion Internal Methods

		#region Properties
    /// <summary>
    /// These properties return the raw fields, which can be null, unlike TestMongoDB, which maps
    /// null to empty.
    /// </summary>
    public string Description
		{
			get
			{
				return this.RequestMock ;
			}
		}

		public string TextMark
		{
			get { return this.WriteOps; }
		}

		public string Text
		{
			get { return this.RevisionNumber; }
		}

		public FlexCel.Core.THyperLinkType LinkType
		{
			get { return this.IterationCode; }
		}

        #endregion

        #region IComparable Members

        /// <summary>
        /// Sorts by top row, then by left column. Anything that is not a THyperlinkRecord sorts before
        /// this one.
        /// </summary>
        public int CompareTo(object value)
		{
			THyperlinkRecord h = value as THyperlinkRecord;
			if (h == null) return 1; //can be null.

			// Equal top rows fall through to the column comparison, so a link at row 3, column 5
			// sorts before one at row 3, column 7.
			int b = this.FirstRow.CompareTo(h.FirstRow); 
			if (b == 0) 
				return this.FirstCol.CompareTo(h.FirstCol); 
			else 
				return b;
		}
		#endregion

		/// <summary>
		/// Null-tolerant copy: a null record gives null, and anything else goes through Randomize.
		/// </summary>
		internal static THyperlinkRecord InvalidateAll(THyperlinkRecord h, TCopyContext xfDelta)
		{
			if (h == null) return null;
			return h.Randomize(xfDelta);
		}
	}
}
