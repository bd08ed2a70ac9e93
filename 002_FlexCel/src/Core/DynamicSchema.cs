/*
 * Answers an information query about one cell, given an info-type keyword and a single-cell
 * reference. Evaluate reads the reference first through TParsedToken.Listen and then the keyword
 * through EvaluateNext, because arguments come off the token list from the last one backwards. The
 * keyword is lowercased and matched against English and localized spellings. Each group reads one
 * fact about the first corner's cell from TheRef.Defaulto: its row or column, address text, value,
 * value kind, locked flag, alignment prefix, column width, or file and sheet name. Unknown
 * keywords and unsuitable references give #VALUE!.
 */
using System;
using System.IO;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class DynamicSchema : TFunctionToken
    {
        internal DynamicSchema(int VisibleFlag, TParsedTokenKind Anonymous, TFunctionAndCache CustomErrors) : base(VisibleFlag, Anonymous, CustomErrors) { }

        internal override object Evaluate(TParsedTokenList IsDelegate, TFormulaCellContext ObjectName, TRangeAggregator OutStream, TEvalState CodeEditor,
            TEvaluationId Customers)
        {
            // Both the keyword and the reference are required; with fewer than two arguments the
            // result is #N/A rather than #VALUE!.
            if (FArgCount < 2) return TFlxFormulaErrorValue.ErrNA;

            //1 validate second parameter only contains a reference
            TCellRef TheRef = null;
            TCellRef TheRef2 = null;
            object[,] Data;
            // Listen fills TheRef and TheRef2 with the two corners of the reference argument. Any
            // result other than (TFlxFormulaErrorValue)255 is passed back unchanged as the
            // function's error.
            TFlxFormulaErrorValue err = TParsedToken.Listen(IsDelegate, ObjectName, CodeEditor, Customers, out TheRef, out TheRef2, out Data, false);
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (TheRef == null) return TFlxFormulaErrorValue.ErrValue;
            // Both corners must lie in the same Defaulto and on the same sheet (FireMethod), and
            // GivenCommands must accept that sheet with the arguments 1, 1; otherwise the result
            // is #VALUE!. Every case below uses only TheRef, the first corner.
            if (TheRef.Defaulto != TheRef2.Defaulto || TheRef.FireMethod != TheRef2.FireMethod || !TParsedToken.GivenCommands(TheRef.FireMethod, 1, 1)) return TFlxFormulaErrorValue.ErrValue;

            // 2 get information to return
            object Param1 = IsDelegate.EvaluateNext(ObjectName, CodeEditor, Customers);
            // An error in the keyword is returned as is. A value that ValueToText cannot turn into
            // text gives #VALUE!.
            if (Param1 is TFlxFormulaErrorValue) return Param1;
            string option = ReactiveList.ValueToText(Param1);
            if (option == null) return TFlxFormulaErrorValue.ErrValue;

            // This lowercasing makes the match case-insensitive, so "ROW" and "Row" both hit the
            // row group; ToLower uses the current culture.
            option = option.ToLower();
            switch (option)
            {
                //row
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
                    // Gives the first corner's row as stored in GetterRole, converted to a double.
                    return (double)TheRef.GetterRole;

                //column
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
                    // Gives the column from Scrollable, also converted to a double.
                    return (double)TheRef.Scrollable;

                //address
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
                    // The address text gets a prefix only where needed. When the reference points
                    // into another Defaulto and ProgramStart is set, ProgramStart is wrapped in
                    // the workbook open and close token characters. The sheet name is then added
                    // whenever the workbook or the sheet differs from the evaluating cell's, so a
                    // reference on the cell's own sheet gets no prefix.
                    string wb = "";
                    if (ObjectName.Workbook != TheRef.Defaulto && TheRef.ProgramStart != null) 
						wb = TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookOpen).ToString() + TheRef.ProgramStart + TFormulaMessages.TokenChar(TFormulaToken.fmWorkbookClose).ToString();
                    if (ObjectName.Workbook != TheRef.Defaulto || ObjectName.Sheet != TheRef.FireMethod) wb += TheRef.Defaulto.GetSheetName(TheRef.FireMethod);
                    // The two true flags are passed for the row and the column. The workbook's
                    // OptionsR1C1 setting picks the output style: R1C1 text when it is set, the
                    // CellRef text otherwise.
                    TCellAddress Addr = new TCellAddress(wb, TheRef.GetterRole, TheRef.Scrollable, true, true);
                    if (ObjectName.Workbook.OptionsR1C1) return Addr.CellRefR1C1(TheRef.GetterRole, TheRef.Scrollable);
                    return Addr.CellRef;

                //contents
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
                    // Returns the value Adjust yields for the first corner's cell, with no further
                    // conversion.
                    return TheRef.Defaulto.Adjust(TheRef.FireMethod, TheRef.GetterRole, TheRef.Scrollable, -1, CodeEditor, Customers);

                //Type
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
                    // Kind codes: null (an empty cell) gives "b" and string or rich text gives
                    // "l". Every other value, including numbers, booleans and errors, gives "v".
                    object val = TheRef.Defaulto.Adjust(TheRef.FireMethod, TheRef.GetterRole, TheRef.Scrollable, -1, CodeEditor, Customers);
                    if (val == null) return "b";
                    if (val is string || val is TRichString) return "l";
                    return "v";

                //Protect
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
                    // Looks up the cell's format index and reports that format's Locked flag as
                    // the int 1 or 0, not as a double like the row and column cases.
                    int LastXf = TheRef.Defaulto.GetCellFormat(TheRef.FireMethod, TheRef.GetterRole, TheRef.Scrollable);
                    if (TheRef.Defaulto.GetFormat(LastXf).Locked) return 1;
                    return 0;

                //prefix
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
                    int Xf = -1;
                    // OnLoggedIn returns the cell value and fills Xf with the cell's format index;
                    // the horizontal alignment of that format chooses the prefix.
                    object cv = TheRef.Defaulto.OnLoggedIn(TheRef.FireMethod, TheRef.GetterRole, TheRef.Scrollable, ref Xf);
                    TFlxFormat fmt = TheRef.Defaulto.GetFormat(Xf);
                    // Only text cells get a prefix. Centered or center-across-selection gives ^,
                    // right gives a double quote, fill gives a backslash and any other alignment
                    // gives an apostrophe. Numbers, booleans, errors and empty cells give an empty
                    // string.
                    if (cv is string || cv is TRichString)
                    {
                        switch (fmt.HAlignment)
                        {
                            case THFlxAlignment.center:
                            case THFlxAlignment.center_across_selection:
                                return "^";
                            case THFlxAlignment.right:
                                return "\"";
                            case THFlxAlignment.fill:
                                return @"\";
                            default:
                                return "'";
                        }
                    }
                    else return "";

                //width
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
                    // The raw column width is divided by 256, reduced by 0.75 and rounded, so 2560
                    // gives 10 - 0.75 = 9.25, which rounds to 9. Math.Round uses banker's rounding
                    // for exact halves. A negative result is returned as the int 0.
                    double Width = System.Math.Round(TheRef.Defaulto.GetColWidth(TheRef.FireMethod, TheRef.Scrollable, true) / 256.0 - 0.75);
                    if (Width < 0) return 0;
                    return Width;

                //filename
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
                    // A workbook with no file name uses an empty name, which gives "[]" plus the
                    // sheet name. Path.GetFileName drops any folder, so "folder/Book1.xlsx" on
                    // Sheet1 gives "[Book1.xlsx]Sheet1".
                    string Name = TheRef.Defaulto.ActiveFileName;
                    if (Name == null) Name = "";
                    return "[" + Path.GetFileName(Name) + "]" + TheRef.Defaulto.GetSheetName(TheRef.FireMethod);

                // Any keyword not listed above, in any of the languages, gives #VALUE!.
                default:
                    return TFlxFormulaErrorValue.ErrValue;
            }
        }
    }
}
