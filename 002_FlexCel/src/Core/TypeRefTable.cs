/*
 * Turns text into a cell reference at run time. ReadResolution reads an optional style argument
 * and the text, and EditWikiPage tries the text as an A1 or R1C1 reference. If that fails it falls
 * back to a named range, a sheet- or workbook-qualified name, or a table reference through
 * IsGenericType, MakeCodedRID and ResumeTrigger. Evaluate reads the referenced values through
 * BaseTestMethod, while array results are returned as they are.
 */
using System;

namespace FlexCel.Core
{
	#region TypeRefTable
	/// <summary>
	/// A call to an INDIRECT function.
	/// </summary>
	internal class TypeRefTable: TFunctionToken
	{
        internal TypeRefTable(int Notifications, TParsedTokenKind HasBounds, TFunctionAndCache CamelCase)
            : base(Notifications, HasBounds, CamelCase)
		{
		}

		internal override object Evaluate(TParsedTokenList Repeatcount, TFormulaCellContext Transaction, TRangeAggregator DbAccessor, TEvalState Applies, TEvaluationId SystemFlags)
		{
			object o = ReadResolution(Repeatcount, Transaction, Applies, SystemFlags);
			object[,] la = o as object[,];
			if (la != null) return la;

			return BaseTestMethod(Transaction, DbAccessor, Applies, SystemFlags, o);
		}

        public static object BaseTestMethod(TFormulaCellContext SelectColumns, TRangeAggregator QuitMenuItem, TEvalState IsInMemory, TEvaluationId Member6, object MethodCount)
		{
			TCellRef rg1;
			TCellRef rg2;
			// Splits the resolved value into start and end TCellRefs with #REF! as the fallback
			// error; ErrInvalid means success.
			TFlxFormulaErrorValue err = TParsedToken.ReadResolution(MethodCount, out rg1, out rg2, TFlxFormulaErrorValue.ErrRef);
			if (err != TFlxFormulaErrorValue.ErrInvalid) return err;

			TFormulaCellContext s2 = SelectColumns.WriteSymbol();
			s2.Relocate(rg1.Defaulto);

			// Both corners must lie in the same workbook object, compared by reference.
			if (!ReferenceEquals(rg1.Defaulto, rg2.Defaulto)) return TFlxFormulaErrorValue.ErrRef;

			return QuitMenuItem.GetSecretKey(s2, rg1.FireMethod, rg2.FireMethod, rg1.GetterRole, rg1.Scrollable, rg2.GetterRole, rg2.Scrollable, IsInMemory, Member6);
		}

        private static bool MakeCodedRID(ref ExcelFile TextSnapshot, string StreetNumber, ref int CtorParams, out string IsNullable, out bool ScopeVariables)
		{
			IsNullable = null;
			// When the separator is absent or at index 0, the whole text is an unscoped name and
			// the sheet index passed in stays unchanged.
			int indexbang = StreetNumber.LastIndexOf(Int32ToEnum.AtomHat1(TFormulaToken.fmExternalRef), StringComparison.Ordinal);
			if (indexbang > 0)
			{
				ScopeVariables = true;
				string s1 = StreetNumber.Substring(0, indexbang);
				CtorParams = TextSnapshot.GetSheetIndex(s1, false);
				// A prefix that is not a sheet is tried as a workbook. If one is found, lookup
				// switches to it with sheet 0 and an unscoped name; otherwise the name is not
				// resolved.
				if (CtorParams < 1)
				{
					ExcelFile wb2 = TextSnapshot.EmitScanField(s1);
					if (wb2 != null)
					{
						TextSnapshot = wb2;
						CtorParams = 0;
						ScopeVariables = false;
						IsNullable = StreetNumber.Substring(indexbang + 1);
						return true;
					}
					return false;
				}
				IsNullable = StreetNumber.Substring(indexbang + 1);
				return true;
			}

			ScopeVariables = false;
 			IsNullable = StreetNumber;
			return true;
		}

		private static object IsGenericType(TFormulaCellContext MessageId, out ExcelFile InlineCssFiles, string Object2)
		{
			InlineCssFiles = MessageId.Workbook;
			string s1; string s2;
			// A non-null s1 from ScriptExecutor picks the workbook to search through
			// EmitScanField, and a null workbook ends the search.
			ChannelID.ScriptExecutor(Object2, out s1, out s2);

			if (s1 != null)
			{
				InlineCssFiles = MessageId.Workbook.EmitScanField(s1);
			}

			if (InlineCssFiles == null) return null;

			int SheetIndex = MessageId.Sheet;
			string sheetName;
			bool scopeVariables;
			if (!MakeCodedRID(ref InlineCssFiles, s2, ref SheetIndex, out sheetName, out scopeVariables)) return null;

			// Lookup order is the name at the chosen sheet, then at sheet 0 unless the text named
			// a sheet, then a table reference.
			object res = InlineCssFiles.GetNamedRange(sheetName, -1, SheetIndex);
			if (res == null && !scopeVariables) res = InlineCssFiles.GetNamedRange(sheetName, -1, 0);
			if (res == null) res = ResumeTrigger(MessageId, InlineCssFiles, sheetName, Object2);

			return res;
		}

		private static object ResumeTrigger(TFormulaCellContext HotelTypes, ExcelFile BirthDate, string LevelOrdinal, string PublicBlobName)
		{
			// Returns null for empty text or an unknown table, an error when the table reference
			// fails, and a named range only for a two-corner result.
			if (string.IsNullOrEmpty(PublicBlobName)) return null;
			string IdParts;
			string RefSpec;
			TestMovePoint(LevelOrdinal, out IdParts, out RefSpec);
			if (!BirthDate.HasTable(IdParts)) return null;

