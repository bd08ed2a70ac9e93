/*
 * Turns a text address into a cell reference or a pair of corner references. GetSetting3 evaluates
 * an optional A1/R1C1 style flag and the address. SendChange parses the text, and when parsing
 * fails SwapSides looks it up as a defined name, falling back through Route6 to a table reference.
 * TryGetType returns arrays unchanged and hands single results to HandleTake, which needs both
 * corners to share one UseProperties object before it calls PeekUpperChar.
 */
using System;

namespace FlexCel.Core
{
#pragma warning disable 1591

    internal class ModelProcessor: CSDemo {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

        internal ModelProcessor(int BoolProperty, OAuthProvider RequiredInput, TrampolineSym JobDataMap): base(BoolProperty, RequiredInput, JobDataMap) {
        }

        internal override object TryGetType(ChangePassword WriterSettings, DoubleOps GREETING, MisfireHandler PreviousChar, TEvalState HasFile, CodeTimer NameTable)
        {
            object data = GetSetting3(WriterSettings, GREETING, HasFile, NameTable);
            object[,] o =  data as object[,];
            if (o != null) return o;
            return HandleTake(GREETING, PreviousChar, HasFile, NameTable, data);
        }

        public static object HandleTake(DoubleOps CausesDirty, MisfireHandler HasLayout, TEvalState SelectKeyword, CodeTimer DateTime1, object IsAssembly)
        {
            TCellRef range1;
            TCellRef range2;

            //First, we obtain a range.
            TFlxFormulaErrorValue twoRangeError = NotFound.GetFilesIn(IsAssembly, out range1, out range2, TFlxFormulaErrorValue.ErrRef);
            if (twoRangeError != (TFlxFormulaErrorValue)255) return twoRangeError;

            // The context from Locate is pointed at range1's UseProperties before the corners are
            // compared. A reference whose corners carry different UseProperties values gives
            // ErrRef.
            DoubleOps contextInfo = CausesDirty.Locate();

            contextInfo.TestOneClause(range1.UseProperties);
            if (range1.UseProperties != range2.UseProperties) return TFlxFormulaErrorValue.ErrRef;

            return HasLayout.PeekUpperChar(contextInfo, range1.UseGrouping, range1.Current, range2.Current, range1.Connection, range1.Forwarders, range2.Connection, range2.Forwarders, SelectKeyword, DateTime1);
        }


		private static bool FindInContext(ref ExcelFile AllFoldings, string PartitionKey, ref int ArrivalTime, out string CryptoKeyStore, out bool Hotels)
		{
			CryptoKeyStore = null;
			// Splits the name at the last external-reference separator. A prefix that is a sheet
			// scopes the lookup to that sheet (Hotels true). A prefix that NonJsonPartial resolves
			// to another ExcelFile switches AllFoldings to it, with index 0 and Hotels false. Any
			// other prefix fails. With no separator, or one at position 0, the whole text is the
			// name.
			int TheFront = PartitionKey.LastIndexOf(ClassB.ReadVariables( TFormulaToken.fmExternalRef), StringComparison.Ordinal);
			if (TheFront >0)
			{
				Hotels = true;
				string book = PartitionKey.Substring(0, TheFront);
				ArrivalTime = AllFoldings.GetSheetIndex(book, false);
				if (ArrivalTime<1)
				{
					ExcelFile next = AllFoldings.NonJsonPartial(book);
					if (next != null)
					{
						AllFoldings = next;
						ArrivalTime = 0;
						Hotels = false;

						CryptoKeyStore = PartitionKey.Substring(TheFront + 1);
						return true;
					}
					
					return false;
				}
				else
				{
					CryptoKeyStore = PartitionKey.Substring(TheFront + 1);
					return true;
				}
			}

			Hotels = false;
			CryptoKeyStore = PartitionKey;
			return true;
		}

