/*
 * Answers a query about one cell: which row or column it is in, its address, its value, its type
 * letter, its lock flag, its alignment prefix, its column width or its file and sheet name. The
 * reference argument is read before the text that names the query. Only the first corner of the
 * reference is used to answer. Each group of case labels lists several language forms of one query
 * name. Any name not in a group gives #VALUE!.
 */
using System;
using System.IO;

namespace FlexCel.Core
{
	internal sealed class Authenticator : TFunctionToken
	{
		internal Authenticator(int n, TParsedTokenKind m, TFunctionAndCache au): base(n, m, au)
		{
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			// Both the query text and the reference are required, so fewer than two arguments give
			// #N/A.
			if (FArgCount < 2)
				return TFlxFormulaErrorValue.ErrNA;

			TCellRef addr1 = null;
			TCellRef addr2 = null;
			object[,] ranges = null;
			
			// Tokens are read last-first, so the reference comes off the list before the query
			// text is evaluated.
			TFlxFormulaErrorValue err = TParsedToken.Listen(fmt, ch, r, f, out addr1, out addr2, out ranges, false);
			if (err != TFlxFormulaErrorValue.ErrNone) return err;
			if (addr1 == null) return TFlxFormulaErrorValue.ErrValue;

			// Both corners must share a workbook and a sheet, and the sheet must pass the
			// Serializer check, or the result is #VALUE!.
			if (addr1.Defaulto != addr2.Defaulto || addr1.FireMethod != addr2.FireMethod || !TParsedToken.Serializer(addr1.FireMethod, 1, 1))
				return TFlxFormulaErrorValue.ErrValue;

			object val = fmt.EvaluateNext(ch, r, f);
			if (val is TFlxFormulaErrorValue)
				return val;

			string typeOf = ReactiveList.ValueToText(val);
			if (typeOf == null)
				return TFlxFormulaErrorValue.ErrValue;

			// Lowercasing makes the match case-insensitive, so "ROW" and "Row" both reach the row
			// case.
			typeOf = typeOf.ToLowerInvariant();

			switch (typeOf)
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
					// GetterRole holds the row number, returned as a double like every numeric
					// formula result.
					return (double)addr1.GetterRole;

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
					// Scrollable holds the column number.
					return (double)addr1.Scrollable;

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
					string wn = string.Empty;
					// The workbook name, in bracket tokens, is added only when the reference lives
					// in another workbook that has a name.
					if (ch.Workbook != addr1.Defaulto && addr1.ProgramStart != null)
						wn = wn + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen) + addr1.ProgramStart + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose);
					// The sheet name is added when either the workbook or the sheet differs from
					// the formula's own, so a reference on the formula's own sheet gives a bare
					// address.
					if (ch.Workbook != addr1.Defaulto || ch.Sheet != addr1.FireMethod)
						wn += addr1.Defaulto.GetSheetName(addr1.FireMethod);
					TCellAddress ta = new TCellAddress(wn, addr1.GetterRole, addr1.Scrollable, true, true);
					// The workbook's R1C1 option decides the notation of the returned text.
					if (ch.Workbook.OptionsR1C1)
						return ta.CellRefR1C1(addr1.GetterRole, addr1.Scrollable);
					else
						return ta.CellRef;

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
					// Passing -1 reads the cell's value through Adjust, the same call the type
					// query uses.
					return addr1.Defaulto.Adjust(addr1.FireMethod, addr1.GetterRole, addr1.Scrollable, -1, r, f);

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
					object val2 = addr1.Defaulto.Adjust(addr1.FireMethod, addr1.GetterRole, addr1.Scrollable, -1, r, f);
					// An empty cell gives "b", text gives "l", and every other value, numbers and
					// errors included, gives "v".
					if (val2 == null)
						return "b";
					if (val2 is string || val2 is TRichString)
						return "l";
					else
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
					int fn = addr1.Defaulto.GetCellFormat(addr1.FireMethod, addr1.GetterRole, addr1.Scrollable);
					// The result is 1 when the format applied to the cell is locked and 0
					// otherwise.
					if (addr1.Defaulto.GetFormat(fn).Locked)
						return 1d;
					else
						return 0d;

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
					int fn2 = addr1.Defaulto.GetCellFormat(addr1.FireMethod, addr1.GetterRole, addr1.Scrollable);
					object v2 = addr1.Defaulto.OnLoggedIn(addr1.FireMethod, addr1.GetterRole, addr1.Scrollable, -1, r, f);
					TFlxFormat fm = addr1.Defaulto.GetFormat(fn2);
					// Only text values get a prefix. Numbers and empty cells give an empty string
					// whatever their alignment.
					if (v2 is string || v2 is TRichString)
					{
						// Center and center-across-selection give ^, right gives ", fill gives \,
						// and every other alignment gives '.
						switch (fm.HAlignment)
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
					else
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
					// GetColWidth returns 1/256 units, and 0.75 is taken off before rounding. For
					// example, 2560 gives 10 - 0.75 = 9.25, which rounds to 9. Negative results
					// are clamped to 0.
					double dw = Math.Round(addr1.Defaulto.GetColWidth(addr1.FireMethod, addr1.Scrollable, true) / 256.0 - 0.75);
					if (dw < 0) return 0d;
					return dw;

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
					string filename = addr1.Defaulto.ActiveFileName;
					// A workbook with no file name still yields "[]" followed by the sheet name.
					if (filename == null)
						filename = "";
					// Path.GetFileName drops any directory part, so only the bare file name goes
					// inside the brackets.
					return "[" + Path.GetFileName(filename) + "]" + addr1.Defaulto.GetSheetName(addr1.FireMethod);

				default:
					return TFlxFormulaErrorValue.ErrValue;
			}
		}
	}
}
