/*
 * Parses report tags whose arguments are either literals or expressions and, at visit time, turns
 * them into worksheet changes. TwoExtension builds a UrlPolicy from an integer-or-expression first
 * part and a numeric second part, and hands it to the visited CaseLabel. OverloadViewer reads the
 * first argument as the StrShow, StrHide or StrAutofit keyword or as a size. It keeps literal
 * values in fields and compiled expressions in five Responses slots, and re-evaluates those slots
 * on each visit. SeatOrderLine applies the outcome to rows and ConfigA to columns, and every
 * override ends with the base visit, which clears Doers.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using SCG = System.Collections.Generic;
using SD = System.Drawing;

namespace FlexCel.Report
{
	#region Helper classes


	/// <summary>
	/// Holds a parsed tag whose literal values live in TYPEOF and whose first part, when it is not
	/// an int, is compiled into ReadBatchSize and evaluated anew on each visit.
	/// </summary>
	internal class TwoExtension: Migration
	{
		#region Tokens
		internal UrlPolicy TYPEOF;
		private readonly TOneCellValue ReadBatchSize; 
		#endregion

		#region Constructors
		/// <summary>
		/// Passes -1 as Bindings and TValueType.ImgSize as the type that the base visit writes into
		/// Adapter.
		/// </summary>
		private TwoExtension(string IsUnrealized, TOneCellValue NameTable, double Global, double CurrentExtents, bool FileNames, TOneCellValue ApprovedScope): base(IsUnrealized, TValueType.ImgSize, -1)
		{
			TYPEOF = new UrlPolicy(Global, CurrentExtents, FileNames);
			ReadBatchSize = ApprovedScope;
		}
		#endregion

		#region Factory
		/// <summary>
		/// An empty or whitespace-only SpecificName yields two zeros, no expression and true as the
		/// third UrlPolicy argument. Otherwise a first part such as 3 that MainForm.BlobTraffic
		/// accepts as an int becomes EscapesRequested 3. Any other first part is compiled into
		/// DotEvents while EscapesRequested stays 0.
		/// </summary>
		internal static TwoExtension ParseGetAcl(ExcelFile Jobgroup, PdbFile NumberOfErrors, DefaultImpl ExampleText, FlexCelReport MaxLevel, TOneCellValue CursorIds, TRichString Callstack, TRichString SpecificName)
		{
			bool ResetTimeTimedOut = false;
			TOneCellValue  DotEvents = null;
			double EscapesRequested = 0;
			double InstanceName = 0;
			if (SpecificName == null || SpecificName.ToString().Trim().Length == 0)
				ResetTimeTimedOut = true;
			else
			{
				TRichString[] Subargs = new TRichString[2]; 
				// Fills both Subargs slots from Callstack and SpecificName; the code below reads
				// both.
				DenialReason.GetBsonBuilder(Callstack, SpecificName, Subargs);
	
				int FixedSize;
				if (MainForm.BlobTraffic(Subargs[0].ToString(), out FixedSize))
					EscapesRequested = FixedSize;
				else
				{
					int ColSpecifier = -1;
					// ColSpecifier starts at -1 and is passed by ref, so GroupEquals can set it
					// before EnsureSize receives it.
					DotEvents = DenialReason.EnsureSize(DenialReason.GroupEquals(Jobgroup, Subargs[0], ref ColSpecifier), Jobgroup, NumberOfErrors, ColSpecifier, ExampleText, MaxLevel);
				}
				
				// The second part is converted with the invariant culture. A non-numeric value
				// throws here, at parse time, and not later when the
				// report runs.
				InstanceName = Convert.ToDouble(Subargs[1].ToString(), CultureInfo.InvariantCulture);
			}

			return new TwoExtension(Callstack.ToString(), CursorIds, EscapesRequested, InstanceName, ResetTimeTimedOut, DotEvents);
		}
		#endregion

		#region Visitor
		protected override void VisitBinary(int IsApproved, int JobRunTime, int StartsWithAny, int ItemType, CaseLabel ExtraData)
		{
			// The expression is evaluated into a scratch CaseLabel, which keeps the evaluation
			// apart from ExtraData's own fields.
			if (ReadBatchSize != null)
			{
				
				CaseLabel Differences = new CaseLabel();
				ReadBatchSize.CanBeVolatile(IsApproved, JobRunTime, StartsWithAny, ItemType, Differences);
				// Convert.ToInt32 gives 0 for a null result and rounds a double half to even, so
				// 2.5 becomes 2. TagSets and Protection are carried over from the parse-time
				// TYPEOF.
				ExtraData.TextViewList = new UrlPolicy(Convert.ToInt32(Differences.Doers, CultureInfo.CurrentCulture), TYPEOF.TagSets, TYPEOF.Protection);
			}
			else
				ExtraData.TextViewList = TYPEOF;

			// Runs last because the base visit resets Doers and sets Adapter to ImgSize;
			// TextViewList is left as set above.
			base.VisitBinary(IsApproved, JobRunTime, StartsWithAny, ItemType, ExtraData);
		}
		#endregion
	}

	/// <summary>
	/// Mode chosen by WriteCache from the first tag argument: OrderHelper for StrShow, Median for
	/// StrHide, Explicit for StrAutofit, and Layer for anything else, which is then read as a
	/// number or an expression.
	/// </summary>
	internal enum Installer
	{
		Layer,
		OrderHelper,
		Median,
		Explicit
	}

	/// <summary>
	/// Base for the row and column tags. Argument 0 picks the mode or gives a fixed size, and in
	/// autofit mode arguments 1 to 4 give a value divided by 100, an int and two limits. Each
	/// literal is parsed once into a field, and each non-literal is compiled into the Responses
	/// slot with the same index, which takes precedence over the field on every visit.
	/// </summary>
	internal abstract class OverloadViewer: Migration
	{
		#region Tokens
		private readonly double Painting;
		private readonly double RunOnce;
		private readonly int IsEnumerated;
		private readonly double MinRevision;
		private readonly double ScrollOwner;
		private readonly Installer DecodeOnceOnly;
		/// <summary>
		/// Filled on the first autofit visit and reused afterwards, so later visits use the merged
		/// range found at that first cell.
		/// </summary>
		protected TXlsCellRange PtReserved = null;
		/// <summary>
		/// Five slots matching argument indexes 0 to 4; a null slot means the literal field
		/// applies.
		/// </summary>
		private readonly TOneCellValue [] Responses = new TOneCellValue[5];
		#endregion

		#region Constructors
		internal OverloadViewer(string IsEventBus, TOneCellValue ValueProvider, TValueType Counter6, TRichString[] IsAllDay, ExcelFile NumberScanned, PdbFile EnableSsl, DefaultImpl RawBytes, FlexCelReport	CopyMerged): base(IsEventBus, Counter6, - 1)
		{
			// IsAllDay needs at least five entries, because the autofit branch reads indexes 1 to
			// 4 and the fallback loop reads all five.
			string AnchorCol = DtoChildObject.DetachDragDrop(IsAllDay[0]).Trim();
			DecodeOnceOnly = WriteCache(AnchorCol);
			// StrShow and StrHide need no further parsing, so those modes leave every numeric
			// field at 0.
			switch(DecodeOnceOnly)
			{
				case Installer.Explicit:
					string BoundsCol = DtoChildObject.DetachDragDrop(IsAllDay[1]).Trim();
					if (BoundsCol != null && BoundsCol.Length > 0)
					{
						double ColBounds;
						// A literal such as 80 is stored as 0.8. Text ResolveTypeRef rejects is
						// compiled into Responses[1], and RunOnce stays 0.
						if (MainForm.ResolveTypeRef(BoundsCol, CultureInfo.InvariantCulture, out ColBounds))
							RunOnce = ColBounds/100;
						else
						{
							RunOnce = 0;
							int ColSpecifier = -1;
							Responses[1] = DenialReason.EnsureSize(DenialReason.GroupEquals(NumberScanned, new TRichString(BoundsCol), ref ColSpecifier), NumberScanned, EnableSsl, ColSpecifier, RawBytes, CopyMerged);
						}
					}
					else 
						RunOnce = 0;
					string RowSpacing = DtoChildObject.DetachDragDrop(IsAllDay[2]).Trim();
					if (RowSpacing != null && RowSpacing.Length > 0)
					{
						double RowAnchors;
						if (MainForm.ResolveTypeRef(RowSpacing, CultureInfo.InvariantCulture, out RowAnchors))
							IsEnumerated = Convert.ToInt32(RowAnchors);
						else
						{
							int ExtraOffsetAlign2 = -1;
							IsEnumerated = 0;
							Responses[2] = DenialReason.EnsureSize(DenialReason.GroupEquals(NumberScanned, new TRichString(RowSpacing), ref ExtraOffsetAlign2), NumberScanned, EnableSsl, ExtraOffsetAlign2, RawBytes, CopyMerged);
						}
					}
					else 
						IsEnumerated = 0;
					// Arguments 3 and 4 go through SetDescription, which also accepts the
					// StrDontShrink and StrDontGrow keywords.
					SetDescription(IsAllDay, out MinRevision, out ScrollOwner, Responses, NumberScanned, EnableSsl, RawBytes, CopyMerged);
					break;

				case Installer.Layer:
					double Value;
					// A literal number is the fixed size. Otherwise the first argument is treated
					// as an expression, and ScaleRectangle maps its run-time result to a mode.
					if (MainForm.ResolveTypeRef(AnchorCol, CultureInfo.InvariantCulture, out Value))
						Painting = Value;
					else
					{
						if (IsAllDay[0] == null)
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, "", ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
						// Every non-null argument is compiled here, not only argument 0. The
						// expression may yield StrAutofit at run time, and the autofit path then
						// reads Responses 1 to 4, since their literal fields stay 0 in this case.
						for (int Sref = 0; Sref < Responses.Length; Sref++)
						{
							int RootOffset = -1;
							if (IsAllDay[Sref] != null)
								Responses[Sref] = DenialReason.EnsureSize(DenialReason.GroupEquals(NumberScanned, IsAllDay[Sref].ToString().Trim(), ref RootOffset), NumberScanned, EnableSsl, RootOffset, RawBytes, CopyMerged);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Starts both limits at 0 and handles arguments 3 and 4 in turn. Text that VisitNew
		/// accepts is written through GetSessions, and anything else is compiled into ModeKind[3]
		/// or ModeKind[4] and leaves that limit untouched.
		/// </summary>
		private static void SetDescription(TRichString[] CastType, out double AccessorFirst, out double NewReference, TOneCellValue[] ModeKind, ExcelFile HasMarshalInfo, PdbFile EnumValue, DefaultImpl ChildProperty, FlexCelReport HasChildNodes)
		{
			AccessorFirst = 0;
			NewReference = 0;
			for (int ModIndex = 0; ModIndex < 2; ModIndex++)
			{
				double LevelOffset;
				DateFormat SpaceCharacter;
				if (!VisitNew(DtoChildObject.DetachDragDrop(CastType[3 + ModIndex]).Trim(), out LevelOffset, out SpaceCharacter))
				{
					int SpacePadding = -1;
					ModeKind[ModIndex + 3] = DenialReason.EnsureSize(DenialReason.GroupEquals(HasMarshalInfo, CastType[3 + ModIndex], ref SpacePadding), HasMarshalInfo, EnumValue, SpacePadding, ChildProperty, HasChildNodes);
				}
				else	
					GetSessions(ref AccessorFirst, ref NewReference, ModIndex, LevelOffset, SpaceCharacter);
			}
		}

		/// <summary>
		/// Returns true for null or empty text (value 0, mode LastdayOffset), for the two keywords
		/// compared without case, and for text ResolveTypeRef reads as a number. Any other text
		/// returns false.
		/// </summary>
		private static bool VisitNew(string CreatingStream, out double NewItems, out DateFormat IsLoaded)
		{
			NewItems = 0;
			IsLoaded = DateFormat.LastdayOffset;

			if (string.Equals(CreatingStream, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase)) 
				IsLoaded = DateFormat.NameTerminator;
			else if (string.Equals(CreatingStream, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase)) 
				IsLoaded = DateFormat.LicenseFile;
			else if (CreatingStream != null && CreatingStream.Length > 0)
			{
				double Themes;
				if (MainForm.ResolveTypeRef(CreatingStream, CultureInfo.InvariantCulture, out Themes))
					NewItems = Themes;
				else
					return false;
			}
			return true;
		}

		/// <summary>
		/// Comparison ignores case; any text that is not one of the three keywords, including null
		/// or empty, gives Layer.
		/// </summary>
		private static Installer WriteCache(string DataDirectory)
		{
			if (string.Equals(DataDirectory, ReportTag.StrShow, StringComparison.OrdinalIgnoreCase)) 
				return Installer.OrderHelper;
			if (string.Equals(DataDirectory, ReportTag.StrHide, StringComparison.OrdinalIgnoreCase)) 
				return Installer.Median;
			if (string.Equals(DataDirectory, ReportTag.StrAutofit, StringComparison.OrdinalIgnoreCase)) 
				return Installer.Explicit;
			return Installer.Layer;
		}
		#endregion

		#region Visitor
		/// <summary>
		/// With an expression in slot 0, the mode comes from its current result. A result that is
		/// no keyword gives Layer, and AppendToLog then evaluates the same expression again for the
		/// size.
		/// </summary>
		protected Installer ScaleRectangle(int LastExtentSize, int RotateCCW, int EndExpression, int SimpleValue)
		{
			if (Responses[0] != null)
			{
				CaseLabel PrintObsolete = new CaseLabel();
				Responses[0].CanBeVolatile(LastExtentSize, RotateCCW, EndExpression, SimpleValue, PrintObsolete);
				return WriteCache(DtoChildObject.DetachDragDrop(PrintObsolete.Doers));
			}
			return DecodeOnceOnly;
		}
		/// <summary>
		/// Starts from the parse-time limits and overrides each one that has an expression. A null
		/// result sets that limit to 0, and other results must pass VisitNew and are then applied
		/// as in SetDescription.
		/// </summary>
		protected void ReadXml(int IndexHint, int RememberMe, int Contexts, int ErrorReporting, out double ListItemText, out double Sprites)
		{
			ListItemText = MinRevision;
			Sprites = ScrollOwner;

			for (int TagItems = 0; TagItems < 2; TagItems++)
			{
				if (Responses[TagItems + 3] != null)
				{
					CaseLabel MethodKind = new CaseLabel();
					Responses[TagItems + 3].CanBeVolatile(IndexHint, RememberMe, Contexts, ErrorReporting, MethodKind);
					if (MethodKind.Doers == null)
						GetIdAsync(0, TagItems, ref ListItemText, ref Sprites);
					else
					{
						double DefaultObject;
						DateFormat InstanceModel;
						if (!VisitNew(MethodKind.Doers.ToString().Trim(), out DefaultObject, out InstanceModel))
							FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters4, MethodKind.Doers, ReportTag.StrDontShrink, ReportTag.StrDontGrow);
						GetSessions(ref ListItemText, ref Sprites, TagItems, DefaultObject, InstanceModel);
					}
				}
			}
		}
		/// <summary>
		/// The keywords ignore ToolBar: StrDontShrink always sets the first output to -1 and
		/// StrDontGrow the second, so either keyword has the same effect in argument 3 or 4. A
		/// number of 0 leaves the output unchanged.
		/// </summary>
		private static void GetSessions(ref double Tagline, ref double AddressLine, int ToolBar, double ClrType, DateFormat ProactiveState)
		{
			switch (ProactiveState)
			{
				case DateFormat.NameTerminator:
					Tagline = -1;
					break;
				case DateFormat.LicenseFile:
					AddressLine = -1;
					break;
				default:
					if (ClrType != 0)
						GetIdAsync(ClrType, ToolBar, ref Tagline, ref AddressLine);
					break;
			}
		}
		/// <summary>
		/// Index 0 writes the first output and 1 the second; any other index is reported as
		/// ErrInternal.
		/// </summary>
		private static void GetIdAsync(double ShowVersion, int DeclaredKeys, ref double MyName, ref double Navigate)
		{
			switch (DeclaredKeys)
			{
				case 0:
					MyName = ShowVersion;
					break;
				case 1:
					Navigate = ShowVersion;
					break;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return;
			}
		}
		/// <summary>
		/// A null result gives 0 and a numeric result is returned as is. Non-numeric text is
		/// reported with the three mode keywords in the message.
		/// </summary>
		protected double AppendToLog(int Value, int IsSane, int VisualLength, int LocalInfo)
		{
			if (Responses[0] != null)
			{
				CaseLabel PrintObsolete = new CaseLabel();
				Responses[0].CanBeVolatile(Value, IsSane, VisualLength, LocalInfo, PrintObsolete);
				if (PrintObsolete.Doers == null) return 0;
				double Value1;
				if (MainForm.ResolveTypeRef(PrintObsolete.Doers.ToString(), CultureInfo.InvariantCulture, out Value1))
					return Value1;
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters, PrintObsolete.Doers.ToString(), ReportTag.StrShow, ReportTag.StrHide, ReportTag.StrAutofit);
			}
			return Painting;
		}
		/// <summary>
		/// Same pattern for slot 1, dividing by 100 like the constructor, so a result of 75 gives
		/// 0.75; null or blank text gives 0.
		/// </summary>
		protected double SaveTaskAsync(int TypeParameters, int MessageOrdinal, int NestingLevel, int FooValueBar)
		{
			if (Responses[1] != null)
			{

				CaseLabel ComFlags = new CaseLabel();
				Responses[1].CanBeVolatile(TypeParameters, MessageOrdinal, NestingLevel, FooValueBar, ComFlags);
				if (ComFlags.Doers == null) return 0;
				string FactoryArg = ComFlags.Doers.ToString().Trim();
				if (FactoryArg != null && FactoryArg.Length > 0)
				{
					double Prod;
					if (MainForm.ResolveTypeRef(FactoryArg, CultureInfo.InvariantCulture, out Prod))
						return Prod/100;
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters2, FactoryArg);
				}
				else
					return 0;
			}
			return RunOnce;
		}
		/// <summary>
		/// Same pattern for slot 2, with Convert.ToInt32 rounding the number half to even.
		/// </summary>
		protected int ScanGetter(int DECREASING, int IsEmail, int LoggerOrdinal, int UseV1MD5)
		{
			if (Responses[2] != null)
			{

				CaseLabel TagType = new CaseLabel();
				Responses[2].CanBeVolatile(DECREASING, IsEmail, LoggerOrdinal, UseV1MD5, TagType);
				if (TagType.Doers == null) return 0;
				string InstData = TagType.Doers.ToString().Trim();
				if (InstData != null && InstData.Length > 0)
				{
					double DiskReport;
					if (MainForm.ResolveTypeRef(InstData, CultureInfo.InvariantCulture, out DiskReport))
						return Convert.ToInt32(DiskReport);
					else
						FlxMessages.ThrowException(FlxErr.ErrInvalidRowColParameters3, InstData);
				}
				else
					return 0;
			}
			return IsEnumerated;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Each non-null compiled expression in Responses is disposed only on the disposing path,
		/// after the base dispose.
		/// </summary>
		protected override void Dispose(bool TodayLower)
		{
			base.Dispose(TodayLower);
			if (TodayLower)
				foreach (TOneCellValue PageMargin in Responses)
					PageMargin?.Dispose();
		}

		#endregion
	}

	internal class SeatOrderLine: OverloadViewer
	{
		internal SeatOrderLine(string ProcessName, TOneCellValue SpaRoom4, TRichString[] OutStream, ExcelFile OuterSelector, PdbFile UsingStatement, DefaultImpl TimeSeconds, FlexCelReport AmountChanged): base(ProcessName, SpaRoom4, TValueType.RowHeight, OutStream, OuterSelector, UsingStatement, TimeSeconds, AmountChanged)
		{
		}

		/// <summary>
		/// Changes the sheet only when CorFunction is present. The row used is IsOperator + 1 +
		/// IsCancel, so IsOperator 4 with IsCancel 2 gives row 7.
		/// </summary>
		protected override void VisitBinary(int IsOperator, int WriteLog, int IsCancel, int PropertyFunc, CaseLabel LetKeyword)
		{
			if (LetKeyword.CorFunction != null)
			{
				switch(ScaleRectangle(IsOperator, WriteLog, IsCancel, PropertyFunc))
				{
					case Installer.OrderHelper:
						LetKeyword.CorFunction.SetRowHidden(IsOperator+1+IsCancel, false);
						break;
					case Installer.Median:
						LetKeyword.CorFunction.SetRowHidden(IsOperator+1+IsCancel, true);
						break;
					case Installer.Explicit:
						if (PtReserved == null)
							PtReserved = LetKeyword.CorFunction.CellMergedBounds(IsOperator + 1, WriteLog + 1);
						// A merged range spanning more than one row is passed on as the last
						// MarkRowForAutofit argument.
						bool TheBase = PtReserved.RowCount > 1;
						double SpecRequired, ScriptTimeout;
						ReadXml(IsOperator, WriteLog, IsCancel, PropertyFunc, out SpecRequired, out ScriptTimeout);
						// The limits are scaled by 20 and rounded, so 15 becomes 300; the
						// SaveTaskAsync and ScanGetter values are passed unscaled.
						LetKeyword.CorFunction.MarkRowForAutofit(IsOperator+1+IsCancel, true, SaveTaskAsync(IsOperator, WriteLog, IsCancel, PropertyFunc), ScanGetter(IsOperator, WriteLog, IsCancel, PropertyFunc), (int)Math.Round(SpecRequired * 20), (int)Math.Round(ScriptTimeout * 20), TheBase);
						// Only a Timestamp still at 0 is set, so the value from the first autofit
						// mark is kept.
						if (LetKeyword.Oauth2ScopeBox != null && LetKeyword.Oauth2ScopeBox.Timestamp == 0)
							LetKeyword.Oauth2ScopeBox.Timestamp = AMB_ModeConsts.LoggingName;
						break;
					default:
						// Layer mode: the size from AppendToLog is scaled by 20 and rounded, so
						// 12.5 becomes 250.
						LetKeyword.CorFunction.SetRowHeight(IsOperator+1+IsCancel, (int)Math.Round(AppendToLog(IsOperator, WriteLog, IsCancel, PropertyFunc)*20));
						break;
				}
			}
			base.VisitBinary (IsOperator, WriteLog, IsCancel, PropertyFunc, LetKeyword);
		}
	}

	/// <summary>
	/// Column counterpart of SeatOrderLine. It indexes by PublicKeyToken + 1 + SignReturnTo, checks
	/// ColCount on the merged range and scales limits and widths by 256 instead of 20.
	/// </summary>
	internal class ConfigA: OverloadViewer
	{
		internal ConfigA(string DataUri, TOneCellValue Counter3, TRichString[] HasArglist, ExcelFile IsSecure, PdbFile XrdsUrl, DefaultImpl Viewport, FlexCelReport SpaceId):base(DataUri, Counter3, TValueType.ColumnWidth, HasArglist, IsSecure, XrdsUrl, Viewport, SpaceId)
		{
		}

		protected override void VisitBinary(int QBitCount, int PublicKeyToken, int XrdsAutoAnswer, int SignReturnTo, CaseLabel NumberReturned)
		{
			if (NumberReturned.CorFunction != null)
			{
				switch(ScaleRectangle(QBitCount, PublicKeyToken, XrdsAutoAnswer, SignReturnTo))
				{
					case Installer.OrderHelper:
						NumberReturned.CorFunction.SetColHidden(PublicKeyToken+1+SignReturnTo, false);
						break;
					case Installer.Median:
						NumberReturned.CorFunction.SetColHidden(PublicKeyToken+1+SignReturnTo, true);
						break;
					case Installer.Explicit:
						if (PtReserved == null)
							PtReserved = NumberReturned.CorFunction.CellMergedBounds(QBitCount + 1, PublicKeyToken + 1);
						bool IsDetail = PtReserved.ColCount > 1;
						double VariantType, VariantDir;
						ReadXml(QBitCount, PublicKeyToken, XrdsAutoAnswer, SignReturnTo, out VariantType, out VariantDir);
						// A limit of 10 becomes 2560.
						NumberReturned.CorFunction.MarkColForAutofit(PublicKeyToken+1+SignReturnTo, true, SaveTaskAsync(QBitCount, PublicKeyToken, XrdsAutoAnswer, SignReturnTo), ScanGetter(QBitCount, PublicKeyToken, XrdsAutoAnswer, SignReturnTo), (int)Math.Round(VariantType*256), (int)Math.Round(VariantDir*256), IsDetail);
					    if (NumberReturned.Oauth2ScopeBox != null  && NumberReturned.Oauth2ScopeBox.Timestamp == 0)
						    NumberReturned.Oauth2ScopeBox.Timestamp = AMB_ModeConsts.LoggingName;
						break;
					default:
						// A width of 8.43 gives round(2158.08) = 2158.
						NumberReturned.CorFunction.SetColWidth(PublicKeyToken+1+SignReturnTo, (int)Math.Round(AppendToLog(QBitCount, PublicKeyToken, XrdsAutoAnswer, SignReturnTo)*256));
						break;
				}
			}

			// Runs after the sheet changes; it resets Doers and sets Adapter to ColumnWidth.
			base.VisitBinary (QBitCount, PublicKeyToken, XrdsAutoAnswer, SignReturnTo, NumberReturned);
		}
	}
	#endregion
}
