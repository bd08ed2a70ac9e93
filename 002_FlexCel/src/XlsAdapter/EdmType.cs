/*
 * Keeps a drawing object's cell anchor and keeps it consistent as the sheet changes. The anchor is
 * a start cell and an end cell, each with an offset inside the cell, plus the anchor type flags.
 * DoBothEdges and CreateCommands convert to and from FlexCel's TClientAnchor, while SetConsoleMode
 * and WaitForTimer read and write the 18-byte record form. ShouldEqual measures the anchor into
 * RawImports using column widths and row heights, and EscapedQuote later turns those measurements
 * back into cells, so a capture must come before a restore. OpenUndoGroup, SetWithBuffer and
 * ThrowException move the cells for range changes, plain offsets and copies.
 */
using System;

namespace FlexCel.XlsAdapter
{
	internal class EdmType : PingProcessor
	{
		/// <summary>
		/// Anchor type flags. Only the low two bits choose the behaviour (see GotDefault), and the
		/// value is written unchanged at offset 0 of the record.
		/// </summary>
		private int StandardScheme;

		/// <summary>
		/// End row, taken from TClientAnchor.Row2. The start row and start column live in the
		/// inherited UpdateLock and AlreadyExists.
		/// </summary>
		internal int BaseReader;

		/// <summary>
		/// End column, taken from TClientAnchor.Col2.
		/// </summary>
		internal int ScheduleField;

		/// <summary>
		/// Offset inside the start column (Dx1), in 1024ths of that column's width, as GetViewType
		/// computes it.
		/// </summary>
		internal int ConfirmYes;

		/// <summary>
		/// Offset inside the start row (Dy1), in 255ths of the row's PostAsForm value, as
		/// FormCulture computes it.
		/// </summary>
		internal int GenericWrite;

		/// <summary>
		/// Offset inside the end column (Dx2), on the same scale as ConfirmYes.
		/// </summary>
		internal int ExactArity;

		/// <summary>
		/// Offset inside the end row (Dy2), on the same scale as GenericWrite.
		/// </summary>
		internal int Parse32;

		/// <summary>
		/// TClientAnchor.ChartCoords. When it is set, measuring, restoring and shifting are skipped
		/// and the fields are kept as given.
		/// </summary>
		private bool DbghdrSize;

		/// <summary>
		/// When true, AtLeastOne and GetPersistNull always return false.
		/// </summary>
		internal bool StartNode;

		/// <summary>
		/// Copied to and from TClientAnchor.NumRefires, and starts as StreamAccess.Constraints.
		/// </summary>
		private FlexCel.Core.StreamAccess PrintDupVar;

		/// <summary>
		/// Measurements taken by ShouldEqual and consumed by EscapedQuote. While it is null,
		/// EscapedQuote does nothing.
		/// </summary>
		private FlexCel.Core.LeafMember RawImports;

		/// <summary>
		/// IsGenericTask sets the chart flag, but a later DoBothEdges overwrites it from the
		/// anchor.
		/// </summary>
		internal EdmType(StateMachine ReadCallCount, TryFinally IsGetter, Department Probability, NewsSkillState DownVotes, bool IsGenericTask)
			: base(ReadCallCount, IsGetter, Probability, DownVotes)
		{
			PrintDupVar = FlexCel.Core.StreamAccess.Constraints;
			DbghdrSize = IsGenericTask;
		}

		/// <summary>
		/// Loads the anchor without measuring, because DoBothEdges gets a null sheet. It then
		/// measures against Tomorrow only when StringProperty is true, so that EscapedQuote has
		/// data to restore from.
		/// </summary>
		internal static EdmType EscapesSpaces(FlexCel.Core.TClientAnchor Categories, StateMachine IfMatchETag, TryFinally Dropped, Department SomeBoolean, NewsSkillState OpenCount, NewImageDialog Tomorrow, bool StringProperty, bool PublishedDate)
		{
			EdmType result = new EdmType(IfMatchETag, Dropped, SomeBoolean, OpenCount, PublishedDate);
			result.DoBothEdges(Categories, null);
			result.PrintDupVar = Categories.NumRefires;
			result.ReadLocalTime = result.WrappedObject;
			if (StringProperty)
			{
				result.ShouldEqual(Tomorrow);
			}
			return result;
		}

		protected override HardEncoder ThrowException(int CreditCard, int CanDragDrop, Department ActionMethod, TryFinally PaddingBottom, MvxImageCache IsReturnValue)
		{
			// The object from the base call is the copy. The CecilLoader is pointed back at it
			// before its cells are moved.
			EdmType EdmType = (EdmType)(object)base.ThrowException(CreditCard, CanDragDrop, ActionMethod, PaddingBottom, IsReturnValue);
			EdmType.LoadComments();
			(EdmType.MemStreams as CecilLoader).InKeywordRole = EdmType;
			// Outside chart mode the copy moves by CreditCard rows and CanDragDrop columns. The
			// checked adds throw OverflowException on int overflow.
			if (!DbghdrSize)
			{
				EdmType.UpdateLock = checked(EdmType.UpdateLock + CreditCard);
				EdmType.AlreadyExists = checked(EdmType.AlreadyExists + CanDragDrop);
				EdmType.BaseReader = checked(EdmType.BaseReader + CreditCard);
				EdmType.ScheduleField = checked(EdmType.ScheduleField + CanDragDrop);
			}
			// The copy gets its own ReadAll copy of the measurements, so later restores on either
			// object do not share state.
			if (RawImports != null)
			{
				EdmType.RawImports = (FlexCel.Core.LeafMember)RawImports.ReadAll();
			}
			// A copy that RequestEvents flags keeps its shifted cells. Any other copy is laid out
			// again from the copied measurements.
			if (!RequestEvents())
			{
				EdmType.EscapedQuote(IsReturnValue.Padding);
			}
			return EdmType;
		}