		private static object SwapSides(DoubleOps Normalize, out ExcelFile PoolCount, string IntProperty3)
		{
			// The lookup starts in the context's SocketTimeout workbook. A workbook part split off
			// by CaptureHeader redirects it, and an unresolvable one returns null.
			PoolCount = Normalize.SocketTimeout;

			string FirstLine;
			string IncorrectVals;
            TgaExporter.CaptureHeader(IntProperty3, out FirstLine, out IncorrectVals);

			if (FirstLine != null) PoolCount = Normalize.SocketTimeout.NonJsonPartial(FirstLine);
			if (PoolCount == null) return null;

			int ArrivalTime = Normalize.ChainIndex;
			string CryptoKeyStore;
			bool Hotels;
			if(!FindInContext(ref PoolCount, IncorrectVals, ref ArrivalTime, out CryptoKeyStore, out Hotels)) return null;

			object o;
			// Names scoped to the sheet at ArrivalTime are tried first. Unqualified names then
			// fall back to index 0, and only when both miss is the text tried as a table
			// reference.
			o = PoolCount.GetNamedRange(CryptoKeyStore, -1, ArrivalTime);
			if (o == null && !Hotels) o = PoolCount.GetNamedRange(CryptoKeyStore, -1, 0);

			if (o == null) o = Route6(Normalize, PoolCount, CryptoKeyStore, IntProperty3);
			return o;
		}

		private static object Route6(DoubleOps LastPoint, ExcelFile MainBus, string ExternalHttpIp, string IssueMarker)
		{
			if (string.IsNullOrEmpty(IssueMarker)) return null;

			string secondaryAddress;
			string readAddress;
			ReadAsText(ExternalHttpIp, out secondaryAddress, out readAddress);

			if (!MainBus.HasTable(secondaryAddress)) return null;  //Fast check to detect if it is a valid table.

			// The table text is evaluated in a context aimed at MainBus, with a fresh state and
			// timer. Only a two-corner result becomes an unnamed range on ar[0]'s sheet; a
			// single-cell result returns null.
			object mi = new ColdObservable(MainBus, -1, secondaryAddress, readAddress, IssueMarker, 0, false);
			DoubleOps secContextInfo = LastPoint.Locate();
			secContextInfo.TestOneClause(MainBus);
			object res = ((ColdObservable)mi).GetSetting3(null, secContextInfo, new TEvalState(), new CodeTimer());

			if (res is TFlxFormulaErrorValue) return res;

			TCellRef[] ar = res as TCellRef[];
			if (ar != null && ar.Length == 2) return new TXlsNamedRange("", 0, ar[0].Current, ar[0].Connection, ar[0].Forwarders, ar[1].Connection, ar[1].Forwarders, 0);

			return null;
		}

		private static void ReadAsText(string CommitSequence, out string ServiceCtor, out string Frontbrakes)
		{
			// The inside text is everything after the opening token except the final character.
			// For a six-character text with the token at index 1, Substring(2, 3) keeps characters
			// 2 to 4. Exceptions raised here surface in SendChange's catch as ErrRef.
			int bracketPos = CommitSequence.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen));
			if (bracketPos < 0)
			{
				ServiceCtor = CommitSequence;
				Frontbrakes = "";
				return;
			}

