/*
 * Tag evaluators derived from ReadIndexStats, each overriding ReadXmlString to write its result
 * into the UpdateHelper it is given, mainly FdReservedMask. RealInput builds a cell address either
 * from two numeric offsets added to the current position or from a named range with two optional
 * true/false flags. If any argument contains ReportTag.StrOpen, RealInput keeps the arguments as
 * TOneCellValue expressions and evaluates them on every call instead of parsing them once in the
 * constructor. BusyManager decides once, at construction, whether a name or table-and-field is
 * known to the report and returns that fixed bool. OAuthReporting tests an evaluated expression
 * against a BooleanPattern, while MyEnumerator and RuleBuilder set one helper field and defer to
 * the base evaluation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class RealInput: ReadIndexStats
	{
		/// <summary>
		/// Row and column offsets from the two-argument numeric form, floored; both stay 0 in the
		/// other forms.
		/// </summary>
		private readonly int Indentation;
		private readonly int GROUPS;

		/// <summary>
		/// Indexed by sheet index and sized SheetCount+1; slot 0 is the fallback used when the
		/// active sheet has no entry. Null in the numeric and expression forms.
		/// </summary>
		private readonly TCellAddress[] VarArg;
		private readonly string CurSize;
		/// <summary>
		/// Set only by the three-argument form; when true, the caller's row offset is not added and
		/// the row is marked absolute.
		/// </summary>
		private readonly bool Buffers;
		/// <summary>
		/// Column counterpart of Buffers.
		/// </summary>
		private readonly bool SentTotal;

		/// <summary>
		/// Non-null only when an argument contained the opening tag marker; the fields above then
		/// keep their defaults and are not used.
		/// </summary>
		private readonly TOneCellValue[] StateActive;

		internal RealInput(ExcelFile HeadRevision, SetterBinder TheBool1, PullOperation UpdatedTime, FlexCelReport MyChild, TOneCellValue OutputMode, string ReadRole, List<TRichString> UserUrl)
			: base(ReadRole, TValueType.Ref, -1)
		{
			// One argument is a named range, two are numeric offsets, and three are a named range
			// plus two true/false flags.
			if (UserUrl.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, ReadRole);
			if (UserUrl.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, ReadRole);

			Indentation = 0;
			GROUPS = 0;
			VarArg = null;
			CurSize = String.Empty;

			// The early return skips all parsing below, so ReadXmlString must take the StateActive
			// branch for this instance.
			if (InitAttributes(UserUrl))
			{
				StateActive = AddGlobalValue(HeadRevision, TheBool1, UpdatedTime, MyChild, UserUrl);
				return;
			}

			if (UserUrl.Count == 1 || UserUrl.Count == 3)
			{
				CurSize = FlexCel.Core.Logger.MakeResult(UserUrl[0]);

				VarArg = new TCellAddress[HeadRevision.SheetCount+1];
				bool found = false;
				// Named ranges are 1-based here. Each case-insensitive match is stored under its
				// NameSheetIndex, so a workbook and a sheet-local definition of one name coexist,
				// and a later match in the same slot overwrites the earlier one.
				for (int i = 1; i <= HeadRevision.NamedRangeCount; i++)
				{
					var nr = HeadRevision.GetNamedRange(i);
					if (String.Equals(CurSize, nr.Name, StringComparison.OrdinalIgnoreCase))
					{
						VarArg[nr.NameSheetIndex] = new TCellAddress(HeadRevision.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
						found = true;
					}
				}
				// Throws if no named range matched.
				if (!found) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, CurSize);

				if (UserUrl.Count == 3)
				{
					string Str = FlexCel.Core.Logger.MakeResult(UserUrl[1]);
					// Each flag text must read as TRUE or FALSE; see GetPrevNode.
					Buffers = GetPrevNode(Str);

					string Str2 = FlexCel.Core.Logger.MakeResult(UserUrl[2]);
					SentTotal = GetPrevNode(Str2);
				}
			}

			if (UserUrl.Count == 2)
			{
				double d = 0;
				// Trimmed and parsed with the invariant culture, then floored, so "2.7" gives 2
				// and "-0.5" gives -1.
				if (!FlexCel.Core.Address.AsNumberValue(FlexCel.Core.Logger.MakeResult(UserUrl[0]).Trim(), CultureInfo.InvariantCulture, out d)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.Logger.MakeResult(UserUrl[0]));
				Indentation = (int)Math.Floor(d);

				double d2 = 0;
				if (!FlexCel.Core.Address.AsNumberValue(FlexCel.Core.Logger.MakeResult(UserUrl[1]).Trim(), CultureInfo.InvariantCulture, out d2)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.Logger.MakeResult(UserUrl[1]));
				GROUPS = (int)Math.Floor(d2);
			}
		}

		/// <summary>
		/// Compiles each argument, in order, into one TOneCellValue; resultLength restarts at -1
		/// for each argument and is passed from LengthIs60 on to GetInterceptor.
		/// </summary>
		private static TOneCellValue[] AddGlobalValue(ExcelFile ret, SetterBinder viewData, PullOperation controllerContext, FlexCelReport reportData, List<TRichString> args)
		{
			TOneCellValue[] vArg = new TOneCellValue[args.Count];
			for (int i = 0; i < args.Count; i++)
			{
				int resultLength = -1;
				vArg[i] = RecType.GetInterceptor(RecType.LengthIs60(ret, args[i], ref resultLength), ret, viewData, resultLength, controllerContext, reportData);
			}
			return vArg;
		}

		/// <summary>
		/// True as soon as any argument's text contains the opening tag marker; one such argument
		/// makes every argument an expression.
		/// </summary>
		private static bool InitAttributes(List<TRichString> args)
		{
			for (int i = 0; i < args.Count; i++)
			{
				if (args[i].Value.Contains(ReportTag.StrOpen)) return true;
			}
			return false;
		}

		protected override void FormatSpeed(int Hidden, int RowsAllocated, int SizeSecond, int Aspectb6864eb, UpdateHelper Nsteam)
		{
			ReadXmlString(Hidden, RowsAllocated, SizeSecond, Aspectb6864eb, Nsteam);
		}

		protected override void ReadXmlString(int MyCpy, int MyStat, int UserData, int ConfigHome, UpdateHelper Constraints)
		{
			// Set before branching, so the expression path also reports LockSlim.
			Constraints.NodeFactory = LockSlim;

			if (StateActive != null) { AutoReloadTest(MyCpy, MyStat, UserData, ConfigHome, Constraints);
	  return;
	 }
			TCellAddress ret;
			if (VarArg == null)
			{
				// Checked arithmetic throws on overflow instead of wrapping. Example: MyCpy 10,
				// UserData 2 and Indentation 3 give row 10+2+3+1 = 16.
				ret = new TCellAddress(checked(MyCpy + UserData + Indentation + 1), checked(MyStat + ConfigHome + GROUPS + 1));
			}
			else
			{
				// Active-sheet entry first, then the slot 0 entry; throws if neither exists.
				TCellAddress realCell = VarArg[Constraints.FileBlobType.ActiveSheet];
				if (realCell == null) realCell = VarArg[0];
				if (realCell == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, CurSize);

				string tmpSheet = String.Empty;
				// The sheet name is left empty when the range is on the current sheet
				// (case-insensitive), so only a different sheet is named in the address.
				if (!string.Equals(realCell.Sheet, Constraints.FileBlobType.SheetName, StringComparison.OrdinalIgnoreCase))
				{
					tmpSheet = realCell.Sheet;
				}

				// Example: range row 5 and UserData 3 give row 8 when Buffers is false, and row 5,
				// marked absolute, when it is true.
				int nLeft = (Buffers ? 0 : UserData);
				int nTop = (SentTotal ? 0 : ConfigHome);

				ret = new TCellAddress(tmpSheet, nLeft + realCell.Row, nTop + realCell.Col, Buffers, SentTotal);
			}
			Constraints.FdReservedMask = ret;
		}

		/// <summary>
		/// One or three expressions mean the named-range form; otherwise the two expressions are
		/// the numeric offsets.
		/// </summary>
		private void AutoReloadTest(int IsNotId, int ExceptionType, int IsEmptyElement, int IsConstructor, UpdateHelper OldReference)
		{
			if (StateActive.Length == 1 || StateActive.Length == 3)
			{
				RunRedo(StateActive, IsNotId, ExceptionType, IsEmptyElement, IsConstructor, OldReference);
				return;
			}

			IsElseIf(IsNotId, ExceptionType, IsEmptyElement, IsConstructor, OldReference);

		}

		private void IsElseIf(int IsInValidState, int RoutePattern, int Append2, int OpenFailed, UpdateHelper IsUnmanaged)
		{
			// Each offset is evaluated separately and floored before the same +1 arithmetic as the
			// constant numeric form.
			int newLeft = GetCellBox(StateActive[0], IsInValidState, RoutePattern, Append2, OpenFailed, IsUnmanaged);
			int newTop = GetCellBox(StateActive[1], IsInValidState, RoutePattern, Append2, OpenFailed, IsUnmanaged);

			IsUnmanaged.FdReservedMask = new TCellAddress(IsInValidState + Append2 + newLeft + 1, RoutePattern + OpenFailed + newTop + 1);
		}

		/// <summary>
		/// Evaluates into a scratch helper sharing WriterSource, so the caller's result is not
		/// overwritten. A numeric value is used as is; otherwise the trimmed text is parsed with
		/// the invariant culture, and failure throws. The value is floored.
		/// </summary>
		private static int GetCellBox(TOneCellValue ExpressionString, int HEIGHT, int SpaceAvailable, int FileSize2, int dataEvent, UpdateHelper callback)
		{
			double d;
			var cb2 = new UpdateHelper(callback.WriterSource);
			ExpressionString.AndTest(HEIGHT, SpaceAvailable, FileSize2, dataEvent, cb2);
			if (FlxUtils.IsValType(cb2.FdReservedMask, out d))
			{
			}
			else if (!FlexCel.Core.Address.AsNumberValue(FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask).Trim(), CultureInfo.InvariantCulture, out d))
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, FlexCel.Core.Logger.MakeResult(FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask).Trim()));
			}

			return (int)Math.Floor(d);
		}

		[SuppressMessage("Microsoft.Security", "CA2102:CatchNonClsCompliantExceptionsInGeneralHandlers")]
		private static void RunRedo(TOneCellValue[] ArgumentRange, int WidthSet, int HeightSet, int XOffsetSet, int YOffsetSet, UpdateHelper CurrentItem)
		{
			var cb2 = new UpdateHelper(CurrentItem.WriterSource);
			ArgumentRange[0].AndTest(WidthSet, HeightSet, XOffsetSet, YOffsetSet, cb2); //we just need the value to know the name.

			// The name is looked up scoped to the active sheet first, then with sheet 0; if both
			// fail, ErrCantFindNamedRange is thrown.
			TXlsNamedRange nr = CurrentItem.FileBlobType.GetNamedRange(FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask), -1, CurrentItem.FileBlobType.ActiveSheet);
			if (nr == null) nr = CurrentItem.FileBlobType.GetNamedRange(FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask), -1, 0);
			if (nr == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask));

			bool buffers = false;
			bool sentinel = false;
			// With one argument both flags stay false, so both offsets are added and the address
			// stays relative.
			if (ArgumentRange.Length == 3)
			{
				buffers = ResetPassword(ArgumentRange[1], WidthSet, HeightSet, XOffsetSet, YOffsetSet, CurrentItem);

				sentinel = ResetPassword(ArgumentRange[2], WidthSet, HeightSet, XOffsetSet, YOffsetSet, CurrentItem);
			}

			// Top becomes the row and Left the column, matching the constructor's constant path.
			TCellAddress ret = new TCellAddress(CurrentItem.FileBlobType.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);

			string tmpSheet = String.Empty;
			if (!string.Equals(ret.Sheet, CurrentItem.FileBlobType.SheetName, StringComparison.OrdinalIgnoreCase))
			{
				tmpSheet = ret.Sheet;
			}

			int nLeft = (buffers ? 0 : XOffsetSet);
			int nTop = (sentinel ? 0 : YOffsetSet);

			CurrentItem.FdReservedMask = new TCellAddress(tmpSheet, nLeft + ret.Row, nTop + ret.Col, buffers, sentinel);
		}

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private static bool ResetPassword(TOneCellValue viewData, int countRule, int Limit, int viewCounts, int ViewData, UpdateHelper cb)
		{
			var cb2 = new UpdateHelper(cb.WriterSource);
			viewData.AndTest(countRule, Limit, viewCounts, ViewData, cb2);

			return GetPrevNode(FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask));
		}

		/// <summary>
		/// Compares the trimmed text, case-insensitively, with the formula tokens for TRUE and
		/// FALSE; any other text throws ErrInvalidRefTag3, listing both tokens.
		/// </summary>
		private static bool GetPrevNode(string Str)
		{
			if (string.Equals(Str.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return true;
			if (!string.Equals(Str.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, Str, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
			return false;
		}

		/// <summary>
		/// Compiled argument expressions are disposed only when disposing; the base cleanup runs in
		/// finally even if one Dispose throws.
		/// </summary>
		protected override void Dispose(bool toDispose)
		{
			try
			{
				if (toDispose)
				{
					if (StateActive != null)
					{
						for (int i = 0; i < StateActive.Length; i++)
						{
							if (StateActive[i] != null) StateActive[i].Dispose();
						}
					}
				}
			}
			finally
			{
				base.Dispose(toDispose);
			}
		}
	}

	internal class MyEnumerator: ReadIndexStats
	{
		private readonly DataApi AssemblyLists;

		internal MyEnumerator(string CanTimeout, TOneCellValue CreateDirs, bool LocalIndex)
			: base(CanTimeout, TValueType.Html, -1)
		{
			if (LocalIndex)
			{
				AssemblyLists = DataApi.QueryOridinal;
			}
			else
			{
				AssemblyLists = DataApi.SymReader;
			}
		}

		/// <summary>
		/// QueryOridinal when constructed with LocalIndex true, otherwise SymReader; it is set
		/// before the base evaluation runs.
		/// </summary>
		protected override void ReadXmlString(int IsFirstApply, int IsIndexed, int IsOptional, int Interfaceaa, UpdateHelper ResourceBuilder)
		{
			ResourceBuilder.PointerRole = AssemblyLists;
			base.ReadXmlString(IsFirstApply, IsIndexed, IsOptional, Interfaceaa, ResourceBuilder);
		}
	}

	internal class BusyManager: ReadIndexStats
	{
		/// <summary>
		/// Computed once in the constructor; ReadXmlString only returns it.
		/// </summary>
		private readonly bool GraphBaseUrl;

		internal BusyManager(TOneCellValue IsDisconnect, TRichString Archived, TRichString HasCurrentImpl, SetterBinder FileStatus, FlexCelReport IsTrivial, PullOperation AlwaysInclude)
			: base(Archived.ToString(), TValueType.Defined, -1)
		{
			List<TRichString> vArg = new List<TRichString>();

			string tagName=Archived.ToString();

			// Fills vArg from the tag text. One or two arguments are allowed, and an optional
			// second one must match the local or global keyword, case-insensitively; scope
			// defaults to global.
			RecType.AddPutRoute(Archived, HasCurrentImpl, vArg);

			if (vArg.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tagName);
			if (vArg.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tagName);

			bool global = true;

			if (vArg.Count >= 2)
			{
				string scope = FlexCel.Core.Logger.MakeResult(vArg[1]);
				if (string.Equals(scope, ReportTag.StrDefinedGlobal, StringComparison.OrdinalIgnoreCase))
				{
					global = true;
				}
				else if (string.Equals(scope, ReportTag.StrDefinedLocal, StringComparison.OrdinalIgnoreCase))
				{
					global = false;
				}
				else
					FlxMessages.ThrowException(FlxErr.ErrInvalidDefinedGlobal, scope, ReportTag.StrDefinedLocal, ReportTag.StrDefinedGlobal);
			}
			GraphBaseUrl = ToScalarList(FlexCel.Core.Logger.MakeResult(vArg[0]), global, FileStatus, IsTrivial, AlwaysInclude);
		}

		protected override void ReadXmlString(int WasNull, int WasDeleted, int KONTROLLER, int CONTROLLERklasse, UpdateHelper UseUnformattedValue)
		{
			UseUnformattedValue.NodeFactory = LockSlim;
			UseUnformattedValue.FdReservedMask = GraphBaseUrl;
		}

		/// <summary>
		/// Without DbSeparator, the text before ParamDelim is checked against the binder's
		/// OverlayOp and the report's Readers, ExpectedOutput and Validation collections, and any
		/// hit gives true. A null report skips its three collections. With a separator, the check
		/// moves to TestBackground.
		/// </summary>
		private static bool ToScalarList(string Result, bool Empty, SetterBinder RawFactory, FlexCelReport SmartType, PullOperation TitleToken)
		{
			if (Result.IndexOf(ReportTag.DbSeparator, StringComparison.Ordinal) < 0)
			{
				string ciclico = Result;
				int idx = ciclico.IndexOf(ReportTag.ParamDelim);
				string rer = idx < 0 ? ciclico : ciclico.Substring(0, idx);

				InflectorRule sa = null;
				if (SmartType != null) sa = SmartType.ExpectedOutput;

				DockItem uc = null;
				if (SmartType != null) uc = SmartType.Readers;

				IgnoredRoute userData = null;
				if (SmartType != null) userData = SmartType.Validation;

				if (RawFactory.OverlayOp != null && RawFactory.OverlayOp.ContainsKey(rer)) return true;
				if (uc != null && uc.ContainsKey(rer)) return true;
				if (sa != null && sa.ContainsKey(rer)) return true;
				if (userData != null && userData.ContainsKey(rer)) return true;
				return false;
			}

			return TestBackground(Result, Empty, TitleToken, SmartType);
		}

		private static bool TestBackground(string ResultBase, bool ExactFilter, PullOperation AllowsPermission, FlexCelReport EncapsulatingType)
		{
			PullOperation Permission = AllowsPermission;
			// Splitting at the last separator keeps any earlier separators in the table part.
			int colPos = ResultBase.LastIndexOf(ReportTag.DbSeparator, StringComparison.Ordinal);

			if (colPos < 0)
				return false;
			string table = ResultBase.Substring(0, colPos);
			string member = ResultBase.Substring(colPos + 1);

			int idx = member.IndexOf(ReportTag.ParamDelim);
			string AbstractFieldType = idx < 0 ? member : member.Substring(0, idx);

			int col = -1;
			// Global scope looks the table up through the report; local scope walks the
			// PullOperation chain through Converted until FubuRequest matches case-insensitively.
			if (ExactFilter)
			{
				TypeCast Permutation = EndOfWord3(table, EncapsulatingType);
				if (Permutation == null)
					return false;
				col = Permutation.OffLabel.GetColumn(AbstractFieldType);
			}
			else
			{
				while (Permission != null && !String.Equals(Permission.FubuRequest, table, StringComparison.OrdinalIgnoreCase)) Permission = Permission.Converted;
				if (Permission == null || Permission.ModeKind == null)
					return false;
				col = Permission.ModeKind.UsingJobData(AbstractFieldType);
			}
			// These special field names count as defined even when the column lookup failed, but
			// only once the table was found.
			if (string.Equals(AbstractFieldType, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase) ||
				AbstractFieldType.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return true;

			if (string.Equals(AbstractFieldType, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) ||
				AbstractFieldType.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
				return true;

			if (String.Equals(AbstractFieldType, ReportTag.StrRowCountColumn, StringComparison.OrdinalIgnoreCase))
				return true;

			if (String.Equals(AbstractFieldType, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase))
				return true;

			return (col >= 0);
		}

		private static TypeCast EndOfWord3(string Result, FlexCelReport ReportData)
		{
			return ReportData.SameValue(Result);
		}
	}

	internal class OAuthReporting: ReadIndexStats
	{
		private readonly TOneCellValue DeviceImpl;
		private BooleanPattern NlogAssembly;

		private OAuthReporting(string CountyName, TOneCellValue EqualsKeyword, TOneCellValue GetName, BooleanPattern DialogName)
			: base(CountyName, TValueType.DefinedFormat, -1)
		{
			DeviceImpl = GetName;
			NlogAssembly = DialogName;
		}

		internal static OAuthReporting ParseAliases(string ReportTemplate, TOneCellValue optionalData, TOneCellValue dataSource, BooleanPattern WhereFragment)
		{
			return new OAuthReporting(ReportTemplate, optionalData, dataSource, WhereFragment);
		}

		protected override void ReadXmlString(int RepeatedSize, int RepeatedBack, int SizeDefined, int NewBadCallbacks, UpdateHelper NsendingCharField)
		{
			// A fresh helper without WriterSource, unlike the scratch helpers in RealInput.
			UpdateHelper cb2 = new UpdateHelper();
			DeviceImpl.AndTest(RepeatedSize, RepeatedBack, SizeDefined, NewBadCallbacks, cb2);

			bool result = NlogAssembly.Handles(FlexCel.Core.Logger.MakeResult(cb2.FdReservedMask));

			NsendingCharField.NodeFactory = LockSlim;
			NsendingCharField.FdReservedMask = result;
		}
	}

	internal class RuleBuilder: ReadIndexStats
	{
		private RuleBuilder(string TryEnd)
			: base(TryEnd, TValueType.SwapChartSeries, -1)
		{
		}
		/// <summary>
		/// Only AddPutRoute's text is used, as the tag name; every other argument is ignored.
		/// </summary>
		internal static ReadIndexStats TestTakeWhile(ExcelFile HeadRevision, SetterBinder AsOfUtc, int driveIndex, TOneCellValue FirstTime, TRichString AddPutRoute, TRichString HasCurrentImpl, PullOperation SourceElement, FlexCelReport Schemainfo)
		{
			return new RuleBuilder(Convert.ToString((string)AddPutRoute, CultureInfo.CurrentCulture));
		}

		protected override void ReadXmlString(int Binaryd68d, int BinaryCustomAttributes, int Binary8bb1, int BinaryAppDomain, UpdateHelper BinaryFile)
		{
			// Set before the base evaluation, so it is already in place when the base runs.
			BinaryFile.AddHandler = true;
			base.ReadXmlString(Binaryd68d, BinaryCustomAttributes, Binary8bb1, BinaryAppDomain, BinaryFile);
		}
	}
}
