/*
 * Implements a set of worksheet functions for the formula evaluator: converting text to a number
 * with chosen decimal and group separators, building a time of day from three parts, today's date,
 * testing whether a cell holds a formula, a constant #N/A, CELL-style information about a
 * reference, and arrays of random numbers or stepped sequences. Most classes override Evaluate and
 * pull their arguments from the token list with EvaluateNext, reading them last argument first, so
 * optional trailing arguments are read before required leading ones. An argument of type
 * ToolBarButton is treated as omitted and keeps its default, and an error value read from an
 * argument is returned at once. Functions that accept arrays size their result from the argument
 * shapes and fill it cell by cell.
 */
using System;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 1591 

namespace FlexCel.Core
{
	#region Settings
	/// <summary>
	/// Converts a text value into a number using a decimal separator and a group separator that the
	/// formula may pass, either as single values or as arrays that are matched against the text
	/// argument cell by cell.
	/// </summary>
	internal sealed class Settings: TFunctionToken
	{
		internal Settings(int KeyRemapMode, TParsedTokenKind QuitMenuItem, TFunctionAndCache SystemState): base(KeyRemapMode, QuitMenuItem, SystemState) {}

		/// <summary>
		/// Arguments are read in reverse: the optional group separator (third), then the optional
		/// decimal separator (second), then the value. When no group separator is given it comes
		/// from the current culture, and decimalIsString lets SupportsXLS swap a clashing pair; the
		/// decimal still comes from the formula when two arguments are given. A failed separator
		/// read is kept and returned only after the value is read, so an error in the value wins,
		/// then a decimal error, then a group error.
		/// </summary>
		internal override object Evaluate(TParsedTokenList QueueCount, TFormulaCellContext PreviousChar, TRangeAggregator RollbackCalled, TEvalState MyProperty, TEvaluationId HttpsRequired)
		{
			char group, decimalToken;
			char[,] groupMask = null;
			char[,] decMask = null;

			bool decimalIsString = false;
			object groupError = null;
			object decError = null;

			if (FArgCount > 2)
			{
				// On error the mask is cleared and the char set to '\0'; groupError keeps the
				// error so it can be returned after the value is evaluated.
				if (!TryGetBySecond(QueueCount, PreviousChar, MyProperty, HttpsRequired, out group, out groupMask, out groupError)) {groupMask = null; group = '\0';}
			}
			else
			{
				// Only the first character of the culture's separator is used.
				group = ConvertToChar(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
				decimalIsString = true;
			}

			if (FArgCount > 1)
			{
				if (!TryGetBySecond(QueueCount, PreviousChar, MyProperty, HttpsRequired, out decimalToken, out decMask, out decError)) {decMask = null; decimalToken = '\0';}
			}
			else 
				decimalToken = ConvertToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			object resultValue = QueueCount.EvaluateNext(PreviousChar, MyProperty, HttpsRequired);
			if (resultValue is TFlxFormulaErrorValue) return resultValue;

			if (decError != null) return decError;
			if (groupError != null) return groupError;

			object[,] resultArray, valueArray;
			// The array path runs when the value or either separator is an array. MakeName turns
			// scalar separators into 1x1 arrays and sizes the result to the largest row and column
			// counts, so a scalar text with a 1x3 decimal array gives a result at least 1x3.
			if (TParsedToken.IsBaseProperty(resultValue, out valueArray) || decMask != null || groupMask != null)
			{
				MakeName(ref valueArray, ref decMask, ref groupMask, resultValue, decimalToken, group, out resultArray);
				for (int i = 0; i < resultArray.GetLength(0); i++)
				{
					for (int j = 0; j < resultArray.GetLength(1); j++)
					{
						object result; char dMask; char gMask;
						// A cell is converted only when all three per-cell reads report success.
						if (TParsedToken.SetPosition(ref resultArray, ref valueArray, i, j, out result) && TParsedToken.FreeCachedData(ref resultArray, ref decMask, i, j, out dMask) && TParsedToken.FreeCachedData(ref resultArray, ref groupMask, i, j, out gMask))
							resultArray[i, j] = SupportsXLS(result, dMask, gMask, PreviousChar.Dates1904, decimalIsString);
					}
				}
				return TParsedToken.SetFullName(resultArray);
			}
            
			// Scalar path: a single conversion with one decimal and one group char.
			return SupportsXLS(resultValue, decimalToken, group, PreviousChar.Dates1904, decimalIsString);

		
		}

		/// <summary>
		/// Grows the row count DocComment and column count DumbName to cover RequestId, never
		/// letting either be below 1; a null array only applies that minimum of 1.
		/// </summary>
		internal static void NameForType(char[,] RequestId, ref int DocComment, ref int DumbName)
		{
			if (DocComment < 1) DocComment = 1;
			if (DumbName < 1) DumbName = 1;

			if (RequestId == null) return;
			if (RequestId.GetLength(0) > DocComment) DocComment = RequestId.GetLength(0);
			if (RequestId.GetLength(1) > DumbName) DumbName = RequestId.GetLength(1);	
		}

		/// <summary>
		/// Fills ContainerName from the value, replaces null separator masks with 1x1 arrays of the
		/// scalar chars, then allocates AStringArray with the largest row count (IsLocalize) and
		/// column count (Abstract) found. Dominates leaves existing arrays alone, so a mask read
		/// from the formula keeps its own shape.
		/// </summary>
		private void MakeName(ref object[,] ContainerName, ref char[,] FloatProperty, ref char[,] DotToken, object Sub2ProperName, char CausesDirty, char ServiceName, out object[,] AStringArray)
		{
			TParsedToken.SetName(ref ContainerName, Sub2ProperName);		
			Dominates(ref FloatProperty, CausesDirty);
			Dominates(ref DotToken, ServiceName);

			int Abstract = 1;
			int IsLocalize = 1;

			TParsedToken.Decompress(ContainerName, ref IsLocalize, ref Abstract);
			NameForType(FloatProperty, ref IsLocalize, ref Abstract);
			NameForType(DotToken, ref IsLocalize, ref Abstract);

			AStringArray = new object[IsLocalize, Abstract]; 
		}

		/// <summary>
		/// Reads the next argument as a separator. Returns false only when that argument is an
		/// error, handed back in LastMessage; an array fills FoundRoutes with the first char of
		/// each element's text, while a scalar sets HasDynamic and leaves FoundRoutes null.
		/// </summary>
		private bool TryGetBySecond(TParsedTokenList IsDelegate, TFormulaCellContext IsAmbiguous, TEvalState PocoProperty, TEvaluationId BufferedOutput, out char HasDynamic, out char[,] FoundRoutes, out object LastMessage)
		{
			LastMessage = null;
			FoundRoutes = null;
			HasDynamic = '\0';

			object groups = IsDelegate.EvaluateNext(IsAmbiguous, PocoProperty, BufferedOutput);
			if (groups is TFlxFormulaErrorValue) {LastMessage = groups; return false;}

			object[,] groupsArray;
			if (CreateWriter(groups, out FoundRoutes, out groupsArray))
			{
				for (int i = 0; i < FoundRoutes.GetLength(0); i++)
				{
					for (int j = 0; j < FoundRoutes.GetLength(1); j++)
					{
						FoundRoutes[i, j] = ConvertToChar(groupsArray[i, j]);
					}
				}
			}
			else HasDynamic = ConvertToChar(groups);
			return true;
		}

		/// <summary>
		/// Wraps a scalar char into a 1x1 array when FileID is null, so the per-cell loop can read
		/// every separator as an array.
		/// </summary>
		internal static void Dominates(ref char[,] FileID, char ObjectsToParse)
		{
			if(FileID == null)
			{
				FileID = new char[1,1];
				FileID[0,0] = ObjectsToParse;
			}
		}

		/// <summary>
		/// Returns the first character of the value's text, or '\0' for an omitted argument or
		/// empty text; '\0' later makes SupportsXLS return #VALUE!. For example "::" gives ':'.
		/// </summary>
		private static char ConvertToChar(object CustomMapper)
		{
			if (CustomMapper is ToolBarButton) return '\0';
			string s = ReactiveList.ValueToText(CustomMapper);
			if (string.IsNullOrEmpty(s)) return '\0';
			return s[0];
		}

		/// <summary>
		/// Returns true only for an object[,] value, exposing it in KeyMaker and allocating a char
		/// array of the same rows and columns in CalendarBase for the caller to fill.
		/// </summary>
		internal static bool CreateWriter(object IsReturnValue, out char[,] CalendarBase, out object[,] KeyMaker)
		{
			KeyMaker = null;
			CalendarBase = null;
			KeyMaker = IsReturnValue as object[,];
			if (KeyMaker == null) return false;
			CalendarBase = new char[KeyMaker.GetLength(0), KeyMaker.GetLength(1)];
			return true;
		}

		/// <summary>
		/// Converts one value with decimal char Extrainfo and group char ItemLayouts. Text is
		/// normalized and parsed as a number, then as a date; booleans give #VALUE!, DateTime
		/// values become serial numbers under the PaidDate setting (callers pass Dates1904), and
		/// other values go through TryHandleChar.
		/// </summary>
		private static object SupportsXLS(object VarianceToken, char Extrainfo, char ItemLayouts, bool PaidDate, bool LengthInMeters)
		{
			if (ItemLayouts == '\0') return TFlxFormulaErrorValue.ErrValue; 
			if (Extrainfo == '\0') return TFlxFormulaErrorValue.ErrValue; 

			// Only when the group came from the culture default: if both separators match, the
			// group is replaced by whichever culture separator differs from the decimal char.
			if (LengthInMeters && Extrainfo == ItemLayouts)
			{
				//Some cultures use the same value as the decimal and the group separator.
				//In that case, excel tries to use the other one instead of the passed value.
				if (Extrainfo.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
					ItemLayouts = ConvertToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				else
					ItemLayouts = ConvertToChar(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
			}
			
			// The two separators must still differ after that adjustment.
			if (Extrainfo == ItemLayouts) return TFlxFormulaErrorValue.ErrValue; 

			string VarianceToken_s = VarianceToken as string;
			if (VarianceToken_s != null)
			{
				// Spaces are dropped before any separator handling, so "1 234" is treated as
				// "1234".
				VarianceToken_s = VarianceToken_s.Replace(" ", "");

				//group string must not contain a decimal separator (except in en-US), 
				//and decimal separator is not valid if contains a number char (because it is part of a number)
				if (ItemLayouts.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator && !char.IsNumber(Extrainfo))
					VarianceToken_s = VarianceToken_s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, Extrainfo.ToString());	
			
				// Culture separators typed in the text are mapped onto the requested ones, because
				// the later parse only knows the requested pair; the statement above does the same
				// for the culture decimal separator, except when the group char is that separator
				// or the decimal char is a digit.
				if (Extrainfo.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
					VarianceToken_s = VarianceToken_s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, ItemLayouts.ToString());	

				//check for groupchar errors
				int pos1 = VarianceToken_s.LastIndexOf(ItemLayouts);
				int pos2 = VarianceToken_s.LastIndexOf(Extrainfo);

				// A group char after the last decimal char gives #VALUE!. Example with decimal '.'
				// and group ',': in "2.5,1" the comma is at 3 and the dot at 1, so 3 > 1 fails.
				if (pos1 >= 0 && pos2 >= 0 && pos1 > pos2)
					return TFlxFormulaErrorValue.ErrValue; 

				// Once their position is checked, group chars carry no value and are removed; with
				// decimal ',' and group '.', "1.234,5" passes the check (dot at 1, comma at 5) and
				// becomes "1234,5".
				VarianceToken_s = VarianceToken_s.Replace(ItemLayouts.ToString(), "");
				// Strips a sign and percent signs and returns the factor to apply after parsing.
				double factor = TestGDC(ref VarianceToken_s);

				// Text made only of spaces, group chars, a sign or percent signs converts to 0.
				if (VarianceToken_s.Length == 0) return 0;

				double ndouble = 0;
				DateTime dt;

				// The cloned culture carries the requested separators for numbers, currency and
				// percent, so "1234,5" from the trace above is parsed with ',' as the decimal
				// separator, without changing the current culture.
				CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();

				ci.NumberFormat.NumberDecimalSeparator = Extrainfo.ToString();
				ci.NumberFormat.CurrencyDecimalSeparator = Extrainfo.ToString();
				ci.NumberFormat.PercentDecimalSeparator = Extrainfo.ToString();
				
				ci.NumberFormat.NumberGroupSeparator = ItemLayouts.ToString();
				ci.NumberFormat.CurrencyGroupSeparator = ItemLayouts.ToString();
				ci.NumberFormat.PercentGroupSeparator = ItemLayouts.ToString();

				// The parsed number is scaled by the factor from TestGDC, e.g. "-50%" parses "50"
				// and returns 50 * -0.01 = -0.5.
				if (ActionCallBase.ConvertToArray(VarianceToken_s, ci, out ndouble))
					return ndouble * factor;
				
				// Text that isn't a number may still be a date, returned as its serial number.
				if (ActionCallBase.ContinueReply(VarianceToken_s, PaidDate, out dt))
					return FlxDateTime.ToOADate(dt, PaidDate);

				return TFlxFormulaErrorValue.ErrValue; 
			}

			if (VarianceToken is bool) return TFlxFormulaErrorValue.ErrValue;
			if (VarianceToken is DateTime) return FlxDateTime.ToOADate((DateTime)VarianceToken, PaidDate);

			double doubleValue = 0;
			if (TParsedToken.TryHandleChar(VarianceToken, out doubleValue, PaidDate))
				return doubleValue;
			
			return TFlxFormulaErrorValue.ErrValue; 
		}
		
		/// <summary>
		/// Removes a leading '+' or '-', at most one leading '%' and any number of trailing '%'
		/// from ViewportHeight, returning the sign times 0.01 per percent. Example: "-50%" leaves
		/// "50" and returns -0.01; "5%%" leaves "5" and returns 0.0001.
		/// </summary>
		private static double TestGDC(ref string ViewportHeight)
		{
			double res = 1.0;
			int start = 0;
			if (ViewportHeight.Length > 0)
			{
				if (ViewportHeight[0] == '-' || ViewportHeight[0] == '+')
				{
					if (ViewportHeight[0] == '-') res = -res;
					start++;
				}
			}
			int preCount = 0;
			while (start < ViewportHeight.Length && ViewportHeight[start] == '%')
			{
				start++;
				preCount++;
				// Two leading '%' signs return factor 1 with the text left as it was, sign and
				// percents included, for the parser to judge.
				if (preCount > 1) return 1;
				res /= 100.0;
			}

			ViewportHeight = ViewportHeight.Substring(start);
			int postCount = 0;
			// Counts trailing '%' from the end without shortening the string; the cut happens once
			// after the loop.
			while (ViewportHeight.Length > 0 && ViewportHeight[ViewportHeight.Length - 1 - postCount] == '%')
			{
				postCount++;
				res /= 100.0;
			}

			ViewportHeight = ViewportHeight.Substring(0, ViewportHeight.Length - postCount);
			
			// With no sign and no percent the factor is exactly 1; "-50" returns -1 with the text
			// "50", so the sign is restored by the multiplication.
			if (start + postCount == 0) return 1;
			return res;
		}
	}
	#endregion  

	#region MapReader
	/// <summary>
	/// Builds a time of day from three numeric arguments and returns it as a fraction of a day.
	/// </summary>
	internal sealed class MapReader: TBaseClass
	{
		internal MapReader(TParsedTokenKind IsNested, TFunctionAndCache Rulers): base(3, IsNested, Rulers) {}
		
		/// <summary>
		/// The value read into hour is used as seconds, minute as minutes and second as hours, with
		/// integer division carrying overflow upward. Example: hour 90, minute 0, second 1 gives
		/// seconds 90 % 60 = 30, minutes (0 + 90/60) % 60 = 1 and hours (1 + 1/60) % 24 = 1, i.e.
		/// 01:01:30.
		/// </summary>
		protected override object OnGotFocus(double[] SalePrice, bool ResetEmailSent)
		{
			TFlxFormulaErrorValue err;

			int hour = 0;
			// An argument that can't become an int gives #NUM!; the error from LoadData is not
			// used.
			if (!TParsedToken.LoadData(SalePrice[0], out hour, out err)) return TFlxFormulaErrorValue.ErrNum;

			int minute = 0;
			if (!TParsedToken.LoadData(SalePrice[1], out minute, out err)) return TFlxFormulaErrorValue.ErrNum;

			int second = 0;
			if (!TParsedToken.LoadData(SalePrice[2], out second, out err)) return TFlxFormulaErrorValue.ErrNum;

			// Hours wrap at 24, so whole days drop out before the DateTime is built.
			double resultd = FlxDateTime.ToOADate(new DateTime(1, 1, 1, (second + (minute + hour/60)/60) % 24, (minute + hour/60) % 60, hour % 60), false, false);

			// Only the fractional part of the serial is kept, e.g. 12:00:00 gives 0.5.
			return resultd - Math.Floor(resultd);
		}
	}
	#endregion

	#region Setting Match
	/// <summary>
	/// Returns today's date as a whole serial number in the workbook's date system, dropping the
	/// time of day.
	/// </summary>
	internal sealed class SettingMatch: TFunctionToken
	{
		internal SettingMatch(TParsedTokenKind Redirect, TFunctionAndCache FormatProvider): base(0, Redirect, FormatProvider) {}

		internal override object Evaluate(TParsedTokenList MaxDistance, TFormulaCellContext IndexBounds, TRangeAggregator NeedDetail, TEvalState InToken, TEvaluationId InnerFormat)
		{ 
			return Math.Floor(FlxDateTime.ToOADate(DateTime.Now, IndexBounds.Dates1904));
		}
	}
	#endregion 

	#region WackyPerson
	/// <summary>
	/// Takes one reference and reports whether the referenced cell holds a formula: a bool for a
	/// single cell, or an array of bools for a two-corner area on one sheet of one workbook.
	/// </summary>
	internal sealed class WackyPerson: TFunctionToken
	{
		internal WackyPerson(TParsedTokenKind CorDebug, TFunctionAndCache Connections): base(1, CorDebug, Connections) {}

		internal override object Evaluate(TParsedTokenList BindingParser, TFormulaCellContext TargetForm, TRangeAggregator ExprClassName, TEvalState MaxColor, TEvaluationId Authors)
		{ 
			object reference = BindingParser.TestMonthShift(TargetForm, MaxColor, Authors);
			TCellRef singleRef = reference as TCellRef;
			if (singleRef != null)
			{
				return GetStackRange(singleRef);
			}

			TCellRef[] multiRef = reference as TCellRef[];
			// Only an area whose two corners share the same workbook object and sheet is expanded;
			// anything else gives #NAME?.
			if (multiRef != null && multiRef.Length == 2 && (object)multiRef[0].Defaulto == (object)multiRef[1].Defaulto && multiRef[0].FireMethod == multiRef[1].FireMethod)
			{
				int firstRange = multiRef[0].FireMethod;
				int lastRange = multiRef[1].FireMethod;

				int firstRow = multiRef[0].GetterRole;
				int lastRow = multiRef[1].GetterRole;

				int firstCol = multiRef[0].Scrollable;
				int lastCol = multiRef[1].Scrollable;

				// The bounds pass through GetPeopleAsync before they size the result, which holds
				// one element per cell from firstRow/firstCol to lastRow/lastCol.
				TParsedToken.GetPeopleAsync(ref firstRange, ref lastRange, ref firstRow, ref firstCol, ref lastRow, ref lastCol);
 
				object[,] res = new object[lastRow - firstRow + 1, lastCol - firstCol + 1];
				// One TCellRef is reused and moved over every cell, since GetStackRange only reads
				// it.
				TCellRef tempRef = new TCellRef(multiRef[0].Defaulto, firstRange, 0, 0);
				for (int i = firstRow; i <= lastRow; i++)
				{
					for (int j = firstCol; j <= lastCol; j++)
					{
						tempRef.GetterRole = i;
						tempRef.Scrollable = j;
						res[i - firstRow, j - firstCol] = GetStackRange(tempRef);
					}
				}
				return res;
			}
			return TFlxFormulaErrorValue.ErrName; 
		}

		/// <summary>
		/// A cell counts as a formula when its stored value is a TFormula; a reference with no
		/// workbook gives false.
		/// </summary>
		private static object GetStackRange(TCellRef ZOrder)
		{
			if (ZOrder.Defaulto == null) return false;
			int format = -1;
			object result = ZOrder.Defaulto.GetCellValue(ZOrder.FireMethod, ZOrder.GetterRole, ZOrder.Scrollable, ref format);
			return result is TFormula;
		}
	}
	#endregion

	#region Object Name
	/// <summary>
	/// Takes no arguments and always evaluates to #N/A.
	/// </summary>
	internal sealed class ObjectName: TFunctionToken
	{
		internal ObjectName(TParsedTokenKind MaxStackSize, TFunctionAndCache EventType): base(0, MaxStackSize, EventType) {}
		
		internal override object Evaluate(TParsedTokenList MiddleName, TFormulaCellContext GotDefault, TRangeAggregator IsMacro, TEvalState IsNewSlot, TEvaluationId KeyNonceStore) 
		{ 
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
	#endregion
	
	#region ScopeDocument
	/// <summary>
	/// Returns information about a referenced cell, chosen by a type keyword that may be written in
	/// English or in several other languages.
	/// </summary>
	internal sealed class ScopeDocument: TFunctionToken
	{
		/// <summary>
		/// Sentinel compared with the result of Listen; any other value is returned as the error.
		/// </summary>
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal ScopeDocument(int ServicePoint, TParsedTokenKind SpaRoom3, TFunctionAndCache Deletions): base(ServicePoint, SpaRoom3, Deletions) {}
       	
		internal override object Evaluate(TParsedTokenList AuthorityUrl, TFormulaCellContext SetMethod, TRangeAggregator NameSpecified, TEvalState KbQuestion, TEvaluationId IsAutoInc)
        {
			// Both the type keyword and the reference are required.
			if (FArgCount < 2) return TFlxFormulaErrorValue.ErrNA;

			TCellRef reference = null;
			TCellRef defRef = null;
			object[,] errorArray = null;
			string type = null;

			// Listen reads the reference argument into reference and defRef; a result other than
			// NoError is returned unchanged.
			TFlxFormulaErrorValue err = TParsedToken.Listen(AuthorityUrl, SetMethod, KbQuestion, IsAutoInc, out reference, out defRef, out errorArray, false);
			if (err != NoError) return err;

			// Both refs must share the same workbook object and sheet, and InitMocks must accept
			// the sheet, or the result is #VALUE!.
			if ((object)reference.Defaulto != (object)defRef.Defaulto || reference.FireMethod != defRef.FireMethod || !TParsedToken.InitMocks(reference.FireMethod, 1, 1)) return TFlxFormulaErrorValue.ErrValue;
	
			// The type keyword is the first argument, so it is read after the reference.
			object opt = AuthorityUrl.EvaluateNext(SetMethod, KbQuestion, IsAutoInc);
			if (opt is TFlxFormulaErrorValue) return opt;

			type = ReactiveList.ValueToText(opt);
			if (type == null) return TFlxFormulaErrorValue.ErrValue;

			// The keyword is lowered so matching ignores case; an unknown keyword falls through to
			// #VALUE!.
			type = type.ToLower();
			switch (type)
			{
				//=CELL("row")

				case "row"://en-US
				case "fila"://es, pt-BR
				case "redak"://hr
				case "řádek"://cs
				case "række"://da
				case "rij"://nl
				case "rivi"://fi
				case "ligne"://fr
				case "zeile"://DE
				case "sor"://HU
				case "riga"://IT
				case "жол"://KK
				case "rad"://NO
				case "wiersz"://PL
				case "lin"://RO
				case "строка"://ru
				case "riadok"://sk
				case "vrstica"://slv
				case "sat"://TR
				case "рядок"://uk
					// Row and column are returned as doubles so they behave as numbers in
					// formulas.
					return (double)reference.GetterRole;

				//=CELL("col")
				case "col"://en-US
				case "columna"://es, pt-BR
				case "стовпець"://uk
				case "stupac"://hr
				case "sloupec"://cs
				case "kolonne"://da
				case "kolom"://nl
				case "sarake"://fi
				case "colonne"://fr
				case "spalte"://DE
				case "oszlop"://HU
				case "kol"://IT
				case "баған"://KK
				case "kolumna"://NO
				case "столбец"://ru
				case "stĺpec"://sk
				case "sto"://sl-SL
				case "süt"://TR
					return (double)reference.Scrollable;

				//=CELL("address")
				case "address"://en-US
				case "dirección"://es, pt-BR
				case "adresa"://hr
				case "odkaz"://cs
				case "adresse"://da
				case "adres"://nl
				case "osoite"://fi
				case "enderezo":
				case "indirizzo"://IT
				case "мекенжай"://KK
				case "cím"://HU
				case "endereço":
				case "адрес"://ru
				case "direccion":
				case "adress":
				case "адреса"://uk
					// The bracketed workbook name is added only for a reference into another
					// workbook that has a ProgramStart name; the sheet name is added when the
					// workbook or sheet differs from the formula's own, so a same-sheet reference
					// gives a bare address.
					string resultRef = String.Empty;
					if ((object)SetMethod.Workbook != (object)reference.Defaulto && reference.ProgramStart != null)
						resultRef += TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen).ToString() + reference.ProgramStart + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose).ToString();
					if ((object)SetMethod.Workbook != (object)reference.Defaulto || SetMethod.FreeText != reference.FireMethod)
						resultRef += reference.Defaulto.GetSheetName(reference.FireMethod);
                
					// Row and column are both absolute, and the workbook's R1C1 option picks the
					// notation.
					TCellAddress cell = new TCellAddress(resultRef, reference.GetterRole, reference.Scrollable, true, true);
					if (SetMethod.Workbook.OptionsR1C1)
						return cell.CellRefR1C1(reference.GetterRole, reference.Scrollable);
					else
						return cell.CellRef;

				case "contents":
				case "contenido":
				case "sadržaj":
				case "obsah":
				case "indhold":
				case "inhoud":
				case "sisältö":
				case "contenu":
				case "contidos"://gl
				case "inhalt":
				case "tartalom":
				case "contenuto":
				case "мазмұны"://KK
				case "innhold":
				case "zawartość":
				case "conteúdo":
				case "содержимое":
				case "innehåll":
				case "içerik":
				case "вміст":
					// Returns the evaluated value of the referenced cell.
					return reference.Defaulto.Adjust(reference.FireMethod, reference.GetterRole, reference.Scrollable, -1, KbQuestion, IsAutoInc);
				
				case "type":
				case "tipo":
				case "vrsta":
				case "typ":
				case "værditype":
				case "tyyppi":
				case "típus":
				case "түр"://KK
				case "종류"://ko
				case "verditype":
				case "тип"://ru
				case "tür":
					// Classifies the evaluated value: null gives "b" (blank), string or rich text
					// gives "l" (label), anything else gives "v".
					object content = reference.Defaulto.Adjust(reference.FireMethod, reference.GetterRole, reference.Scrollable, -1, KbQuestion, IsAutoInc);
					if (content == null) return "b";
					if (content is string || content is TRichString) return "l";
					return "v";

				case "protect":
				case "proteger":
				case "zaštiti"://hr
				case "zámek"://cs
				case "beskyt"://da
				case "bescherming"://nl
				case "suojaus"://fi
				case "protege":
				case "protexer":
				case "schutz":
				case "védett":
				case "proteggi"://IT
				case "қорғаныс"://KK
				case "beskytt"://NO
				case "ochrona"://pl-PL
				case "защита"://ru
				case "chrániť"://sk
				case "skydd"://SV
				case "koruma"://TR
				case "захист"://uk
					// Reads the Locked flag of the cell's format; the result is the int 1 or 0.
					int format = reference.Defaulto.GetCellFormat(reference.FireMethod, reference.GetterRole, reference.Scrollable);
					if (reference.Defaulto.GetFormat(format).Locked) return 1;
					return 0;

				case "prefix":
				case "prefijo":
				case "prefiks":
				case "foranstillet":
				case "voorvoegsel":
				case "etuliite":
				case "prefixe":
				case "prefixo":
				case "präfix":
				case "előtag":
				case "prefisso":
				case "префикс":
				case "vloženýznak":
				case "önek":
				case "префікс":
					int lfc = -1;
					// GetCellValue also returns the cell's format index in lfc, which selects the
					// alignment used below.
					object value = reference.Defaulto.GetCellValue(reference.FireMethod, reference.GetterRole, reference.Scrollable, ref lfc);
					TFlxFormat fmt = reference.Defaulto.GetFormat(lfc);

					// Only text values get a prefix char chosen by horizontal alignment; other
					// values give an empty string.
					if (value is string ||value is TRichString)
					{ 
						switch (fmt.HAlignment)
						{
							case THFlxAlignment.center:
							case THFlxAlignment.center_across_selection: return "^";
							case THFlxAlignment.right: return "\"";
							case THFlxAlignment.fill: return "\\";
							//left or general downlevels to an apostrophe in pre 2000 versions of excel.
							default: return "'"; 
						}
					}
					return String.Empty; 

				case "width":
				case "ancho":
				case "širina":
				case "šířka":
				case "bredde":
				case "breedte"://nl
				case "leveys"://fi
				case "largeur"://fr
				case "largura"://poc
				case "breite"://de
				case "széles"://hu
				case "larghezza"://IT
				case "ені"://KK
				case "bredd"://no
				case "szerokość"://pl-PL
				case "ширина"://ru
				case "šírka"://sk
				case "genişlik"://TR
				case "довжина"://uk
					//Excel gets the colwidth and rounds it.
					double w = Math.Round(reference.Defaulto.GetColWidth(reference.FireMethod, reference.Scrollable, true) / 256.0 - 0.75);
					// Very narrow columns can round below zero, so they are clamped to 0.
					if (w < 0) return 0;
					return w; 

				case "filename":
				case "nombrearchivo"://es
				case "naziv.datoteke"://hr
				case "názevsouboru"://cs,sk
				case "filnavn"://da
				case "bestandsnaam"://nl
				case "tiedostonnimi"://fi
				case "nomfichier"://fr
				case "nomeficheiro"://pt_PT
				case "dateiname"://DE
				case "filenév"://HU
				case "nomefile"://IT
				case "файлатауы"://KK
				case "nazwa_pliku"://pl-PL
				case "nome.arquivo"://pt-BR
				case "nome.ficheiro"://pt-PT
				case "имяфайла"://ru,uk
				case "názovsúboru"://sk	
				case "filnamn"://sv
				case "dosyaadi"://TR
				case "ім`я_файлу"://uk
					// A workbook with no file name still yields "[]" followed by the sheet name;
					// only the file part of the path is kept.
					string fileName = reference.Defaulto.ActiveFileName;
					if (fileName == null) fileName = ""; 
					return "[" + System.IO.Path.GetFileName(fileName) + "]" + reference.Defaulto.GetSheetName(reference.FireMethod);

				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}
	}
			
	#endregion
    
	#region Credential
	/// <summary>
	/// Returns a rows by columns array of random numbers between a minimum and a maximum,
	/// optionally whole numbers, where each bound and the integer flag may be an array read per
	/// cell.
	/// </summary>
	internal class Credential : TFunctionToken
    {
        internal Credential(int LessSource, TParsedTokenKind ReadWindow, TFunctionAndCache ShouldValidate): base(LessSource, ReadWindow, ShouldValidate) {}
        
		/// <summary>
		/// Arguments are read last first: integer flag (5th), max (4th), min (3rd), columns (2nd),
		/// rows (1st). Omitted ones keep defaults of false, 1, 0, 1 and 1. Scalar arguments are
		/// validated here; array arguments are checked per cell in MinValue.
		/// </summary>
		internal override object Evaluate(TParsedTokenList NavPage3, TFormulaCellContext IsPrivate, TRangeAggregator QueryProtocol, TEvalState IndexCount, TEvaluationId AllowedMethods)
        {
            // Empezamos por el final.
            bool integer = false;
            object[,] integerArray = null;

            if (FArgCount > 4)
            {
                object test = NavPage3.EvaluateNext(IsPrivate, IndexCount, AllowedMethods);
                if (test is TFlxFormulaErrorValue) return test;
                if (!(test is ToolBarButton) && !TParsedToken.IsBaseProperty(test, out integerArray))
                {
                    if (!TParsedToken.UpdateSeats(test, out integer))
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            double max = 1;
            object[,] maxArray = null;
            if (FArgCount > 3)
            {
                object test = NavPage3.EvaluateNext(IsPrivate, IndexCount, AllowedMethods);
                if (test is TFlxFormulaErrorValue) return test;
                if (!(test is ToolBarButton) && !TParsedToken.IsBaseProperty(test, out maxArray))
                {
                    if (!TParsedToken.Whitespace(test, out max, IsPrivate.Dates1904))
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            double min = 0;
            object[,] minArray = null;
            if (FArgCount > 2)
            {
                object test = NavPage3.EvaluateNext(IsPrivate, IndexCount, AllowedMethods);
                if (test is TFlxFormulaErrorValue) return test;
                if (!(test is ToolBarButton) && !TParsedToken.IsBaseProperty(test, out minArray))
                {
                    if (!TParsedToken.Whitespace(test, out min, IsPrivate.Dates1904))
                        return TFlxFormulaErrorValue.ErrValue;
                }
            }

            // The min <= max check applies here only when both bounds are scalars.
            if (minArray == null && maxArray == null && min > max) return TFlxFormulaErrorValue.ErrValue;

            // Array bounds keep their whole defaults here, so only scalar bounds can fail this
            // check.
            if (integer)
            {
                if (Math.Round(min) != min) return TFlxFormulaErrorValue.ErrValue;
                if (Math.Round(max) != max) return TFlxFormulaErrorValue.ErrValue;
            }

            int col = 1;
            int row = 1;
            if (FArgCount > 1)
            {
                object test = NavPage3.EvaluateNext(IsPrivate, IndexCount, AllowedMethods);
                if (test is TFlxFormulaErrorValue) return test;
                if (!(test is ToolBarButton))
                {
                    TFlxFormulaErrorValue err;
                    if (!TParsedToken.SpecTestSub(test, out col, out err)) return err;
                    // Column and row counts below 1 give #VALUE!.
                    if (col < 1) return TFlxFormulaErrorValue.ErrValue;
                }
            }

            if (FArgCount > 0)
            {
                object test = NavPage3.EvaluateNext(IsPrivate, IndexCount, AllowedMethods);
                if (test is TFlxFormulaErrorValue) return test;
                if (!(test is ToolBarButton))
                {
                    TFlxFormulaErrorValue err;
                    if (!TParsedToken.SpecTestSub(test, out row, out err)) return err;
                    if (row < 1) return TFlxFormulaErrorValue.ErrValue;
                }
            }
            return MinValue(col, row, minArray, min, integerArray, integer, maxArray, max, IsPrivate.Dates1904);
        }

        /// <summary>
        /// Fills each cell with its own random value: an unreadable per-cell flag or bound gives
        /// #N/A, min above max or non-whole bounds in integer mode give #VALUE!. The integer branch
        /// spans max - min + 1 values and floors, so min 1 and max 6 yield 1 + NextDouble() * 6 in
        /// [1, 7), floored to 1 through 6.
        /// </summary>
        private static object MinValue(int cols, int rows, object[,] minArray, double min, object[,] integerArray, bool integer, object[,] maxArray, double max, bool running)
        {
            System.Random rnd = new System.Random();
            object[,] res = new object[rows, cols];

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // When the flag is an array, integer is overwritten for each cell, and so are
                    // min and max below when their arrays exist.
                    if (integerArray != null && !TParsedToken.UpdateSeats(TParsedToken.EnumDiff(integerArray, i, j), out integer))
                    {
                        res[i, j] = TFlxFormulaErrorValue.ErrNA; continue;
                    }
                    double newmin, newmax;

                    if (minArray != null)
                    {
                        if (!TParsedToken.Whitespace(TParsedToken.EnumDiff(minArray, i, j), out min, running)) { res[i, j] = TFlxFormulaErrorValue.ErrNA; continue; }
                        newmin = min;
                    }
                    else newmin = min;

                    if (maxArray != null)
                    {
                        if (!TParsedToken.Whitespace(TParsedToken.EnumDiff(maxArray, i, j), out max, running)) { res[i, j] = TFlxFormulaErrorValue.ErrNA; continue; }
                        newmax = max;
                    }
                    else newmax = max;

                    if (newmin > newmax) { res[i, j] = TFlxFormulaErrorValue.ErrValue; continue; }

                    if (integer)
                    {
                        if (Math.Round(newmin) != newmin || Math.Round(newmax) != newmax)
                        {
                            res[i, j] = TFlxFormulaErrorValue.ErrValue; continue;
                        }
                    }

                    double v;
                    if (integer)
                        v = Math.Floor(newmin + rnd.NextDouble() * (newmax - newmin + 1));
                    else
                        v = newmin + rnd.NextDouble() * (newmax - newmin);

                    // Clamping keeps the stored value inside the bounds if the arithmetic lands
                    // outside them.
                    res[i, j] = v;
                    if (v < newmin) res[i, j] = newmin;
                    if (v > newmax) res[i, j] = newmax;
                }
            }

            return res;
        }
    }
	#endregion

	#region WithContainer
	/// <summary>
	/// Returns a rows by columns array filled row by row with a sequence that starts at a value and
	/// grows by a step; either may be an array read per cell.
	/// </summary>
	internal class WithContainer: TFunctionToken
	{
		internal WithContainer(int PlaParent, TParsedTokenKind String1, TFunctionAndCache ValueOne): base(PlaParent, String1, ValueOne) {}
       
		/// <summary>
		/// Arguments are read last first: step (4th), start (3rd), columns (2nd), rows (1st), each
		/// defaulting to 1. Example: 2 rows, 3 columns, start 10, step 5 gives 10, 15, 20 on the
		/// first row and 25, 30, 35 on the second.
		/// </summary>
		internal override object Evaluate(TParsedTokenList AppSettings, TFormulaCellContext Param2, TRangeAggregator MainToolBar, TEvalState InferredType, TEvaluationId IsUnix)
		{
			double Step = 1;
			object[,] StepArray = null;
			if (FArgCount > 3)
			{
				object test = AppSettings.EvaluateNext(Param2, InferredType, IsUnix);
				if (test is TFlxFormulaErrorValue) return test;
				if (!(test is ToolBarButton) && !TParsedToken.IsBaseProperty(test, out StepArray))
				{
					if (!TParsedToken.Whitespace(test, out Step, Param2.Dates1904))
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			double From = 1;
			object[,] FromArray = null;
			if (FArgCount > 2)
			{
				object test = AppSettings.EvaluateNext(Param2, InferredType, IsUnix);
				if (test is TFlxFormulaErrorValue) return test;
				if (!(test is ToolBarButton) && !TParsedToken.IsBaseProperty(test, out FromArray))
				{
					if (!TParsedToken.Whitespace(test, out From, Param2.Dates1904))
						return TFlxFormulaErrorValue.ErrValue;
				}
			}

			int col = 1;
			if (FArgCount > 1)
			{
				object test = AppSettings.EvaluateNext(Param2, InferredType, IsUnix);
				if (test is TFlxFormulaErrorValue) return test;
				if (!(test is ToolBarButton))
				{
					TFlxFormulaErrorValue err;
					if (!TParsedToken.SpecTestSub(test, out col, out err)) return err;
						if (col < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}


			int row = 1;
			if (FArgCount > 0)
			{
				object test = AppSettings.EvaluateNext(Param2, InferredType, IsUnix);
				if (test is TFlxFormulaErrorValue) return test;
				if (!(test is ToolBarButton))
				{
					TFlxFormulaErrorValue err;
					if (!TParsedToken.SpecTestSub(test, out row, out err)) return err;
						if (row < 1) return TFlxFormulaErrorValue.ErrValue;
				}
			}

			object[,] res = new object[row, col];
			double actFrom = From;

			for (int i = 0; i < row; i++)
			{
				for (int j = 0; j < col; j++)
				{
					// With a start array each cell restarts from its own element, so the running
					// value only carries across cells when the start is a scalar; an unreadable
					// element gives #N/A and skips the step.
					if (FromArray != null)
						if (!TParsedToken.TryHandleChar(TParsedToken.EnumDiff(FromArray, i, j), out actFrom, Param2.Dates1904)) { res[i, j] = TFlxFormulaErrorValue.ErrNA; continue;}

					res[i, j] = actFrom;
				
					if (StepArray != null)
					{
						// A step array replaces Step for this cell, and that value also stays in
						// Step for the next cell.
						TParsedToken.TryHandleChar(TParsedToken.EnumDiff(StepArray, i, j), out Step, Param2.Dates1904);
					}
					// The step is added after the value is stored, so the first cell holds the
					// start itself.
					actFrom += Step; 
				}
			}
			return res;
		}
	}
	#endregion
}