		/// <summary>
		/// Returns true only when the attached CecilLoader's IteratorClass reports
		/// TObjectType.Comment. Callers use this result to skip re-layout.
		/// </summary>
		public override bool RequestEvents()
		{
			CecilLoader CecilLoader = ActualPolicies as CecilLoader;
			if (CecilLoader != null && CecilLoader.IteratorClass != null && CecilLoader.IteratorClass.PrintMagnitude().SingleEntry == FlexCel.Core.TObjectType.Comment)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes flags at offset 0, then Col1, Dx1, Row1, Dy1, Col2, Dx2, Row2 and Dy2 as
		/// little-endian 16-bit values at offsets 2 to 16, the order SetConsoleMode reads. All
		/// fitting is done on local copies, so the fields themselves stay unchanged.
		/// </summary>
		internal override byte[] WaitForTimer(NewImageDialog FauxResultPath)
		{
			byte[] array = new byte[18];
			FlexCel.Core.LittleEndian.SetUInt16(array, 0, StandardScheme);
			int updateLock = UpdateLock;
			int baseReader = BaseReader;
			int alreadyExists = AlreadyExists;
			int scheduleField = ScheduleField;
			int confirmYes = ConfirmYes;
			int genericWrite = GenericWrite;
			int exactArity = ExactArity;
			int parse = Parse32;
			// In chart mode each cell value goes to ComputeStats together with its own offset.
			if (DbghdrSize)
			{
				OpenIdStrings.ComputeStats(ref updateLock, ref genericWrite);
				OpenIdStrings.ComputeStats(ref alreadyExists, ref confirmYes);
				OpenIdStrings.ComputeStats(ref baseReader, ref parse);
				OpenIdStrings.ComputeStats(ref scheduleField, ref exactArity);
			}
			else
			{
				OpenIdStrings.ForETag(updateLock);
				int num = alreadyExists;
				// The adjusted copy (256 passed as 255) goes only to AddTaskAsync. The record gets
				// alreadyExists as SubClassesAre leaves it.
				if (num == 256)
				{
					num = checked(num - 1);
				}
				OpenIdStrings.AddTaskAsync(num);
				// Fits the anchor into 65536 rows and 256 columns before the end cell is passed
				// on.
				SubClassesAre(FauxResultPath, ref updateLock, ref baseReader, ref alreadyExists, ref scheduleField, ref confirmYes, ref genericWrite, ref exactArity, ref parse);
				OpenIdStrings.ForETag(baseReader);
				OpenIdStrings.AddTaskAsync(scheduleField);
			}
			FlexCel.Core.LittleEndian.SetUInt16(array, 2, alreadyExists);
			FlexCel.Core.LittleEndian.SetUInt16(array, 4, confirmYes);
			FlexCel.Core.LittleEndian.SetUInt16(array, 6, updateLock);
			FlexCel.Core.LittleEndian.SetUInt16(array, 8, genericWrite);
			FlexCel.Core.LittleEndian.SetUInt16(array, 10, scheduleField);
			FlexCel.Core.LittleEndian.SetUInt16(array, 12, exactArity);
			FlexCel.Core.LittleEndian.SetUInt16(array, 14, baseReader);
			FlexCel.Core.LittleEndian.SetUInt16(array, 16, parse);
			return array;
		}

		/// <summary>
		/// When the end row is past 65535, the anchor is pinned to the last row: the end becomes
		/// row 65535 with offset 255. If a sheet is given, the start row and offset are also found
		/// by walking the anchor's height back from row 65536. Columns past 255 are handled the
		/// same way from column 256, ending at offset 1024. Only the ref copies change.
		/// </summary>
		private void SubClassesAre(NewImageDialog KeyToken, ref int DecimalValue, ref int ProcessName, ref int IsPrimitive, ref int FaqBlank, ref int ResultString, ref int CaseLabels, ref int RecentData, ref int IsZeroInteger)
		{
			if (ProcessName > 65535)
			{
				if (KeyToken != null)
				{
					ParseGlobal(KeyToken, UpdateLock, UpdateLock, GenericWrite, out long num2);
					ParseGlobal(KeyToken, UpdateLock, BaseReader, Parse32, out long num4);
					long num5 = checked(num2 - num4);
					// num5 is the start distance minus the end distance, which is negative for an
					// anchor whose end lies below its start, so FormCulture walks upward from row
					// 65536.
					FormCulture(KeyToken, 65536, false, num5, out DecimalValue, out CaseLabels, out long _);
				}
				ProcessName = 65535;
				IsZeroInteger = 255;
			}
			// An end column of 255 or less needs no change, so the method returns before touching
			// the columns.
			if (FaqBlank <= 255)
			{
				return;
			}
			if (KeyToken != null)
			{
				ReadUInt32(KeyToken, AlreadyExists, AlreadyExists, ConfirmYes, out long num8);
				ReadUInt32(KeyToken, AlreadyExists, ScheduleField, ExactArity, out long num10);
				long num11 = checked(num8 - num10);
				GetViewType(KeyToken, 256, false, num11, out IsPrimitive, out ResultString, out long _);
			}
			FaqBlank = 255;
			RecentData = 1024;
		}

		/// <summary>
		/// Reads the low two bits of StandardScheme: 2 gives MoveAndDontResize, 3 gives
		/// DontMoveAndDontResize, and both 0 and 1 give MoveAndResize.
		/// </summary>
		private FlexCel.Core.TFlxAnchorType GotDefault
		{
			get
			{
				switch (StandardScheme & 3)
				{
				case 2:
					return FlexCel.Core.TFlxAnchorType.MoveAndDontResize;
				case 3:
					return FlexCel.Core.TFlxAnchorType.DontMoveAndDontResize;
				default:
					return FlexCel.Core.TFlxAnchorType.MoveAndResize;
				}
			}
		}

		/// <summary>
		/// Computes the distance from the left edge of column CredentialData to offset
		/// ProjectContent inside column ThreadLocks. Each whole column counts TryDeleteTopic ×
		/// 1024. Example: widths of 100, from column 2 to 4 with offset 512, gives 2 × 102400 + 100
		/// × 512 = 256000.
		/// </summary>
		private void ReadUInt32(NewImageDialog Mimetypes, int CredentialData, int ThreadLocks, int ProjectContent, out long MemberFinder)
		{
			MemberFinder = 0L;
			for (int i = CredentialData; i < ThreadLocks; i++)
			{
				MemberFinder = checked(MemberFinder + Mimetypes.TryDeleteTopic(i, true) * 1024);
			}
			// When the target column lies left of the start, the crossed columns are subtracted
			// instead, giving a negative distance.
			for (int num = CredentialData; num > ThreadLocks; num--)
			{
				MemberFinder = checked(MemberFinder - Mimetypes.TryDeleteTopic(num - 1, true) * 1024);
			}
			MemberFinder = checked(MemberFinder + Mimetypes.TryDeleteTopic(ThreadLocks, true) * ProjectContent);
		}

		/// <summary>
		/// Vertical counterpart of ReadUInt32: BogusOneInput over the rows from IsEventBus to
		/// HasTypes, plus the end row's PostAsForm times the offset InnerException.
		/// </summary>
		private void ParseGlobal(NewImageDialog FlushTimeout, int IsEventBus, int HasTypes, int InnerException, out long IsFinal)
		{
			IsFinal = FlushTimeout.BogusOneInput(IsEventBus, HasTypes);
			IsFinal = checked(IsFinal + FlushTimeout.PostAsForm(HasTypes, true) * InnerException);
		}

		/// <summary>
		/// Inverse of ReadUInt32. It finds the column and the 0..1024 offset lying at distance
		/// IsResuming from column DisabledMode, and LastReading gets the distance at the left edge
		/// of the found column. Example: from column 0, widths 100, target 250000, it stops at
		/// column 2 with edge 204800 and offset round(45200 / 100) = 452.
		/// </summary>
		private void GetViewType(NewImageDialog LastUsedAt, int DisabledMode, bool IsImport, long IsResuming, out int AsByteArray, out int HasFiles, out long LastReading)
		{
			int num = DisabledMode;
			long num2 = 0L;
			long num3 = 0L;
			// With IsImport set, the column stays DisabledMode and only the offset is derived from
			// the distance.
			if (IsImport)
			{
				AsByteArray = DisabledMode;
			}
			else if (IsResuming < 0)
			{
				// For a negative distance it walks left until the accumulated distance is no
				// longer past the target.
				while (num > 0 && num2 > IsResuming)
				{
					num2 = checked(num2 - LastUsedAt.TryDeleteTopic(num - 1, true) * 1024);
					num3 = num2;
					num--;
				}
				AsByteArray = num;
			}
			else
			{
				// For a positive distance it walks right while the target is not passed, stopping
				// at Max_Columns.
				while (num <= FlexCel.Core.FlxConsts.Max_Columns && num2 <= IsResuming)
				{
					num3 = num2;
					num2 = checked(num2 + LastUsedAt.TryDeleteTopic(num, true) * 1024);
					num++;
				}
				AsByteArray = num - 1;
			}
			LastReading = num3;
			// A negative column is reset to column 0 with offset 0.
			if (AsByteArray < 0)
			{
				AsByteArray = 0;
				HasFiles = 0;
				return;
			}
			double num4 = LastUsedAt.TryDeleteTopic(AsByteArray, true);
			// A zero-width column cannot hold an offset, so its offset is 0. The offset is then
			// clamped to 0..1024.
			if (LastUsedAt.TryDeleteTopic(AsByteArray, true) > 0)
			{
				HasFiles = checked((int)Math.Round((double)(IsResuming - num3) / num4));
			}
			else
			{
				HasFiles = 0;
			}
			if (HasFiles > 1024)
			{
				HasFiles = 1024;
			}
			if (HasFiles < 0)
			{
				HasFiles = 0;
			}
		}

		/// <summary>
		/// Row counterpart of GetViewType. It uses PostAsForm × 255 per row, stops at Max_Rows, and
		/// clamps the offset to 0..255.
		/// </summary>
		private void FormCulture(NewImageDialog VerifiedEmail, int BindByName, bool TaskIndexes, long IdMemberMap, out int RotatorParent, out int LastDocument, out long FormatterType)
		{
			int num = BindByName;
			long num2 = 0L;
			long num3 = 0L;
			if (TaskIndexes)
			{
				RotatorParent = BindByName;
			}
			else if (IdMemberMap < 0)
			{
				while (num > 0 && num2 > IdMemberMap)
				{
					num2 = checked(num2 - VerifiedEmail.PostAsForm(num - 1, true) * 255);
					num3 = num2;
					num--;
				}
				RotatorParent = num;
			}
			else
			{
				while (num <= FlexCel.Core.FlxConsts.Max_Rows && num2 <= IdMemberMap)
				{
					num3 = num2;
					num2 = checked(num2 + VerifiedEmail.PostAsForm(num, true) * 255);
					num++;
				}
				RotatorParent = num - 1;
			}
			FormatterType = num3;
			if (RotatorParent < 0)
			{
				RotatorParent = 0;
				LastDocument = 0;
				return;
			}
			double num4 = VerifiedEmail.PostAsForm(RotatorParent, true);
			if (VerifiedEmail.PostAsForm(RotatorParent, true) > 0)
			{
				LastDocument = checked((int)Math.Round((double)(IdMemberMap - num3) / num4));
			}
			else
			{
				LastDocument = 0;
			}
			if (LastDocument > 255)
			{
				LastDocument = 255;
			}
			if (LastDocument < 0)
			{
				LastDocument = 0;
			}
		}

		/// <summary>
		/// Measures the anchor on CatchType into RawImports, but only for the two non-resizing
		/// types. MoveAndResize leaves RawImports as it was, and chart mode or a null sheet skips
		/// everything.
		/// </summary>
		internal override void ShouldEqual(NewImageDialog CatchType)
		{
			if (DbghdrSize || CatchType == null)
			{
				return;
			}
			base.ShouldEqual(CatchType);
			// MoveAndDontResize stores the in-cell parts of the start and the end's distance from
			// the start cell, which is a size. DontMoveAndDontResize stores start and end as
			// distances from row 0 and column 0.
			switch (GotDefault)
			{
			case FlexCel.Core.TFlxAnchorType.MoveAndDontResize:
			{
				long width2 = 0L;
				long height4 = 0L;
				long height2 = 0L;
				long num = 0L;
				ReadUInt32(CatchType, AlreadyExists, AlreadyExists, ConfirmYes, out width2);
				ParseGlobal(CatchType, UpdateLock, UpdateLock, GenericWrite, out height2);
				ReadUInt32(CatchType, AlreadyExists, ScheduleField, ExactArity, out height4);
				ParseGlobal(CatchType, UpdateLock, BaseReader, Parse32, out num);
				RawImports = new FlexCel.Core.LeafMember(GotDefault, width2, height2, height4, num);
				break;
			}
			case FlexCel.Core.TFlxAnchorType.DontMoveAndDontResize:
			{
				long width = 0L;
				long height3 = 0L;
				long height = 0L;
				long num3 = 0L;
				ReadUInt32(CatchType, 0, AlreadyExists, ConfirmYes, out width);
				ParseGlobal(CatchType, 0, UpdateLock, GenericWrite, out height);
				ReadUInt32(CatchType, AlreadyExists, AlreadyExists, ConfirmYes, out long num5);
				ParseGlobal(CatchType, UpdateLock, UpdateLock, GenericWrite, out long num6);
				ReadUInt32(CatchType, AlreadyExists, ScheduleField, ExactArity, out height3);
				// Adds the absolute start minus its in-cell part, turning a distance from the
				// start cell into one from column 0.
				height3 = checked(height3 + (width - num5));
				ParseGlobal(CatchType, UpdateLock, BaseReader, Parse32, out num3);
				num3 = checked(num3 + (height - num6));
				RawImports = new FlexCel.Core.LeafMember(GotDefault, width, height, height3, num3);
				break;
			}
			}
		}

		/// <summary>
		/// Rebuilds the cells from RawImports after widths or heights have changed. It does nothing
		/// in chart mode, without a sheet, or before any capture.
		/// </summary>
		internal override void EscapedQuote(NewImageDialog CanSeek)
		{
			if (DbghdrSize || CanSeek == null || RawImports == null)
			{
				return;
			}
			switch (GotDefault)
			{
			case FlexCel.Core.TFlxAnchorType.MoveAndDontResize:
			{
				// Stored width and height, each computed as end minus start.
				long num2 = checked(RawImports.ReplicaSetName - RawImports.FauxHomePath);
				long num3 = checked(RawImports.RunningSince - RawImports.SubscriptionId);
				// The start cells stay in place. Their offsets are recomputed only when that
				// column or row has a nonzero size.
				if (CanSeek.TryDeleteTopic(AlreadyExists, true) != 0)
				{
					GetViewType(CanSeek, AlreadyExists, true, RawImports.FauxHomePath, out var AsByteArray2, out var HasFiles2, out long _);
					AlreadyExists = AsByteArray2;
					ConfirmYes = HasFiles2;
				}
				if (CanSeek.PostAsForm(UpdateLock, true) != 0)
				{
					FormCulture(CanSeek, UpdateLock, true, RawImports.SubscriptionId, out var HasFiles, out var LastReading, out long _);
					UpdateLock = HasFiles;
					GenericWrite = LastReading;
				}
				ReadUInt32(CanSeek, AlreadyExists, AlreadyExists, ConfirmYes, out long num7);
				ParseGlobal(CanSeek, UpdateLock, UpdateLock, GenericWrite, out long num8);
				// num7 is the start's in-cell part, so walking num2 + num7 from the start column's
				// left edge lands on the end point.
				GetViewType(CanSeek, AlreadyExists, false, checked(num2 + num7), out var AsByteArray3, out var HasFiles3, out long _);
				ScheduleField = AsByteArray3;
				ExactArity = HasFiles3;
				FormCulture(CanSeek, UpdateLock, false, checked(num3 + num8), out var HasFiles4, out var LastReading2, out long _);
				BaseReader = HasFiles4;
				Parse32 = LastReading2;
				// Re-measures so that RawImports matches the cells just computed.
				ShouldEqual(CanSeek);
				break;
			}
			case FlexCel.Core.TFlxAnchorType.DontMoveAndDontResize:
			{
				// DontMoveAndDontResize searches all four values from column 0 and row 0.
				GetViewType(CanSeek, 0, false, RawImports.FauxHomePath, out var AsByteArray, out var HasFiles, out long num4);
				AlreadyExists = AsByteArray;
				ConfirmYes = HasFiles;
				// The end search resumes from the start column, with num4 (the distance to that
				// column's left edge) taken off the stored end.
				GetViewType(CanSeek, AsByteArray, false, checked(RawImports.ReplicaSetName - num4), out var AsByteArray4, out var HasFiles4, out long _);
				ScheduleField = AsByteArray4;
				ExactArity = HasFiles4;
				FormCulture(CanSeek, 0, false, RawImports.SubscriptionId, out var HasFiles2, out var LastReading, out long num6);
				UpdateLock = HasFiles2;
				GenericWrite = LastReading;
				FormCulture(CanSeek, HasFiles2, false, checked(RawImports.RunningSince - num6), out var HasFiles3, out var LastReading2, out long _);
				BaseReader = HasFiles3;
				Parse32 = LastReading2;
				break;
			}
			}
		}

		/// <summary>
		/// Measures start and end as distances from column LoadedAssembly + 1 and row CanWrite. In
		/// chart mode it returns the raw cell numbers instead. PrintTokenList is the inverse and
		/// uses the same origins.
		/// </summary>
		internal FlexCel.Core.LeafMember WriteEndArray(NewImageDialog Calendarname, int CanWrite, int LoadedAssembly)
		{
			if (DbghdrSize)
			{
				return new FlexCel.Core.LeafMember(GotDefault, AlreadyExists, UpdateLock, ScheduleField, BaseReader);
			}
			ReadUInt32(Calendarname, checked(LoadedAssembly + 1), AlreadyExists, ConfirmYes, out long num);
			ParseGlobal(Calendarname, CanWrite, UpdateLock, GenericWrite, out long num2);
			ReadUInt32(Calendarname, checked(LoadedAssembly + 1), ScheduleField, ExactArity, out long num3);
			ParseGlobal(Calendarname, CanWrite, BaseReader, Parse32, out long num4);
			return new FlexCel.Core.LeafMember(GotDefault, num, num2, num3, num4);
		}

		/// <summary>
		/// Places the anchor from the four distances in AnIEnumerable, measured from column Creates
		/// + 1 and row CurrentQueue. It does nothing in chart mode.
		/// </summary>
		internal void PrintTokenList(FlexCel.Core.LeafMember AnIEnumerable, NewImageDialog Navigate, int CurrentQueue, int Creates)
		{
			if (!DbghdrSize)
			{
				GetViewType(Navigate, checked(Creates + 1), false, AnIEnumerable.FauxHomePath, out var AsByteArray, out var HasFiles, out long _);
				AlreadyExists = AsByteArray;
				ConfirmYes = HasFiles;
				FormCulture(Navigate, CurrentQueue, false, AnIEnumerable.SubscriptionId, out var HasFiles2, out var LastReading, out long _);
				UpdateLock = HasFiles2;
				GenericWrite = LastReading;
				GetViewType(Navigate, checked(Creates + 1), false, AnIEnumerable.ReplicaSetName, out var AsByteArray2, out var HasFiles3, out long _);
				ScheduleField = AsByteArray2;
				ExactArity = HasFiles3;
				FormCulture(Navigate, CurrentQueue, false, AnIEnumerable.RunningSince, out var HasFiles4, out var LastReading2, out long _);
				BaseReader = HasFiles4;
				Parse32 = LastReading2;
			}
		}

		/// <summary>
		/// Builds the anchor with the same field mapping DoBothEdges reads, casting the type
		/// directly from StandardScheme.
		/// </summary>
		internal FlexCel.Core.TClientAnchor CreateCommands()
		{
			return new FlexCel.Core.TClientAnchor(DbghdrSize, (FlexCel.Core.TFlxAnchorType)StandardScheme, UpdateLock, GenericWrite, AlreadyExists, ConfirmYes, BaseReader, Parse32, ScheduleField, ExactArity)
			{
				NumRefires = PrintDupVar
			};
		}

		/// <summary>
		/// Loads every field from the anchor, including the chart flag.
		/// </summary>
		internal void DoBothEdges(FlexCel.Core.TClientAnchor PaddingRight, NewImageDialog UriElements)
		{
			PrintDupVar = PaddingRight.NumRefires;
			StandardScheme = (int)PaddingRight.AnchorType;
			UpdateLock = PaddingRight.Row1;
			GenericWrite = PaddingRight.Dy1;
			BaseReader = PaddingRight.Row2;
			Parse32 = PaddingRight.Dy2;
			AlreadyExists = PaddingRight.Col1;
			ConfirmYes = PaddingRight.Dx1;
			ScheduleField = PaddingRight.Col2;
			ExactArity = PaddingRight.Dx2;
			DbghdrSize = PaddingRight.ChartCoords;
			// When a sheet is given and RequestEvents is true, the method returns before Input1
			// runs, so the end is left unnormalized.
			if (UriElements != null)
			{
				if (RequestEvents())
				{
					return;
				}
				ShouldEqual(UriElements);
			}
			Input1();
		}

		/// <summary>
		/// Shifts the anchor for a change of RemovalLength × RowCount rows and BestCandidate ×
		/// ColCount columns at Packages.
		/// </summary>
		internal override void OpenUndoGroup(FlexCel.Core.TXlsCellRange Packages, int RemovalLength, int BestCandidate, MvxImageCache LabelToken, bool IntProperty)
		{
			// Anchors that end above or left of the range are left alone, as are chart-mode
			// anchors.
			if (DbghdrSize || BaseReader < Packages.Top || ScheduleField < Packages.Left)
			{
				return;
			}
			base.OpenUndoGroup(Packages, RemovalLength, BestCandidate, LabelToken, IntProperty);
			if (LabelToken.LiteralDecimal != LabelToken.NamespaceStack)
			{
				return;
			}
			int num = StandardScheme;
			// IntProperty forces the type-2 path.
			if (IntProperty)
			{
				num = 2;
			}
			switch (num & 3)
			{
			case 0:
				// Type 0 moves each edge on its own, so the anchor can stretch or shrink. A start
				// row moves only when the start column lies within the range's columns.
				if (UpdateLock >= Packages.Top && AlreadyExists >= Packages.Left && AlreadyExists <= Packages.Right)
				{
					int num3 = checked(UpdateLock + RemovalLength * Packages.RowCount);
					UpdateLock = FlexCel.Core.LittleEndian.AddClamped(UpdateLock, checked(num3 - UpdateLock), FlexCel.Core.FlxConsts.Max_Rows, Packages.Top);
					// If the unlimited target lands above the range top, the offset is also reset
					// to 0. Example: start row 8, top 5, RemovalLength -1 and RowCount 6 give 2,
					// so GenericWrite becomes 0.
					if (num3 < Packages.Top)
					{
						GenericWrite = 0;
					}
				}
				if (AlreadyExists >= Packages.Left && AlreadyExists <= Packages.Right)
				{
					int num4 = checked(BaseReader + RemovalLength * Packages.RowCount);
					BaseReader = FlexCel.Core.LittleEndian.AddClamped(BaseReader, checked(num4 - BaseReader), FlexCel.Core.FlxConsts.Max_Rows, Packages.Top);
					if (num4 < Packages.Top)
					{
						Parse32 = 0;
					}
				}
				if (AlreadyExists >= Packages.Left && UpdateLock >= Packages.Top && UpdateLock <= Packages.Bottom)
				{
					int num5 = checked(AlreadyExists + BestCandidate * Packages.ColCount);
					AlreadyExists = FlexCel.Core.LittleEndian.AddClamped(AlreadyExists, checked(num5 - AlreadyExists), FlexCel.Core.FlxConsts.Max_Columns, Packages.Left);
					if (num5 < Packages.Left)
					{
						ConfirmYes = 0;
					}
				}
				if (UpdateLock >= Packages.Top && UpdateLock <= Packages.Bottom)
				{
					int num6 = checked(ScheduleField + BestCandidate * Packages.ColCount);
					ScheduleField = FlexCel.Core.LittleEndian.AddClamped(ScheduleField, checked(num6 - ScheduleField), FlexCel.Core.FlxConsts.Max_Columns, Packages.Left);
					if (num6 < Packages.Left)
					{
						ExactArity = 0;
					}
				}
				break;
			case 1:
			case 2:
			{
				// Types 1 and 2 move the start, then shift the end by exactly the amount the start
				// moved, which keeps the size. The non-short-circuit | lets IntProperty force both
				// moves.
				if ((UpdateLock >= Packages.Top && AlreadyExists >= Packages.Left && AlreadyExists <= Packages.Right) | IntProperty)
				{
					int num9 = UpdateLock;
					UpdateLock = FlexCel.Core.LittleEndian.AddClamped(UpdateLock, checked(RemovalLength * Packages.RowCount), FlexCel.Core.FlxConsts.Max_Rows, Packages.Top);
					BaseReader = FlexCel.Core.LittleEndian.AddClamped(BaseReader, checked(UpdateLock - num9), FlexCel.Core.FlxConsts.Max_Rows, UpdateLock);
				}
				if ((AlreadyExists >= Packages.Left && UpdateLock >= Packages.Top && UpdateLock <= Packages.Bottom) | IntProperty)
				{
					int num10 = AlreadyExists;
					AlreadyExists = FlexCel.Core.LittleEndian.AddClamped(AlreadyExists, checked(BestCandidate * Packages.ColCount), FlexCel.Core.FlxConsts.Max_Columns, Packages.Left);
					ScheduleField = FlexCel.Core.LittleEndian.AddClamped(ScheduleField, checked(AlreadyExists - num10), FlexCel.Core.FlxConsts.Max_Columns, AlreadyExists);
				}
				// These flags capture five conditions: rows changed, the range spans whole rows or
				// columns, the anchor lies fully inside the range, the anchor lies below the range
				// with its end before Max_Rows, and the anchor lies right of the range with its
				// end before Max_Columns.
				bool flag = RemovalLength != 0;
				bool flag2 = (Packages.Left <= 0 && Packages.Right >= FlexCel.Core.FlxConsts.Max_Columns) || (Packages.Top <= 0 && Packages.Bottom >= FlexCel.Core.FlxConsts.Max_Rows);
				bool flag3 = UpdateLock >= Packages.Top && BaseReader <= Packages.Bottom && AlreadyExists >= Packages.Left && ScheduleField <= Packages.Right;
				bool flag4 = UpdateLock > Packages.Bottom && BaseReader < FlexCel.Core.FlxConsts.Max_Rows;
				bool flag5 = AlreadyExists > Packages.Right && ScheduleField < FlexCel.Core.FlxConsts.Max_Columns;
				// EscapedQuote runs only when none of the combinations listed above holds and
				// RequestEvents is false.
				if (!((flag2 && (flag3 || flag5 || flag4)) || (!flag2 && ((flag && flag5) || (!flag && flag4)))) && !RequestEvents())
				{
					EscapedQuote(LabelToken.Padding);
				}
				break;
			}
			// Type 3 always recomputes its cells from the stored absolute positions, unless
			// RequestEvents is true.
			case 3:
				if (!RequestEvents())
				{
					EscapedQuote(LabelToken.Padding);
				}
				break;
			}
		}

		/// <summary>
		/// Moves all four cells by CanBeSet rows and Value4 columns, with 0 as the lower limit.
		/// This applies only to MoveAndResize and MoveAndDontResize anchors outside chart mode.
		/// </summary>
		internal void SetWithBuffer(int CanBeSet, int Value4, MvxImageCache PeopleCustom)
		{
			if (DbghdrSize || PeopleCustom.LiteralDecimal != PeopleCustom.NamespaceStack)
			{
				return;
			}
			switch (GotDefault)
			{
			case FlexCel.Core.TFlxAnchorType.MoveAndResize:
			case FlexCel.Core.TFlxAnchorType.MoveAndDontResize:
				break;
			default:
				return;
			case FlexCel.Core.TFlxAnchorType.DontMoveAndDontResize:
				return;
			}
			UpdateLock = FlexCel.Core.LittleEndian.AddClamped(UpdateLock, CanBeSet, FlexCel.Core.FlxConsts.Max_Rows, 0);
			BaseReader = FlexCel.Core.LittleEndian.AddClamped(BaseReader, CanBeSet, FlexCel.Core.FlxConsts.Max_Rows, 0);
			AlreadyExists = FlexCel.Core.LittleEndian.AddClamped(AlreadyExists, Value4, FlexCel.Core.FlxConsts.Max_Columns, 0);
			ScheduleField = FlexCel.Core.LittleEndian.AddClamped(ScheduleField, Value4, FlexCel.Core.FlxConsts.Max_Columns, 0);
		}

		/// <summary>
		/// Orders anchors. It returns -1 if the other object is not an EdmType and then uses the
		/// base result. After that it compares flags, start row, start column, end row, end column,
		/// Dx1, Dy1, Dx2, Dy2 and the chart flag, and the first nonzero comparison wins.
		/// </summary>
		internal override int CreateViews(HardEncoder MemberCache)
		{
			if (!(MemberCache is EdmType EdmType))
			{
				return -1;
			}
			int num = base.CreateViews(MemberCache);
			if (num != 0)
			{
				return num;
			}
			num = StandardScheme.CompareTo(EdmType.StandardScheme);
			if (num != 0)
			{
				return num;
			}
			num = UpdateLock.CompareTo(EdmType.UpdateLock);
			if (num != 0)
			{
				return num;
			}
			num = AlreadyExists.CompareTo(EdmType.AlreadyExists);
			if (num != 0)
			{
				return num;
			}
			num = BaseReader.CompareTo(EdmType.BaseReader);
			if (num != 0)
			{
				return num;
			}
			num = ScheduleField.CompareTo(EdmType.ScheduleField);
			if (num != 0)
			{
				return num;
			}
			num = ConfirmYes.CompareTo(EdmType.ConfirmYes);
			if (num != 0)
			{
				return num;
			}
			num = GenericWrite.CompareTo(EdmType.GenericWrite);
			if (num != 0)
			{
				return num;
			}
			num = ExactArity.CompareTo(EdmType.ExactArity);
			if (num != 0)
			{
				return num;
			}
			num = Parse32.CompareTo(EdmType.Parse32);
			if (num != 0)
			{
				return num;
			}
			num = DbghdrSize.CompareTo(EdmType.DbghdrSize);
			if (num != 0)
			{
				return num;
			}
			return 0;
		}

		/// <summary>
		/// Reads the record that WaitForTimer writes. CompleteRaw gets each offset, a limit and the
		/// buffer length: 65535 for flags and cells, 1024 for column offsets and 255 for row
		/// offsets.
		/// </summary>
		internal override void SetConsoleMode(byte[] SubProperName)
		{
			int length = SubProperName.Length;
			CompleteRaw(ref StandardScheme, SubProperName, 0, 65535, length);
			CompleteRaw(ref AlreadyExists, SubProperName, 2, 65535, length);
			CompleteRaw(ref ConfirmYes, SubProperName, 4, 1024, length);
			CompleteRaw(ref UpdateLock, SubProperName, 6, 65535, length);
			CompleteRaw(ref GenericWrite, SubProperName, 8, 255, length);
			CompleteRaw(ref ScheduleField, SubProperName, 10, 65535, length);
			CompleteRaw(ref ExactArity, SubProperName, 12, 1024, length);
			CompleteRaw(ref BaseReader, SubProperName, 14, 65535, length);
			CompleteRaw(ref Parse32, SubProperName, 16, 255, length);
			// In chart mode the cells are reinterpreted as signed 16-bit values, so 65535 becomes
			// -1.
			if (DbghdrSize)
			{
				UpdateLock = (short)UpdateLock;
				AlreadyExists = (short)AlreadyExists;
				BaseReader = (short)BaseReader;
				ScheduleField = (short)ScheduleField;
			}
			Input1();
		}

		/// <summary>
		/// If the end row lies above the start, or on the same row with a smaller offset, the end
		/// takes the start row and offset; columns are handled likewise. Example: start row 5
		/// offset 100 and end row 5 offset 50 give end row 5 offset 100.
		/// </summary>
		private void Input1()
		{
			if (BaseReader < UpdateLock || (BaseReader == UpdateLock && Parse32 < GenericWrite))
			{
				BaseReader = UpdateLock;
				Parse32 = GenericWrite;
			}
			if (ScheduleField < AlreadyExists || (ScheduleField == AlreadyExists && ExactArity < ConfirmYes))
			{
				ScheduleField = AlreadyExists;
				ExactArity = ConfirmYes;
			}
		}

		/// <summary>
		/// ReadEmailIndex reports whether the anchor lies inside rows SlidingTimeout..MethodFlags
		/// and columns TagCacheData..PrivateWrite, and is always true in chart mode.
		/// </summary>
		internal override bool AtLeastOne(bool CurrentUser, int SlidingTimeout, int MethodFlags, int TagCacheData, int PrivateWrite, out bool ReadEmailIndex)
		{
			if (DbghdrSize)
			{
				ReadEmailIndex = true;
				return false;
			}
			ReadEmailIndex = UpdateLock >= SlidingTimeout && BaseReader <= MethodFlags && AlreadyExists >= TagCacheData && ScheduleField <= PrivateWrite;
			if (StartNode)
			{
				return false;
			}
			// Returns true only for an anchor that is inside, has StartNode false, and has type
			// bits 0 or 2 (or 3 when CurrentUser is set). Type 1 never qualifies.
			return (((StandardScheme & 3) == 0 || (StandardScheme & 3) == 2 || (CurrentUser && (StandardScheme & 3) == 3)) && ReadEmailIndex) ? true : false;
		}

		/// <summary>
		/// Uses the same containment test, but returns true only outside chart mode, with StartNode
		/// false and the type not DontMoveAndDontResize.
		/// </summary>
		internal override bool GetPersistNull(int IsLastPage, int YieldToken, int Secondaries, int FieldType)
		{
			if (DbghdrSize)
			{
				return false;
			}
			if (StartNode)
			{
				return false;
			}
			return GotDefault != FlexCel.Core.TFlxAnchorType.DontMoveAndDontResize && UpdateLock >= IsLastPage && BaseReader <= YieldToken && AlreadyExists >= Secondaries && ScheduleField <= FieldType;
		}
	}
}
