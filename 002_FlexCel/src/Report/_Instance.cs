/*
 * Names are matched without case. Each add first calls TestExplain, which releases and removes an
 * existing entry under that name only if it is continuous or temporary, then stores the new
 * ViewController. EvShReady gates every disposal: when it is false, entries are never disposed,
 * only dropped from the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Report
{
    //This class stores the data sources that were added to the report, indexed by name.

    [RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class _Instance : IDisposable
    {
        private readonly bool EvShReady;

 

        private readonly TokenInfo FNomenclatureCanvas;

      

        private readonly Dictionary<string, ViewController> FArgData;

        internal _Instance(bool dispose, TokenInfo fNomenclatureCanvas)
        {
            EvShReady = dispose;

            FArgData = new Dictionary<string, ViewController>(StringComparer.OrdinalIgnoreCase);

            FNomenclatureCanvas = fNomenclatureCanvas;
        }

        /// <summary>
        /// Entries are disposed only when EvShReady is set, but the dictionary is cleared either
        /// way.
        /// </summary>
        internal void ParseNextToken()
        {
            if (EvShReady)
            {
                foreach (var v in FArgData.Values)
                {
                    v.LogInfo();
                }
            }
            FArgData.Clear();
        }

        /// <summary>
        /// Iterates over a copy of the keys because IntBasic removes entries during the loop. With
        /// justCursors true, only continuous entries are released.
        /// </summary>
        internal void HashPassword()
        {
            if (!EvShReady) return;

            foreach (var v in new List<string>(FArgData.Keys))
            {
                IntBasic(v, true);
            }
        }

        private void TestExplain(string sqlType)
        {
            IntBasic(sqlType, false);
        }

        /// <summary>
        /// An existing entry is disposed and removed if it is continuous, or, when justCursors is
        /// false, if it is temporary. Any other entry stays, and the caller's assignment simply
        /// overwrites it.
        /// </summary>
        private void IntBasic(string sqlType, bool justCursors)
        {
            if (!EvShReady) return;

            var m = this[sqlType];
            if (m != null)
            {
                if (m.SheetPasteEvents || (!justCursors && m.TcpSecEndPoint))
                {
                    m.LogInfo();
                    FArgData.Remove(sqlType);
                }
            }
        }


        internal void TestTwoClauses(string sqlType, DataTable table, bool continuousScript)
        {
            TestExplain(sqlType);
            FArgData[sqlType] = new ViewController(sqlType, new JsonWriter(sqlType, null, table, continuousScript), "", "", "", true, continuousScript, FNomenclatureCanvas);
        }

        internal void SetWriteRole(string sqlType, DataView data, bool continuousScript)
        {
            TestExplain(sqlType);
            // The view's RowFilter becomes the filter and its Sort ends up as CommandName, unless
            // the filter is a DISTINCT clause.
            FArgData[sqlType] = new ViewController(sqlType, new JsonWriter(sqlType, null, data.Table, continuousScript), data.RowFilter, data.Sort, "", true, continuousScript, FNomenclatureCanvas);
        }

        internal void RunFindTest(string sqlType, ViewController fInfo)
        {
            TestExplain(sqlType);
            FArgData[sqlType] = fInfo;
        }

        internal void CreateComment(string sqlType, VirtualDataTable dataTable, bool recalc)
        {
            TestExplain(sqlType);
            // recalc sets both the temporary flag and the continuous flag of the new entry.
            FArgData[sqlType] = new ViewController(sqlType, dataTable, "", "", "", recalc, recalc, FNomenclatureCanvas);
        }
		
        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        internal ViewController this[string sqlType]
        {
            get
            {
                ViewController v = null;
                if (FArgData.TryGetValue(sqlType, out v))
                {
                    return v;
                }
                return null;
            }
        }
		
        internal int ShowTabs => FArgData.Count;

        #region IDisposable Members

        /// <summary>
        /// Releases resources associated to this object. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes this object.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        /// <remarks>
        /// This method releases all resources held by this object.
        /// </remarks> 
        protected virtual void Dispose(bool disposing)
        {
            // Disposes owned entries when EvShReady is set but does not clear the dictionary.
            if (disposing)
            {
                if (!EvShReady) return;

                foreach (ViewController m in FArgData.Values)
                {
                    m.LogInfo();
                }
            }
        }
        #endregion
        
        public Dictionary<string, ViewController>.ValueCollection IconFile => FArgData.Values;
    }

}