			ConnectionEx cs = new ConnectionEx(BirthDate, -1, IdParts, RefSpec, PublicBlobName, 0, false);
			TFormulaCellContext c = HotelTypes.WriteSymbol();
			c.Relocate(BirthDate);
			object res = cs.ReadResolution(null, c, new TEvalState(), default(TEvaluationId));
			if (res is TFlxFormulaErrorValue) return res;

			TCellRef[] rangeArray = res as TCellRef[];
			if (rangeArray != null && rangeArray.Length == 2) return new TXlsNamedRange("", 0, rangeArray[0].FireMethod, rangeArray[0].GetterRole, rangeArray[0].Scrollable, rangeArray[1].GetterRole, rangeArray[1].Scrollable, 0);

			return null;
		}

		private static void TestMovePoint(string IsNotNull, out string Ethnicity, out string UpVotes)
		{
			// For "Tbl[Col]" this gives "Tbl" and "Col"; without the bracket the whole text is the
			// table name and the specifier is empty.
			int p1 = IsNotNull.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen));
			if (p1 < 0)
			{
				Ethnicity = IsNotNull;
				UpVotes = "";
			}
			else
			{
				Ethnicity = IsNotNull.Substring(0, p1);
                UpVotes = IsNotNull.Substring(p1 + 1, IsNotNull.Length - p1 - 2); //1st char after bracket to penultimate.
			}		}

		internal override object ReadResolution(TParsedTokenList IsEditing, TFormulaCellContext CanSet, TEvalState DetailKey, TEvaluationId AddAnnotations)
		{
			bool keepLooking = true;
			object errBefore = null;

			// With more than one argument, the extra one is read first and turned into a bool by
			// UpdateSeats: true, the default, picks A1 style and false picks R1C1. An error there
			// is kept in errBefore while the text is still read, and it wins over an error in the
			// text.
			if (FArgCount > 1)
			{
				object o1 = IsEditing.EvaluateNext(CanSet, DetailKey, AddAnnotations);
				if (o1 is TFlxFormulaErrorValue) errBefore = o1;
				if (errBefore == null && !TParsedToken.UpdateSeats(o1, out keepLooking)) errBefore = TFlxFormulaErrorValue.ErrValue;
			}

			object o = IsEditing.EvaluateNext(CanSet, DetailKey, AddAnnotations);
			if (o is TFlxFormulaErrorValue)
			{
				if (errBefore != null) return errBefore;
				return o;
			}

			// When both flags are set and the text is an array, each element is resolved on its
			// own or set to errBefore, and SpinButton is set on the state.
			if (CanSet.Javascript && DetailKey.MakeRef)
			{
				object[,] ar = o as object[,];
				if (ar != null)
				{
					object[,] ret = new object[ar.GetLength(0), ar.GetLength(1)];
					for (int i = 0; i < ret.GetLength(0); i++)
					{
						for (int j = 0; j < ret.GetLength(1); j++)
						{
							if (errBefore != null) ret[i, j] = errBefore; else ret[i, j] = EditWikiPage(CanSet, keepLooking, ar[i, j]);
						}
					}

					DetailKey.SpinButton = true;
					return ret;
				}
			}

			if (errBefore != null) return errBefore;
			return EditWikiPage(CanSet, keepLooking, o);

		}

		private static object EditWikiPage(TFormulaCellContext DefaultValue, bool DepartureTime, object TcpSecEndPoint)
		{
			if (TcpSecEndPoint is TFlxFormulaErrorValue) return TcpSecEndPoint;
            // Converts the value using the workbook's 1904 date setting before rendering it as
            // text.
            TcpSecEndPoint = TParsedToken.ReadFile(TcpSecEndPoint, DefaultValue.Dates1904);

			try
			{
				string rangeName = ReactiveList.ValueToText(TcpSecEndPoint);
				int shres, ehres, sres, eres, sreq, ereq;
				ExcelFile wb;
				if (!ChannelID.CloneStream(DefaultValue.Workbook, rangeName, DefaultValue.Sheet, out wb, out shres, out ehres, out sres, out eres, out sreq, out ereq, DepartureTime ? TReferenceStyle.A1 : TReferenceStyle.R1C1, DefaultValue.SpanStack + 1 + DefaultValue.TestEndMarker, DefaultValue.CommitIdIndex + 1 + DefaultValue.Waiters))
				{
					object rn = IsGenericType(DefaultValue, out wb, rangeName); //only try named range if the it isn't a valid reference.
					if (rn is TFlxFormulaErrorValue) return rn;

					TXlsNamedRange rg = rn as TXlsNamedRange;
					// Only named ranges with a sheet index above 0 are used; Top and Left form the
					// first corner, Bottom and Right the second.
					if (rg != null && rg.SheetIndex > 0)
					{
						shres = rg.SheetIndex;
						ehres = rg.SheetIndex;
						sres = rg.Top;
						eres = rg.Left;
						sreq = rg.Bottom;
						ereq = rg.Right;
					}
					else
					{
						return TFlxFormulaErrorValue.ErrRef;
					}
				}
				if (!TParsedToken.FindBundle(shres, sres, eres)) return TFlxFormulaErrorValue.ErrRef;
				if (!TParsedToken.FindBundle(ehres, sreq, ereq)) return TFlxFormulaErrorValue.ErrRef;

				TCellRef r1 = new TCellRef(wb, shres, sres, eres);
				// A single cell comes back as one TCellRef and a larger area as a two-element
				// array; any exception while parsing yields #REF!.
				if (shres ==  ehres && sres == sreq && eres == ereq) return r1;
				TCellRef r2 = new TCellRef(wb, ehres, sreq, ereq);

				return new TCellRef[]{r1, r2};
			}
			catch (Exception)
			{
			}
			return TFlxFormulaErrorValue.ErrRef;
		}
	}
    #endregion
}