			ServiceCtor = CommitSequence.Substring(0, bracketPos);
			Frontbrakes = CommitSequence.Substring(bracketPos + 1, CommitSequence.Length - bracketPos - 2);
		}

		internal override object GetSetting3(ChangePassword HasChildren, DoubleOps PublicAccess, TEvalState Artists, CodeTimer LuisActionType)
		{
			bool isA1 = true;
			object paramError = null;

			// With more than one argument, the style flag is evaluated before the address. A
			// failure is held in paramError, so the address is still evaluated, and paramError
			// wins over an address error. With one argument isA1 stays true.
			if (OldParameter > 1)
			{
				object styleParam = HasChildren.Reshow(PublicAccess, Artists, LuisActionType);
				if (styleParam is TFlxFormulaErrorValue) paramError = styleParam;
				if (paramError == null && !NotFound.TestUpdate(styleParam, out isA1)) paramError = TFlxFormulaErrorValue.ErrValue;
			}

			object address = HasChildren.Reshow(PublicAccess, Artists, LuisActionType);
			if (address is TFlxFormulaErrorValue)
			{
				if (paramError != null) return paramError;
				return address;
			}

			// In array mode each entry of a 2D address array is converted separately, every slot
			// gets paramError if there is one, and PQQPTermType is set on the state.
			if (PublicAccess.Division && Artists.Wrapped)
			{
				object[,] addresses = address as object[,];
				if (addresses != null)
				{
					object[,] results = new object[addresses.GetLength(0), addresses.GetLength(1)];
					for (int r = 0; r < results.GetLength(0); r++)
						for (int c = 0; c < results.GetLength(1); c++)
						{
							if (paramError != null) results[r, c] = paramError;
							else results[r, c] = SendChange(PublicAccess, isA1, addresses[r, c]);
						}

					Artists.PQQPTermType = true;
					return results;
				}
			}

			if (paramError != null) return paramError;
			return SendChange(PublicAccess, isA1, address);
		}

		private static object SendChange(DoubleOps Splorg, bool CultureService, object FillText)
		{
			if (FillText is TFlxFormulaErrorValue) return FillText;
			// BeforeSelf converts the value using the context's TableName before it is read as
			// text.
			FillText = NotFound.BeforeSelf(FillText, Splorg.TableName);

			try
			{
				string address = LogWriter.RemoveHandlers(FillText);
				int sheet1, sheet2, row1, col1, row2, col2;
				ExcelFile workbook;
				string bookName;

				// WithOne also receives the context's two one-based position numbers, the same
				// expressions that RemoveAssembly and CallStackPanel return when called without
				// arguments.
				if (!TgaExporter.WithOne(Splorg.SocketTimeout, address, Splorg.ChainIndex, out workbook, out bookName,
					out sheet1, out sheet2, out row1, out col1, out row2, out col2,
					CultureService ? TReferenceStyle.A1 : TReferenceStyle.R1C1,
					checked(Splorg.Answer + 1 + Splorg.CodeWrite), checked(Splorg.ConstantField + 1 + Splorg.Whitespace)))
				{
					object named = SwapSides(Splorg, out workbook, address);
					if (named is TFlxFormulaErrorValue) return named;

					TXlsNamedRange namedRange = named as TXlsNamedRange;
					// Text that does not parse must name a range bound to a sheet (SheetIndex
					// above 0); anything else gives ErrRef.
					if (namedRange == null || namedRange.SheetIndex <= 0) return TFlxFormulaErrorValue.ErrRef;

					sheet1 = namedRange.SheetIndex;
					sheet2 = namedRange.SheetIndex;
					row1 = namedRange.Top;
					col1 = namedRange.Left;
					row2 = namedRange.Bottom;
					col2 = namedRange.Right;
				}

				// Both corners are validated with GetTopicSender. Identical corners return a
				// single TCellRef; otherwise the result is a two-element array ordered first,
				// last.
				if (!NotFound.GetTopicSender(sheet1, row1, col1)) return TFlxFormulaErrorValue.ErrRef;
				if (!NotFound.GetTopicSender(sheet2, row2, col2)) return TFlxFormulaErrorValue.ErrRef;

				TCellRef first = new TCellRef(workbook, sheet1, row1, col1);
				if (sheet1 == sheet2 && row1 == row2 && col1 == col2) return first;

				TCellRef last = new TCellRef(workbook, sheet2, row2, col2);
				return new TCellRef[] { first, last };
			}
			catch (Exception)
			{
				return TFlxFormulaErrorValue.ErrRef;
			}
		}

	}
}
