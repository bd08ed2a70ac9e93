/*
 * Turns reference text into one cell or a two-corner range, resolving names when the text is not
 * an address. An optional argument picks A1 or R1C1 style. GetTitle parses the address and
 * otherwise falls back to QueryOnEmit, which splits off a workbook name and, through EmitAssign, a
 * sheet name before looking up a named range. DispatchCommit runs GetTitle, requires both corners
 * to share one workbook, and passes them on with a context switched to it.
 */
using System;

namespace FlexCel.Core
{
	#region Job1Listener
	internal class Job1Listener : BlockingQueue 
	{
		internal Job1Listener(int BeginLine, SeatUpdated IsOperator, Formatting EventLogHTML) : base(BeginLine, IsOperator, EventLogHTML)
		{
		}

		internal override object DispatchCommit(PageType MainAssembly, UIModes HasCookies, TrieUriRouter Decimal1,
			VenuesResponse StartsWithAny, WebParameter HttpService)
		{
			object res = GetTitle(MainAssembly, HasCookies, StartsWithAny, HttpService);
			MemberKind indp1 = null, indp2 = null;
			TFlxFormulaErrorValue fer = NoCodec.IgnoreResponse(res, out indp1, out indp2, TFlxFormulaErrorValue.ErrRef);
			// Only the 255 value lets evaluation go on; any other result is returned as the error.
			if (fer != (TFlxFormulaErrorValue)255) return fer;

			UIModes miv = HasCookies.AlterRoute();
			miv.SqlInsertLock = indp1.MaxCacheSize;

			// Corners in different workbooks cannot form one range.
			if (indp1.MaxCacheSize != indp2.MaxCacheSize) return TFlxFormulaErrorValue.ErrRef;

			return Decimal1.WndProc(miv, indp1.StickyVisible, indp2.StickyVisible, indp1.DynamicKeyword, indp1.SutProvider, indp2.DynamicKeyword, indp2.SutProvider, StartsWithAny, HttpService);
		}

		/// <summary>
		/// Splits at the last separator; one at position 0 counts as none. The prefix is tried as a
		/// sheet, and when no sheet has index 1 or more, as a workbook. A matching workbook is
		/// swapped in with sheet 0 and JsonConvert false. Returns false only when neither matches;
		/// without a separator the text passes through unchanged.
		/// </summary>
		private static bool EmitAssign(ref ExcelFile IsDirty, string IsVector, ref int PropertyA, out string OrderedNodes, out bool JsonConvert)
		{
			OrderedNodes = null;
			int z =  IsVector.LastIndexOf(OrderExpired.RenderSection(TFormulaToken.fmExternalRef), StringComparison.Ordinal);
			if (z > 0)
			{
				JsonConvert = true;
				string docName = IsVector.Substring(0, z);
				PropertyA = IsDirty.GetSheetIndex(docName, false);
				if (PropertyA < 1)
				{
					ExcelFile newWb = IsDirty.CheckVersion(docName);
					if (newWb != null) 
					{
						IsDirty = newWb;
						PropertyA = 0; //first
						JsonConvert = false; //Need to reparse whole string.
						OrderedNodes = IsVector.Substring(z + 1);
						return true;
					}
					else return false;
				}
				OrderedNodes = IsVector.Substring(z + 1);
				return true;
			}
			JsonConvert = false;
			OrderedNodes = IsVector;
			return true;
		}

		private static TXlsNamedRange QueryOnEmit(UIModes CurrentStepIn, out ExcelFile TiltFactor, string TheInt1)
		{
			TiltFactor = CurrentStepIn.SqlInsertLock;
			string wbName, nr;
			TCellAddress.EmptyIndexer(TheInt1, out wbName, out nr);
			if (wbName != null) TiltFactor = CurrentStepIn.SqlInsertLock.CheckVersion(wbName);
			if (TiltFactor == null) return null;
			int act = CurrentStepIn.LiteralDate;
			string nrName;
			bool maybeWrongSheet;
			if (!EmitAssign(ref TiltFactor, nr, ref act, out nrName, out maybeWrongSheet)) return null;

			// Looks the name up scoped to the sheet EmitAssign found, or to the current sheet when
			// no sheet prefix resolved.
			TXlsNamedRange namedRange = TiltFactor.GetNamedRange(nrName, -1, act);
			// The retry uses the unsplit text at scope 0, unless a sheet prefix already resolved
			// to a sheet.
			if (namedRange == null && !maybeWrongSheet) namedRange = TiltFactor.GetNamedRange(nr, -1, 0);
			return namedRange;
		}

		internal override object GetTitle(PageType ProgressDialog, UIModes LookupIndex, VenuesResponse FileSize, WebParameter NonSerialized)
		{
			// A1 is the default; the style argument is read only when DefaultRadius2 exceeds 1.
			bool a1 = true;
			if (DefaultRadius2 > 1) {
				object a1o = ProgressDialog.BeginCreate(LookupIndex, FileSize, NonSerialized);
				if (a1o is TFlxFormulaErrorValue) return a1o;
				if (!NoCodec.ToGuid(a1o, out a1)) return TFlxFormulaErrorValue.ErrValue;
			}
			
			//(row or cell) in ref.
			object refo = ProgressDialog.BeginCreate(LookupIndex, FileSize, NonSerialized);
			if (refo is TFlxFormulaErrorValue) return refo;

			refo = NoCodec.GetStart(refo);
			try
			{
				string gs= SomethingC.TestQueryNotIn(refo);
				int sheet1, sheet2, row1, col1, row2, col2; 
				ExcelFile wb;
                
				if (!TCellAddress.Test1x2x1(LookupIndex.SqlInsertLock, gs, LookupIndex.LiteralDate, out wb, out sheet1, out sheet2, out row1, out col1, out row2, out col2,
					a1 ? TReferenceStyle.A1 : TReferenceStyle.R1C1, LookupIndex.MdNewSlot +1 + LookupIndex.NamespaceID, LookupIndex.ForceCmd +1 + LookupIndex.CurrentEncoder))

				{
					TXlsNamedRange namedRange = QueryOnEmit(LookupIndex, out wb, gs);
					if (namedRange != null)
					{
						sheet1 = namedRange.SheetIndex; sheet2 = namedRange.SheetIndex; row1 = namedRange.Top; col1 = namedRange.Left; row2 = namedRange.Bottom; col2 = namedRange.Right;
					}
					else return TFlxFormulaErrorValue.ErrRef;
				}

				UIModes n = LookupIndex;
				if (LookupIndex.SqlInsertLock != wb)
				{
                    n = LookupIndex.AlterRoute();
					n.SqlInsertLock = wb;
				}

				MemberKind indp = new MemberKind(n.SqlInsertLock, sheet1, row1, col1);
				// A single cell returns one MemberKind; otherwise both corners are returned as a
				// two-element array.
				if (sheet1 == sheet2 && row1 == row2 && col1 == col2) return indp;
				MemberKind indp2 = new MemberKind(n.SqlInsertLock, sheet2, row2, col2);

				MemberKind[] result = new MemberKind[2];
				result[0] = indp;
				result[1] = indp2;

				return result;

			}
			catch (Exception)
			{
			}

			// Any exception while parsing also ends here as ErrRef.
			return TFlxFormulaErrorValue.ErrRef;
		}
	}
	#endregion Job1Listener
	}
