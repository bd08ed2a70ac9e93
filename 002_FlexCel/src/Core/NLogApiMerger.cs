/*
 * Formula function tokens that take their arguments from the token list and answer questions about
 * a value or a referenced cell: type tests, error codes, whether a cell holds a formula and what
 * its text is, cell details chosen by a keyword, and sheet counts. Sentinel is the shared base for
 * the one-argument tests. It evaluates the argument once and applies its subclass's TextMessage
 * either to that value or to each element of an array argument. The reference-based tokens read
 * ResolveResult values. When given a two-element range on one sheet, they build a result grid by
 * probing each cell in turn.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class NLogApiMerger: TFunctionToken
    {
        internal NLogApiMerger(TParsedTokenKind Token,TFunctionAndCache Definition):base(1,Token,Definition)
        {
        }

        internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
        {
            // True only when the evaluated argument is a Factory; the value itself is discarded.
            return Tokens.EvaluateNext(Info, State, Stack) is Factory;
        }
    }

	/// <summary>
	/// Base for one-argument tests whose answer for each value comes from TextMessage, so an array
	/// argument gives an array of answers.
	/// </summary>
	internal abstract class Sentinel: TFunctionToken
	{
		#region Interface
		protected Sentinel(TParsedTokenKind Token, TFunctionAndCache Definition): base(1, Token, Definition)
		{
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			object Parameter = Tokens.EvaluateNext(Info, State, Stack);

			object[,] arr;
			object[,] arrHint;
            // When SetMode reports an array, each answer is computed from the matching cell of
            // arrHint, written into arr and returned through SetFullName; otherwise the single
            // value is tested directly.
            if (TParsedToken.SetMode(Parameter, out arr, out arrHint))
			{
				for (int i = 0; i < arr.GetLength(0); i = checked(i + 1))
					for (int j = 0; j < arr.GetLength(1); j = checked(j + 1))
						arr[i,j] = TextMessage(arrHint[i,j]);

				return TParsedToken.SetFullName(arr);
			}

			return TextMessage(Parameter);
		}
		#endregion

		#region Abstract
		/// <summary>
		/// Must accept any value, errors included, because Evaluate passes error arguments on to it
		/// instead of returning them.
		/// </summary>
		protected abstract object TextMessage(object Value);
		#endregion
	}

    internal sealed class HoganServices: Sentinel
	{
		#region Interface

		internal HoganServices(TParsedTokenKind Token, TFunctionAndCache Definition): base(Token, Definition)
		{
		}
		#endregion

		#region Implementation
		protected override object TextMessage(object Value)
		{
			// Each error kind maps to a fixed code from 1 to 14. Any non-error value gives #N/A.
			if (Value is TFlxFormulaErrorValue)
				switch((TFlxFormulaErrorValue)Value)
				{
					case TFlxFormulaErrorValue.ErrNull: return 1d;
					case TFlxFormulaErrorValue.ErrDiv0: return 2d;
					case TFlxFormulaErrorValue.ErrValue: return 3d;
					case TFlxFormulaErrorValue.ErrRef: return 4d;
					case TFlxFormulaErrorValue.ErrName: return 5d;
					case TFlxFormulaErrorValue.ErrNum: return 6d;
					case TFlxFormulaErrorValue.ErrNA: return 7d;
					case TFlxFormulaErrorValue.ErrGettingData: return 8d;
					case TFlxFormulaErrorValue.ErrCalc: return 14d;
					case TFlxFormulaErrorValue.ErrSpill: return 9d;
					case TFlxFormulaErrorValue.ErrField: return 13d;
				}
			// Also reached by error kinds without a case above, so they give #N/A as well; codes
			// 10 to 12 are never produced.
			return TFlxFormulaErrorValue.ErrNA;
		}

		#endregion


	}

	internal sealed class ValueParser: Sentinel
	{
		#region Interface
		internal ValueParser(TParsedTokenKind Token, TFunctionAndCache Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			// #N/A itself gives false, so this is true for every other error kind and false for
			// any non-error value.
			return Value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)Value != TFlxFormulaErrorValue.ErrNA;
		} 
		#endregion

	}

	internal sealed class ObjectUtils: Sentinel
	{
		#region Interface
		internal ObjectUtils(TParsedTokenKind Token, TFunctionAndCache Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			// True for any error kind, #N/A included.
			return Value is TFlxFormulaErrorValue;
		} 
		#endregion

	}

	internal sealed class AMapEntry: Sentinel
	{
		#region Interface
		internal AMapEntry(TParsedTokenKind Token, TFunctionAndCache Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			// True only for a boolean value; the numbers 0 and 1 give false.
			return Value is bool;
		} 
		#endregion

	}

	internal sealed class MapEnumerator: Sentinel
	{
		#region Interface
		internal MapEnumerator(TParsedTokenKind Token, TFunctionAndCache Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			// The answer is negated: it is false when ReadFile with false yields a string, and
			// true for anything else.
			return !((TParsedToken.ReadFile(Value, false)) is string);
		} 
		#endregion

	}

	internal sealed class RedBranchVal : TFunctionToken
	{
		#region Interface
		internal RedBranchVal(TParsedTokenKind Token, TFunctionAndCache Definition):
			base(1, Token, Definition)
		{
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			// TestMonthShift is used instead of EvaluateNext because the branches below expect
			// either one ResolveResult or an array of them.
			object Parameter = Tokens.TestMonthShift(Info, State, Stack);

			ResolveResult plain = Parameter as ResolveResult;
			if (plain != null) return IsFormulaCell(plain, State, Stack);

			ResolveResult[] range = Parameter as ResolveResult[];
			// A two-element array is accepted only when both ends share Defaulto and FireMethod;
			// any other argument gives #NAME?.
			if (range != null && range.Length == 2 && range[0].Defaulto == range[1].Defaulto && range[0].FireMethod == range[1].FireMethod)
			{
				int sheet = range[0].FireMethod;
				int sheetLast = range[1].FireMethod;
				int minRow = range[0].GetterRole;
				int maxRow = range[1].GetterRole;
				int minCol = range[0].Scrollable;
				int maxCol = range[1].Scrollable;

				// SendRunnerPage receives all six bounds by reference and may rewrite them before
				// the grid is sized.
				TParsedToken.SendRunnerPage(ref sheet, ref sheetLast, ref minRow, ref minCol, ref maxRow, ref maxCol);

				// Bounds are inclusive: rows 3 to 5 and columns 2 to 3 give a 3 by 2 result, and
				// checked arithmetic throws on overflow instead of wrapping.
				object[,] objResult = new object[checked(maxRow - minRow + 1), checked(maxCol - minCol + 1)];
				ResolveResult range2 = new ResolveResult(range[0].Defaulto, sheet, 0, 0); //Cache is the same for both sheets.

				for (int j = minRow; j <= maxRow; j = checked(j + 1))
					for (int k = minCol; k <= maxCol; k = checked(k + 1))
					{
						// One ResolveResult is reused for every cell, with only GetterRole and
						// Scrollable moved, so each call sees the current position.
						range2.GetterRole = j;
						range2.Scrollable = k;
						// Indices are shifted so the range's top-left cell lands at [0,0].
						objResult[checked(j - minRow), checked(k - minCol)] = IsFormulaCell(range2, State, Stack);
					}

				return objResult;
			}

			return TFlxFormulaErrorValue.ErrName;
		}

		private static object IsFormulaCell(ResolveResult Cell, TEvalState State, TEvaluationId Stack)
		{
			// A reference with no Defaulto counts as holding no formula, not as an error.
			if (Cell.Defaulto == null) return false;
			// The cell is read through OnLoggedIn with -1, and it counts as a formula only if that
			// call returns a TFormula.
			return Cell.Defaulto.OnLoggedIn(Cell.FireMethod, Cell.GetterRole, Cell.Scrollable, -1, State, Stack) is TFormula;
		}
		#endregion
	}

	internal sealed class DeleteMessage : TFunctionToken
	{
		#region Interface
		internal DeleteMessage(TParsedTokenKind Token, TFunctionAndCache Definition):
			base(1, Token, Definition)
		{
		} 

		/// <summary>
		/// Handles ranges the same way as RedBranchVal, but each cell yields its formula text, and
		/// an argument that is neither a reference nor a matching pair gives #VALUE! instead of
		/// #NAME?.
		/// </summary>
		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			object Parameter = Tokens.TestMonthShift(Info, State, Stack);

			ResolveResult plain = Parameter as ResolveResult;
			if (plain != null) return GetFormulaText(plain, State, Stack);

			ResolveResult[] range = Parameter as ResolveResult[];
			if (range != null && range.Length == 2 && range[0].Defaulto == range[1].Defaulto && range[0].FireMethod == range[1].FireMethod)
			{
				int sheet = range[0].FireMethod;
				int sheetLast = range[1].FireMethod;
				int minRow = range[0].GetterRole;
				int maxRow = range[1].GetterRole;
				int minCol = range[0].Scrollable;
				int maxCol = range[1].Scrollable;

				TParsedToken.SendRunnerPage(ref sheet, ref sheetLast, ref minRow, ref minCol, ref maxRow, ref maxCol);

				object[,] objResult = new object[checked(maxRow - minRow + 1), checked(maxCol - minCol + 1)];
				ResolveResult range2 = new ResolveResult(range[0].Defaulto, sheet, 0, 0); //Cache is the same for both sheets.

				for (int j = minRow; j <= maxRow; j = checked(j + 1))
					for (int k = minCol; k <= maxCol; k = checked(k + 1))
					{
						range2.GetterRole = j;
						range2.Scrollable = k;
						objResult[checked(j - minRow), checked(k - minCol)] = GetFormulaText(range2, State, Stack);
					}

				return objResult;
			}

			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion
		
		#region Implementation
		private static object GetFormulaText(ResolveResult Cell, TEvalState State, TEvaluationId Stack)
		{
			// Both a missing Defaulto and a cell without a TFormula give #N/A, so a grid can mix
			// formula text with #N/A.
			if (Cell.Defaulto == null) return TFlxFormulaErrorValue.ErrNA;

			TFormula a = Cell.Defaulto.OnLoggedIn(Cell.FireMethod, Cell.GetterRole, Cell.Scrollable, -1, State, Stack) as TFormula;
			if (a == null) return TFlxFormulaErrorValue.ErrNA;

			return a.Text;
		}
		#endregion
	}

	internal sealed class Model1: TFunctionToken
	{
        #region Interface
        internal Model1(TParsedTokenKind Token, TFunctionAndCache Definition):
			base(1, Token, Definition)
		{
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			object a;
			try
			{
				// Any exception raised while the argument is evaluated or read is caught and
				// reported as code 16.
				object obj = Tokens.EvaluateNext(Info, State, Stack);
				// The order matters: 128 and 64 are decided on the raw argument before ReadFile is
				// applied.
				if (obj is MixinsFixture) return 128;
				if (obj is Array) return 64;
				a = TParsedToken.ReadFile(obj, false);
			}
			catch(Exception)
			{
				return 16;
			}
			// A null result counts as a number, code 1; anything that is not a double, string or
			// boolean falls through to 16.
			if (a is Double || a == null) return 1;
			if (a is String) return 2;
			if (a is Boolean) return 4;

			return 16;
		}

		#endregion
	}
	
	internal sealed class DiskIo: TFunctionToken
	{
        #region Interface
        internal DiskIo(TParsedTokenKind Token, TFunctionAndCache Definition)
			: base(0, Token, Definition)
		{
		}

        /// <summary>
        /// Takes no arguments and always yields #N/A.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
        #endregion
    }

    internal sealed class ProfileFields: TFunctionToken
	{
		#region Interface
		internal ProfileFields(int ParamCount, TParsedTokenKind Token, TFunctionAndCache Definition):
			base(ParamCount, Token, Definition)
		{
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			// Fewer than two arguments gives #N/A; Listen reads the reference before the keyword
			// is evaluated.
			if (FArgCount < 2) return TFlxFormulaErrorValue.ErrNA;

			ResolveResult a = null;
			ResolveResult b = null;
			object[,] arrB;
			TFlxFormulaErrorValue errA = TParsedToken.Listen(Tokens, Info, State, Stack, out a, out b, out arrB, false);
			// Listen returns 255 to let evaluation continue; any other value is returned
			// unchanged.
			if (errA != (TFlxFormulaErrorValue)255) return errA;
			if (a == null) return TFlxFormulaErrorValue.ErrValue;
			// Both ends must share Defaulto and FireMethod and must pass CreateExpando; only the
			// first end, a, is used by the keywords below.
			if (a.Defaulto != b.Defaulto || a.FireMethod != b.FireMethod || !TParsedToken.CreateExpando(a.FireMethod, 1, 1)) return TFlxFormulaErrorValue.ErrValue;

			object objC = Tokens.EvaluateNext(Info, State, Stack);
			// An error keyword is passed through, and a keyword that ValueToText cannot turn into
			// text gives #VALUE!.
			if (objC is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)objC;
			string tmp = ReactiveList.ValueToText(objC); 
			if (tmp == null) return TFlxFormulaErrorValue.ErrValue;
			// ToLower uses the current culture; each group below lists one keyword in several
			// languages, all in lower case.
			tmp = tmp.ToLower();

			switch(tmp)
			{
				case "row":
				case "fila":
				case "redak":
				case "řádek":
				case "række":
				case "rij":
				case "rivi":
				case "ligne":
				case "zeile":
				case "sor":
				case "riga":
				case "жол":
				case "rad":
				case "wiersz":
				case "lin":
				case "строка":
				case "riadok":
				case "vrstica":
				case "sat":
				case "рядок":
				    return (double)a.GetterRole; //1 based

				case "col":
				case "columna":
				case "stupac":
				case "sloupec":
				case "kolonne":
				case "kolom":
				case "sarake":
				case "colonne":
				case "spalte":
				case "oszlop":
				case "баған":
				case "kol":
				case "kolumna":
				case "столбец":
				case "stĺpec":
				case "sto":
				case "süt":
				case "стовпець":
					return (double)a.Scrollable; //1 based

				case "address":
				case "dirección":
				case "adresa":
				case "odkaz":
				case "adresse":
				case "adres":
				case "osoite":
				case "enderezo":
				case "cím":
				case "indirizzo":
				case "мекенжай":
				case "endereço":
				case "адрес":
				case "direccion":
				case "adress":
				case "адреса":
					// The prefix starts empty, so a cell on the calling sheet of the calling
					// workbook gives a bare reference.
					string Parameter = string.Empty;
					// A bracketed workbook name is added only for a different workbook whose
					// LockErr is set.
					if (Info.Workbook != a.Defaulto && a.LockErr != null)
						Parameter += TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen).ToString() + a.LockErr + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose).ToString();

					// The sheet name is added whenever the workbook or the sheet differs from the
					// calling cell's.
					if (Info.Workbook != a.Defaulto || Info.Sheet != a.FireMethod)
						Parameter += a.Defaulto.GetSheetName(a.FireMethod);

					// Row and column are both made absolute, and the workbook's R1C1 option picks
					// the notation.
					TCellAddress t = new TCellAddress(Parameter, a.GetterRole,a.Scrollable, true, true);
					if (Info.Workbook.OptionsR1C1)
						return t.CellRefR1C1(a.GetterRole, a.Scrollable);
					else
						return t.CellRef;

				case "contents":
				case "contenido":
				case "sadržaj":
				case "obsah":
				case "indhold":
				case "inhoud":
				case "sisältö":
				case "contenu":
				case "contidos":
				case "inhalt":
				case "tartalom":
				case "contenuto":
				case "мазмұны":
				case "innhold":
				case "zawartość":
				case "conteúdo":
				case "содержимое":
				case "innehåll":
				case "içerik":
				case "вміст":
					// Returns the stored cell value as read by Adjust with -1.
					return a.Defaulto.Adjust(a.FireMethod, a.GetterRole, a.Scrollable, -1, State, Stack);

				case "type":
				case "tipo":
				case "vrsta":
				case "typ":
				case "værditype":
				case "tyyppi":
				case "típus":
				case "түр":
				case "종류":
				case "verditype":
				case "тип":
				case "tür":
					object objType = a.Defaulto.Adjust(a.FireMethod, a.GetterRole, a.Scrollable, -1, State, Stack);
					// An empty cell gives "b", plain or rich text gives "l", and any other value,
					// errors included, gives "v".
					if (objType == null) return "b";
					if (objType is string || objType is TRichString) return "l";
					return "v";

				case "protect":
				case "proteger":
				case "zaštiti":
				case "zámek":
				case "beskyt":
				case "bescherming":
				case "suojaus":
				case "protege":
				case "protexer":
				case "schutz":
				case "védett":
				case "proteggi":
				case "қорғаныс":
				case "beskytt":
				case "ochrona":
				case "защита":
				case "chrániť":
				case "skydd":
				case "koruma":
				case "захист":
					// Protection comes from the Locked flag of the cell's format; the result is an
					// int, 1 or 0.
					int fmt = a.Defaulto.GetCellFormat(a.FireMethod,a.GetterRole,a.Scrollable);
					if (a.Defaulto.GetFormat(fmt).Locked) return 1;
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
					int fmtP = a.Defaulto.GetCellFormat(a.FireMethod,a.GetterRole,a.Scrollable);
					object objP = a.Defaulto.OnLoggedIn(a.FireMethod,a.GetterRole,a.Scrollable, -1, State, Stack);
					TFlxFormat fmtReal = a.Defaulto.GetFormat(fmtP);

					// Only text cells get a prefix, chosen by horizontal alignment; numbers and
					// empty cells give an empty string whatever their alignment.
					if (objP is string || objP is TRichString)
					{
						switch(fmtReal.HAlignment)
						{
							case THFlxAlignment.center:
							case THFlxAlignment.center_across_selection:
								return "^";
							case THFlxAlignment.right:
								return "\"";
							case THFlxAlignment.fill:
								return "\\";
							default:
								return "'";
						}
					}
					
					return string.Empty;

				case "width":
				case "ancho":
				case "širina":
				case "šířka":
				case "bredde":
				case "breedte":
				case "leveys":
				case "largeur":
				case "largura":
				case "breite":
				case "széles":
				case "larghezza":
				case "ені":
				case "szerokość":
				case "ширина":
				case "šírka":
				case "bredd":
				case "genişlik":
				case "довжина":
					// The raw width is divided by 256 and reduced by 0.75 before rounding: 2560
					// gives 9.25, which rounds to 9. Math.Round rounds halves to even.
					double dResult = Math.Round(a.Defaulto.GetColWidth(a.FireMethod, a.Scrollable, true) / 256d - 0.75);
					// Widths that round below zero are clamped to 0.
					if (dResult < 0) return 0;
					return dResult;

				case "filename":
				case "nombrearchivo":
				case "naziv.datoteke":
				case "názevsouboru":
				case "filnavn":
				case "bestandsnaam":
				case "tiedostonnimi":
				case "nomfichier":
				case "nomeficheiro":
				case "dateiname":
				case "filenév":
				case "nomefile":
				case "файлатауы":
				case "nazwa_pliku":
				case "nome.arquivo":
				case "nome.ficheiro":
				case "имяфайла":
				case "názovsúboru":
				case "filnamn":
				case "dosyaadi":
				case "ім`я_файлу":
                    // A null ActiveFileName is treated as empty, so the result is "[]" followed by
                    // the sheet name.
                    string s = a.Defaulto.ActiveFileName;
                    if (s == null) s = "";
					return "[" + System.IO.Path.GetFileName(s) + "]" +  a.Defaulto.GetSheetName(a.FireMethod);
			}
			// An unknown keyword gives #VALUE!.
			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion
	}

	internal sealed class LateBoundCtor: TFunctionToken
	{
		#region Interface
		internal LateBoundCtor(int ParamCount, TParsedTokenKind Token, TFunctionAndCache Definition):
			base(ParamCount, Token, Definition)
		{
		}

		internal override object Evaluate(TParsedTokenList Tokens, TFormulaCellContext Info, TRangeAggregator Data, TEvalState State, TEvaluationId Stack)
		{
			// With no argument, the result is the calling workbook's sheet count.
			if (FArgCount < 1)
				return Info.Workbook.SheetCount;

			// The position from AssignTest is kept so the argument can be evaluated a second time
			// when the first attempt gives #N/A.
			int p = Tokens.AssignTest();
			object objA = Tokens.TestMonthShift(Info, State, Stack);
			
			if (objA is TFlxFormulaErrorValue)
			{
				// Only #N/A triggers the second evaluation; other errors are returned as they are.
				if ((TFlxFormulaErrorValue)objA != TFlxFormulaErrorValue.ErrNA) return objA;
				Tokens.FillProperties(p);
				objA = Tokens.EvaluateNext(Info, State, Stack);
				// On the second pass through EvaluateNext, a text value gives #VALUE!, and
				// anything else keeps #N/A.
				if (objA is TRichString || objA is string)
					return TFlxFormulaErrorValue.ErrValue;

				return TFlxFormulaErrorValue.ErrNA;
			}

			ResolveResult refA = objA as ResolveResult;
			if (refA != null) 
				return 1;

			ResolveResult[] arrA = objA as ResolveResult[];
			// A pair with the same Defaulto counts every sheet between its FireMethod values
			// inclusive, in either order: 4 and 2 give 3.
			if (arrA != null && arrA.Length == 2 && arrA[0].Defaulto == arrA[1].Defaulto)
				return checked(Math.Abs(arrA[0].FireMethod - arrA[1].FireMethod) + 1);
			
			// Any other argument gives #NAME?.
			return TFlxFormulaErrorValue.ErrName;
		}
		#endregion
	}
}
