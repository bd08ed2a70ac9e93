/*
 * Holds one defined name and converts it between raw record bytes, a TXlsNamedRange and written
 * output. The private constructor parses a 14-byte header, then the name, the formula and four
 * optional strings. EndChangeLease writes the same layout back, sized by SameSign, and adds a
 * second record with id 2196 when a comment is present, sized by EvalException. Orange holds the
 * stored sheet value minus 1, so -1 marks a global name, and NormalizeY shifts it when sheets are
 * inserted. Formula errors in ToMongoCommit, ReadLines, SetPassword and CopyDivRem are reported as
 * ErrBadName with the name and the failing token.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///This record holds a defined name.
	///</summary>
	internal class Conference : IsAjaxRequest
	{
		/// <summary>
		/// Record id; RuntimeVersion returns it and EndChangeLease writes it as the record's id.
		/// </summary>
		private readonly int Attempts;
		internal DateFormat PixDock;
		/// <summary>
		/// Raw name, read through InPath, which turns null into an empty string.
		/// </summary>
		private string StopTime;
		internal int TestBody;
		/// <summary>
		/// Option flags, read from offset 0 when parsing; exposed as AuthorizeLabel and written
		/// back unchanged.
		/// </summary>
		private readonly int AppendText;

		/// <summary>
		/// Shortcut character; set only when byte 2 of the data is nonzero, otherwise it stays
		/// null.
		/// </summary>
		internal readonly string Persisted;

		///<summary>
		///0-based index of sheet for LocalSheet names (-1 if NameGlobal), UInt16.MaxValue if this is an External Name with no sheet spec.
		///</summary>
		internal int Orange;

		internal readonly string MinorVersion;
		internal readonly string DoNotChange;
		internal readonly string OperationsRaw;
		internal readonly string Textview;
		/// <summary>
		/// Comment text; when non-empty, EndChangeLease emits the extra 2196 record.
		/// </summary>
		private string ResultSet;

		/// <summary>
		/// The header holds the flags at 0, the shortcut at 2, the name length at 3, the formula
		/// size at 4, the sheet at 8, and four string lengths in bytes 10 to 13. The variable parts
		/// start at 14, and dataPos tracks how much of them has been consumed.
		/// </summary>
		private Conference(FakeResolver Resolver, int MyVersion, byte[] Data, WebPair SheetIndexMapper)
		{
			Attempts = MyVersion;
			AppendText = OpenInput.MarkAsReserved(Data, 0);

			if (Data[2] != 0)
			{
				Persisted = Convert.ToString((char)Data[2], CultureInfo.InvariantCulture);
			}
				
			long CharCount = 0;
			int dataPos = 0;

			if (Data[3] > 0)
			{
				HeightTree.ReadFooter(false, Data, 14, true, Data[3], out StopTime, out CharCount);
			}
			// CharCount stays 0 when Data[3] is 0, so an empty name leaves dataPos unchanged.
			dataPos += (int)CharCount;

			// When nothing follows the name, the formula is left empty instead of being parsed
			// past the end of Data.
			if (14 + dataPos >= Data.Length)
			{
				PixDock = new DateFormat(null);
			}
			else
			{
				bool AutoCheckSection;
				bool EditablePrevLink;
				PixDock = JobWrapper.ShowStores(Resolver, -1, -1, Data, 14 + dataPos, OpenInput.MarkAsReserved(Data, 4), true, SheetIndexMapper, out AutoCheckSection, out EditablePrevLink);
			}
			// Advanced by the formula size even when the formula was not parsed, so the later
			// offsets stay aligned with the header.
			dataPos += OpenInput.MarkAsReserved(Data, 4);
			
			// Subtracting 1 maps a stored 0 to -1; a stored 3 gives sheet index 2.
			Orange = OpenInput.MarkAsReserved(Data, 8) - 1;


			// Each optional string is read only when its length byte is nonzero and data remains,
			// so a short record leaves the remaining strings null.
			if (14 + dataPos < Data.Length && Data[10] > 0)
			{
				HeightTree.ReadFooter(false, Data, 14 + dataPos, true, Data[10], out MinorVersion, out CharCount);
				dataPos += (int)CharCount;
			}

			if (14 + dataPos < Data.Length && Data[11] > 0)
			{
				HeightTree.ReadFooter(false, Data, 14 + dataPos, true, Data[11], out DoNotChange, out CharCount);
				dataPos += (int)CharCount;
			}

			if (14 + dataPos < Data.Length && Data[12] > 0)
			{
				HeightTree.ReadFooter(false, Data, 14 + dataPos, true, Data[12], out OperationsRaw, out CharCount);
				dataPos += (int)CharCount;
			}

			if (14 + dataPos < Data.Length && Data[13] > 0)
			{
				HeightTree.ReadFooter(false, Data, 14 + dataPos, true, Data[13], out Textview, out CharCount);
				dataPos += (int)CharCount;
			}
		}

		internal static Conference OnValidate(FakeResolver Resolver, int CTData, byte[] Data, WebPair SheetIndexMapper)
		{
			return new Conference(Resolver, CTData, Data, SheetIndexMapper);
		}

		internal Conference(TXlsNamedRange WorkFileName, ExcelFile xls, TXlsxRichStringReader MatchExact)
		{
			// Records built from a TXlsNamedRange always use id 24, the same id that GetMongoQuery
			// and EnumProperties pass.
			Attempts = 24;
			PixDock = WorkFileName.TrimFragment(xls, 0);
			AppendText = WorkFileName.OptionFlags;
			Orange = WorkFileName.NameSheetIndex;
			StopTime = WorkFileName.Name;
			ResultSet = WorkFileName.Comment;
		}

		internal Conference(int RecordId, DateFormat Fmla, int OptionFlags, string Name, string Shortcut, int SheetIndex, string Menu, string Description, string HelpTopic, string StatusBar, string Comment)
		{
			Attempts = RecordId;
			PixDock = Fmla;
			AppendText = OptionFlags;
			StopTime = Name;
			Persisted = Shortcut;
			Orange = SheetIndex;
			MinorVersion = Menu;
			DoNotChange = Description;
			OperationsRaw = HelpTopic;
			Textview = StatusBar;
			ResultSet = Comment;
		}

		internal static Conference GetMongoQuery(string Model, int Index)
		{
			DateFormat Fmla = new DateFormat(null);

			return new Conference(24, Fmla, 0, Model, null, Index, null, null,
				null, null, null);
		}

		/// <summary>
		/// With EditableCentralStyle, the formula is a single ErrName error token and the options
		/// are 11 instead of 14; the sheet index is -1 in both cases.
		/// </summary>
		internal static Conference EnumProperties(string NameText, bool EditableCentralStyle)
		{
			int RiAscCmpr = 14;
			DateFormat Fmla;
			if (EditableCentralStyle)
			{
				Fmla = new DateFormat(new Nominator[] { new CaptureProxy(TFlxFormulaErrorValue.ErrName) });
				RiAscCmpr = 11;
			}
			else
			{
				Fmla = new DateFormat(null);
			}

			return new Conference(24, Fmla, RiAscCmpr, NameText, null,
				-1, null, null, 
				null, null, null);
		}

		internal override int RuntimeVersion{get{return Attempts;}}

		///<summary>
		///Checks if a name is local to a tab and maps the old sheet index to new one.
		///</summary>
		internal void NormalizeY(int EmpHireDate, int ItemCount)
		{
			// Indexes equal to ushort.MaxValue or below EmpHireDate are left alone. For example,
			// index 3 with EmpHireDate 2 and ItemCount 2 becomes 5.
			if (Orange != ushort.MaxValue && Orange >= EmpHireDate)
			{
				Orange += ItemCount;
				// Beyond 65531, the error is raised through MapReader.JobsPaused with the new
				// index.
				if (Orange > 65531)
				{
					MapReader.JobsPaused(XlsErr.ErrTooManySheets, Orange, 65531);
				}
			}
		}

		/// <summary>
		/// Shared by WriteRawValue and SetService; any ETokenException from the formula pass
		/// becomes ErrBadName carrying the name and the token.
		/// </summary>
		private void ToMongoCommit(TXlsCellRange SortedPages, int StartingRow, int SetCount, int MatchSubject, int BsonDate, FileInfoHelper Sender)
		{
			try
			{
				JobWrapper.VisitComment(PixDock, SortedPages, -1, -1, StartingRow, SetCount, MatchSubject, BsonDate, Sender, true, null);

			}
			catch (ETokenException eParser)
			{
				MapReader.JobsPaused(XlsErr.ErrBadName, InPath, eParser.Token);
			}
		}

		internal void WriteRawValue(TXlsCellRange BusinessUnit, int FinishTimes, int Index, FileInfoHelper Signer)
		{
			ToMongoCommit(BusinessUnit, FinishTimes, Index, 0, 0, Signer);
		}

		internal void SetService(int GoalOption, int Category, FileInfoHelper SetterReturn)
		{
			// Uses range (0,0,-1,-1) and zeros for the row and count, forwarding only GoalOption
			// and Category.
			ToMongoCommit(new TXlsCellRange(0, 0, -1, -1), 0, 0, GoalOption, Category, SetterReturn);
		}

		private void ReadLines(TXlsCellRange Unencoded, int IndexOrder, int FullUrl, FileInfoHelper Endition)
		{
			try
			{
				JobWrapper.Register0(PixDock, Unencoded, -1, -1, IndexOrder, FullUrl, Endition, null);
			}
			catch (ETokenException eParser)
			{
				MapReader.JobsPaused(XlsErr.ErrBadName, InPath, eParser.Token);
			}
		}

		internal void ReadFile(TXlsCellRange TestSection, int Board, int Id, FileInfoHelper TestUrl)
		{
			ReadLines(TestSection, Board, Id, TestUrl);
		}

		internal void AsUInt64Test(string Gather, string AlneLinearGradientBrush)
		{
			PixDock.SetLength(Gather, AlneLinearGradientBrush);
		}

		internal void SetPassword(TExtraShapeOptionsRecord elseStatementVal)
		{
			try
			{
				JobWrapper.ForLoop(PixDock, elseStatementVal);
			}
			catch (ETokenException eParser)
			{
				MapReader.JobsPaused(XlsErr.ErrBadName, InPath, eParser.Token);
			}
		}

		internal Conference ListEquals(int Selectors, int Evt, int Params, FileInfoHelper StructureError)
		{
			// The object returned by IsAjaxRequest.Connect, not this one, receives the new sheet
			// index and the SetService pass.
			Conference Res = (Conference)IsAjaxRequest.Connect(this, StructureError);

			Res.Orange = Selectors;

			Res.SetService(Evt, Params, StructureError);

			return Res;
		}

		internal override void AddAsDetail(MyTable Runas, int IsOpenType, ListDependency IsPreset)
		{
			base.AddAsDetail(Runas, IsOpenType, IsPreset);

			DockGroupItem Res = new DockGroupItem();

			int FlaggedN;
			// A non-null result from ToBytes makes the method return before anything is written to
			// Runas.
			if (Res.ToBytes(ZoomBlurData.IsSimpleWord(IsPreset.BuildExecute.WarningAssert, PixDock, GraphVizEdge.DebuggeeState, out FlaggedN), 0, IsPreset.BuildExecute, IsPreset.BuildExecute.PaddingLeft) != null) return;

			Runas.AddUnwrapper(24);

			// Only bit 0 of the options is written here.
			Runas.SetBuiltinType((ushort)(AuthorizeLabel & 1));
			byte[] NameBytes = Encoding.Unicode.GetBytes(InPath);
			// Unicode encoding uses two bytes per UTF-16 unit, so "Total" gives 10 bytes and a
			// count of 5.
			Runas.AddUnwrapper((byte)(NameBytes.Length / 2));

			int itemLength = Res.Projects;
			Runas.SetBuiltinType((ushort)itemLength);

			// Sheet -1 gives 0, and sheet ushort.MaxValue wraps from 65536 to 0; both are written
			// as 0xFFFF.
			ushort SheetTopLeft = (ushort)(Orange + 1);
			if (SheetTopLeft == 0) SheetTopLeft = 0xFFFF;
			Runas.SetBuiltinType(SheetTopLeft);
			
			Runas.TestMultiply(NameBytes, 0, NameBytes.Length);

			byte[] SBBridge = new byte[itemLength];
			Res.SendOk(SBBridge, 0);
			Runas.TestMultiply(SBBridge, 0, itemLength);
		}


		internal string InPath
		{
			get
			{
				if (StopTime == null) return string.Empty;
				return StopTime;
			}
			set
			{
				// A change in letter case alone is ignored: setting "total" over "TOTAL" keeps
				// "TOTAL".
				if (string.Equals(InPath, value, StringComparison.OrdinalIgnoreCase)) return;
				StopTime = value;
			}
		}

		internal string Member4
		{
			get
			{
				return ResultSet;
			}
			set
			{
				ResultSet = value;
			}
		}

		internal int Gearboxratios
		{
			get
			{
				return InPath.Length;
			}
		}

		internal int AuthorizeLabel
		{
			get
			{
				return AppendText;
			}
		}

		internal bool OPIdentifier
		{
			get
			{
				// True only when both bits 2 and 8 are set: options 10 or 11 pass, while 2 or 8
				// alone fail.
				return (AuthorizeLabel & 10) == 10;
			}
		}

		internal DateFormat PrimalityTest
		{
			get
			{
				return PixDock;
			}
			set
			{
				PixDock = value;
			}
		}


		internal bool IsProbingOnly
		{
			get
			{
				return PixDock.SelectionLayer > 0;
			}
		}

		internal Conference GetVisualLine()
		{
			// Copies every field except the formula, which is replaced by an empty one.
			Conference Result = new Conference(Attempts, new DateFormat(null), AuthorizeLabel, InPath,
				Persisted, Orange, MinorVersion, DoNotChange, OperationsRaw, Textview, ResultSet);


			return Result;
		}

		internal Conference CopyDivRem(FileInfoHelper Shortened)
		{
			try
			{
				JobWrapper.GetPrecision(PixDock, Shortened);
			}
			catch (ETokenException eParser)
			{
				MapReader.JobsPaused(XlsErr.ErrBadName, InPath, eParser.Token);
			}

			// Once the formula has been processed, the sheet index is replaced by
			// Shortened.BoolObj.
			this.Orange = Shortened.BoolObj;

			return this;
		}

		internal void FromOrdinal(ExcelFile xls, out int ValueFirstRow, out int ValueFirstCol, out int LastRow, out int LastCol, out int FormulaResult)
		{
			// The result is a single TCellRef, a two-element TCellRef array, or anything else;
			// anything else sets every output to -1.
			object v = PixDock.OpenAsync(new SpecialOpCode(xls, 0, 0, 0, 0, 0, 0, 0, false), new StubBehavior(), default(DisplayFlags));

			FlexCel.Core.TCellRef sp = v as FlexCel.Core.TCellRef;
			if (sp != null)
			{
				// From a single reference, both column outputs come from Median, and both LastRow
				// and FormulaResult come from InitObject, each minus 1.
				ValueFirstRow = sp.InvalidAddress - 1;
				ValueFirstCol = sp.Median - 1;
				LastRow = sp.InitObject - 1;
				LastCol = sp.Median - 1;
				FormulaResult = sp.InitObject - 1;
				return;
			}

			FlexCel.Core.TCellRef[] spr = v as FlexCel.Core.TCellRef[];
			if (spr == null || spr.Length != 2)
			{
				ValueFirstRow = -1;
				ValueFirstCol = -1;
				LastCol = -1;
				LastRow = -1;
				FormulaResult = -1;
				return;
			}

			// ValueFirstRow is set only when both ends share InvalidAddress: values 4 and 4 give
			// 3, while 4 and 6 give -1.
			if (spr[0].InvalidAddress == spr[1].InvalidAddress)
			{
				ValueFirstRow = spr[0].InvalidAddress - 1;

			}
			else ValueFirstRow = -1;
			ValueFirstCol = spr[0].Median - 1;
			LastRow = spr[0].InitObject - 1;
			LastCol = spr[1].Median - 1;
			FormulaResult = spr[1].InitObject - 1;
		}

		internal int MapWithRemap2(ExcelFile xls)
		{
			int ValueFirstRow, ValueFirstCol, LastRow, LastCol, FormulaResult;
			FromOrdinal(xls, out ValueFirstRow, out ValueFirstCol, out LastRow, out LastCol, out FormulaResult);
			// Only ValueFirstRow is returned, so the result is -1 for non-references and for
			// ranges whose ends differ in InvalidAddress.
			return ValueFirstRow;
		}

		internal bool GetSpans5(ExpandCssUrls OLE)
		{
			return JobWrapper.Resize(PixDock, OLE);
		}


		internal override int EnterStopped()
		{
			// The extra 4 matches the two ushort values that EndChangeLease passes to AtomDollar2
			// before the body; StoreJob adds the comment record when there is one.
			return SameSign() + 4 + StoreJob();
		}

		internal override int SameSign()
		{
			// 14 is the fixed part that EndChangeLease writes before the strings: five values cast
			// to ushort plus one UInt32. The formula size and each string's encoded size are added
			// to it.
			return 14 + JobWrapper.TestYearChange(PixDock, GraphVizEdge.DebuggeeState) 
				+ TestLimit(StopTime)
				+ TestLimit(MinorVersion) 
				+ TestLimit(DoNotChange) + TestLimit(OperationsRaw) + TestLimit(Textview);
		}

		private int StoreJob()
		{
			if (ResultSet == null || ResultSet.Length == 0) return 0;

			// Adds 4 for the 2196 record's own AtomDollar2 pair, and only when a comment exists.
			return 4 + (EvalException());
		}

		private int EvalException()
		{
			if (ResultSet == null || ResultSet.Length == 0) return 0;

			// 16 covers the fixed part of the 2196 record: the 2196 value, 10 zero bytes and the
			// UInt32 of lengths; the comment is measured after truncation to 255 characters.
			return 16 
                + QueryStructure(IsDuplicate(ResultSet)) 
                + QueryStructure(InPath);
		}

		private static string IsDuplicate(string ShortcutKey)
		{
			// Strings over 255 characters are cut to their first 255; shorter or null values pass
			// through.
			if (ShortcutKey == null || ShortcutKey.Length <= 255) return ShortcutKey;

			return ShortcutKey.Substring(0, 255);
		}

		private int TestLimit(string ShouldIgnore)
		{
			if (ShouldIgnore == null || ShouldIgnore.Length == 0) return 0;

			CacheHelpers s = new CacheHelpers(PpidGeneration.ReadName, ShouldIgnore, (TRTFRun[])null, false);

			// Subtracting 1 gives the same count that AsGetAsync allocates for the same string.
			return s.TranslatedAdd() - 1;
		}

		private int QueryStructure(string LoadedJobs)
		{
			if (LoadedJobs == null || LoadedJobs.Length == 0) return 0;

			CacheHelpers s = new CacheHelpers(PpidGeneration.Personal, LoadedJobs, (TRTFRun[])null, false);

			// Measures with PpidGeneration.Personal and subtracts 2, unlike TestLimit.
			return s.TranslatedAdd() - 2;
		}

		/// <summary>
		/// Adds the string's length shifted left by KeyNonceStore. Null or empty adds 0, and more
		/// than 255 characters raises ErrNameTooLong. For example, lengths 5 and 3 at shifts 0 and
		/// 8 give 5 + 768 = 773.
		/// </summary>
		private void AddLeaseAction(ref uint IsCool, string StreetName, int KeyNonceStore)
		{
			if (StreetName == null || StreetName.Length == 0) return;
			if (StreetName.Length > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, (int)255);
			IsCool += (uint)(StreetName.Length << KeyNonceStore);
		}

		private static void AsGetAsync(TXFRecordFields Unacknowledged, string IsMultiline)
		{
			// Null or empty strings write nothing, which matches TestLimit counting 0 for them.
			if (IsMultiline == null || IsMultiline.Length == 0) return;

			CacheHelpers s = new CacheHelpers(PpidGeneration.ReadName, IsMultiline, (TRTFRun[])null, false);
			byte[] Array = new byte[s.TranslatedAdd() - 1];
			s.GetFileStream(Array, 0, false);

			Unacknowledged.SetAsIncoming(Array, Array.Length);
		}

		internal override void EndChangeLease(TXFRecordFields NeedLocation, JsonArray NodeValue, int IsNotId)
		{
			// The body size comes from SameSign, so any change to what is written below must be
			// mirrored there.
			NeedLocation.AtomDollar2((ushort)Attempts, (ushort)SameSign());

			NeedLocation.TestOutReplace((ushort)AppendText);

			// Checked before the name length is packed into the high byte of the next value.
			if (Gearboxratios > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, (int)255);

			byte KeyboardShortcut = 0;
			// Only a single ASCII letter is kept as the shortcut; anything else writes 0. Shortcut
			// 'K' (75) with a 6-character name writes 75 + (6 << 8) = 1611.
			if (Persisted != null && Persisted.Length == 1)
			{
				char c = Persisted[0];
				if (c >= 'A' && c <= 'Z' || c>='a' && c <= 'z')
				{
					KeyboardShortcut = (byte)c;
				}
			}
			NeedLocation.TestOutReplace((ushort)(KeyboardShortcut + (Gearboxratios << 8)));

			byte[] FmlaExpr = ZoomBlurData.IsSimpleWord(NodeValue.EqualityRole.WarningAssert, PixDock, GraphVizEdge.DebuggeeState, out int FmlaExprLen);

			NeedLocation.TestOutReplace((ushort)FmlaExprLen);
			NeedLocation.TestOutReplace(0);
			// Sheet index plus 1, so a global name (-1) is written as 0.
			NeedLocation.TestOutReplace((ushort)(Orange + 1));
			
			UInt32 UnifyChoice = 0;
			// Each of the four string lengths takes one byte of the UInt32, in the same order as
			// the strings written below.
			AddLeaseAction(ref UnifyChoice, MinorVersion, 0);
			AddLeaseAction(ref UnifyChoice, DoNotChange, 8);
			AddLeaseAction(ref UnifyChoice, OperationsRaw, 16);
			AddLeaseAction(ref UnifyChoice, Textview, 24);

            NeedLocation.GetFields(UnifyChoice);

			// After the packed lengths come the name, the formula bytes, then the four strings.
			AsGetAsync(NeedLocation, InPath);

            NeedLocation.SetAsIncoming(FmlaExpr, FmlaExpr.Length);

			AsGetAsync(NeedLocation, MinorVersion);
			AsGetAsync(NeedLocation, DoNotChange);
			AsGetAsync(NeedLocation, OperationsRaw);
			AsGetAsync(NeedLocation, Textview);

			// The comment goes into a separate record with id 2196, the id SizeOf reports;
			// IsDuplicate cuts it to 255 characters before it is measured and written.
			if (ResultSet != null && ResultSet.Length > 0)
			{
                NeedLocation.AtomDollar2(2196, (ushort)EvalException());

				NeedLocation.TestOutReplace(2196);

				NeedLocation.SetAsIncoming(new byte[10], 10);

                UInt32 HasFunctionGroup = 0;
                AddLeaseAction(ref HasFunctionGroup, InPath, 0);
                // The name length sits in the low 16 bits and the comment length from bit 16; a
                // name of 4 and a comment of 10 characters give 4 + (10 << 16) = 655364.
                AddLeaseAction(ref HasFunctionGroup, IsDuplicate(ResultSet), 16);
                NeedLocation.GetFields(HasFunctionGroup);

				AsGetAsync(NeedLocation, InPath);
				AsGetAsync(NeedLocation, IsDuplicate(ResultSet));
			}
		}

        protected override IsAjaxRequest VerifyReplace(FileInfoHelper ValidationData)
        {
            // Unlike GetVisualLine, this keeps a formula, taken from PixDock.TestIntValues().
            return new Conference(Attempts, this.PixDock.TestIntValues(), this.AuthorizeLabel, InPath, this.Persisted, this.Orange, this.MinorVersion, this.DoNotChange, this.OperationsRaw, this.Textview, this.ResultSet);
        }


	}
}
