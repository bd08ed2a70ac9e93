/*
 * Builds a two-level tag tree for a PDF table and passes it to an IPdfTagger. AppendResults
 * collects OrderByClause entries per 1-based row. OpenWriteAsync then writes one "TR" tag per row,
 * numbered AndAlso + row, whose children are those entries expanded. It also writes one "Table"
 * tag per group of ResponseCache rows, numbered DtdNames + group, each under GuidNull. All
 * AppendResults calls must come before OpenWriteAsync, which reads the rows only once.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds sorted information about  a PDF tagged document structure.
    /// </summary>
    internal class ConstantFold
    {
        #region Variables

        #region Public
        public readonly int DtdNames;
        public readonly int OperationsRaw;
        public readonly int AndAlso;
        readonly List<OrderByClause>[] RemoveFirst;
        public readonly int ResponseCache;
        #endregion

        #endregion

        #region Static Methods
        #endregion

        #region Instance Methods
        public ConstantFold(int QBitCount, int IsDeleted, int HasChildren, int InputItems, bool CountChanged) 
        {
            this.DtdNames = QBitCount;
            this.OperationsRaw = IsDeleted;
            this.AndAlso = HasChildren;
            this.RemoveFirst = new List<OrderByClause>[InputItems];
            // ResponseCache is the most rows per Table tag: 8000 when CountChanged is set,
            // otherwise int.MaxValue, so every row falls under table 0.
            this.ResponseCache = CheckCounts(CountChanged);
        }

        internal void OpenWriteAsync(int GuidNull, IPdfTagger SeatName)
        {
            int Columns = PeekMessage();

            #region Cols
            for (int j = 0; j < Columns; j++)
            {
                // Row j goes under table j / ResponseCache; with 8000, row 8500 goes under
                // DtdNames + 1.
                SeatName.AddStructTag(AndAlso + j, DtdNames + j/ResponseCache, ParseMeasure(j), "TR", null);
            }
            #endregion

            #region Rows
            for (int i = 0; i < OperationsRaw; i++)
            {
                SeatName.AddStructTag(DtdNames + i, GuidNull, IsIntegerType(Columns, i), "Table", null);
            }
            #endregion
        }

        int PeekMessage()
        {
            return RemoveFirst.Length;
        }

        /// <summary>
        /// Expands each clause into InitFixture consecutive numbers starting at ApiKey; a row with
        /// no clauses yields none.
        /// </summary>
        IEnumerable<int> ParseMeasure(int Deployments)
        {
            List<OrderByClause> RangeList = RemoveFirst[Deployments];
            if (RangeList == null)
                yield break;

            foreach(OrderByClause OrderByClause in RangeList)
                for (int i = 0; i < OrderByClause.InitFixture; i++)
                    yield return OrderByClause.ApiKey + i;
        }

        IEnumerable<int> IsIntegerType(int NeedLocation, int NewInfoPrompt)
        {
            // Table i holds rows i*ResponseCache up to, but not including, the smaller of
            // (i+1)*ResponseCache and the row count; e.g. 20000 rows in groups of 8000 give table
            // 2 rows 16000..19999.
            int FinalCellsInRow = Math.Min((NewInfoPrompt + 1) * ResponseCache, NeedLocation);
            int IndexCell = NewInfoPrompt * ResponseCache;
            for (int i = IndexCell; i < FinalCellsInRow; i++)
            {
                yield return AndAlso + i;
            }
        }

        internal void AppendResults(int NameSpecified, int Magenta, int IsCool)
        {
            // Magenta is 1-based and must be within the row count; a row's list is created on its
            // first use.
            if (RemoveFirst[Magenta - 1] == null)
                RemoveFirst[Magenta - 1] = new List<OrderByClause>();

            RemoveFirst[Magenta - 1].Add(new OrderByClause(NameSpecified, IsCool));
        }
        #endregion
        #region Private Methods

        internal static int CheckCounts(bool InitCount)
        {
            if (InitCount) return 8000;
            return int.MaxValue;
        }

        #endregion

        #region Private Helper Classes
        #endregion

        #region Private Properties
        #endregion
    }
}
