/*
 * Measures how tall a cell must be to show a rich string. The constructor builds one font per
 * entry of Functions.DateProperty, so Fonts and DateProperty share indices and Pos selects from
 * both. TestOkOne reads the text angle and measures the text lines within a wrap limit. It then
 * combines their widths and heights for the rotation, adds margins and scales the result. Ranges
 * merged across columns are handed to Adjustments instead. Dispose releases the Provider used for
 * measuring.
 */
using System;
using FlexCel.Core;

using FlexCel.Render;

using FlexCel.AddinFunctions;

namespace FlexCel.XlsAdapter
{
    internal class GetState: IDisposable
    {
		private TFlxFont[] Fonts;
        private AssemblyList Functions;
        private VenuesResponse Provider;

        internal GetState(AssemblyList ActiveBst)
        {
            Functions = ActiveBst;
            Provider = new VenuesResponse();

            CreateFonts();
        }

        private void CreateFonts()
        {
			Fonts = new TFlxFont[Functions.DateProperty.ContextInfo];

            for (int i = 0; i < Fonts.Length; i++)
            {
                MemberBase Nn = Functions.DateProperty[i];
                int Ix = Nn.CreateDynamic(Functions.UsingScope);
                StdAdoDelegate Fn = Functions.UsingScope[Ix];
                Fonts[i] = Fn.EmitInstance();
            }
        }

        internal int TestOkOne(int RowIx, int ColIx, TRichString Str, int Pos, ExcelFile Xls, double Dpi, double Scale, WeeklyCalendar Adjustments)
        {
            if (Str == null || Str.Value == null || Str.Value.Length == 0) return 0;

            MemberBase FunctionData = Functions.DateProperty[Pos];
            bool JAvoidFileLocking;
            double FixAngle = Supplier.IsUriAllowable(FunctionData.AddComments, out JAvoidFileLocking);


            TUIFont fnt = Provider.PTableFile.CheckBuffer(Fonts[Pos], 1);
            TXlsCellRange cr = Xls.CellMergedBounds(RowIx, ColIx);
            TUISize tls;

            Filenative strSizes = new Filenative();

            ResolveVisitor lb = new ResolveVisitor();

            // CellMarginFactor scaled by 72/100, so a factor of 10 gives 7.2.
            double CellMargins = Xls.CellMarginFactor * ((double)72) / ((double)100);

            double wraplimit;

            // Only vertical text (±90°) wraps against the summed heights of the merged rows, less
            // two margins; any other angle gets the fixed limit 1000000.
            if (FixAngle != 90 && FixAngle != -90)
                wraplimit = 1000000;
            else
            {
                TUIRectangle incoleSize = new TUIRectangle();

                for (int i = cr.Top; i <= cr.Bottom; i++) incoleSize.Height += (Xls.GetRowHeight(i, true)) / Dpi;

                wraplimit = incoleSize.Height - 2 * CellMargins;
            }

            NotMatcher.ToTuplePairs(Provider.RecordType, Provider.PTableFile, 1, Str, fnt, wraplimit, strSizes, out tls, JAvoidFileLocking, lb, null);


            if (strSizes.Count <= 0) return 0;

            double sumW = 0;
            double maxH = 0;

            for (int i = 0; i < strSizes.Count; i++)
            {
                sumW += strSizes[i].Overloads;

                if (strSizes[i].Subsystems > maxH)
                    maxH = strSizes[i].Subsystems;
            }

            if (FixAngle != 0)
            {
                double SinA = Math.Sin(FixAngle * Math.PI / 180);
                double CosA = Math.Cos(FixAngle * Math.PI / 180);
                // Gives the vertical extent of the rotated block: at 45° with maxH 10 and sumW 40,
                // 10·0.707 + 40·0.707 ≈ 35.4; at 90° it is about sumW.
                maxH = maxH * CosA + sumW * Math.Abs(SinA);
            }


            // Continuing the example with Scale 1 and CellMargins 2, Ceiling(35.4 + 8) = 44.
            int computedHeigth = (int)Math.Ceiling(Scale * (maxH + 4 * CellMargins));

            //Now we try to distribute computedHeigth between all the merged rows.
            if (cr.ColCount > 1)
            {
                // When the merged bounds span more than one column, the height is queued for later
                // and 0 is returned; with null Adjustments the height is dropped.
                if (Adjustments != null) Adjustments.Add(new CShellLink(cr, computedHeigth));
                return 0;
            }

            if (computedHeigth < 0) computedHeigth = 0;

            return computedHeigth;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Provider.Dispose();
			GC.SuppressFinalize(this);
        }

        #endregion
    }
}
