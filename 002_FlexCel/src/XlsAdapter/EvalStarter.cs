/*
 * Keeps per-column settings for a sheet in three keyed collections: column ranges with width,
 * format and options (SearchBox), TcpServiceType values (Cstyle) and GeneralItem values (Neutral).
 * Edits that insert, delete, move or copy columns are sent to all three collections together so
 * that they stay aligned. Writers walk SearchBox in column order and emit records into a
 * PlainStylizer or BlobHeapBuffer, clipping at column 255 and filling gaps with default records.
 * EnumerateKeys computes the same byte count without writing. IsBinary is the width given to new
 * entries, and assigning it can push the change into every existing entry.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	using Gui;

	internal class EvalStarter
	{
		#region Privates
		/// <summary>
		/// All three collections are created with capacity Max_Columns + 1, one slot per column
		/// including the last. SearchBox entries carry a first column (LastValue), a last column
		/// (IndexerName), a width (SelectColumns), a format (TransEnd) and options (BoolNull).
		/// </summary>
		private readonly CloneStampTool<SomeRegistry> SearchBox;
		private readonly CloneStampTool<TcpServiceType> Cstyle;
		private readonly CloneStampTool<GeneralItem> Neutral;

		/// <summary>
		/// Its ExplicitThis list is read only by CreateSession.
		/// </summary>
		[Borrower] internal IsNotPartial FnDo5;

		/// <summary>
		/// Starts at 8 and is turned into a width by ExcelMetrics.TestEditGreen in IsBinary. A
		/// value of -1 makes IsBinary fall back to 8.
		/// </summary>
		internal int Adjustments;

		/// <summary>
		/// A width that is used directly only when NodeStack is set. Values below 0 mean it is not
		/// set.
		/// </summary>
		internal int SuccessMode;

		/// <summary>
		/// Chooses which IsBinary setter branch runs: SuccessMode with propagation, or Adjustments.
		/// </summary>
		internal bool NodeStack;

		/// <summary>
		/// When set, IsBinary returns 256 regardless of the other fields.
		/// </summary>
		internal bool CloseSource;
		#endregion

		internal EvalStarter(IsNotPartial TestCollection, bool PreComments)
		{
			FnDo5 = TestCollection;
			SearchBox = new CloneStampTool<SomeRegistry>(FlxConsts.Max_Columns + 1);
			Cstyle = new CloneStampTool<TcpServiceType>(FlxConsts.Max_Columns + 1);
			Neutral = new CloneStampTool<GeneralItem>(FlxConsts.Max_Columns + 1);
			Adjustments = 8;
			SuccessMode = -1;
            NodeStack = PreComments;

		}

		internal TFlxFont CreateSession()
		{
			// Returns null when ExplicitThis is empty, and otherwise the PostOrder result of its
			// first element.
			if (FnDo5.ExplicitThis.Changing > 0)
			{
				return FnDo5.ExplicitThis[0].PostOrder();
			}

			return null;
		}

		internal int IsBinary
		{
			get
			{
                // Checks run in priority order: CloseSource, then an explicit SuccessMode, then
                // Adjustments, then the fallback of 8.
                if (CloseSource)
				{
					return 256;
				}

				if (HasBookmark())
				{
					return SuccessMode;
				}

				if (Adjustments >= 0)
				{
					return ExcelMetrics.TestEditGreen(Adjustments);
				}

				return ExcelMetrics.TestEditGreen(8);
			}
			set
			{
				if (NodeStack)
				{
					// The old state and the old SuccessMode must be captured before SuccessMode is
					// overwritten, because ApplyNavigator receives both old and new values.
					bool OldWasXL = HasBookmark();

					Adjustments = 8;
					ApplyNavigator(SuccessMode, value, OldWasXL);
					SuccessMode = value;
				}
				else
				{
					// Without NodeStack, the value is stored only through ExcelMetrics.RootAt, and
					// existing entries are not touched.
					SuccessMode = -1;
					Adjustments = ExcelMetrics.RootAt(value);
				}
			}
		}

		private bool HasBookmark()
		{
            return NodeStack && SuccessMode >= 0;
		}


		internal void AddTaskTests()
		{
			// Both fields become -1, so a later IsBinary read falls through to TestEditGreen(8)
			// unless CloseSource is set.
			Adjustments = -1;
			SuccessMode = -1;

			SearchBox.DoReplace();
			Cstyle.DoReplace();
			Neutral.DoReplace();
		}

		internal void EnumConstant(EvalStarter SpaDeepTissue)
		{
			// Copies the two width fields and all three collections. NodeStack and CloseSource
			// keep their own values.
			Adjustments = SpaDeepTissue.Adjustments;
			SuccessMode = SpaDeepTissue.SuccessMode;

			// Copying from an object that shares this SearchBox instance, including this object
			// itself, raises ErrInternal.
			if (SpaDeepTissue.SearchBox == SearchBox) XlsMessages.ThrowException(XlsErr.ErrInternal);

			SearchBox.GivenCommands(SpaDeepTissue.SearchBox);
            Cstyle.GivenCommands(SpaDeepTissue.Cstyle);
			Neutral.GivenCommands(SpaDeepTissue.Neutral);
		}

		internal void TestNotGT(int Workspaces, bool TrackingCommit, double PauseSession, int BTreeMatches, int InferenceScore, int TcpPort, bool DelayStatus)
		{
			// DelayStatus decides which of the two flags receives TrackingCommit, and the other
			// flag is false. For example, DelayStatus true with TrackingCommit true gives (false,
			// true).
			bool OOXMLSpreadSheet = DelayStatus ? false : TrackingCommit;
			bool DBaseMax = DelayStatus ? TrackingCommit : false;

            // Workspaces is passed twice, so the new entry covers that single column.
            TcpServiceType c = new TcpServiceType(Workspaces, Workspaces, OOXMLSpreadSheet, DBaseMax, PauseSession, BTreeMatches, InferenceScore, TcpPort);
            Cstyle.LongMinValue(c);
		}

		internal bool SaveAsync(int ExtraParam)
		{
			TcpServiceType rst = Cstyle.TestOneBoolean(ExtraParam);
			// A column with no entry reads as false.
			if (rst == null) return false;

			return rst.LazyStorage;
		}


		internal void AssertLess(int TypeExpression, int IsEmbeded, int TitleCaps, bool SavePalette)
		{
			if (SavePalette)
			{
				// SavePalette adds a fresh item. Otherwise existing items in the range only have
				// Unnecessary raised to at least TitleCaps, and the factory creates no item when
				// TitleCaps <= 0.
				GeneralItem b = new GeneralItem(TypeExpression, IsEmbeded, TitleCaps);
				Neutral.LongMinValue(b);
				return;
			}

			Neutral.GDCTest1(TypeExpression, IsEmbeded, delegate(GeneralItem TypeElements) { if (TypeElements.Unnecessary < TitleCaps) TypeElements.Unnecessary = TitleCaps; }, delegate(int OhlohProject, int IsBsonMinKey) { if (TitleCaps <= 0) return null; return new GeneralItem(OhlohProject, IsBsonMinKey, TitleCaps);});
		}

		internal int EndAddMessage(int ShowRequestId)
		{
			GeneralItem pg = Neutral.TestOneBoolean(ShowRequestId);
			// A column with no entry reads as 0.
			if (pg == null) return 0;

			return pg.Unnecessary;
		}

		internal bool ContainsDate()
		{
			for (int i = 0; i < Neutral.StartTag; i++)
			{
				// Returns true at the first item whose Unnecessary is nonzero. An empty collection
				// returns false.
				if (Neutral.CheckRead(i).Unnecessary == 0) continue;
				return true;
			}
			return false;
		}

		internal void TestEmptyArray(InMemoryBus2 MemberProvider)
		{
			int SourceLength = MemberProvider.BooleanValue;
			// A length of 255 or more is widened to Max_Columns + 1. For example, 300 becomes
			// Max_Columns + 1 and passes the next check.
			if (SourceLength >= 255) SourceLength = FlxConsts.Max_Columns + 1;
			// A negative start or a start past the end skips the record without an error.
			if (MemberProvider.MainMenu < 0 || SourceLength > FlxConsts.Max_Columns + 1 || MemberProvider.MainMenu > SourceLength) return;

			bool levelSet = SuccessMode >= 0;

            // The last flag is true only while no explicit SuccessMode is set.
            SomeRegistry zone = new SomeRegistry(MemberProvider.MainMenu, SourceLength, MemberProvider.DocumentSize, MemberProvider.Telescope, MemberProvider.BinaryValue, !levelSet);
			SearchBox.LongMinValue(zone);
		}

		private void ExceptionTest1(SomeRegistry OPIdentifier, PlainStylizer NumMessages, ProdTypeB Values2, int FSNormalize, int TranslationKey)
		{
			// Clips the entry to the requested range. For example, an entry spanning 3..10 written
			// for range 5..8 emits first 5 and last 8.
			int xlastrow = Math.Max(FSNormalize, OPIdentifier.LastValue);
			int xfirstrow = Math.Min(TranslationKey, OPIdentifier.IndexerName);

			// The checked casts throw OverflowException if a column, width or options value does
			// not fit in a ushort.
			NumMessages.InitAttributes(125, checked((ushort)InMemoryBus2.OriginalBar));
			NumMessages.MakeUsingScope(checked((ushort)xlastrow));
			NumMessages.MakeUsingScope(checked((ushort)xfirstrow));
			NumMessages.MakeUsingScope(checked((ushort)OPIdentifier.SelectColumns));

			NumMessages.MakeUsingScope(Values2.GetRouteValues(OPIdentifier.TransEnd));
			NumMessages.MakeUsingScope(checked((ushort)OPIdentifier.BoolNull));
			NumMessages.MakeUsingScope(0);
		}

		private void OnReceive(int TokenEndpoint, int ContainerName, SomeRegistry CanTimeout, BlobHeapBuffer MaxLines, MyArray EncodedMacKey)
		{
			MaxLines.IntValueConst(125);
			MaxLines.ResetBatch(checked((ushort)TokenEndpoint));
			MaxLines.ResetBatch(checked((ushort)ContainerName));

			// A null registry writes a default record for a gap: width 2304, format 0 and flag
			// byte 0.
			if (CanTimeout == null)
			{
				MaxLines.ResetBatch(2304);
				MaxLines.ResetBatch(0);
				MaxLines.IntValueConst(0);
			}
			else
			{
				MaxLines.ResetBatch(checked((ushort)CanTimeout.SelectColumns));
				MaxLines.ResetBatch(EncodedMacKey.EscapeFunction(CanTimeout.TransEnd));
				// Only the low bit of the options is written.
				MaxLines.IntValueConst(checked((byte)(CanTimeout.BoolNull & 0x1)));
			}
		}

		internal void UrlEncode(PlainStylizer Aggregator, ProdTypeB OptionType)
		{
			UpdateMessage.AcceptTypedRef(Aggregator, Adjustments);

		}

		private long EnumerateKeys(PlainStylizer DaysOfWeek, ProdTypeB SpecialVersion, int TypeRequested, int Uptime)
		{
			long Result =0;

			// With a null writer, only the size is computed. DoneRecovering uses it that way.
			if (DaysOfWeek != null) UpdateMessage.AcceptTypedRef(DaysOfWeek, Adjustments);

			Result += ExistingArrays.SessionCulture();
			// The early breaks treat entries as ordered by first column. Entries that end before
			// TypeRequested are skipped. Entries starting past Uptime or past 255 end the walk.
			for (int i = 0; i < SearchBox.StartTag; i++)
			{
				SomeRegistry reg = SearchBox.CheckRead(i);

				if (reg.LastValue > Uptime) break;
				if (reg.IndexerName < TypeRequested) continue;
				if (reg.LastValue > 255) break;

				if (DaysOfWeek != null) ExceptionTest1(reg, DaysOfWeek, SpecialVersion, TypeRequested, Uptime);

				// Each emitted record adds 4 + OriginalBar. For example, two records in range give
				// SessionCulture() + 2 * (4 + OriginalBar).
				Result += 4 + InMemoryBus2.OriginalBar;
			}
			return Result;
		}


		internal void BeginScope(PlainStylizer BackTitle, ProdTypeB KbAnswer, TXlsCellRange CursorPosition)
		{
			// A null range means columns 0 to 256.
			int left = CursorPosition == null ? 0 : CursorPosition.Left;
			int right = CursorPosition == null ? 256 : CursorPosition.Right;
			EnumerateKeys(BackTitle, KbAnswer, left, right);

		}

		internal void ValidateUser(BlobHeapBuffer ScfEnergy, MyArray Dashes)
		{
			UpdateMessage.IsFatRange(ScfEnergy, Adjustments);

			int lastcol = -1;

			// For example, entries 2..4 and 7..300 produce gap 0..1, entry 2..4, gap 5..6 and
			// entry 7..255. lastcol then ends at 255, so no trailing gap is written.
			for (int i = 0; i < SearchBox.StartTag; i++)
			{
				SomeRegistry reg = SearchBox.CheckRead(i);
				if (reg.LastValue > 255) break;

				if (reg.LastValue > lastcol + 1 && ScfEnergy != null)
				{
					checked
					{
						OnReceive(lastcol + 1, reg.LastValue - 1, null, ScfEnergy, Dashes);
					}
				}

				// Entries that run past column 255 are cut to 255.
				int toSt8 = Math.Min(reg.IndexerName, 255);

				if (ScfEnergy != null)
				{
					OnReceive(reg.LastValue, toSt8, reg, ScfEnergy, Dashes);
				}
				lastcol = toSt8;
			}

			// Pads from the last written column up to 255. With no entries at all, this writes one
			// gap record covering 0..255.
			if (lastcol < 255 && ScfEnergy != null)
			{
				OnReceive(lastcol + 1, 255, null, ScfEnergy, Dashes);
			}
		}

		internal long DoneRecovering(TXlsCellRange CacheDecorator)
		{
			int left = CacheDecorator == null ? 0 : CacheDecorator.Left;
			int right = CacheDecorator == null ? 256 : CacheDecorator.Right;
			return EnumerateKeys(null, default(ProdTypeB), left, right);
		}


		internal int GetDialogUrl()
		{
            int result = 0;
			// Same condition as HasBookmark and as the early return in GetDefinition.
			if (NodeStack && SuccessMode >= 0)
			{
				result = 6;
			}
			return result;
		}

		public int LockType
		{
			get
			{
				// Returns one past the last entry's end column. If that entry reaches the final
				// column, the previous entry is used instead, or 0 when there is no previous
				// entry. For example, entries ending at 9 and at Max_Columns give 10.
				if (SearchBox.StartTag > 0)
				{
					int lastCol = SearchBox.CheckRead(SearchBox.StartTag - 1).IndexerName + 1;
					if (lastCol >= FlxConsts.Max_Columns + 1)
					{
						if (SearchBox.StartTag > 1)
						{
							return SearchBox.CheckRead(SearchBox.StartTag - 2).IndexerName + 1;
						}
						return 0;
					}
					return lastCol;
				}
				return 0;
			}
		}

		public int MyString
		{
			get
			{
				return SearchBox.StartTag;
			}
		}


		public int Copy4b()
		{
			int idxType = IsCongruent();

			int fIdx = -1;
			// Scans from the end. It returns the end column of the first entry whose format
			// differs from the trailing format. While formats match, it records the column just
			// before the first entry that has a gap or is first. For example, entries 0..4 and
			// 6..Max_Columns with the same nonzero format give 5.
			for (int i = SearchBox.StartTag - 1; i >= 0; i--)
			{
				if (SearchBox.CheckRead(i).TransEnd != idxType)
				{
					return SearchBox.CheckRead(i).IndexerName;
				}

				if (fIdx < 0)
				{
					if (i == 0 || SearchBox.CheckRead(i).LastValue != SearchBox.CheckRead(i - 1).IndexerName + 1)
					{
						fIdx = SearchBox.CheckRead(i).LastValue - 1;
					}
				}
			}
			// -1 unless the trailing format is nonzero and no entry had a different format.
			if (fIdx >= 0 && idxType != 0) return fIdx;
			return -1;
		}


		public int ToDateTime()
		{
			int idxType = IsCongruent();

			int fIdx = -1;
			// Mirror of Copy4b scanning from the start. It returns the first differing entry's
			// start, or the column after the first matching entry followed by a gap.
			for (int i = 0; i < SearchBox.StartTag; i++)
			{
				if (SearchBox.CheckRead(i).TransEnd != idxType)
				{
					return SearchBox.CheckRead(i).LastValue;
				}

				if (fIdx < 0)
				{
					if (i == SearchBox.StartTag - 1 || SearchBox.CheckRead(i).IndexerName + 1 != SearchBox.CheckRead(i + 1).LastValue)
					{
						fIdx = SearchBox.CheckRead(i).IndexerName + 1;
					}
				}
			}
			if (fIdx >= 0 && idxType != 0) return fIdx;
			return -1;
		}

		private int IsCongruent()
		{
			int idxType = 0;
			// Nonzero only when the last entry reaches Max_Columns. That entry's format is then
			// returned.
			if (SearchBox.StartTag > 0)
			{
				SomeRegistry reg = SearchBox.CheckRead(SearchBox.StartTag - 1);
				if (reg.IndexerName >= FlxConsts.Max_Columns) idxType = reg.TransEnd;
			}
			return idxType;
		}

		/// <summary>
		/// Each of the four helpers below applies one operation to all three collections, so the
		/// collections keep the same column layout.
		/// </summary>
		private void Initialize2(int RenderThreads, int SecretKey)
		{
			SearchBox.BoxArg(RenderThreads, SecretKey);
			Cstyle.BoxArg(RenderThreads, SecretKey);
			Neutral.BoxArg(RenderThreads, SecretKey);
		}

		private void EnterBusy(int SensorDataType, int NextChar)
		{
			SearchBox.GetUnmanaged(SensorDataType, NextChar);
			Cstyle.GetUnmanaged(SensorDataType, NextChar);
			Neutral.GetUnmanaged(SensorDataType, NextChar);
		}

		private void LogLevelTest(int ProvenancePath, int HasPublicKey)
		{
			SearchBox.Substitute13(ProvenancePath, HasPublicKey);
			Cstyle.Substitute13(ProvenancePath, HasPublicKey);
			Neutral.Substitute13(ProvenancePath, HasPublicKey);
		}

		private void GetImports(int Expanded, int HostName)
		{
			SearchBox.IsEqual(Expanded, HostName);
			Cstyle.IsEqual(Expanded, HostName);
			Neutral.IsEqual(Expanded, HostName);
		}

		internal void ExecuteFind(TXlsCellRange AssetsDir, int AutoPostBack, MvxImageCache TotalTime)
		{
			// Does nothing when these two values differ.
			if (TotalTime.LiteralDecimal != TotalTime.NamespaceStack) return;

			checked
			{
				// The checked arithmetic throws on overflow. For example, a 3-column range with
				// AutoPostBack 2 gives fromLeft 6, and Left 10 then calls EnterBusy(10, 6).
				// AutoPostBack -1 calls Initialize2(10, 3).
				int fromLeft = AssetsDir.ColCount * AutoPostBack;

				if (AutoPostBack < 0)
				{
					Initialize2(AssetsDir.Left, 0 - fromLeft);
				}
				else
				{
					// The shifted end must stay within Max_Columns, or ErrTooManyColumns is raised
					// with the 1-based column that would be needed.
					if (AssetsDir.Left + fromLeft > FlxConsts.Max_Columns)
					{
						XlsMessages.ThrowException(XlsErr.ErrTooManyColumns, AssetsDir.Left + fromLeft + 1, FlxConsts.Max_Columns + 1);
					}
					EnterBusy(AssetsDir.Left, fromLeft);
				}
			}
		}

		internal void RunAnimateShow(TXlsCellRange InvalidXri, int DelegateToken, MvxImageCache Co2emission)
		{
			if (Co2emission.LiteralDecimal != Co2emission.NamespaceStack) return;

			checked
			{
				if (DelegateToken == InvalidXri.Left) return;

				for (int i = InvalidXri.Left; i <= InvalidXri.Right; i++)
				{
					// When moving to higher columns, the loop visits source columns from right to
					// left. Each destination then lies above every source column not yet visited.
					// For example, range 2..4 moved to 5 maps 4→7, then 3→6, then 2→5.
					int oldCol = InvalidXri.Left > DelegateToken ? i : InvalidXri.Left - i + InvalidXri.Right;
					LogLevelTest(oldCol, oldCol + DelegateToken - InvalidXri.Left);
				}
			}
		}

		internal void GetDeviceType(TXlsCellRange NonSerialized, int DayData, int ContinueLabel, MvxImageCache AllowsAmount)
		{
			checked
			{
				for (int r = 0; r < ContinueLabel; r++)
				{
					for (int i = NonSerialized.Left; i <= NonSerialized.Right; i++)
					{
						// Repeats the range ContinueLabel times, one block after another. For
						// example, range 2..4, DayData 10 and two repeats map 2→10, 3→11, 4→12,
						// then 2→13, 3→14, 4→15.
						GetImports(i, DayData + i - NonSerialized.Left + r * NonSerialized.ColCount);
					}
				}
			}
		}

		internal void SetQuery(BooleanAuto IsPrimaryBlob)
		{
			int type = 0;

			for (int i = 0; i < SearchBox.StartTag; i++)
			{
				int mct = SearchBox.CheckRead(i).MapMember();
				// Stores the largest MapMember result, or 0 when there are no entries.
				if (mct > type) type = mct;
			}
			IsPrimaryBlob.Shopping = type;
		}


		internal void ApplyNavigator(int DecimalRange, int TabsToSpaces, bool ParentFolder)
		{
			for (int i = 0; i < SearchBox.StartTag; i++)
			{
				SearchBox.CheckRead(i).GetLocalIp(DecimalRange, TabsToSpaces, ParentFolder);
			}
		}

		internal void GetDefinition(PlainStylizer TimeRangeType)
		{
			if (!NodeStack || SuccessMode < 0) return;

			TimeRangeType.InitAttributes(153, 2);

			int lvl = SuccessMode;
			// Clamps the value into ushort range before the checked cast.
			if (lvl < 0) lvl = 0;
			if (lvl > ushort.MaxValue) lvl = ushort.MaxValue;
			TimeRangeType.MakeUsingScope(checked((ushort)lvl));
		}

		internal bool AddReferences(int OnDeserialized)
		{
			return SearchBox.TestOneBoolean(OnDeserialized) != null;
		}

        #region old stuff
		internal void FatalTest(int Desription, int SpecialFolders, int ItemId)
		{
			// FatalTest, IsCandidate, ValidateCache, ProcessHeaders and EmitCheck change the
			// entries in a range with the first delegate. The second delegate returns the entry
			// for a column pair, and null means no entry is created. New entries take IsBinary as
			// their width.
			SearchBox.GDCTest1(Desription, SpecialFolders, delegate(SomeRegistry IsIterator) { IsIterator.CallReset(ItemId); }, delegate(int IsBuiltIn, int IsAssembly) { if (ItemId <= 0) return null; SomeRegistry rs = new SomeRegistry(IsBuiltIn, IsAssembly, IsBinary, 0, 0, true); rs.CallReset(ItemId); return rs; });
		}
		internal void IsCandidate(int IgnoreAreaUrl, int CanSplit, int FireTimestamp)
		{
			// Existing entries get the width and bit 2 set in Registries. No new entry is made
			// when the width equals IsBinary.
			SearchBox.GDCTest1(IgnoreAreaUrl, CanSplit, delegate(SomeRegistry WithHeader) { WithHeader.TimerMessages = FireTimestamp; WithHeader.Registries |= 2; }, delegate(int GREETING, int SizeLimit) { if (FireTimestamp == IsBinary) return null; return new SomeRegistry(GREETING, SizeLimit, FireTimestamp, 0, 0, false); });
		}
		internal void ValidateCache(int Algorithm, int XmlEncode, bool DirectDelegate)
		{
			// With DirectDelegate, the ReportError mask is OR'd in. Without it, the GetRegex mask
			// is cleared, and a width of 0 is replaced by IsBinary.
			SearchBox.GDCTest1(Algorithm, XmlEncode, delegate(SomeRegistry InsertionTime) { int SuccessResult; int OrMask; if (DirectDelegate) { ReportError(InsertionTime, out SuccessResult, out OrMask); InsertionTime.Registries |= OrMask; InsertionTime.TimerMessages = SuccessResult; } else { int OutputIn; int ExistDeclared; GetRegex(InsertionTime, out OutputIn, out ExistDeclared); InsertionTime.Registries &= ~ExistDeclared; InsertionTime.TimerMessages = OutputIn; } }, delegate(int SeatName, int OptionName) { if (!DirectDelegate) return null; return new SomeRegistry(SeatName, OptionName, IsBinary, 0, 3, true); });
		}

		internal void GetRegex(SomeRegistry EncodeMessage, out int Firstname, out int Antonym)
		{
			Firstname = EncodeMessage.SelectColumns;
			Antonym = 1;
			// A width of 0 widens the mask from 1 to 3 and uses IsBinary as the width.
			if (Firstname == 0)
			{
				Firstname = IsBinary;
				Antonym = 3;
			}
		}

		internal void ReportError(SomeRegistry MainWindowBusy, out int FieldsToSend, out int NewListName)
		{
			FieldsToSend = MainWindowBusy.SelectColumns;
			NewListName = 1;
			// The mask becomes 3 when the width equals the current IsBinary.
			if (FieldsToSend == IsBinary)
			{
				NewListName = 3;
			}
		}

		internal bool AcceptJson(int EmailSubject)
		{
			TcpServiceType rst = Cstyle.TestOneBoolean(EmailSubject);
			return rst != null && (rst.LazyStorage || rst.BloggerTab);
		}

		internal bool TraceDataTests(int SetType)
		{
			TcpServiceType rst = Cstyle.TestOneBoolean(SetType);
			// A column with no entry counts as true here, while AcceptJson counts it as false.
			return rst == null || rst.LazyStorage;
		}

		internal void CreateMultiple(int ConsumerSecret, out double RegisterText, out int ResponseNonce, out int IsLcid, out int IsRetargetable)
		{
			TcpServiceType rst = Cstyle.TestOneBoolean(ConsumerSecret);
			if (rst == null)
			{
				// All outputs are zero when the column has no entry.
				RegisterText = 0;
				ResponseNonce = 0;
				IsLcid = 0;
				IsRetargetable = 0;
				return;
			}
			RegisterText = rst.PasswordKey;
			ResponseNonce = rst.OverlayOp;
			IsLcid = rst.ConfigNoLocal;
			IsRetargetable = rst.CachedString;
		}

		internal void SetFlags(int IndentLengths, ref int CopyMerged)
		{
			SomeRegistry zone = SearchBox.TestOneBoolean(IndentLengths);
			// CopyMerged keeps its incoming value when the column has no entry.
			if (zone != null)
			{
				CopyMerged = zone.TransEnd;
			}
		}

		internal int SessionStarted(int DepartureTime)
		{
			SomeRegistry rr = SearchBox.TestOneBoolean(DepartureTime);
			if (rr != null) return rr.TransEnd;
			return 0;
		}

		internal int AddNextItems(int DeviceType)
		{
			SomeRegistry rr = SearchBox.TestOneBoolean(DeviceType);
			if (rr == null) return 0;
			return rr.BoolNull;
		}

		internal void ProcessHeaders(int Neighborhood, int Representation)
		{
			SearchBox.GDCTest1(Neighborhood, Neighborhood, delegate(SomeRegistry TopMessage) { TopMessage.Registries = Representation; }, delegate(int Value2, int TypeOfParsing) { if (Representation == 0) return null; return new SomeRegistry(Value2, TypeOfParsing, IsBinary, 0, Representation, true); });
		}

		internal void EmitCheck(int DummyProp, int EscapedValue, int ContinueToken)
		{
			// Existing entries clamp a negative format to 0. A negative format creates no new
			// entries.
			int realXF = ContinueToken < 0 ? 0 : ContinueToken;
			SearchBox.GDCTest1(DummyProp, EscapedValue, delegate(SomeRegistry ExtentWidth) { ExtentWidth.TransEnd = realXF; }, delegate(int Address1, int Finallyblock) { if (ContinueToken < 0) return null; return new SomeRegistry(Address1, Finallyblock, IsBinary, ContinueToken, 0, true); });
		}

		internal void UpdateHash(SomeRegistry DataSubtype)
		{
			SearchBox.LongMinValue(DataSubtype);
		}


		internal SomeRegistry NotModified(int IsSuccess)
		{
			// Looks up by position in the collection. TryMongo looks up by column key.
			return SearchBox.CheckRead(IsSuccess);
		}

		internal SomeRegistry TryMongo(int Param2)
		{
			return SearchBox.TestOneBoolean(Param2);
		}
        #endregion
		public int SimpleProperty
		{
			get
			{
				// The end column of the last entry, or 0 when there are no entries.
				if (SearchBox.StartTag == 0) return 0;
				return SearchBox.CheckRead(SearchBox.StartTag - 1).IndexerName;
			}
		}

		internal void SelectTemplate(ExcelFile Devices, ExcelFile WordWrap, int AddComments, int IsAtSafePoint, int AsToken, int OperatorName)
		{
			checked
			{
				// Source and destination ends are capped at Max_Columns + 1. For example, source 2
				// and destination 10 with count 3 give xcf8 4, xcLast 12 and offset 8.
				int xcf8 = IsAtSafePoint + OperatorName - 1;
				if (xcf8 > FlxConsts.Max_Columns + 1) xcf8 = FlxConsts.Max_Columns + 1;

				int xcLast = AsToken + OperatorName - 1;
				if (xcLast > FlxConsts.Max_Columns + 1) xcLast = FlxConsts.Max_Columns + 1;

				int NewColStartIdx = AsToken - IsAtSafePoint;

				// GetColumnBlocks is given 1-based sheet and column numbers. Block columns are
				// converted back to 0-based below.
				TColumnBlock[] pgs = Devices.GetColumnBlocks(AddComments + 1, IsAtSafePoint + 1, xcf8 + 1);
				int lastcol = IsAtSafePoint - 1;
				foreach (TColumnBlock cb in pgs)
				{
					int firstcol = cb.FirstCol - 1;
					if (firstcol > lastcol + 1)
					{
						// Columns between source blocks are passed to Input5 at their destination
						// position.
						SearchBox.Input5(NewColStartIdx + lastcol + 1, NewColStartIdx + firstcol - 1);
					}

					lastcol = cb.LastCol - 1;
					if (lastcol > xcf8) lastcol = xcf8;

					int cbXF = cb.XF;
					// Between different workbooks, the format is re-added to the destination so
					// that its index is valid there.
					if (Devices != WordWrap) cbXF = WordWrap.AddFormat(Devices.GetFormat(cbXF));

					int cbOptions = cb.Options;
					// Option bit 0x2 is set when the width differs from either workbook's default
					// width.
					if (cb.Width != Devices.DefaultColWidth || cb.Width != WordWrap.DefaultColWidth) cbOptions |= 0x2;

					SearchBox.LongMinValue(new SomeRegistry(NewColStartIdx + Math.Max(cb.FirstCol - 1, IsAtSafePoint), NewColStartIdx + lastcol, cb.Width, cbXF, cbOptions, true));

					// Stops once the destination reaches its capped end.
					if (NewColStartIdx + lastcol >= xcLast) return;
				}

				if (lastcol < xcf8)
				{
					SearchBox.Input5(NewColStartIdx + lastcol + 1, AsToken + OperatorName - 1);
				}
			}
		}

		internal TColumnBlock[] ProcessSend(int VerifyText, int IsPublicAPI)
		{
			if (IsPublicAPI > FlxConsts.Max_Columns) IsPublicAPI = FlxConsts.Max_Columns;
			int index;
			// When DefineValue finds no entry at VerifyText, the scan starts one position after
			// the returned index.
			if (SearchBox.DefineValue(VerifyText, out index) == null) index++;

			List<TColumnBlock> Result = new List<TColumnBlock>(SearchBox.StartTag - index);
			for (int i = index; i < SearchBox.StartTag; i++)
			{
				SomeRegistry xf = SearchBox.CheckRead(i);
				if (xf.LastValue > IsPublicAPI) break;

				int endCol = xf.IndexerName + 1;
				if (endCol > FlxConsts.Max_Columns + 1) endCol = FlxConsts.Max_Columns + 1;

				// Converts to 1-based blocks. For example, an entry 4..7 becomes columns 5..8.
				Result.Add(new TColumnBlock(xf.LastValue + 1, endCol, xf.SelectColumns, xf.BoolNull, xf.TransEnd));
			}
			return Result.ToArray();


		}

    }
}
