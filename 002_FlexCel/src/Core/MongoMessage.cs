/*
 * Returns one piece of information about a cell reference. The piece is chosen by a type text that
 * is matched without regard to case against English and many localized names. The reference is
 * read through ShortDateTest before the type text, and every answer uses the corner c1. Unknown
 * type names give #VALUE!.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class MongoMessage: TFunctionToken
	{
		internal MongoMessage(int Recovering, TParsedTokenKind Tokens, TFunctionAndCache JustADecimal)
			: base(Recovering, Tokens, JustADecimal) //At least 1 parameter
		{
		}

		internal override object Evaluate(TParsedTokenList Printer, TFormulaCellContext ToPath, TRangeAggregator PolicyUrl, TEvalState AddNewLayer, TEvaluationId BehaviorId)
		{
			// Both a reference and a type text are required; with fewer arguments the result is
			// #N/A.
			if (FArgCount < 2) return TFlxFormulaErrorValue.ErrNA;
			TCellRef c1 = null;
			TCellRef c2 = null;
			object[,] RangeProps = null;

			TFlxFormulaErrorValue Result = TParsedToken.ShortDateTest(Printer, ToPath, AddNewLayer, BehaviorId, out c1, out c2, out RangeProps, false);
			// Only 255 lets evaluation go on; any other value from ShortDateTest is the final
			// result.
			if (Result != (TFlxFormulaErrorValue) 255) return Result;

			// A non-reference argument leaves c1 null. Both corners must also share a workbook and
			// a sheet, and that sheet must pass GetValidators.
			if (c1 == null) return TFlxFormulaErrorValue.ErrValue;
			if (c1.Defaulto != c2.Defaulto || c1.FireMethod != c2.FireMethod
				|| !TParsedToken.GetValidators(c1.FireMethod, 1,1)) return TFlxFormulaErrorValue.ErrValue;

			object WhatToGet = Printer.EvaluateNext(ToPath, AddNewLayer, BehaviorId);
			if (WhatToGet is TFlxFormulaErrorValue) return WhatToGet;
			string SWhatToGet = FileInfoHelper.TestOneTwo(WhatToGet);
			if (SWhatToGet == null) return TFlxFormulaErrorValue.ErrValue;
			// Invariant lower-casing makes "ROW" and "Row" reach the same case on any culture.
			switch (SWhatToGet.ToLower(System.Globalization.CultureInfo.InvariantCulture))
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
					return (double)c1.GetterRole; 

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
					return (double) c1.Scrollable; 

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
					string start = string.Empty;

					// The bracketed workbook name is added only for another workbook that has a
					// file name. The sheet name is added when the workbook or the sheet differs
					// from the formula's own.
					if (ToPath.Workbook != c1.Defaulto && c1.InputStream != null)
					{
						start += TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + c1.InputStream + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
					}
					if (ToPath.Workbook != c1.Defaulto || ToPath.Sheet != c1.FireMethod)
					{
						start += c1.Defaulto.GetSheetName(c1.FireMethod);
					}

						
					// Both absolute flags are set, so the address is absolute, and it uses R1C1
					// style when the workbook is set to it.
					TCellAddress C = new TCellAddress(start, c1.GetterRole, c1.Scrollable, true, true);
					if (ToPath.Workbook.OptionsR1C1) return C.CellRefR1C1(c1.GetterRole, c1.Scrollable);
					return C.CellRef;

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
					return c1.Defaulto.Adjust(c1.FireMethod, c1.GetterRole, c1.Scrollable, - 1 , AddNewLayer, BehaviorId); 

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
					object Value = c1.Defaulto.Adjust(c1.FireMethod, c1.GetterRole, c1.Scrollable, -1, AddNewLayer, BehaviorId); 
					// An empty cell gives "b", text gives "l", and any other value, numbers and
					// errors included, gives "v".
					if (Value == null) return "b";
					if (Value is string || Value is TRichString) return "l";
					else return "v";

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
					int ixfe = c1.Defaulto.GetCellFormat(c1.FireMethod, c1.GetterRole, c1.Scrollable);
					// Reports 1 when the cell's format is locked and 0 otherwise; whether the
					// sheet is protected is not checked.
					if (c1.Defaulto.GetFormat(ixfe).Locked) return 1;
					else return 0;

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
					int xfIndex = -1;
					object vle = c1.Defaulto.GetCellValue(c1.FireMethod, c1.GetterRole, c1.Scrollable, ref xfIndex);
					TFlxFormat fmt = c1.Defaulto.GetFormat(xfIndex);
					// Only text cells get a prefix, chosen by alignment: center gives ^, right
					// gives a double quote, fill gives a backslash, and anything else gives an
					// apostrophe.
					if (vle is string || vle is TRichString)
					{
						if (fmt.HAlignment == THFlxAlignment.center || fmt.HAlignment == THFlxAlignment.center_across_selection) return "^";
						else if (fmt.HAlignment == THFlxAlignment.right) return "\"";
						else if (fmt.HAlignment == THFlxAlignment.fill) return "\\";
						else return "'";
					}
					else return string.Empty;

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
					// For example, a stored width of 2560 gives 10 - 0.75 = 9.25, which rounds to
					// 9; negative results are clamped to 0.
					double w = Math.Round(c1.Defaulto.GetColWidth(c1.FireMethod, c1.Scrollable, true) / 256.0 - 0.75);
					if (w < 0) return 0;
					else return w;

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
					string Nm = c1.Defaulto.ActiveFileName;
					// A workbook without a file name still answers, as "[]" followed by the sheet
					// name.
					if (Nm == null) Nm = "";
					return "[" + System.IO.Path.GetFileName(Nm) + "]" + c1.Defaulto.GetSheetName(c1.FireMethod);

				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}
	}
}
