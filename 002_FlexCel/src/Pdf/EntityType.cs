/*
 * Applies a pair adjustment to the glyph at position 0 of pdfSC and to the second glyph that
 * pdfSC.ResizeCanvas locates. The record comes from SawMinusI, either by class indices or by
 * coverage index plus second glyph.
 */
using System;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Applies pair positioning adjustments.
    /// </summary>
    internal class EntityType: QueueRequest
    {
        #region Variables
        public AdapterBase[][] SawMinusI;

        private TypeOfField firstClassDef;
        private TypeOfField secondClassDef;

        #endregion

        /// <summary>
        /// Only allocates the row array; each row stays null until TryWriteLock sizes it.
        /// </summary>
        internal void LineUp3(int count)  
        {
            SawMinusI = new AdapterBase[count][];
        }

        internal void TryWriteLock(int rowIndex, int colCount)
        {
            SawMinusI[rowIndex] = new AdapterBase[colCount];
        }

        internal void Asymmetric(TypeOfField value)
        {
            firstClassDef = value;
        }

        internal void Detail(TypeOfField value)
        {
            secondClassDef = value;
        }

        private bool WriteReadWrite(int index1, ushort glyph2, ushort glyph3, out AdapterBase c)
        {
            int r,c0;
            // With class definitions, the row is the class of the first glyph and the column is
            // the class of the second, so secondClassDef must also be set. Column bounds use row
            // 0's length, so every row is expected to be that long.
            if (firstClassDef != null) //optimized lookup. Using format 2
            {
                r = firstClassDef.ArrayOrder(glyph2);
                c0 = checked((int)secondClassDef.ArrayOrder(glyph3));
                if (SawMinusI.Length < 1 || r < 0 || r >= SawMinusI.Length || c0 < 0 || c0 >= SawMinusI[0].Length)
                { c = new AdapterBase(); return false; }
                c = SawMinusI[r][c0];
                return true;
            }

            // Without class definitions, row index1 is binary-searched for the second glyph
            // (EventC) through Output2.Parents, so each row must be sorted by EventC.
            AdapterBase rec = new AdapterBase();
            rec.EventC = glyph3;
            int c1 = Array.BinarySearch<AdapterBase>(SawMinusI[index1], rec, Output2.Parents);
            if (c1 < 0) { c = new AdapterBase(); return false; }
            c = SawMinusI[index1][c1];
            return true;
        }

        public override bool PrintDouble(ArgbFunction pdfSC, LinearRetry ADict, int nestingLevel, int[] inputIndices, int inputIndicesOffsetEnd, VBLexerMemento args, ushort glyph)
        {
            int idx = checked((int)LineStrings.VisitNamedNode(pdfSC.SetLastEpoch(0)));
            // The row-count check applies only without class definitions, because only then does
            // idx itself pick the row.
            if (idx < 0 || (firstClassDef == null && idx >= SawMinusI.Length)) return false;

            int idx2;
            if (!pdfSC.ResizeCanvas(args, checked((ushort)glyph), out idx2)) return false;

            AdapterBase rec;
            if (!WriteReadWrite(idx, pdfSC.SetLastEpoch(0), pdfSC.SetLastEpoch(idx2), out rec)) return false;

            rec.FirstToSecond.ToEnumerables(pdfSC, 0);
            rec.LogFile.ToEnumerables(pdfSC, idx2);
            return true;
        }
    }
}
