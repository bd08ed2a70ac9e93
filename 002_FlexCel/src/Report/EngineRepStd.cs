/*
 * Evaluates a report formula against a workbook. ResolveContext adds the formula start token when
 * it is missing, parses the formula once through BulgeEffect and keeps the result in TrackerRaw.
 * It then re-executes that result for different cell positions through one reused NotHandled
 * context. BulgeEffect extends the parser so that text starting with the report tag opener is
 * evaluated as a report tag and pushed as a SparkleWatcher. ValidateDate walks the parsed tokens
 * looking for a tag value that holds a DataSet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{

    class ResolveContext
    {
        private EventBus TrackerRaw;
        private NotHandled Hseparator4;

        internal ResolveContext(string evalFormula, ExcelFile file, UnaryPixelOp activeCollection, FlexCelReport report, OracleDelegate celldebug)
        {
            // For example, "A1+1" becomes the start token followed by "A1+1". A formula that
            // already starts with the token is kept as is, and null is passed on unchanged.
            if (evalFormula != null && !evalFormula.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
                evalFormula = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + evalFormula;

            BulgeEffect ev = new BulgeEffect(file, evalFormula, activeCollection, report, celldebug);
            // Created once with zero positions; every AddIncludeFile or CreateEvents call
            // overwrites the position fields before executing.
            Hseparator4 = new NotHandled(file, file.ActiveSheet, 0, 0, 0, 0, 0, 0, false);

            ev.StaticField();
            TrackerRaw = ev.AddToLog();
        }

        /// <summary>
        /// Same evaluation as CreateEvents, but the result is converted with Convert.ToBoolean:
        /// null gives false, a nonzero number gives true, and text other than "True" or "False"
        /// throws.
        /// </summary>
        internal bool AddIncludeFile(int row, int col, int onlyExpLookInside, int baseF, SpecialModel cellType, int colToExcel)
        {
            Hseparator4.SeqRange4 = row;
            Hseparator4.TryHarder = col;
            Hseparator4.MdReservedMask = onlyExpLookInside;
            Hseparator4.ReportErrors = baseF;
            Hseparator4.Rsched = colToExcel;
            Hseparator4.ConfigsDescr = cellType;
            return Convert.ToBoolean(TrackerRaw.TryExecute(Hseparator4, new RedBranch(), new MyCustomDate()));
        }

        internal object CreateEvents(int row, int col, int onlyExpLookInside, int baseF, SpecialModel cellType, int colToExcel)
        {
            Hseparator4.SeqRange4 = row;
            Hseparator4.TryHarder = col;
            Hseparator4.MdReservedMask = onlyExpLookInside;
            Hseparator4.ReportErrors = baseF;
            Hseparator4.Rsched = colToExcel;
            Hseparator4.ConfigsDescr = cellType;
            return TrackerRaw.TryExecute(Hseparator4, new RedBranch(), new MyCustomDate());
        }

        internal TOneCellValue ValidateDate()
        {
            // The value obtained here is always handed back to Separator1 in the finally block,
            // whether the walk returns a match, finds none or throws.
            int count = TrackerRaw.CreateDbConfig();
            try
            {
                TrackerRaw.TestMapDouble();

                // Only SparkleWatcher tokens are inspected. The first one whose value list
                // contains a DataSet entry is returned, and null means no such token was found.
                while (!TrackerRaw.AddTypeMembers())
                {
                    SparkleWatcher a = TrackerRaw.Projected() as SparkleWatcher;
                    if (a != null)
                    {
                        TOneCellValue ocv = a.Compensate();
                        for (int i = 0; i < ocv.IsInterface; i++)
                        {
                            if (ocv[i].Chunk == TValueType.DataSet) return ocv;
                        }
                    }
                }
            }
            finally
            {
                TrackerRaw.Separator1(count);
            }
            return null;
        }
    }


    class BulgeEffect: MvxWpfSetup
    {
        private UnaryPixelOp SqlDbType;
        private FlexCelReport CheckGreen;
        private OracleDelegate Hseparator1;

        internal BulgeEffect(ExcelFile file, string evalFormula, UnaryPixelOp activeCollection, FlexCelReport report, OracleDelegate celldebug)
            : base(file, file.ActiveSheet, false, evalFormula, true)
        {
            ReturnType = ushort.MaxValue;
            SqlDbType =  activeCollection;
            CheckGreen =report;
            Hseparator1 = celldebug;
        }

        protected override bool GetObjectData(char nchar)
        {
            if (base.GetObjectData(nchar)) return true;

            string cellExpr = IsHideBySig;
            int len = 0;
            // The text must start with the opening tag and be strictly longer than the opening and
            // closing tags together, so a tag with nothing between them is left to the caller.
            if (cellExpr.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && cellExpr.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                EventSpec.FromServiceXml(cellExpr, ref len, true);
                // FromServiceXml sets len, and characters 0 through len are evaluated. For
                // example, if len is 11, the first 12 characters form the tag text.
                TOneCellValue r = EventSpec.Polygon(cellExpr.Substring(0, len + 1), Chain2, Hseparator1, -1, SqlDbType, CheckGreen);
				
                // Advances past exactly the characters just evaluated (len + 1 of them) before
                // pushing the result as a SparkleWatcher token.
                for (int i = 0; i < len + 1; i++)
                {
					AbortCopyImpl();
                }
                DecodeRot13(new SparkleWatcher(r));
                return true;
            }
            return false;

        }
    }
}
