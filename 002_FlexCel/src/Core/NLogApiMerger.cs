using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class NLogApiMerger: Asserts
    {
        internal NLogApiMerger(LoggerCacheKey Token,GtkExtensions Definition):base(1,Token,Definition)
        {
        }

        internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
        {
            // True only when the evaluated argument is a Factory value.
            return Tokens.BoundedLength(Info, State, Stack) is Factory;
        }
    }

	/// <summary>
	/// Base for one-argument checks. An array argument is tested element by element and returned as
	/// an array of results. Anything else is tested as a single value.
	/// </summary>
	internal abstract class Sentinel: Asserts
	{
		#region Interface
		protected Sentinel(LoggerCacheKey Token, GtkExtensions Definition): base(1, Token, Definition)
		{
		}

		internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
		{
			object Parameter = Tokens.BoundedLength(Info, State, Stack);

			object[,] arr;
			object[,] arrHint;
            if (IsTypeFunction.SetMode(Parameter, out arr, out arrHint))
			{
				for (int i = 0; i < arr.GetLength(0); i = checked(i + 1))
					for (int j = 0; j < arr.GetLength(1); j = checked(j + 1))
						arr[i,j] = TextMessage(arrHint[i,j]);

				return IsTypeFunction.SetMethodProps(arr);
			}

			return TextMessage(Parameter);
		}
		#endregion

		#region Abstract
		protected abstract object TextMessage(object Value);
		#endregion
	}

    internal sealed class HoganServices: Sentinel
	{
		#region Interface

		internal HoganServices(LoggerCacheKey Token, GtkExtensions Definition): base(Token, Definition)
		{
		}
		#endregion

		#region Implementation
		protected override object TextMessage(object Value)
		{
			// Each error kind maps to a fixed code from 1 to 11. Any non-error value gives #N/A.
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
					case TFlxFormulaErrorValue.ErrCalc: return 9d;
					case TFlxFormulaErrorValue.ErrSpill: return 10d;
					case TFlxFormulaErrorValue.ErrField: return 11d;
				}
			return TFlxFormulaErrorValue.ErrNA;
		}

		#endregion


	}

	internal sealed class ValueParser: Sentinel
	{
		#region Interface
		internal ValueParser(LoggerCacheKey Token, GtkExtensions Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			// True for every error value except #N/A.
			return Value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)Value != TFlxFormulaErrorValue.ErrNA;
		} 
		#endregion

	}

	internal sealed class ObjectUtils: Sentinel
	{
		#region Interface
		internal ObjectUtils(LoggerCacheKey Token, GtkExtensions Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			return Value is TFlxFormulaErrorValue;
		} 
		#endregion

	}

	internal sealed class AMapEntry: Sentinel
	{
		#region Interface
		internal AMapEntry(LoggerCacheKey Token, GtkExtensions Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			return Value is bool;
		} 
		#endregion

	}

	internal sealed class MapEnumerator: Sentinel
	{
		#region Interface
		internal MapEnumerator(LoggerCacheKey Token, GtkExtensions Definition): base(Token, Definition)
		{
		}

		protected override object TextMessage(object Value)
		{
			// The value is converted first, so the result is true whenever the converted value is
			// not text.
			return !((IsTypeFunction.BuildRoute(Value, false)) is string);
		} 
		#endregion

	}

	internal sealed class RedBranchVal : Asserts
	{
		#region Interface
		internal RedBranchVal(LoggerCacheKey Token, GtkExtensions Definition):
			base(1, Token, Definition)
		{
		}

		internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
		{
			// The argument is read as a reference, not as a value, so the formula of the cell
			// itself can be inspected.
			object Parameter = Tokens.ResetLastError(Info, State, Stack);

			ResolveResult plain = Parameter as ResolveResult;
			if (plain != null) return IsFormulaCell(plain, State, Stack);

			ResolveResult[] range = Parameter as ResolveResult[];
			// Only a two-corner range on one cache and one sheet is expanded. Any other input
			// gives #NAME?.
			if (range != null && range.Length == 2 && range[0].TheCache == range[1].TheCache && range[0].RemoveFirst == range[1].RemoveFirst)
			{
				int sheet = range[0].RemoveFirst;
				int sheetLast = range[1].RemoveFirst;
				int minRow = range[0].Constants;
				int maxRow = range[1].Constants;
				int minCol = range[0].SignRequest;
				int maxCol = range[1].SignRequest;

				IsTypeFunction.CodeFor(ref sheet, ref sheetLast, ref minRow, ref minCol, ref maxRow, ref maxCol);

				// The result array is indexed from the top-left corner of the range, so cell
				// (minRow, minCol) goes into slot [0,0].
				object[,] objResult = new object[checked(maxRow - minRow + 1), checked(maxCol - minCol + 1)];
				// A single ResolveResult is reused for every cell, with only its row and column
				// changed on each step.
				ResolveResult range2 = new ResolveResult(range[0].TheCache, sheet, 0, 0); //Cache is the same for both sheets.

				for (int j = minRow; j <= maxRow; j = checked(j + 1))
					for (int k = minCol; k <= maxCol; k = checked(k + 1))
					{
						range2.Constants = j;
						range2.SignRequest = k;
						objResult[checked(j - minRow), checked(k - minCol)] = IsFormulaCell(range2, State, Stack);
					}

				return objResult;
			}

			return TFlxFormulaErrorValue.ErrName;
		}

		private static object IsFormulaCell(ResolveResult Cell, PintaCore State, Manifest Stack)
		{
			// A reference without a cache counts as not being a formula.
			if (Cell.TheCache == null) return false;
			return Cell.TheCache.ForwardChar1(Cell.RemoveFirst, Cell.Constants, Cell.SignRequest, -1, State, Stack) is TFormula;
		}
		#endregion
	}

	internal sealed class DeleteMessage : Asserts
	{
		#region Interface
		internal DeleteMessage(LoggerCacheKey Token, GtkExtensions Definition):
			base(1, Token, Definition)
		{
		} 

		internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
		{
			object Parameter = Tokens.ResetLastError(Info, State, Stack);

			ResolveResult plain = Parameter as ResolveResult;
			if (plain != null) return GetFormulaText(plain, State, Stack);

			ResolveResult[] range = Parameter as ResolveResult[];
			// Any other argument shape gives #VALUE!.
			if (range != null && range.Length == 2 && range[0].TheCache == range[1].TheCache && range[0].RemoveFirst == range[1].RemoveFirst)
			{
				int sheet = range[0].RemoveFirst;
				int sheetLast = range[1].RemoveFirst;
				int minRow = range[0].Constants;
				int maxRow = range[1].Constants;
				int minCol = range[0].SignRequest;
				int maxCol = range[1].SignRequest;

				IsTypeFunction.CodeFor(ref sheet, ref sheetLast, ref minRow, ref minCol, ref maxRow, ref maxCol);

				object[,] objResult = new object[checked(maxRow - minRow + 1), checked(maxCol - minCol + 1)];
				ResolveResult range2 = new ResolveResult(range[0].TheCache, sheet, 0, 0); //Cache is the same for both sheets.

				for (int j = minRow; j <= maxRow; j = checked(j + 1))
					for (int k = minCol; k <= maxCol; k = checked(k + 1))
					{
						range2.Constants = j;
						range2.SignRequest = k;
						objResult[checked(j - minRow), checked(k - minCol)] = GetFormulaText(range2, State, Stack);
					}

				return objResult;
			}

			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion
		
		#region Implementation
		private static object GetFormulaText(ResolveResult Cell, PintaCore State, Manifest Stack)
		{
			// Both a missing cache and a cell that holds no formula give #N/A.
			if (Cell.TheCache == null) return TFlxFormulaErrorValue.ErrNA;

			TFormula a = Cell.TheCache.ForwardChar1(Cell.RemoveFirst, Cell.Constants, Cell.SignRequest, -1, State, Stack) as TFormula;
			if (a == null) return TFlxFormulaErrorValue.ErrNA;

			return a.Text;
		}
		#endregion
	}

	internal sealed class Model1: Asserts
	{
        #region Interface
        internal Model1(LoggerCacheKey Token, GtkExtensions Definition):
			base(1, Token, Definition)
		{
		}

		internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
		{
			object a;
			// Any failure while evaluating or converting the argument is reported as an error
			// type, code 16.
			try
			{
				object obj = Tokens.BoundedLength(Info, State, Stack);
				if (obj is MixinsFixture) return 128;
				if (obj is Array) return 64;
				a = IsTypeFunction.BuildRoute(obj, false);
			}
			catch(Exception)
			{
				return 16;
			}
			// Type codes: 1 for a number or an empty value, 2 for text, 4 for a boolean, 16 for an
			// error, 64 for an array.
			if (a is Double || a == null) return 1;
			if (a is String) return 2;
			if (a is Boolean) return 4;

			return 16;
		}

		#endregion
	}
	
	internal sealed class DiskIo: Asserts
	{
        #region Interface
        internal DiskIo(LoggerCacheKey Token, GtkExtensions Definition)
			: base(0, Token, Definition)
		{
		}

        internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
        #endregion
    }

    internal sealed class ProfileFields: Asserts
	{
		#region Interface
		internal ProfileFields(int ParamCount, LoggerCacheKey Token, GtkExtensions Definition):
			base(ParamCount, Token, Definition)
		{
		}

		internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
		{
			// At least two arguments are needed: the info kind and the reference.
			if (ExternalIpEnv < 2) return TFlxFormulaErrorValue.ErrNA;

			ResolveResult a = null;
			ResolveResult b = null;
			object[,] arrB;
			TFlxFormulaErrorValue errA = IsTypeFunction.BitwiseEnum(Tokens, Info, State, Stack, out a, out b, out arrB, false);
			// A value of 255 means no error was found. Any other value is an error that is passed
			// on unchanged.
			if (errA != (TFlxFormulaErrorValue)255) return errA;
			if (a == null) return TFlxFormulaErrorValue.ErrValue;
			// The reference must lie in one workbook and on one sheet.
			if (a.TheCache != b.TheCache || a.RemoveFirst != b.RemoveFirst || !IsTypeFunction.CreateExpando(a.RemoveFirst, 1, 1)) return TFlxFormulaErrorValue.ErrValue;

			object objC = Tokens.BoundedLength(Info, State, Stack);
			if (objC is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)objC;
			string tmp = CustomLanguage.GetSecondaries(objC); 
			if (tmp == null) return TFlxFormulaErrorValue.ErrValue;
			// The info kind is matched lowercased against the English name and each localized
			// spelling. An unknown kind gives #VALUE!.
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
				    return (double)a.Constants; //1 based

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
					return (double)a.SignRequest; //1 based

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
					string Parameter = string.Empty;
					// The workbook name is added only when the reference points to another
					// workbook that has a name.
					if (Info.Executors != a.TheCache && a.LockErr != null)
						Parameter += TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen).ToString() + a.LockErr + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose).ToString();

					// The sheet name is added when either the workbook or the sheet differs from
					// the calling cell.
					if (Info.Executors != a.TheCache || Info.IdentitySym != a.RemoveFirst)
						Parameter += a.TheCache.GetSheetName(a.RemoveFirst);

					TCellAddress t = new TCellAddress(Parameter, a.Constants,a.SignRequest, true, true);
					if (Info.Executors.OptionsR1C1)
						return t.CellRefR1C1(a.Constants, a.SignRequest);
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
					return a.TheCache.SendToAsync(a.RemoveFirst, a.Constants, a.SignRequest, -1, State, Stack);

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
					object objType = a.TheCache.SendToAsync(a.RemoveFirst, a.Constants, a.SignRequest, -1, State, Stack);
					// Returns "b" for a blank cell, "l" for text or rich text, and "v" for
					// anything else.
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
					int fmt = a.TheCache.GetCellFormat(a.RemoveFirst,a.Constants,a.SignRequest);
					if (a.TheCache.GetFormat(fmt).Locked) return 1;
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
					int fmtP = a.TheCache.GetCellFormat(a.RemoveFirst,a.Constants,a.SignRequest);
					object objP = a.TheCache.ForwardChar1(a.RemoveFirst,a.Constants,a.SignRequest, -1, State, Stack);
					TFlxFormat fmtReal = a.TheCache.GetFormat(fmtP);

					// Only text cells get an alignment prefix. Every other cell gives an empty
					// string.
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
					// Column width is divided by 256 to get character units, and 0.75 is
					// subtracted before rounding. For example, 2560 becomes round(9.25), which is
					// 9. Negative results are clamped to 0.
					double dResult = Math.Round(a.TheCache.GetColWidth(a.RemoveFirst, a.SignRequest, true) / 256d - 0.75);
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
                    string s = a.TheCache.ActiveFileName;
                    // A workbook with no file name still produces "[]" followed by the sheet name.
                    if (s == null) s = "";
					return "[" + System.IO.Path.GetFileName(s) + "]" +  a.TheCache.GetSheetName(a.RemoveFirst);
			}
			return TFlxFormulaErrorValue.ErrValue;
		}
		#endregion
	}

	internal sealed class LateBoundCtor: Asserts
	{
		#region Interface
		internal LateBoundCtor(int ParamCount, LoggerCacheKey Token, GtkExtensions Definition):
			base(ParamCount, Token, Definition)
		{
		}

		internal override object ReadUInt16(CommandScript Tokens, LeafMethodList Info, DataReportBase Data, PintaCore State, Manifest Stack)
		{
			// With no argument, the sheet count of the calling workbook is returned.
			if (ExternalIpEnv < 1)
				return Info.Executors.SheetCount;

			// The token position is saved so the argument can be evaluated again as a value if
			// reading it as a reference gives #N/A.
			int p = Tokens.CloneContext();
			object objA = Tokens.ResetLastError(Info, State, Stack);
			
			if (objA is TFlxFormulaErrorValue)
			{
				if ((TFlxFormulaErrorValue)objA != TFlxFormulaErrorValue.ErrNA) return objA;
				Tokens.Append(p);
				objA = Tokens.BoundedLength(Info, State, Stack);
				// When the argument is not a reference, text gives #VALUE! and anything else gives
				// #N/A.
				if (objA is TRichString || objA is string)
					return TFlxFormulaErrorValue.ErrValue;

				return TFlxFormulaErrorValue.ErrNA;
			}

			ResolveResult refA = objA as ResolveResult;
			if (refA != null) 
				return 1;

			ResolveResult[] arrA = objA as ResolveResult[];
			// A 3D range counts its sheets inclusively. For example, sheets 2 to 5 give 4, in
			// either order.
			if (arrA != null && arrA.Length == 2 && arrA[0].TheCache == arrA[1].TheCache)
				return checked(Math.Abs(arrA[0].RemoveFirst - arrA[1].RemoveFirst) + 1);
			
			return TFlxFormulaErrorValue.ErrName;
		}
		#endregion
	}
}
