/*
 * Reads one row element of spreadsheet XML and the cell elements inside it, turning them into row
 * and cell records. ImportScope reads the row attributes (index, style, height, outline and
 * visibility flags), then calls ActiveBuffer1 for each "c" child. ActiveBuffer1 collects the
 * cell's formula, inline text and value children. Its value becomes a cell value through
 * Substitute6, or, when there is a formula, a cached result through TestMySql51. BetterFunction
 * parses the formula and handles array, data-table and shared forms, keeping a shared formula's
 * master in the dictionary so later cells can refer to it. SetCaretPos then spreads array and
 * data-table formulas over the rest of their range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	static class ChainPredicate
	{
		internal static void ImportScope(ExcelFile DuplicateLayer, GroupByBuilder XmlEncode, CodeValueDto RotatorParent, SecureData MapPathsToWeb, QueryLetClause GitCommitId, int ChildNodes, ref int SelectColumns, Dictionary<int, ModuleReader> IsEndTag, ref bool UserID, bool ComboBox, ComplexEntity CaretBlinkTime)
		{
			// SelectColumns is the zero-based row index of the previous row. Example: previous row
			// 4 and no "r" attribute gives the default 6, minus 1, so row 5; r="10" gives 9.
			SelectColumns = MapPathsToWeb.Static("r", SelectColumns + 1 + 1) - 1;
			int SchemaNS = MapPathsToWeb.Static("s", 0);
			bool CustomFormat = MapPathsToWeb.GetDefault("customFormat", false);
			// The default height is the stored default divided by 20, so multiplying by 20 below
			// gives back the same integer; an explicit ht="15" becomes 300.
			double ht = MapPathsToWeb.CaptureHeader("ht", GoToFile1(GitCommitId));
			bool CustomHeight = MapPathsToWeb.GetDefault("customHeight", false);
			bool Collapsed = MapPathsToWeb.GetDefault("collapsed", false);
			bool Hidden = MapPathsToWeb.GetDefault("hidden", false);
			int OutlineLevel = MapPathsToWeb.Static("outlineLevel", 0);
			bool PhShow = MapPathsToWeb.GetDefault("ph", false);
			bool ThickTop = MapPathsToWeb.GetDefault("thickTop", false);
			bool ThickBottom = MapPathsToWeb.GetDefault("thickBot", false);

			SpeakHelper rf = new SpeakHelper(SchemaNS, CustomFormat, (int)(ht * 20), CustomHeight, Collapsed, Hidden, OutlineLevel, PhShow, ThickTop, ThickBottom);
			// With a RotatorParent no row record is stored, and cells are handed to that parent
			// instead.
			if (RotatorParent == null) GitCommitId.Starting.NextNewLine(SelectColumns, rf);

			// Running zero-based column of the last cell read; starting at -1 makes a first cell
			// without an address land in column 0.
			int VspangPos = -1;


			string OffsetUnit = MapPathsToWeb.DrawTab();
			// When DatabaseSchema is set the reader only steps past the row, so no cells are read.
			if (MapPathsToWeb.DatabaseSchema) { MapPathsToWeb.Enumerate(); return; }
			if (!MapPathsToWeb.Enumerate()) return;

			bool ReadAllRecords = RotatorParent != null;
			while (!MapPathsToWeb.IsRelativeUrl(OffsetUnit))
			{
				if (MapPathsToWeb.SetupFixtures() == "c")
				{
					FrameCookie TokensDone;
					GenericWriter primitive = ActiveBuffer1(DuplicateLayer, MapPathsToWeb, ChildNodes, SelectColumns, ref VspangPos, XmlEncode, DuplicateLayer, IsEndTag, out TokensDone, ComboBox, CaretBlinkTime);
					GitCommitId.Starting.TestDoc(primitive, SelectColumns, UserID, RotatorParent);
					// With a RotatorParent, reading stops after the first cell that sets
					// RelatedSymbols, leaving the rest of the row unread.
					if (ReadAllRecords && RotatorParent.RelatedSymbols) return;
					// An array range wins over a data-table range, so at most one of them is
					// spread over its cells.
					if (TokensDone.CaseLabelRole != null) SetCaretPos(GitCommitId, ref UserID, TokensDone.CaseLabelRole, primitive, RotatorParent);
					else if (TokensDone.TargetProperty != null) SetCaretPos(GitCommitId, ref UserID, TokensDone.TargetProperty, primitive, RotatorParent);
				}
				else
				{
					// Any child that is not a cell is captured whole and attached to the row
					// record.
					rf.GetComment(new ChunkedSeq(MapPathsToWeb));
				}
			}
		}
		private static double GoToFile1(QueryLetClause EventEntryHTML)
		{
			return EventEntryHTML.Recipients / 20.0;
		}
		/// <summary>
		/// The FoundRoutes flag is only ever raised here, never cleared, and is raised once any
		/// range spans more than one cell. A missing formula on the master cell raises an internal
		/// error.
		/// </summary>
		private static void SetCaretPos(QueryLetClause SchedulerName, ref bool FoundRoutes, TXlsCellRange ListItemValue, GenericWriter IsApproved, CodeValueDto Relatives)
		{
			if (!FoundRoutes) FoundRoutes = ListItemValue.RowCount > 1 || ListItemValue.ColCount > 1;
			TcpFlags sharedFf = IsApproved.MoveLayerDown;
			if (sharedFf == null) FlxMessages.ThrowException(FlxErr.ErrInternal);

			if (Relatives != null) { Relatives.SetTextEffects(ListItemValue, sharedFf); return; }

			// The top-left cell was already stored by the caller through TestDoc, so only the
			// other cells get a copy. Example: rows 2..3 by columns 0..1 add three cells.
			for (int i = ListItemValue.Top; i <= ListItemValue.Bottom; i++)
				for (int j = ListItemValue.Left; j <= ListItemValue.Right; j++)
				{
					if (i == ListItemValue.Top && j == ListItemValue.Left) continue; //already done
					// Each copy has no value of its own but takes the master's parsed tokens from
					// MakeRequestFor, its options and its IntoIdentifier flag.
					TcpFlags f = new TcpFlags(i, j, null, sharedFf.MakeRequestFor(), null, null, (int)sharedFf.DbPathEnv, false, 0, sharedFf.IntoIdentifier);
					SchedulerName.Starting.ResolveSetter(new GenericWriter(j, IsApproved.AppContainer, f), i, Relatives);
				}
		}
		/// <summary>
		/// IsCancelled is the running zero-based column. A valid "r" sets it to the parsed column
		/// minus 1, while a missing address or a negative result from CreateCheckBox just moves one
		/// column to the right.
		/// </summary>
		internal static GenericWriter ActiveBuffer1(ExcelFile Uppercase, SecureData AllFoldings, int Durable, int UnderlyingName, ref int IsCancelled, GroupByBuilder InToken, IFlexCelFontList DnsSafeHost, Dictionary<int, ModuleReader> AllAfter, out FrameCookie ToplevelTypes, bool MinCount, ComplexEntity FrameworkName)
		{
			ToplevelTypes = default(FrameCookie);
			string CellPos1 = AllFoldings.TestAsInt32("r");
			if (CellPos1 != null && CellPos1.Trim().Length > 0)
			{
				int tempIsCancelled = IsCancelled;
				if (TCellAddress.CreateCheckBox(CellPos1, 0, true, out tempIsCancelled) < 0) IsCancelled++;
				else IsCancelled = tempIsCancelled - 1;
			}
			else IsCancelled++;

			int Style1 = AllFoldings.Static("s", 0);

			string Formula = null;
			TRichString PrefetchData = null;
			TcpFlags TokensDone = null;
			ChunkedSeq MemberTypes = null;

			string ManifestType = AllFoldings.TestAsInt32("t");

			string OffsetUnit = AllFoldings.DrawTab();
			if (AllFoldings.DatabaseSchema)
			{
				AllFoldings.Enumerate();
				// An empty cell element yields a cell with only its address and style.
				return GenericWriter.ResolveType(IsCancelled, Style1);
			}
			if (!AllFoldings.Enumerate()) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);

			while (!AllFoldings.IsRelativeUrl(OffsetUnit))
			{
				// Children are read in order, and a repeated child of the same kind overwrites the
				// earlier one.
				switch (AllFoldings.SetupFixtures())
				{
					case "f":
						TokensDone = BetterFunction(Uppercase, Durable, UnderlyingName, IsCancelled, AllFoldings, AllAfter, out ToplevelTypes, FrameworkName);
						break;
					case "is":
						PrefetchData = SpritedImage.CompareBinding(AllFoldings, DnsSafeHost);
						break;
					case "v":
						Formula = AllFoldings.AddCookie();
						break;
					default:
						MemberTypes = new ChunkedSeq(AllFoldings);
						break;
				}
			}

			// With no formula the value text becomes the cell value; with a formula it becomes the
			// formula's cached result through TestMySql51.
			if (TokensDone == null)
			{
				FilteringRule formula = Substitute6(Formula, PrefetchData, ManifestType, InToken, DnsSafeHost, MinCount);
				if (formula != null) formula.GoToDefinition(MemberTypes);
				return new GenericWriter(IsCancelled, Style1, formula);
			}
			else
			{
				TestMySql51(TokensDone, Formula, ManifestType, MinCount);
				if (TokensDone != null) TokensDone.GoToDefinition(MemberTypes);
				return new GenericWriter(IsCancelled, Style1, TokensDone);
			}
		}

		/// <summary>
		/// Picks the value kind from the "t" attribute. Empty text (other than inline text) gives
		/// the shared FakeDnsJson value, a missing type parses a number, and single-letter types b,
		/// e, s, d and n are handled by letter, with any other single letter parsed as a number.
		/// "inlineStr" and "str" have their own cases, and any other type also falls back to a
		/// number. Numbers use the invariant culture, so "1.5" parses but "1,5" throws.
		/// </summary>
		private static FilteringRule Substitute6(string EmptyMember, TRichString CreditText, string InvalidSlug, GroupByBuilder AnotherValue, IFlexCelFontList CreateDirs, bool IsPolymorphic)
		{
			if (string.IsNullOrEmpty(EmptyMember) && InvalidSlug != "inlineStr") return ContextImpl.FakeDnsJson;

			if (InvalidSlug == null)
			{
				double val = Convert.ToDouble(EmptyMember, CultureInfo.InvariantCulture);
				if (ProxyBehavior.ConvertText(val)) return new ProxyBehavior(val);
				return new FlexCel.Core.XrdsPublisher(val);
			}

			if (InvalidSlug.Length == 1)
				switch (InvalidSlug[0])
				{
					case 'b':
						return new Model7(ReturnSym.CreateIsFalse(EmptyMember)); //Boolean
					case 'e':
						return new Model7((TFlxFormulaErrorValue)TFormulaMessages.EndChangeLease(EmptyMember, true)); //Error
					case 's':
						// The text is a shared-string index; it is parsed as Int64 and resolved by
						// Substitute2.
						return AnotherValue.Substitute2(Convert.ToInt64(EmptyMember, CultureInfo.InvariantCulture)); //shared
					case 'd':
						double val = FlxDateTime.SetWatermark(EmptyMember, IsPolymorphic);
						if (ProxyBehavior.ConvertText(val)) return new ProxyBehavior(val);
						return new FlexCel.Core.XrdsPublisher(val);
					case 'n':
					default:
						double val3 = Convert.ToDouble(EmptyMember, CultureInfo.InvariantCulture);
						if (ProxyBehavior.ConvertText(val3)) return new ProxyBehavior(val3);
						return new FlexCel.Core.XrdsPublisher(val3);
				}

			if (InvalidSlug == "inlineStr")
			{
				// An inline-string cell without an "is" child gets an empty rich string.
				if (CreditText == null) CreditText = new TRichString();
				return AnotherValue.FormValue(CreditText, CreateDirs);
			}

			if (InvalidSlug == "str")
				return new SQLite3(EmptyMember); //string.

			{
				double val = Convert.ToDouble(EmptyMember, CultureInfo.InvariantCulture);
				if (ProxyBehavior.ConvertText(val)) return new ProxyBehavior(val);
				return new FlexCel.Core.XrdsPublisher(val);
			}
		}

		/// <summary>
		/// A missing value text clears the cached result. Shared-string and inline-string results
		/// are rejected as an invalid file, and an empty numeric result is stored as 0.
		/// </summary>
		private static void TestMySql51(TcpFlags IsPointer, string Synthesized, string IsBsonDocument, bool LengthInMeters)
		{
			if (Synthesized == null)
			{
				IsPointer.RemainingSeats = null;
				return;
			}

			switch (IsBsonDocument)
			{
				case "b":
					IsPointer.RemainingSeats = ReturnSym.CreateIsFalse(Synthesized); //Boolean
					break;
				case "e":
					IsPointer.RemainingSeats = (TFlxFormulaErrorValue)TFormulaMessages.EndChangeLease(Synthesized, true); //Error
					break;
				case "inlineStr":
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case "s":
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
				case "str":
					IsPointer.RemainingSeats = Synthesized; //string.
					break;
				case "d":
					double val = FlxDateTime.SetWatermark(Synthesized, LengthInMeters);
					IsPointer.RemainingSeats = val;
					break;
				case "n":
				default:
					if (string.IsNullOrEmpty(Synthesized))
					{
						IsPointer.RemainingSeats = 0;
						return;
					}
					IsPointer.RemainingSeats = Convert.ToDouble(Synthesized, CultureInfo.InvariantCulture);
					break;
			}
		}
		/// <summary>
		/// Reads the formula attributes. "ca" sets bit 1 of Options and "aca" sets bit 1 of
		/// AlwaysCalc. An array type records its range, and a data table is built and returned
		/// without reading any formula text. A shared formula with a known "si" is built from the
		/// stored master; an unknown one marks this cell as the master. A negative "si" and
		/// "normal" fall through to parsing the text.
		/// </summary>
		private static TcpFlags BetterFunction(ExcelFile GoBackToStart, int EndRegexType, int TotalBytes, int DataTokens, SecureData CreatedDate, Dictionary<int, ModuleReader> HasEquals, out FrameCookie DataDirectory, ComplexEntity TrueBool)
		{
			string Type = CreatedDate.TestAsInt32("t");
			DataDirectory = new FrameCookie();
			MemberBookmark BaseEncoding = null;


			bool DataRead = false;


			int SharedRef = CreatedDate.Static("si", -1);
			bool CSE = CreatedDate.GetDefault("ca", false);
			int Options = 0; if (CSE) Options |= 1;
			int AlwaysCalc = 0;
			if (CreatedDate.GetDefault("aca", false)) AlwaysCalc |= 1;
			bool BX = CreatedDate.GetDefault("bx", false);

			switch (Type)
			{
				case "array":
					DataDirectory.CaseLabelRole = HexValue(GoBackToStart, CreatedDate);
					break;
				case "dataTable":
					DataDirectory.TargetProperty = HexValue(GoBackToStart, CreatedDate);
					TXlsCellRange ref1 = DataDirectory.TargetProperty;
					// The data table's own formula refers to the top-left cell of its range.
					TcpFlags TargetDir = new TcpFlags(TotalBytes, DataTokens, null, new MemberBookmark(new TakeClause(ref1.Top, ref1.Left)), null, null, Options, false, AlwaysCalc, BX);

					bool DTR = CreatedDate.GetDefault("dtr", false);
					bool DT2D = CreatedDate.GetDefault("dt2D", false);
					bool DelFirst = CreatedDate.GetDefault("del1", false);
					bool DelSecond = CreatedDate.GetDefault("del2", false);

					TCellAddress r1 = FindActions(CreatedDate, "r1");
					TCellAddress r2 = FindActions(CreatedDate, "r2");
					// Flag bits: ca 1, dtr 4, dt2D 8, del1 16, del2 32. A deleted input cell is
					// reset to (0,0), so its row and column become -1. Example: dtr plus del1
					// gives 20 with row1 = col1 = -1.
					int ofp = 0;
					if (CSE) ofp |= 1;
					if (DTR) ofp |= 4;
					if (DT2D) ofp |= 8;
					if (DelFirst) { ofp |= 16; r1 = new TCellAddress(0, 0); }
					if (DelSecond) { ofp |= 32; r2 = new TCellAddress(0, 0); }
					int row1 = r1.Row - 1;
					int col1 = r1.Col - 1;
					int row2 = r2.Row - 1;
					int col2 = r2.Col - 1;
					TargetDir.WithHeader = new FlexCel.Core.StoreResponse(566, ofp, ref1.Top, ref1.Left, ref1.Bottom, ref1.Right, row1, col1, row2, col2);
					// Called on both early returns, which leave the formula text unread by
					// AddCookie.
					CreatedDate.EmitPredefined();
					return TargetDir;

				case "shared":
					if (SharedRef < 0) break;
					ModuleReader SharedFormula;
					if (HasEquals.TryGetValue(SharedRef, out SharedFormula))
					{
						TcpFlags SharedResult = new TcpFlags(TotalBytes, DataTokens, DataDirectory.CaseLabelRole, null, BaseEncoding, null, Options, false, AlwaysCalc, BX);
						SharedResult.FixedStatement(SharedFormula.PathSeparator, TotalBytes, DataTokens, MockHelper.HostServer);
						CreatedDate.EmitPredefined();
						return SharedResult;
					}
					DataRead = true;
					break;

				case "normal":
					break;
			}
			string Values = CreatedDate.AddCookie();

			// Empty formula text returns null, so ActiveBuffer1 treats the cell as having no
			// formula.
			if (string.IsNullOrEmpty(Values)) return null;

			MemberBookmark FinalValue = ThankYou(GoBackToStart, EndRegexType, TotalBytes, DataTokens, TrueBool, Values, DataRead);

			// The master is stored under its "si" only when the lookup above missed, so Add never
			// meets an existing key from this path.
			if (DataRead) HasEquals.Add(SharedRef, new ModuleReader(TotalBytes, DataTokens, FinalValue.RunTestMethod()));

			// For a dynamic array, the parsed formula is kept as BaseEncoding, and the cell's
			// formula becomes a reference to the array's top-left cell.
			if (DataDirectory.CaseLabelRole != null) //dynamic array.
			{
				BaseEncoding = FinalValue;
				FinalValue = new MemberBookmark(new FlexCel.Core.ClipperBase(DataDirectory.CaseLabelRole.Top, DataDirectory.CaseLabelRole.Left));
			}

			TcpFlags Result = new TcpFlags(TotalBytes, DataTokens, DataDirectory.CaseLabelRole, FinalValue, BaseEncoding, null, Options, false, AlwaysCalc, BX);
			if (DataRead) Result.FixedStatement(FinalValue, TotalBytes, DataTokens, MockHelper.HostServer);

			return Result;
		}
		/// <summary>
		/// Drops one leading "=", prepends the start-of-formula token and parses the text. Macro
		/// sheets get the extra GetPointer step before AddedOverload applies the cell's row and
		/// column and MethodCallTest runs.
		/// </summary>
		internal static MemberBookmark ThankYou(ExcelFile ValueProvider, int TimeAcquiring, int Endtime, int ReflectionName, ComplexEntity IsCSSHack, string DBPassword, bool OutputProp)
		{
			if (DBPassword.StartsWith("=")) DBPassword = DBPassword.Remove(0, 1);
			FlexCel.Core.SparkleRepo Pr = new FlexCel.Core.SparkleRepo(ValueProvider, TimeAcquiring, true, TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + DBPassword, true, OutputProp);
			Pr.ParseBytes(IsCSSHack);
			if (ValueProvider.GetSheetType(TimeAcquiring) == TSheetType.Macro)
				Pr.GetPointer();
			Pr.AddedOverload(Endtime, ReflectionName);
			Pr.MethodCallTest();
			return Pr.TestMaxKey();
		}
		/// <summary>
		/// A missing attribute yields address (0,0).
		/// </summary>
		private static TCellAddress FindActions(SecureData MouseSelection, string TokenAccessKey)
		{
			string Parameter = MouseSelection.TestAsInt32(TokenAccessKey);
			if (Parameter != null) return new TCellAddress(Parameter);
			return new TCellAddress(0, 0);
		}
		/// <summary>
		/// A "ref" that names a sheet is rejected. The one-based bounds become zero-based: rows
		/// 2..3 become 1..2.
		/// </summary>
		private static TXlsCellRange HexValue(ExcelFile ExplicitWidth, SecureData MinimumItems)
		{
			ExcelFile ef1;
			int Sheet1, Sheet2, Row1, Col1, Row2, Col2;
			string ref1 = MinimumItems.TestAsInt32("ref");
			ChannelID.OnStateChanged(ExplicitWidth, ref1, -1, out ef1, out Sheet1, out Sheet2, out Row1, out Col1, out Row2, out Col2);
			if (Sheet1 != -1 || Sheet2 != -1) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			return new TXlsCellRange(Row1 - 1, Col1 - 1, Row2 - 1, Col2 - 1);
		}
	}
}
